using System;

namespace QUANETIX.BT.Framework
{
    /// <summary>Where log lines go: each written line is raised as LogInfoEvent for whoever keeps the log.</summary>
    public static class LogFile
    {
        public static event Action<string> LogInfoEvent;

        public static void WriteLog(string line) => LogInfoEvent?.Invoke(line);
    }
}
