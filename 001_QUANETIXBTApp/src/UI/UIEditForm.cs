using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.UI
{
    /// <summary>
    /// A dialog with an OK / Cancel panel (pnlBtm) at its bottom. OK closes it with IsOK set once
    /// CheckData passes; Cancel closes it with IsOK false.
    /// </summary>
    public class UIEditForm : UIForm
    {
        protected UIPanel pnlBtm;
        private readonly UIButton btnOK;
        private readonly UIButton btnCancel;

        public UIEditForm()
        {
            pnlBtm = new UIPanel { Dock = DockStyle.Bottom, Size = new Size(ClientSize.Width, 55), RectSides = ToolStripStatusLabelBorderSides.Top };
            btnOK = new UIButton { Text = "确定", Size = new Size(100, 35), Location = new Point(pnlBtm.Width - 230, 10), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnCancel = new UIButton { Text = "取消", Size = new Size(100, 35), Location = new Point(pnlBtm.Width - 115, 10), Anchor = AnchorStyles.Top | AnchorStyles.Right };
            btnOK.Click += btnOK_Click;
            btnCancel.Click += btnCancel_Click;
            pnlBtm.Controls.Add(btnOK);
            pnlBtm.Controls.Add(btnCancel);
            Controls.Add(pnlBtm);
        }

        public bool IsOK { get; private set; }

        /// <summary>Checks the entries before OK closes the dialog; false keeps it open.</summary>
        protected virtual bool CheckData()
        {
            return true;
        }

        protected void btnOK_Click(object sender, EventArgs e)
        {
            if (!CheckData())
                return;
            IsOK = true;
            DialogResult = DialogResult.OK;
            Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            IsOK = false;
            DialogResult = DialogResult.Cancel;
            Close();
        }
    }

    /// <summary>A password dialog: the subclass's CheckData stores the entry in password; keys reach the form first.</summary>
    public class PasswordControl : UIEditForm
    {
        public string password = string.Empty;

        public PasswordControl()
        {
            KeyPreview = true;
        }
    }
}
