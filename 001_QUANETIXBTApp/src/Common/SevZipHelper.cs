using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// 7-Zip archives, handled by the 7-Zip program (7zz, Debian's 7zip package). The paths it is
    /// given use this system's separator: a backslash that Mono maps (MONO_IOMAP) is one too.
    /// </summary>
    public static class SevZipHelper
    {
        /// <summary>Extracts the archive into outDir with the password ("" for none); false when 7-Zip fails.</summary>
        public static bool Un7Z(string archivePath, string outDir, string password = "")
        {
            return Run($"x -y -p\"{password}\" -o\"{Native(outDir)}\" \"{Native(archivePath)}\"");
        }

        /// <summary>
        /// Packs the files (a folder goes in with what it holds) into a new archive at
        /// archivePath, of the kind its extension names (7z for any other), replacing the file
        /// there only once the archive is made; false when 7-Zip fails.
        /// </summary>
        public static bool Zip7zFiles(List<string> files, string archivePath)
        {
            string made = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(Native(archivePath))), Guid.NewGuid().ToString("N") + Path.GetExtension(archivePath));
            if (!Run($"a -y \"{made}\" " + string.Join(" ", files.Select(f => $"\"{Path.GetFullPath(Native(f))}\""))))
            {
                File.Delete(made);
                return false;
            }
            File.Delete(archivePath);
            File.Move(made, archivePath);
            return true;
        }

        private static string Native(string path) => path.Replace('\\', Path.DirectorySeparatorChar);

        private static bool Run(string arguments)
        {
            var info = new ProcessStartInfo("7zz", arguments) { UseShellExecute = false, CreateNoWindow = true, RedirectStandardOutput = true };
            using (var process = Process.Start(info))
            {
                process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode == 0;
            }
        }
    }
}
