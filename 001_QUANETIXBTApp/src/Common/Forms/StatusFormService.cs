using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.BT.Common.Forms
{
    /// <summary>
    /// A progress window over the program's windows: ShowStatusForm opens it with a maximum, a
    /// description and a value, SetDescription and StepIt (one step on) update it, HideStatusForm
    /// closes it when it is open.
    /// </summary>
    public static class StatusFormService
    {
        private static Form _form;
        private static Label _label;
        private static ProgressBar _bar;

        public static void ShowStatusForm(int maximum, string description, int value)
        {
            HideStatusForm();
            _form = new Form { FormBorderStyle = FormBorderStyle.None, StartPosition = FormStartPosition.CenterScreen, Size = new Size(400, 90), TopMost = true, ShowInTaskbar = false, BackColor = StyleHelper.FormTitleColor };
            _label = new Label { Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter, ForeColor = Color.White, Font = new Font("微软雅黑", 11F), Text = description };
            _bar = new ProgressBar { Dock = DockStyle.Bottom, Height = 24, Maximum = maximum, Value = value, Step = 1 };
            _form.Controls.Add(_label);
            _form.Controls.Add(_bar);
            _form.Show();
            _form.Refresh();
        }

        public static void SetDescription(string text)
        {
            if (_form == null)
                return;
            _label.Text = text;
            _form.Refresh();
        }

        public static void StepIt()
        {
            if (_form == null)
                return;
            _bar.PerformStep();
            _form.Refresh();
        }

        public static void HideStatusForm()
        {
            _form?.Close();
            _form = null;
        }
    }
}
