using System.ComponentModel;

namespace QUANETIX.BT.Framework
{
    /// <summary>
    /// The kinds of sign-in. The description is what the log and TbFile.xml record.
    /// </summary>
    public enum AuthTpyeEnum
    {
        [Description("无")]
        None = 0,

        // CA锁
        [Description("CA锁")]
        Ahca = 1,

        // 安签宝 (axb requests; eqianbao is the e签盾 signing form's name for EncryptFiles'
        // branch under this value, which encrypts with the e签盾 login)
        [Description("安签宝")]
        Axb = 2,
        [Description("安签宝")]
        eqianbao = Axb,

        // e签盾 (eqianbao requests; Zwb is the 安签宝 signing form's name for EncryptFiles' branch
        // under this value, which encrypts with the 安签宝 login)
        [Description("e签盾")]
        Eqianbao = 3,
        [Description("e签盾")]
        Zwb = Eqianbao,

        // 数信签 (sasd requests)
        [Description("数信签")]
        Sasd = 4,

        [Description("安数通")]
        SasdMiniPro = 5,

        // CA互认 (the CAShare client)
        [Description("CA互认")]
        EC_exe = 6
    }
}
