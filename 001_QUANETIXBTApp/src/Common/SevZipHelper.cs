using System.Diagnostics;

namespace QUANETIX.BT.Common
{
    /// <summary>7-Zip archives, handled by the 7-Zip program (7zz, Debian's 7zip package).</summary>
    public static class SevZipHelper
    {
        /// <summary>Extracts the archive into outDir with the password ("" for none); false when 7-Zip fails.</summary>
        public static bool Un7Z(string archivePath, string outDir, string password = "")
        {
            return Run($"x -y -p\"{password}\" -o\"{outDir}\" \"{archivePath}\"");
        }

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
