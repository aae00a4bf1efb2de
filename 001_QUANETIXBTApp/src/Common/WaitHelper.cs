using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// A "please wait" box over the program's windows. Show opens it (or changes its text),
    /// SetTip changes the text, Close closes it when it is open; each may be called from any
    /// thread and runs on the thread of the program's first window.
    /// </summary>
    public static class WaitHelper
    {
        private static Form _form;

        public static void Show(string text) => OnUiThread(() =>
        {
            if (_form == null)
            {
                _form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(320, 80), TopMost = true, ShowInTaskbar = false, BackColor = StyleHelper.FormTitleColor };
                _form.Controls.Add(new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font("微软雅黑", 11F) });
                _form.Show();
            }
            SetText(text);
        });

        public static void SetTip(string text) => OnUiThread(() => SetText(text));

        public static void Close() => OnUiThread(() =>
        {
            _form?.Close();
            _form = null;
        });

        private static void SetText(string text)
        {
            if (_form == null)
                return;
            _form.Controls[0].Text = text;
            _form.Refresh();
        }

        private static void OnUiThread(Action action)
        {
            Form main = Application.OpenForms.Count > 0 ? Application.OpenForms[0] : null;
            if (main != null && main.InvokeRequired)
                main.Invoke(action);
            else
                action();
        }
    }
}
