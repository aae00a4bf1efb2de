// Stand-in for the TrustReader ActiveX seal control of 数信签 (its AxHost wrapper
// AxTrustStmapPdfLib.AxTrustStmapPdf), which can't be had here: a control that shows the PDF
// (PdfiumViewer stand-in) under a toolbar: SetStamp readies a seal for the page clicked next,
// MorStamp one for every page, ExitStamp drops the one readied (SealPad.cs). Its seal certificate
// (SM2, made once per run) carries its number in the extension 1.2.86.11.7.3, and signs each seal
// placed, and each seal is stamped into the file opened as it is placed. GetDocSignNumber counts
// the seals, GetSignatureInfo lists them with that certificate (JSON).
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using Newtonsoft.Json;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Signers;
using PdfiumViewer;
using Stubs;

namespace AxTrustStmapPdfLib
{
    public class AxTrustStmapPdf : UserControl, ISupportInitialize
    {
        private const string Holder = "数信签电子印章";
        private static readonly Lazy<(AsymmetricCipherKeyPair key, string pem)> identity = new Lazy<(AsymmetricCipherKeyPair, string)>(MakeIdentity);
        private readonly ToolStrip toolBar = new ToolStrip();
        private readonly SealPad pad;

        public AxTrustStmapPdf()
        {
            var viewer = new PdfViewer { Dock = DockStyle.Fill, ZoomMode = PdfViewerZoomMode.FitWidth };
            pad = new SealPad(viewer);
            pad.Placed += seal =>
            {
                Sign(seal);
                pad.SaveTo(pad.File);
            };
            toolBar.Items.Add(new ToolStripButton("盖章", null, (s, e) => Ready(false)) { Name = "SetStamp" });
            toolBar.Items.Add(new ToolStripButton("多页盖章", null, (s, e) => Ready(true)) { Name = "MorStamp" });
            toolBar.Items.Add(new ToolStripButton("退出盖章", null, (s, e) => ExitStamp()) { Name = "ExitStamp" });
            Controls.Add(viewer);
            Controls.Add(toolBar);
        }

        /// <summary>The ActiveX's saved state: none is needed.</summary>
        public AxHost.State OcxState { get; set; }

        /// <summary>Shows (1) or hides (0) the toolbar buttons named, "-" between the names.</summary>
        public void ShowToolbarBtn(string names, int show)
        {
            foreach (ToolStripItem item in toolBar.Items)
                if (names.Split('-').Contains(item.Name))
                    item.Visible = show != 0;
        }

        /// <summary>0 when the file opened, -1 when it could not be read.</summary>
        public int OpenFileEx(string path, int flags) => pad.Open(path) ? 0 : -1;

        public void CloseFile() => pad.Close();

        /// <summary>Leaves stamping: drops the seal readied (from any thread).</summary>
        public int ExitStamp()
        {
            pad.Armed = null;
            return 0;
        }

        public int GetDocSignNumber() => pad.Seals.Count;

        /// <summary>{ResCode: 0, listVerify: [{CertInfo: {RawData: the signing certificate (PEM)}}, ...]}, a seal each.</summary>
        public string GetSignatureInfo(string options) =>
            JsonConvert.SerializeObject(new { ResCode = 0, listVerify = pad.Seals.Select(s => new { SealName = s.Name, CertInfo = new { RawData = s.Certificate } }) });

        private void Ready(bool allPages)
        {
            pad.Armed = new Seal { Owner = Holder, Image = SealImage.Draw(Holder), FirstPage = allPages ? 1 : 0, LastPage = allPages ? pad.PageCount : 0 };
        }

        private static void Sign(Seal seal)
        {
            var signer = new SM2Signer();
            signer.Init(true, identity.Value.key.Private);
            byte[] data = Convert.FromBase64String(seal.Digest);
            signer.BlockUpdate(data, 0, data.Length);
            seal.Signature = Convert.ToBase64String(signer.GenerateSignature());
            seal.Certificate = identity.Value.pem;
        }

        /// <summary>The seal's SM2 key and its certificate (PEM), with a number of its own.</summary>
        private static (AsymmetricCipherKeyPair, string) MakeIdentity()
        {
            var (key, certificate) = SealCertificate.Make("CN=" + Holder, "SXQ" + Guid.NewGuid().ToString("N").Substring(0, 16).ToUpperInvariant());
            return (key, "-----BEGIN CERTIFICATE-----\n" + Convert.ToBase64String(certificate.GetEncoded(), Base64FormattingOptions.InsertLineBreaks) + "\n-----END CERTIFICATE-----\n");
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
