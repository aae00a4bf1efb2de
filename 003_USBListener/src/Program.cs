/*
 * Chooses a run mode from the first command-line argument, defaulting to PIPE-USB when none is
 * given. USB registers a hidden MessageForm for device notifications and runs a message loop. PIPE
 * only starts the pipe server, whose foreground thread keeps the process running after Main
 * returns. PIPE-USB does both. Any other argument lets Main return at once.
 */
using System;
using System.Windows.Forms;

namespace USBListener
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            string openType = "";

            if (args.GetLength(0) > 0)
                openType = args[0];
            if (string.IsNullOrEmpty(openType)) openType = "PIPE-USB";

            //监听UKEY变动
            if (openType == "USB")
            {
                MessageForm mf = new MessageForm();
                // Reading mf.Handle creates the window handle that registration needs; the form
                // stays hidden, and Application.Run() with no form delivers its WM_DEVICECHANGE
                // messages.
                USBNotification.EnableNotifications(mf.Handle);
                mf.Visible = false;
                Application.Run();
            }
            //监听管道
            else if (openType == "PIPE")
            {
                NamedPipeServerUtil.StartPipeServer();
            }
            else if (openType == "PIPE-USB")
            {
                //启动pipe监听
                NamedPipeServerUtil.StartPipeServer();
                MessageForm mf = new MessageForm();
                USBNotification.EnableNotifications(mf.Handle); 
                mf.Visible = false;

                Application.Run();
            }
        }
    }

}
