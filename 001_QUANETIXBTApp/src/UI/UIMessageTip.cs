/*
 * Each public method picks a background colour and hands off to Tip, which builds a borderless
 * form around one label, centres it, shows it without blocking and starts a Windows Forms timer
 * whose first tick disposes the timer and closes the form, so every call makes a window of its
 * own.
 */
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A short message that closes itself after delay milliseconds, centred on parent (else on the
    /// active form, else on the screen); a floating tip stays above other windows.
    /// </summary>
    public static class UIMessageTip
    {
        public static void Show(string text, int delay = 1000, bool floating = true) => Tip(text, Color.FromArgb(80, 160, 255), delay, null, null, floating);

        public static void ShowError(string text, int delay = 1000, bool floating = true) => Tip(text, Color.FromArgb(230, 80, 80), delay, null, null, floating);

        public static void ShowError(string text, int delay, Control parent, Font font, bool floating) => Tip(text, Color.FromArgb(230, 80, 80), delay, parent, font, floating);

        public static void ShowWarning(string text, int delay, Control parent, Font font, bool floating) => Tip(text, Color.FromArgb(220, 155, 40), delay, parent, font, floating);

        private static void Tip(string text, Color color, int delay, Control parent, Font font, bool floating)
        {
            var form = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                ShowInTaskbar = false,
                StartPosition = FormStartPosition.Manual,
                TopMost = floating,
                BackColor = color,
                Padding = new Padding(12)
            };
            var label = new Label { Text = text, AutoSize = true, ForeColor = Color.White, Font = font ?? new Font("微软雅黑", 10F), Location = new Point(12, 12) };
            form.Controls.Add(label);
            // The form is the label's preferred size plus 12 px on each side: a 200 by 20 label
            // gives a 224 by 44 client area.
            form.ClientSize = new Size(label.PreferredWidth + 24, label.PreferredHeight + 24);
            Control anchor = parent ?? Form.ActiveForm;
            var area = anchor != null ? anchor.RectangleToScreen(anchor.ClientRectangle) : Screen.PrimaryScreen.WorkingArea;
            // Centring example: an area 1000 px wide at x 0 and a form 224 px wide give x = 388.
            form.Location = new Point(area.X + (area.Width - form.Width) / 2, area.Y + (area.Height - form.Height) / 2);
            // Timer.Interval rejects a delay below 1 with an exception.
            var timer = new Timer { Interval = delay };
            timer.Tick += (sender, e) =>
            {
                timer.Dispose();
                form.Close();
            };
            form.Show();
            timer.Start();
        }
    }
}
