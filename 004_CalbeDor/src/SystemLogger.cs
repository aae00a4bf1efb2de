/*
 * A static logger that appends timestamped lines to a text file, plus helpers for key=value INI
 * files, whole-file text reads and writes, and reading a title from an XML config. The default
 * path is Logs/SDKLog.txt, relative to the working directory, unless SetLogFilePath chose another.
 * The Log overloads that take a level, a caller or an exception build a "#[caller]#message" text
 * and funnel into Log(String). Log(String) and Debug write under one shared lock. Most file
 * operations swallow their exceptions, so a failed write, such as one into a missing Logs
 * directory, is lost without notice.
 */
using System;
using System.Diagnostics;
using System.Text;
using System.IO;
using System.Security.Principal;
using System.Security.AccessControl;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Xml;

public static class SystemLogger
{
    /// <summary>
    /// 日志等级枚举
    /// </summary>
    public enum LogLevel
    {
        /// <summary>
        /// 提示信息
        /// </summary>
        INFO,
        /// <summary>
        /// 调试信息
        /// </summary>
        DEBUG,
        /// <summary>
        /// 警告信息
        /// </summary>
        WARNING,
        /// <summary>
        /// 错误信息
        /// </summary>
        ERROR
    }
    /// <summary>
    /// 日志文件路径
    /// </summary>
    private static String logFile = "";
    /// <summary>
    /// Shared by Log(String) and Debug, so that within this process the size check and the write of
    /// one entry are not interleaved with another. LogInfo and the file helpers do not take it.
    /// </summary>
    private static readonly object locker = new object();
    /// <summary>
    /// Gate for Debug and DebugLog. It starts false and changes only through SetDebug.
    /// </summary>
    private static bool bDebug = false;

    /// <summary>
    /// 不带调用堆栈报告，写Debug等级的日志
    /// </summary>
    public static void Log(LogLevel level, String message)
    {
        try
        {
            // The level is not written anywhere. Every entry gets this fixed tag before the
            // message, so the caller overloads produce two tags in a row.
            SystemLogger.Log("#[BrightPaperBS: SystemFunction.UserLog.Log(LogLevel level, string message)]#" + message);
        }
        catch (Exception e)
        {
            // The fallback goes through Log(String, Exception), which writes to the same file.
            SystemLogger.Log("#[BrightPaperBS: SystemFunction.UserLog.Log(LogLevel level, string message)]#捕获异常错误", e);
        }
    }

    /// <summary>
    /// 调用者追踪带调用堆栈报告写Debug等级的日志
    /// </summary>
    public static void Log(Type caller, LogLevel level, String message)
    {
        Log(caller, level, message, null);
    }

    public static void Log(Type caller, LogLevel level, String message, Exception e)
    {
        if (e != null)
        {
            // The exception text and stack trace are appended to the caller's message, separated
            // by "; ".
            message += "; 捕获异常信息：" + e.Message + "; 调用堆栈：" + e.StackTrace;
        }
        // Caller CalbeDor.Foo with message "x" gives "#[CalbeDor: Foo]#x". A null Namespace
        // concatenates as empty.
        Log(level, "#[" + caller.Namespace + ": " + caller.Name + "]#" + message);
    }

    /// <summary>
    /// 调用者追踪不带调用堆栈报告写Debug等级的日志
    /// </summary>
    public static void Log(string caller, LogLevel level, String message)
    {
        Log(level, "#[" + caller + "]#" + message);
    }

    public static void Log(string caller, LogLevel level, Exception e)
    {
        string message = "";
        if (e != null)
        {
            // When e is null, only the caller tag is logged, with an empty message.
            message += "; 捕获异常信息：" + e.Message + "; 调用堆栈：" + e.StackTrace + "; 调用堆栈：";
        }
        Log(level, "#[" + caller + "]#" + message);
    }
    public static void LogInfo(string msg)
    {
        try
        {
            // Uses the default path regardless of SetLogFilePath, and writes without a timestamp,
            // the lock or the size check.
            string logFile = "Logs/SDKLog.txt";

            FileStream fs = new FileStream(logFile, System.IO.FileMode.Append, FileAccess.Write);
            StreamWriter steam = new StreamWriter(fs);
            steam.Write(msg);
            steam.Write("\r\n");
            steam.Close();
        }
        catch
        { }
    }
    /// <summary>
    /// 指定日志文件路径
    /// </summary>
    /// <param name="filePath"></param>
    public static void SetLogFilePath(string filePath)
    {
        // A null or empty path falls back to the default, because Log and Debug test it with
        // IsNullOrEmpty.
        logFile = filePath;
    }
    /// <summary>
    /// 写日志文件
    /// </summary>
    /// <param name="msg"></param>
    public static void Log(String msg)
    {
        string logfile = @"Logs/SDKLog.txt";
        // The local "logfile" starts as the default, and the static "logFile" overrides it when
        // set. The names differ only in case.
        logfile = string.IsNullOrEmpty(logFile) ? logfile : logFile;
        long size;
        try
        {
            lock (locker)
            {
                size = 0;
                if (File.Exists(logfile))
                {
                    FileInfo file = new FileInfo(logfile);
                    // Integer division gives whole kilobytes: 1,049,599 bytes is 1024 KB and
                    // 1,049,600 bytes is 1025 KB.
                    size = file.Length / 1024;
                }
                FileStream fs = null;
                // Past 1024 KB the file is truncated with FileMode.Create and this entry starts it
                // afresh. Older entries are discarded, not rotated. At exactly 1024 KB it still
                // appends.
                if (size > 1024L)
                {
                    fs = new FileStream(logfile, System.IO.FileMode.Create, FileAccess.Write);
                }
                else
                {
                    fs = new FileStream(logfile, System.IO.FileMode.Append, FileAccess.Write);
                }
                StreamWriter sw = new StreamWriter(fs);
                // Local time in 24-hour form, followed by three spaces before the text.
                msg = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "   " + msg;
                sw.Write(msg);
                sw.Write("\r\n");
                // Closing the writer also closes the underlying FileStream and releases the file.
                sw.Close();
            }
        }
        catch
        {
        }
    }
    public static void SetDebug(bool bUse)
    { 
        bDebug = bUse;
    }
    /// <summary>
    /// 写日志文件
    /// </summary>
    /// <param name="msg"></param>
    public static void DebugLog(String msg)
    {
        Debug(msg);
    }

    /// <summary>
    /// 写日志文件
    /// </summary>
    /// <param name="msg"></param>
    public static void Debug(String msg)
    {
        try
        {
            // Nothing is written until SetDebug(true). Entries have no timestamp and are not
            // counted toward the size rollover.
            if (false == bDebug)
                return;

            string logfile = @"Logs/SDKLog.txt";
            logfile = string.IsNullOrEmpty(logFile) ? logfile : logFile;

            lock (locker)
            {
                FileStream fs = new FileStream(logfile, System.IO.FileMode.Append, FileAccess.Write);
                StreamWriter sw = new StreamWriter(fs);
                sw.Write(msg);
                sw.Write("\r\n");
                sw.Close();
            }
        }
        catch
        {

        }
    }
    public static void SetDefalutLogFile()
    { 
        // Sets the same path Log already falls back to, so the effect matches an unset path.
        SystemLogger.SetLogFilePath(@"Logs/SDKLog.txt");
    }
    /// <summary>
    /// 写日志并截断异常栈
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="ex"></param>
    public static void Log(String str, Exception ex)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(str);
        // ex must not be null: a null ex throws NullReferenceException before anything is logged.
        builder.Append("; 捕获异常信息：" + ex.Message);
        builder.Append("\r\n" + ex.StackTrace);
        SystemLogger.Log(builder.ToString());
    }

    /// <summary>
    /// 写日志并截断异常栈
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="ex"></param>
    public static void Log(String str, LocalException lex)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(str);
        // Uses lex.Error.Issue as the message text, with the stack trace of lex.
        builder.Append("; 捕获异常信息：" + lex.Error.Issue);
        builder.Append("\r\n" + lex.StackTrace);
        SystemLogger.Log(builder.ToString());
    }
    /// <summary>
    /// 写日志并截断异常栈，准确的说出在哪个文件哪一行，仅仅限于TraceAPI使用。
    /// </summary>
    /// <param name="msg"></param>
    /// <param name="ex"></param>
    public static void Log(String str, Exception ex, StackFrame sf)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(str);
        builder.Append("; 捕获异常信息：" + ex.Message);
        builder.Append("\r\n" + sf.GetFileName());
        builder.Append("; 所在行数：" + sf.GetFileLineNumber());
        SystemLogger.Log(builder.ToString());
    }
    #region 临时记录信息到指定文件
    /// <summary>
    /// 实现将字符串数据写入到文件中
    /// </summary>
    /// <param name="file">文件路径</param>
    /// <param name="msg">字符串数据</param>
    public static void WriteDataToString(String file, String msg)
    {
        try
        {
            // FileMode.Create replaces any existing content. Errors, such as a missing directory,
            // are swallowed.
            FileStream fs = new FileStream(file, System.IO.FileMode.Create, FileAccess.Write);
            StreamWriter sw = new StreamWriter(fs);
            sw.Write(msg);
            sw.Close();
        }
        catch
        { }
    }

    /// <summary>
    /// 读取文件中的信息，将信息转化为字符串返回
    /// </summary>
    /// <param name="file"></param>
    /// <returns></returns>
    public static String ReadDataToString(String file)
    {
        try
        {
            FileStream fs = new FileStream(file, System.IO.FileMode.Open, FileAccess.Read);
            StreamReader sr = new StreamReader(fs);
            string res = sr.ReadToEnd();
            sr.Close();
            return res;
        }
        catch
        {
            // null signals any failure, such as a missing file, as distinct from "" for an empty
            // file.
            return null;
        }
    }
    #endregion

    /// <summary>
    /// 读指定ini文件
    /// </summary>
    /// <param name="name"></param>
    /// <param name="iniFile"></param>
    /// <returns></returns>
    public static string ReadIniFile(string iniFile, string name)
    {
        string result = "";
        if (!File.Exists(iniFile))
        {
            // A missing file, a missing key, an empty value and a read error all give "".
            return "";
        }
        StreamReader re = new StreamReader(iniFile, Encoding.Default);
        try
        {
            string line;
            while ((line = re.ReadLine()) != null)
            {
                // Lines split at the first '=': "a=b=c" gives key "a" and value "b=c". Keys are
                // not trimmed, so "Port = 80" has key "Port ". Lines without '=', section headers
                // included, are skipped. All sections share one key space, and the first match
                // wins.
                int pos = line.IndexOf("=");
                if (pos >= 0)
                {
                    string key = line.Substring(0, pos);
                    string value = line.Substring(pos + 1, line.Length - pos- 1);
                    if (key == name)
                    {
                        result = value;
                        break;
                    }
                }
            }
            re.Close();
        }
        catch (Exception e)
        {
            string emsg = e.Message;
            result = "";
            re.Close();
        }
        return result;
    }

    public static Dictionary<string, string> ReadIniFile(string iniFile)
    {
        if (!File.Exists(iniFile))
        {
            // null means the file is missing or could not be read. A file with no key=value lines
            // gives an empty dictionary instead.
            return null;
        }

        StreamReader re = null;
        try
        {
            re = new StreamReader(iniFile, Encoding.Default);
            Dictionary<string, string> content = new Dictionary<string, string>();
            string line;
            while ((line = re.ReadLine()) != null)
            {
                int pos = line.IndexOf("=");
                if (pos >= 0)
                {
                    string key = line.Substring(0, pos);
                    string value = line.Substring(pos + 1, line.Length - pos - 1);
                    // A repeated key throws ArgumentException from Add, and the catch then returns
                    // null for the whole file.
                    content.Add(key, value);
                }
            }

            return content;
        }
        catch
        {
            return null;
        }
        finally
        {
            if (re != null)
            {
                re.Close();
            }
        }
    }

    /// <summary>
    /// 写ini文件，指定文件key--value
    /// </summary>
    /// <param name="fileName"></param>
    /// <param name="title"></param>
    /// <param name="content"></param>
    /// <param name="append"></param>
    /// <returns></returns>
    public static bool CreateIniFile(string fileName, string title, Dictionary<string, string> content, bool append)
    {
        StreamWriter noticeFile = null;
        try
        {
            StringBuilder ni = new StringBuilder();
            // With append true, the title and pairs go after the existing content. The title is
            // written as given, so any brackets come from the caller.
            noticeFile = new StreamWriter(fileName, append, Encoding.Default);
            noticeFile.WriteLine(title);
            foreach(KeyValuePair<string,string> cont in content)
            {
                ni.Append(cont.Key);
                ni.Append("=");
                ni.Append(cont.Value);
                ni.Append("\r\n");
            }

            noticeFile.Write(ni.ToString());

            return true;
        }
        catch(Exception e)
        {
            // Failures are logged through Log(String, Exception) and reported as false. The
            // finally still closes the writer.
            Log("StringUtil.CreateIniFile", e);
            return false;
        }
        finally
        {
            if (noticeFile != null)
            {
                noticeFile.Close();
            }
        }
    }

    /// <summary>
    /// 写ini文件，指定key对应modifyValue。保留原有文件中其他的key、value值，
    /// 如果不存在key，则直接添加到文件末尾
    /// </summary>
    /// <param name="key">要修改的key</param>
    /// <param name="modifyValue">key修改后的值</param>
    /// <param name="iniFile">指定文件</param>
    public static void WriteIniFile(string iniFile, string key, string val)
    {
        if (!File.Exists(iniFile))
        {
            // The file is never created here. Without it, nothing is written.
            return;
        }
        // A missing key is simply appended; an existing one, even with an empty value, is rewritten
        // below.
        string oldValue = ReadIniFile(iniFile, key);
        if (string.IsNullOrEmpty(oldValue) && !Array.Exists(File.ReadAllLines(iniFile, Encoding.Default), l => l.StartsWith(key + "=")))
        {
            StreamWriter writer = new StreamWriter(iniFile, true, Encoding.Default);
            try
            {
                writer.WriteLine(key + "=" + val);
                writer.Flush();
                writer.Close();
            }
            catch (Exception e)
            {
                string emsg = e.Message;
                writer.Close();
            }
        }
        else
        {
            try
            {
                StreamReader re = new StreamReader(iniFile, Encoding.Default);

                re.BaseStream.Seek(0, SeekOrigin.Begin);
                StringBuilder sb = new StringBuilder();
                string line;
                // Rebuilds the file text. Lines without '=' are kept, except empty ones, which are
                // dropped. Every line whose key equals the target is left out, duplicates
                // included.
                while ((line = re.ReadLine()) != null)
                {
                    int pos = line.IndexOf("=");
                    if (pos < 0)
                    {
                        if (!line.Equals(""))
                        {
                            sb.Append(line + "\r\n");
                        }
                        continue;
                    }
                    string locKey = line.Substring(0, pos);
                    string locVal = line.Substring(pos + 1, line.Length - pos -1);
                    if (locKey != key)
                    {
                        sb.Append(line);
                        sb.Append("\r\n");
                        continue;
                    }
                }
                re.Close();
                
                // The reader is closed first, so its handle on the file is released before the
                // file is truncated and rewritten.
                StreamWriter writer = new StreamWriter(iniFile, false, Encoding.Default);
                // The new pair goes at the end, so a rewritten key moves to the last line. For
                // "[s]", "a=1", "b=2", setting a=9 gives "[s]", "b=2", "a=9".
                sb.Append(key + "=" + val);
                writer.WriteLine(sb.ToString());

                writer.Flush();
                writer.Close();
            }
            catch
            { 
            }
        }
    }

    public static string GetAppTitle()
    {
        try
        {
            string pathXml = @"config/ToolConfig.xml";
            // The path is relative to the working directory. A missing or malformed file gives ""
            // through the catch.
            MemoryStream ms = new MemoryStream(File.ReadAllBytes(pathXml));
            XmlDocument xml = new XmlDocument();
            xml.Load(ms);
            // Absolute XPath from the root element. A missing node gives "" rather than null.
            XmlNode node = xml.SelectSingleNode("/ConfigData/TELTEVAN/Title");
            return node == null ? "" : node.InnerText;
        }
        catch
        {
            return "";
        }
    }
}
