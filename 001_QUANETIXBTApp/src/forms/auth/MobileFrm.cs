using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Common;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms.auth
{
    /// <summary>
    /// The dialog with the QR code that the phone scans to confirm a task (kind 5: AxbFrm's
    /// signature): the code (a data URI) and how to scan it. The signing threads show and close it:
    /// both run on the thread of the owner and of the dialog.
    /// </summary>
    public class MobileFrm : UIForm
    {
        public MobileFrm(int kind, string image, string scanMode)
        {
            Text = "手机扫码签章";
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(300, 300);
            BackColor = Color.White;
            Controls.Add(new PictureBox { Image = Util.SaveDataUriAsImageFile(image), SizeMode = PictureBoxSizeMode.Zoom, Dock = DockStyle.Fill });
            Controls.Add(new UILabel { Text = scanMode, Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("微软雅黑", 10F) });
        }

        public new DialogResult ShowDialog(IWin32Window owner) =>
            owner is Control control && control.InvokeRequired ? (DialogResult)control.Invoke((Func<DialogResult>)(() => base.ShowDialog(owner))) : base.ShowDialog(owner);

        public new void Close()
        {
            if (!IsHandleCreated) // closed already: a later seal that the phone signs unasked
                return;
            if (InvokeRequired)
                BeginInvoke((Action)base.Close);
            else
                base.Close();
        }
    }
}
