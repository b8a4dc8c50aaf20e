// Stand-in for the main application that the updater serves, which is not part of this project.
// Built with a file version (-p:FileVersion=...), it serves as Amouzesh.exe in the run folder and as
// the server's installer, Release.exe. Started as the downloaded installer (Amouzesh_Update.exe),
// it puts itself in place of Amouzesh.exe, as the real installer would.
using System.IO;
using System.Reflection;

namespace Amouzesh
{
    static class Program
    {
        static void Main()
        {
            string self = Assembly.GetEntryAssembly().Location;
            if (Path.GetFileName(self) == "Amouzesh_Update.exe")
                File.Copy(self, Path.Combine(Path.GetDirectoryName(self), "Amouzesh.exe"), true);
        }
    }
}
