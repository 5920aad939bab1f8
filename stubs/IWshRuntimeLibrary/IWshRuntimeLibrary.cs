// Stand-in for the Windows Script Host object model (IWshRuntimeLibrary), which no registry
// serves here. Save writes the shortcut file at its path, naming its target and working folder.
using System.IO;

namespace IWshRuntimeLibrary
{
    public interface IWshShortcut
    {
        string FullName { get; }
        string TargetPath { get; set; }
        string WorkingDirectory { get; set; }
        void Save();
    }

    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new WshShortcut(pathLink);
        }

        private class WshShortcut : IWshShortcut
        {
            public WshShortcut(string fullName)
            {
                FullName = fullName;
            }

            public string FullName { get; }
            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllText(FullName, "[InternetShortcut]\r\nURL=file:///" + TargetPath + "\r\nWorkingDirectory=" + WorkingDirectory + "\r\n");
            }
        }
    }
}
