using System.ComponentModel;

namespace QUANETIX.BT.Framework
{
    /// <summary>
    /// The kinds of sign-in. The files name each kind differently (the sign-in dialog, the
    /// sign-in check, the wizard, the signing forms, the project page), so the names of one kind
    /// share its value: each switch then takes, for a sign-in, the branch that reads that
    /// sign-in's data. The description is what the log and TbFile.xml record.
    /// </summary>
    public enum AuthTpyeEnum
    {
        [Description("无")]
        None = 0,

        // CA锁
        [Description("CA锁")]
        Ahca = 1,
        [Description("CA锁")]
        Ca = Ahca,
        [Description("CA锁")]
        CAPwd = Ahca,
        [Description("CA锁")]
        PdfView = Ahca,
        [Description("CA锁")]
        DDNY_CaSign = Ahca,

        // 安签宝 (axb requests; eqianbao is the signing forms' name of the encryption branch that
        // sits under this value)
        [Description("安签宝")]
        Axb = 2,
        [Description("安签宝")]
        JDCA = Axb,
        [Description("安签宝")]
        JT_OCX_AXB = Axb,
        [Description("安签宝")]
        eqianbao = Axb,

        // e签盾 (eqianbao requests)
        [Description("e签盾")]
        Eqianbao = 3,
        [Description("e签盾")]
        ESign = Eqianbao,
        [Description("e签盾")]
        DDNY_LoginAccount = Eqianbao,
        [Description("e签盾")]
        Zwb = Eqianbao,
        [Description("e签盾")]
        固定值 = Eqianbao,

        // 数信签 (sasd requests)
        [Description("数信签")]
        sasd = 4,
        [Description("数信签")]
        Sasd = sasd,
        [Description("数信签")]
        SASD = sasd,
        [Description("数信签")]
        smack = sasd,
        [Description("数信签")]
        JT_OCX_A_SASD = sasd,

        [Description("安数通")]
        SasdMiniPro = 5,

        // CA互认 (the CAShare client)
        [Description("CA互认")]
        EC_exe = 6,
        [Description("CA互认")]
        JT_OCX_CA_SHARE = EC_exe
    }
}
