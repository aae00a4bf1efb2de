/*
 * A borderless, centred splash that closes itself 1.5 seconds after it is first shown, through a
 * timer that fires once.
 */
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Common;

namespace QUANETIX.BT.App
{
    /// <summary>The splash shown while the program starts; it closes itself after a moment.</summary>
    public class LoadingForm : Form
    {
        private readonly Timer timer = new Timer { Interval = 1500 };

        public LoadingForm()
        {
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            ClientSize = new Size(480, 270);
            BackColor = StyleHelper.FormTitleColor;
            Text = "LoadingForm";
            Controls.Add(new Label
            {
                Text = "星河e采投标文件制作软件\n\n正在启动，请稍候...",
                Dock = DockStyle.Fill,
                TextAlign = ContentAlignment.MiddleCenter,
                ForeColor = Color.White,
                Font = new Font("微软雅黑", 16F)
            });
            timer.Tick += (sender, e) =>
            {
                // Disposing the timer stops it, so the tick runs only once and Close is called
                // only once.
                timer.Dispose();
                Close();
            };
            // Starting the timer here rather than in the constructor counts the 1500 ms from when
            // the splash is on screen.
            Shown += (sender, e) => timer.Start();
        }
    }
}
