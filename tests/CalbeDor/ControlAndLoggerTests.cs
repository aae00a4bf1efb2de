/*
 * Tests of a user-type list control, a USB notification call and the static logger. The list test
 * adds three names, checks that the rows stack downward, and checks that the selected user type
 * follows row positions as items are selected and deleted. The logger test shares static state
 * with other code: the log path, the debug switch and the process's current directory. For that
 * reason its collection turns off parallel runs, and each change is undone in a finally block or
 * straight after use. It also covers writing and reading INI files and reading the window title
 * from config/ToolConfig.xml.
 */
extern alias CalbeDorLib;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using CalbeDorLib::CalbeDor;
using Xunit;
using Logger = CalbeDorLib::SystemLogger;

namespace BTApps.Tests.CalbeDor
{
    /// <summary>
    /// SystemLoggerTests joins this collection by name, and DisableParallelization stops other test
    /// classes from running while the static log path points at a temporary file.
    /// </summary>
    [CollectionDefinition("CalbeDor logger", DisableParallelization = true)]
    public class LoggerCollection { }

    public class UserItemListTests
    {
        [Fact]
        public void UserItemList_LaysOutDeletesAndSelectsRows()
        {
            using (var list = new UserItemList())
            {
                list.AddItems(new List<string> { "个人", "单位", "法人" });
                // Rows are placed by index, so items 0, 1 and 2 land at Y = 0, 25 and 50, which
                // makes each row 25 high.
                Assert.Equal(new[] { 0, 25, 50 }, list.Controls.Cast<UserSelectItem>().Select(i => i.Location.Y));
                // With nothing selected the user type reads 0.
                Assert.Equal(0, list.GetUserType());

                list.SetSelectItem("法人");
                // Selecting the third row gives 3, so the type is the 1-based position of the
                // selected row.
                Assert.Equal(3, list.GetUserType());
                // A name that is not in the list is expected to be ignored without an exception.
                list.DeleteItem("nobody");
                list.DeleteItem("单位");
                Assert.Equal(new[] { "个人", "法人" }, list.Controls.Cast<UserSelectItem>().Select(i => i.GetItemName()));
                // Deleting "单位" moves "法人" from third to second place, and the type drops to 2.
                // This shows the type follows the current position rather than the position at
                // selection time.
                Assert.Equal(2, list.GetUserType());
            }
        }

        [Fact]
        public void USBNotification_WithoutUser32_GivesNoHandle()
        {
            // no user32 here: RegisterDeviceNotification can't load, and the catch gives IntPtr.Zero
            Assert.Equal(IntPtr.Zero, USBNotification.EnableNotifications(new IntPtr(1)));
        }
    }

    [Collection("CalbeDor logger")]
    public class SystemLoggerTests
    {
        [Fact]
        public void SystemLogger_WritesLogsAndIniFiles_AndReadsTheTitle()
        {
            string dir = TestFiles.NewDir(), log = Path.Combine(dir, "sdk.log"), ini = Path.Combine(dir, "a.ini");
            Logger.SetLogFilePath(log);
            try
            {
                DateTime before = DateTime.Now;
                // The expected line is a timestamp, three spaces, the message, "; ", a fixed label
                // and then the exception's Message.
                Logger.Log("GetLocalStamp ex", new IOException("key gone"));
                // While the debug switch is off, Debug writes nothing to the log.
                Logger.Debug("hidden");
                Logger.SetDebug(true);
                Logger.Debug("shown");
                // The switch is static, so it is turned off again before the assertions run.
                Logger.SetDebug(false);
                string text = File.ReadAllText(log);
                Assert.Matches(@"^\d{4}-\d\d-\d\d \d\d:\d\d:\d\d   GetLocalStamp ex; 捕获异常信息：key gone", text);
                // The first 19 characters parse as local time. The lower bound allows one second
                // because the stamp has no fraction: a write at 10:00:00.9 is stamped 10:00:00,
                // while before may be 10:00:00.3.
                Assert.InRange(DateTime.ParseExact(text.Substring(0, 19), "yyyy-MM-dd HH:mm:ss", null), before.AddSeconds(-1), DateTime.Now);
                Assert.DoesNotContain("hidden", text);
                Assert.Contains("shown\r\n", text);
            }
            finally
            {
                // Resets the shared static path whatever the assertions above did.
                Logger.SetLogFilePath("");
            }

            // Reading "a" back must give "b=c", so the value keeps its own '='. "d" is written
            // with an empty value.
            Assert.True(Logger.CreateIniFile(ini, "[seal]", new Dictionary<string, string> { { "a", "b=c" }, { "d", "" } }, false));
            Assert.Equal("b=c", Logger.ReadIniFile(ini, "a"));
            Logger.WriteIniFile(ini, "a", "x");
            Logger.WriteIniFile(ini, "e", "y");
            // Rewriting "a" moves it behind "d", and the new key "e" goes last, so the expected
            // key order is d, a, e.
            Assert.Equal(new[] { "d", "a", "e" }, Logger.ReadIniFile(ini).Keys);
            Assert.Equal("x", Logger.ReadIniFile(ini, "a"));
            Logger.WriteIniFile(ini, "d", "z");
            Assert.Equal("z", Logger.ReadIniFile(ini, "d"));
            // A file that does not exist reads as null rather than throwing.
            Assert.Null(Logger.ReadIniFile(Path.Combine(dir, "none.ini")));

            string cwd = Environment.CurrentDirectory;
            Directory.CreateDirectory(Path.Combine(dir, "config"));
            File.WriteAllText(Path.Combine(dir, "config", "ToolConfig.xml"),
                "<ConfigData><TELTEVAN><RemoteUpdateUrl>http://127.0.0.1:18090/update</RemoteUpdateUrl><Title>印章工具</Title></TELTEVAN></ConfigData>");
            try
            {
                // GetAppTitle looks for config/ToolConfig.xml under the current directory. That
                // setting is process-wide, so it is restored in finally.
                Environment.CurrentDirectory = dir;
                Assert.Equal("印章工具", Logger.GetAppTitle());
            }
            finally
            {
                Environment.CurrentDirectory = cwd;
            }
            // Outside the temporary directory the title is expected to be an empty string, not an
            // exception.
            Assert.Equal("", Logger.GetAppTitle());
        }
    }
}
