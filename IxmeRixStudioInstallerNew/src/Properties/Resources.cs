/*
 * Reads files embedded in this assembly as manifest resources and hands them out as UTF-8 text,
 * raw bytes, a bitmap or an icon. Every property goes through Read, which copies the named
 * resource stream into memory and returns its bytes, so nothing is cached.
 */
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;

namespace IxmeRixStudioInstallerNew.Properties
{
    /// <summary>
    /// The files the installer writes, embedded in its exe as manifest resources, so the exe runs alone.
    /// </summary>
    internal static class Resources
    {
        /// <summary>
        /// Each access reads and decodes the resource anew; the name must match the manifest name
        /// exactly, case included.
        /// </summary>
        internal static string studiolicense => Encoding.UTF8.GetString(Read("studiolicense"));
        internal static string projectlive => Encoding.UTF8.GetString(Read("projectlive"));
        internal static string index => Encoding.UTF8.GetString(Read("index"));
        internal static string airportsExtra => Encoding.UTF8.GetString(Read("airportsExtra"));
        internal static byte[] Project_Live => Read("Project_Live");
        internal static byte[] IxmeRixStudioUninstaller => Read("IxmeRixStudioUninstaller");
        internal static byte[] User_Manual => Read("User_Manual");
        internal static Bitmap landing => new Bitmap(new MemoryStream(Read("landing")));
        internal static Icon projectliveicon => new Icon(new MemoryStream(Read("projectliveicon")));

        private static byte[] Read(string name)
        {
            using (Stream stream = Assembly.GetExecutingAssembly().GetManifestResourceStream(name))
            using (MemoryStream memory = new MemoryStream())
            {
                // GetManifestResourceStream returns null for a name not in the manifest, so that
                // case throws here.
                stream.CopyTo(memory);
                return memory.ToArray();
            }
        }
    }
}
