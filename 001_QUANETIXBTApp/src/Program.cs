/*
 * Startup for a single-instance WinForms program. Main wires logging, uses a mutex named after the
 * process to stop a second copy, and relaunches itself through "runas" if it is not elevated.
 * Unless the first argument is "0", it then checks for updates. With no update, StartForm shows a
 * loading form and then the main form. With an update and the updater present, the updater runs
 * elevated and is awaited, and then the main form opens without the loading form.
 */
using System;
using System.Windows.Forms;
using System.Threading;
using System.Diagnostics;
using System.IO;
using QUANETIX.BT.App.forms;
using QUANETIX.UI;
using QUANETIX.BT.Framework;
using QUANETIX.BT.Common;
using System.Security.Principal;

namespace QUANETIX.BT.App
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // Subscribed before the first log call, so LogFile.LogInfoEvent raised during startup
            // is handled by LogManager.SaveLog.
            LogFile.LogInfoEvent += LogManager.SaveLog;
            LogManager.Instance.Info("启动1");
            string procName = Process.GetCurrentProcess().ProcessName;
            bool bret;
            // bret is false when a mutex with this name already exists, meaning another copy is
            // running. StartForm runs inside this using block, so the mutex stays held while the
            // forms are open.
            using (Mutex mutex = new Mutex(true, procName, out bret))
            {
                if (!bret)
                {
                    LogManager.Instance.Info("启动2：已经运行");
                    MessageBox.Show("星河e采投标文件制作软件已经在运行中！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }

                //是否是管理员角色
                if (!IsAdministrator())
                {
                    LogManager.Instance.Info("启动3：必须以管理员身份启动");
                    var startInfo = new ProcessStartInfo();
                    startInfo.FileName = Application.ExecutablePath;
                    startInfo.Verb = "runas"; // 指示以管理员身份运行
                    // Only the first argument is forwarded, quoted so that a path with spaces
                    // stays one argument.
                    if (args.Length > 0)
                    {
                        startInfo.Arguments = "\"" + args[0] + "\"";
                    }
                    try
                    {
                        // The "runas" verb raises the elevation prompt. Declining it surfaces as a
                        // Win32Exception. This unelevated instance exits on every path afterwards.
                        Process.Start(startInfo);
                    }
                    catch (System.ComponentModel.Win32Exception ex)
                    {
                        LogManager.Instance.Info(string.Format("启动31：用户取消了以管理员身份运行的请求：{0}", ex));
                        MessageBox.Show("请以管理员身份运行！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    }
                    catch (Exception ex)
                    {
                        LogManager.Instance.Info(string.Format("启动32：以管理员身份启动程序时发生未知错误：{0}", ex));
                        MessageBox.Show("请以管理员身份运行！", "提示", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                        // 处理其他异常
                    }
                    Application.Exit();
                    return;
                }
                LogManager.Instance.Info("启动4：检测更新");
                // An argument of "0" skips the update check. No argument, or any other value, runs
                // it.
                if (args.Length == 0 || args[0].Trim() != "0")
                {
                    // A false result means no update, so the loading form is shown and Main
                    // returns.
                    if (!CommonBusiness.IsUpdate(false))
                    {
                        LogManager.Instance.Info("启动5：主程序启动");
                        StartForm(true);
                        return;
                    }
                    else
                    {
                        //检测到有更新
                        //调用更新程序
                        var path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory + "autoUpdate", "QUANETIX.BT.AutoUpdate.exe");
                        if (File.Exists(path))
                        {
                            LogManager.Instance.Info("启动6：启动升级程序");
                            var startInfo = new ProcessStartInfo()
                            {
                                FileName = path,
                                Verb = "runas", // 指示以管理员身份运行
                                Arguments = "QUANETIX.BT.App 0"
                            };
                            var process = Process.Start(startInfo);
                            // Process.Start can return null. When it does not, startup blocks here
                            // until the updater exits.
                            if (process != null)
                                process.WaitForExit();
                        }
                    }
                }
                // Reached when "0" was passed, after the updater finishes, or when the updater
                // file is missing.
                LogManager.Instance.Info("启动7：主程序启动");
                StartForm(false);
            }
        }

        static void StartForm(bool showLoading)
        {
            // Must be set before any form is created, so UI-thread exceptions go to
            // Application_ThreadException instead of ending the process.
            Application.SetUnhandledExceptionMode(UnhandledExceptionMode.CatchException);
            Application.ThreadException += Application_ThreadException;
            AppDomain.CurrentDomain.UnhandledException += new UnhandledExceptionEventHandler(CurrentDomain_UnhandledException);

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            if (showLoading)
            {
                LogManager.Instance.Info("启动8：Loading启动");
                // Run blocks until the loading form closes. The main form then gets a second
                // message loop on the same thread.
                Application.Run(new LoadingForm());
            }
            LogManager.Instance.Info("启动9：主程序启动");
            Application.Run(new MainFrm());
        }

        /// <summary>
        /// 判断当前应用程序是否具有管理员权限
        /// </summary>
        /// <returns></returns>
        static bool IsAdministrator()
        {
            var identity = WindowsIdentity.GetCurrent();  // 获取当前用户
            var principal = new WindowsPrincipal(identity); // 检查Administrators权限
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        /// <summary>
        /// 非UI线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Returns early when there is no exception object to report.
            if (e == null || e.ExceptionObject == null)
            {
                return;
            }
            Exception er = e.ExceptionObject as Exception;
            MessageBox.Show(DateTime.Now.ToString() + "发生未处理异常:" + er.Message + "\r\n" + "源信息：" + er.Source + "\r\n" + "堆栈信息：" + er.StackTrace
            + "\r\n调用目标：" + er.TargetSite.ToString());
        }
        /// <summary>
        /// UI线程异常
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            // Only the message is shown, and the caught UI exception lets the program keep
            // running.
            MessageBox.Show("线程异常:" + e.Exception.Message);
        }
    }
}
