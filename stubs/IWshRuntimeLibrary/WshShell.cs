// Stand-in for the Windows Script Host shell object (COM class WshShell), which does not exist
// under Mono. CreateShortcut returns a shortcut whose Save writes a small text file at FullName
// naming the target and the working folder, in place of a Windows .lnk file. Under Mono the
// Startup folder is empty, so FullName is the bare file name and the file lands in the working
// folder.
using System.IO;

namespace IWshRuntimeLibrary
{
    public class WshShell
    {
        public object CreateShortcut(string pathLink)
        {
            return new Shortcut(pathLink);
        }

        private class Shortcut : IWshShortcut
        {
            public Shortcut(string fullName)
            {
                FullName = fullName;
            }

            public string FullName { get; }
            public string TargetPath { get; set; }
            public string WorkingDirectory { get; set; }

            public void Save()
            {
                File.WriteAllText(FullName, $"TargetPath={TargetPath}\nWorkingDirectory={WorkingDirectory}\n");
            }
        }
    }
}
