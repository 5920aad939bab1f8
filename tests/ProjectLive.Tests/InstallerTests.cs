/*
 * Loads the installer exe copied beside the tests and checks two things. First, it may reference
 * only framework assemblies. Second, each resource it embeds must equal the file in the repository
 * it was built from. repoFile finds those files by going two folders up from this source file's
 * own path, which is taken at compile time.
 */
using System;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Runtime.CompilerServices;
using Xunit;

namespace ProjectLive.Tests
{
    public class InstallerTests
    {
        private static string repoFile(string path, [CallerFilePath] string thisFile = "")
        {
            return Path.Combine(Path.GetDirectoryName(thisFile), "..", "..", path);
        }

        /// <summary>
        /// The installer's exe, copied beside the tests, reads back the files it embeds and names only framework assemblies.
        /// </summary>
        [Fact]
        public void installer_exe_reads_back_its_files()
        {
            Assembly installer = Assembly.LoadFrom(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "IxmeRixStudioInstallerNew.exe"));
            // A prefix match, so names such as System.Drawing or PresentationFramework pass, while
            // any other library fails.
            Assert.All(installer.GetReferencedAssemblies(), r => Assert.Matches("^(mscorlib|System|Presentation|WindowsBase)", r.Name));
            Type resources = installer.GetType("IxmeRixStudioInstallerNew.Properties.Resources");
            // The generated Resources properties are static and not public, hence the binding
            // flags.
            object read(string name) => resources.GetProperty(name, BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);

            foreach (string name in new[] { "studiolicense.rtf", "airportsExtra.csv", "IxmeRixStudioUninstaller.exe", "User_Manual.pdf" })
            {
                object value = read(Path.GetFileNameWithoutExtension(name));
                string file = repoFile("IxmeRixStudioInstallerNew/src/Resources/" + name);
                // A text resource reads back as a string and is compared with the file's text; any
                // other resource is compared byte for byte.
                Assert.Equal(value is string ? (object)File.ReadAllText(file) : File.ReadAllBytes(file), value);
            }
            Assert.Equal(File.ReadAllText(repoFile("ProjectLive/src/Web/projectlive.js")), read("projectlive"));
            Assert.Equal(File.ReadAllText(repoFile("ProjectLive/src/Web/Songrequest/index.html")), read("index"));
            Assert.Equal(File.ReadAllBytes(repoFile("IxmeRixStudioInstallerNew/obj/studio/ixmerixstudio.exe")), read("Project_Live"));
            // Images and icons are compared only by their size, not pixel by pixel.
            Assert.Equal(new Bitmap(repoFile("IxmeRixStudioInstallerNew/src/Resources/landing.png")).Size, ((Bitmap)read("landing")).Size);
            Assert.Equal(new Icon(repoFile("IxmeRixStudioInstallerNew/src/Resources/projectliveicon.ico")).Size, ((Icon)read("projectliveicon")).Size);
        }
    }
}
