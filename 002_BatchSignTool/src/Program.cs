/*
 * Starts the Windows Forms app on an STA thread with visual styles and runs the main window until
 * it closes.
 */
using System;
using System.Windows.Forms;

namespace BatchSignTool
{
    static class Program
    {
        /// <summary>
        /// 应用程序的主入口点。
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new MainForm());
        }
    }
}
