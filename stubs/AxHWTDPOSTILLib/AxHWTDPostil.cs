// Stand-in for the HWTDPostil ActiveX seal control of the CA key (its AxHost wrapper
// AxHWTDPOSTILLib.AxHWTDPostil), which can't be had here: a control that shows the PDF (PdfiumViewer
// stand-in) under a toolbar whose 盖章 readies the key's seal, placed by the next click on a page
// (SealPad.cs). The first 盖章 opens the CA key stand-in (AhcaDevice) with the PIN the user gives and
// imports its certificate (NotifyAfterAction lIMPORT; CurrSubjectName is its company); the key then
// signs (SM2) each seal placed. The seals are notes the form walks (GetNextNote, GetValueEx), and
// SaveTo writes the PDF with their images stamped in.
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Text;
using System.Windows.Forms;
using AhcaDevice;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;
using PdfiumViewer;
using Stubs;

namespace AxHWTDPOSTILLib
{
    /// <summary>The control's actions as NotifyAfterAction tells them: lIMPORT, a certificate imported from the key.</summary>
    public enum lActionType
    {
        lIMPORT = 1
    }

    public class _DHWTDPostilEvents_NotifyAfterActionEvent
    {
        public int lActionType;
        public int lType;

        public _DHWTDPostilEvents_NotifyAfterActionEvent(int lActionType, int lType)
        {
            this.lActionType = lActionType;
            this.lType = lType;
        }
    }

    public delegate void _DHWTDPostilEvents_NotifyAfterActionEventHandler(object sender, _DHWTDPostilEvents_NotifyAfterActionEvent e);

    public class AxHWTDPostil : UserControl, ISupportInitialize
    {
        private readonly ToolStrip toolBar = new ToolStrip();
        private readonly SealPad pad;
        private AhcaKey key;

        public AxHWTDPostil()
        {
            var viewer = new PdfViewer { Dock = DockStyle.Fill, ZoomMode = PdfViewerZoomMode.FitWidth };
            pad = new SealPad(viewer);
            pad.Placed += seal => seal.Signature = Convert.ToBase64String(key.Sign(Convert.FromBase64String(seal.Digest)));
            toolBar.Items.Add("盖章", null, (s, e) => Seal());
            Controls.Add(viewer);
            Controls.Add(toolBar);
        }

        /// <summary>The ActiveX's saved state: none is needed.</summary>
        public AxHost.State OcxState { get; set; }
        public int ShowScrollBarButton { get; set; }
        public int ShowDefMenu { get; set; }
        public int ShowView { get; set; }

        public int ShowToolBar
        {
            get => toolBar.Visible ? 1 : 0;
            set => toolBar.Visible = value != 0;
        }

        /// <summary>The company of the certificate imported from the key ("" before).</summary>
        public string CurrSubjectName { get; private set; } = "";

        public event _DHWTDPostilEvents_NotifyAfterActionEventHandler NotifyAfterAction;

        /// <summary>1 when the file opened, 0 when it could not be read.</summary>
        public int LoadFile(string path) => pad.Open(path) ? 1 : 0;

        /// <summary>The key's holder: the owner of the seals placed.</summary>
        public string GetCurrUserID() => CurrSubjectName;

        public string GetNextNote(string userId, int type, string note) => pad.Next(userId, note);

        /// <summary>A note's property: 12 its type ("251", a seal), 38 its state ("2", signed).</summary>
        public string GetValueEx(string note, int type, string s, int n, string s2) => pad.NoteValue(note, type);

        /// <summary>1 when the PDF with the seals is written, 0 when that fails.</summary>
        public int SaveTo(string path, string format, int flags) => pad.SaveTo(path) ? 1 : 0;

        private void Seal()
        {
            if (key == null)
            {
                string pin = AskPin();
                if (pin == null)
                    return;
                AhcaKey opened;
                try
                {
                    opened = AhcaKey.Open();
                }
                catch (IOException)
                {
                    MessageBox.Show(this, "未检测到CA锁，请插入CA锁！", "提示");
                    return;
                }
                if (!opened.Login(pin))
                {
                    MessageBox.Show(this, "CA口令错误！", "提示");
                    return;
                }
                key = opened;
                CurrSubjectName = new X509CertificateParser().ReadCertificate(Encoding.ASCII.GetBytes(key.CertificatePem)).SubjectDN.GetValueList(X509Name.CN)[0];
                NotifyAfterAction?.Invoke(this, new _DHWTDPostilEvents_NotifyAfterActionEvent((int)lActionType.lIMPORT, 0));
            }
            pad.Armed = new Seal { Owner = CurrSubjectName, Image = SealImage.Draw(CurrSubjectName) };
        }

        private string AskPin()
        {
            using (var form = new Form { Text = "CA口令", ClientSize = new Size(260, 90), FormBorderStyle = FormBorderStyle.FixedDialog, StartPosition = FormStartPosition.CenterParent, MinimizeBox = false, MaximizeBox = false })
            {
                var pin = new TextBox { Location = new Point(20, 15), Width = 220, UseSystemPasswordChar = true };
                var ok = new Button { Text = "确定", Location = new Point(160, 50), DialogResult = DialogResult.OK };
                form.Controls.Add(pin);
                form.Controls.Add(ok);
                form.AcceptButton = ok;
                return form.ShowDialog(this) == DialogResult.OK ? pin.Text : null;
            }
        }

        public void BeginInit()
        {
        }

        public void EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                pad.Close();
            base.Dispose(disposing);
        }
    }
}
