using System;
using System.IO;
using QUANETIX.BT.Framework;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// The program's log. Info, Warn and Error join their parts into one dated line and hand it to
    /// LogFile; SaveLog, hooked to LogFile.LogInfoEvent at start, appends each line to log.txt in
    /// the program's folder; a line that cannot be written is dropped rather than stopping the program.
    /// </summary>
    public class LogManager
    {
        private static readonly object FileLock = new object();

        public static LogManager Instance { get; } = new LogManager();

        public void Info(params string[] parts) => Write("INFO", parts);

        public void Warn(params string[] parts) => Write("WARN", parts);

        public void Error(params string[] parts) => Write("ERROR", parts);

        private static void Write(string level, string[] parts)
        {
            LogFile.WriteLog($"{DateTime.Now:yyyy-MM-dd HH:mm:ss.fff} [{level}] {string.Join(" ", parts)}");
        }

        public static void SaveLog(string line)
        {
            try
            {
                lock (FileLock)
                    File.AppendAllText(Path.Combine(PathHelper.AppDir, "log.txt"), line + Environment.NewLine);
            }
            catch (IOException)
            {
            }
            catch (UnauthorizedAccessException)
            {
            }
        }
    }
}
