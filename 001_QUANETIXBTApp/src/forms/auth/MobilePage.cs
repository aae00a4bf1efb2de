using System;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms.auth
{
    /// <summary>
    /// A phone sign-in page of AuthFrm: the login task's QR code and, under it, how to scan it.
    /// Image and ScanMode may be set from any thread (the page is made on the dialog's thread).
    /// </summary>
    public class MobilePage : UIPage
    {
        private readonly PictureBox picQrCode;
        private readonly UILabel lblScanMode;

        public MobilePage(AuthTpyeEnum type)
        {
            AuthTpye = type;
            BackColor = Color.White;
            picQrCode = new PictureBox { Size = new Size(200, 200), SizeMode = PictureBoxSizeMode.Zoom, Anchor = AnchorStyles.Top, Location = new Point(110, 10) };
            lblScanMode = new UILabel { Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("微软雅黑", 10F) };
            Controls.Add(picQrCode);
            Controls.Add(lblScanMode);
            // made here, on the dialog's thread, so a set from the login task's thread is handed to it
            CreateHandle();
        }

        /// <summary>The sign-in kind the page is for.</summary>
        public AuthTpyeEnum AuthTpye { get; }

        public Image Image
        {
            get => picQrCode.Image;
            set => OnUi(() => picQrCode.Image = value);
        }

        public string ScanMode
        {
            get => lblScanMode.Text;
            set => OnUi(() => lblScanMode.Text = value);
        }

        private void OnUi(Action action)
        {
            if (!InvokeRequired)
                action();
            else if (IsHandleCreated && !IsDisposed) // the dialog may have closed meanwhile (signed in by another kind)
                BeginInvoke(action);
        }
    }
}
