/*
 * Appends timestamped lines to a log file under the common application data folder, letting only
 * one writer in at a time through a lock. Also reads a title value from a key=value settings file.
 */
using System;
using System.Text;

public static class SystemLogger
{
    /// <summary>
    /// When non-empty, this path replaces the default log path built in Log.
    /// </summary>
    private static string logFile;

    private static readonly object locker = new object();

    private static string CommonApplicationDir = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData) + "\\TrustReader";

    /// <summary>
    /// Joins the caller's text, the exception message and its stack trace on a new line, then
    /// writes them as one entry.
    /// </summary>
    public static void Log(string str, Exception ex)
    {
        StringBuilder sb = new StringBuilder();
        sb.Append(str);
        sb.Append(":");
        sb.Append(ex.Message);
        sb.Append("\r\n");
        sb.Append(ex.StackTrace);
        Log(sb.ToString());
    }

    public static void Log(String msg)
    {
        String logfile = CommonApplicationDir + "\\WordConvert_log.log";
        logfile = String.IsNullOrEmpty(logFile) ? logfile : logFile;

        // Any failure while opening or writing the file is swallowed, so logging never throws to
        // the caller.
        try
        {
            lock(locker)
            {
                System.IO.FileInfo fi;
                System.IO.FileStream fs;
                System.IO.StreamWriter sw;

                long size = 0;
                if (System.IO.File.Exists(logfile))
                {
                    fi = new System.IO.FileInfo(logfile);
                    // Size is counted in whole kilobytes; a file of 1,049,600 bytes gives 1025, so
                    // it is recreated below instead of appended to.
                    size = fi.Length / 1024;
                }

                fs = null;
                if (size > 1024)
                {
                    fs = new System.IO.FileStream(logfile, System.IO.FileMode.Create, System.IO.FileAccess.Write);
                }
                else
                {
                    fs = new System.IO.FileStream(logfile, System.IO.FileMode.Append, System.IO.FileAccess.Write);
                }

                sw = new System.IO.StreamWriter(fs);

                msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss:fff") + "  " + msg;
                sw.Write(msg);
                sw.Write("\r\n");

                sw.Close();
            }
        }
        catch
        {

        }
    }


    /// <summary>
    /// Returns the value from the first line whose text before the first '=' equals name exactly,
    /// with no trimming; for "title=A=B" the result is "A=B". A missing file, no matching line or a
    /// read error gives an empty string.
    /// </summary>
    static string ReadIniFile(string iniFile, string name)
    {
        string returnStr = "";

        if (System.IO.File.Exists(iniFile) == false)
        {
            return "";
        }

        System.IO.StreamReader reader = new System.IO.StreamReader(iniFile, Encoding.Default);
        try
        {
            string line;
            while ((line = reader.ReadLine()) != null)
            {
                int idx = line.IndexOf("=");
                if (idx >= 0)
                {
                    string key = line.Substring(0, idx);
                    string val = line.Substring(idx + 1, line.Length - idx - 1);
                    if (key == name)
                    {
                        returnStr = val;
                        break;
                    }
                }
            }
            reader.Close();

        }
        catch (Exception)
        {
            returnStr = "";
            reader.Close();
        }

        return returnStr;
    }

    public static string GetAppTitle()
    {
        try
        {
            string iniFile = @"C:\Program Files (x86)\TrustReader\TrustStamp.ini";
            return ReadIniFile(iniFile, "title");
        }
        catch
        {
            return "";
        }
    }
}
