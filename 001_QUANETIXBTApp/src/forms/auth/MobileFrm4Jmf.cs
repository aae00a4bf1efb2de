using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.mobileAuth.request;
using QUANETIX.BT.Common.mobileAuth.response;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms.auth
{
    /// <summary>
    /// The branches of AhCaService.EncryptFiles in which a phone protects the bid's key, by the
    /// names there: Axb reads the e签盾 sign-in, Zwb the 安签宝 one, Sasd the 数信签 one.
    /// </summary>
    public enum MobileType
    {
        Axb,
        Zwb,
        Sasd
    }

    /// <summary>
    /// The dialog in which the phone protects the bid's key (AhCaService.EncryptFiles): the data to
    /// protect goes to the phone service of the sign-in, whose QR code the dialog shows; once the
    /// phone has scanned it and confirmed, the cipher text and the phone's encryption certificate
    /// come back, IsOK is set and the dialog closes. Closed before that, IsOK stays false.
    /// </summary>
    public class MobileFrm4Jmf : UIForm
    {
        private readonly PictureBox picQrCode = new PictureBox { Size = new Size(200, 200), SizeMode = PictureBoxSizeMode.Zoom, Location = new Point(110, 45) };
        private readonly UILabel lblScanMode = new UILabel { Dock = DockStyle.Bottom, Height = 40, TextAlign = ContentAlignment.MiddleCenter, Font = new Font("微软雅黑", 10F) };
        private readonly Timer timer = new Timer { Interval = 1000 };
        private string taskId;

        public MobileFrm4Jmf(MobileType type)
        {
            Type = type;
            Text = "手机扫码加密";
            MaximizeBox = false;
            MinimizeBox = false;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(420, 300);
            BackColor = Color.White;
            Controls.Add(picQrCode);
            Controls.Add(lblScanMode);
            timer.Tick += (s, e) => Poll();
        }

        public MobileType Type { get; }
        public bool IsOK { get; private set; }

        public List<string> ToEncryptStr { get; set; }
        public List<string> EncryptStr { get; private set; } = new List<string>();
        public string SrcData4Axb { get; set; }
        public string EncData4Axb { get; private set; }
        public string EncCert4Axb { get; private set; }
        public string EncryptStr4Sasd { get; set; }
        public string Ciphertext4Sasd { get; private set; }
        public string EncCert4Sasd { get; private set; }

        /// <summary>The App.config key of the phone service of the sign-in the branch reads.</summary>
        private string Service => Type == MobileType.Axb ? "EqianbaoUrl" : Type == MobileType.Zwb ? "AxbUrl" : "SasdUrl";

        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            List<string> data = Type == MobileType.Axb ? ToEncryptStr : new List<string> { Type == MobileType.Zwb ? SrcData4Axb : EncryptStr4Sasd };
            try
            {
                CreateEncryptTaskResponse created = new CreateEncryptTask(Service, data).Build().Execute();
                if (!created.success)
                    throw new Exception(created.message);
                taskId = created.result.id;
                picQrCode.Image = Util.SaveDataUriAsImageFile(created.result.image);
                lblScanMode.Text = created.result.scanMode;
                timer.Start();
            }
            catch (Exception ex)
            {
                UIMessageDialog.ShowInfoDialog(this, ex.Message, Style);
                Close();
            }
        }

        private void Poll()
        {
            try
            {
                QueryEncryptTaskResponse answer = new QueryEncryptTask(Service, taskId).Build().Execute();
                if (!answer.success)
                    return;
                timer.Stop();
                EncryptStr = answer.result.cipher;
                EncData4Axb = Ciphertext4Sasd = answer.result.cipher.FirstOrDefault();
                EncCert4Axb = EncCert4Sasd = answer.result.encCert;
                IsOK = true;
            }
            catch (Exception ex)
            {
                timer.Stop();
                UIMessageDialog.ShowInfoDialog(this, ex.Message, Style);
            }
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                timer.Dispose();
            base.Dispose(disposing);
        }
    }
}
