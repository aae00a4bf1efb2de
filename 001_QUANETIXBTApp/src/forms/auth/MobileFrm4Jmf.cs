using System.Collections.Generic;
using System.Drawing;
using System.Windows.Forms;
using QUANETIX.UI;

namespace QUANETIX.BT.App.forms.auth
{
    /// <summary>The phone kinds that protect a bid's key: 安签宝 (Axb), e签盾 (Zwb), 数信签 (Sasd).</summary>
    public enum MobileType
    {
        Axb,
        Zwb,
        Sasd
    }

    /// <summary>
    /// The dialog in which the phone protects the bid's key (AhCaService.EncryptFiles): the data
    /// to protect goes in, the cipher text (and the phone's encryption certificate) comes out.
    /// The phone services' encryption calls are not part of the sign-in: until they are, the
    /// dialog tells so and closes without a result (IsOK false, as when the user cancels).
    /// </summary>
    public class MobileFrm4Jmf : UIForm
    {
        public MobileFrm4Jmf(MobileType type)
        {
            Type = type;
            Text = "手机扫码加密";
            MaximizeBox = false;
            MinimizeBox = false;
            ClientSize = new Size(420, 160);
            Controls.Add(new UILabel { Text = "当前手机方式暂不支持加密投标文件，请使用CA锁。", Dock = DockStyle.Fill, TextAlign = ContentAlignment.MiddleCenter });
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
    }
}
