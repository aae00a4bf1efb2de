// Stand-in for the HWThrPostil ActiveX seal control of 安签宝's cloud seals (its AxHost wrapper
// AxHWTHRPOSTILLib.AxHWThrPostil), which can't be had here: a control that shows the PDF (PdfiumViewer
// stand-in) and places seals signed on the phone. Login logs in the holder of the signing
// certificate set (SET_JMJSERVER_GMCERTDATA); a seal set (SET_PRESTORE_SEALDATA, its image in
// BMPDATA) is readied, the next click on a page places it (SealPad.cs), on that page, on a range
// of pages or on all of them (CurrAction), and its data to sign is then GET_AIPSIGN_ORIDATA. The
// signature set back (SET_AIPSIGN_ORIDATA) is kept only when it verifies (SM2) against the
// certificate given with it. The seals are notes the form walks (GetNextNote, GetValueEx), and
// SaveTo writes the PDF with their images stamped in.
using System;
using System.Collections.Generic;
using System.Text;
using System.Windows.Forms;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.X509;
using PdfiumViewer;
using Stubs;

namespace AxHWTHRPOSTILLib
{
    public class _DHWThrPostilEvents_NotifyAfterActionEvent
    {
        public int lActionType;
        public _DHWThrPostilEvents_NotifyAfterActionEvent(int lActionType) { this.lActionType = lActionType; }
    }

    public class _DHWThrPostilEvents_NotifyBeforeActionEvent
    {
        public int lActionType;
        public _DHWThrPostilEvents_NotifyBeforeActionEvent(int lActionType) { this.lActionType = lActionType; }
    }

    public class _DHWThrPostilEvents_NotifyAsyncCallEvent
    {
        public int lCallID;
        public _DHWThrPostilEvents_NotifyAsyncCallEvent(int lCallID) { this.lCallID = lCallID; }
    }

    public delegate void _DHWThrPostilEvents_NotifyAfterActionEventHandler(object sender, _DHWThrPostilEvents_NotifyAfterActionEvent e);
    public delegate void _DHWThrPostilEvents_NotifyBeforeActionEventHandler(object sender, _DHWThrPostilEvents_NotifyBeforeActionEvent e);
    public delegate void _DHWThrPostilEvents_NotifyAsyncCallEventHandler(object sender, _DHWThrPostilEvents_NotifyAsyncCallEvent e);

    public class AxHWThrPostil : UserControl
    {
        private const int Riding = 2568, Pages = 4360, AllPages = 15624;
        private readonly PdfViewer viewer = new PdfViewer { Dock = DockStyle.Fill, ZoomMode = PdfViewerZoomMode.FitWidth };
        private readonly SealPad pad;
        private readonly Dictionary<string, string> values = new Dictionary<string, string>();
        private string user = "";
        private int action;
        /// <summary>The seal placed last, while it waits for its signature.</summary>
        private volatile Seal pending;

        public AxHWThrPostil()
        {
            pad = new SealPad(viewer);
            pad.Placed += seal =>
            {
                pending = seal;
                NotifyAfterAction?.Invoke(this, new _DHWThrPostilEvents_NotifyAfterActionEvent(action));
            };
            Controls.Add(viewer);
        }

        public event _DHWThrPostilEvents_NotifyAfterActionEventHandler NotifyAfterAction;
        public event _DHWThrPostilEvents_NotifyBeforeActionEventHandler NotifyBeforeAction;
        public event _DHWThrPostilEvents_NotifyAsyncCallEventHandler NotifyAsyncCall;

        /// <summary>The page shown (0-based).</summary>
        public int CurrPage => viewer.Renderer.Page;
        public int PageCount => pad.PageCount;

        /// <summary>
        /// How the seal readied goes on: 2568 across the right edges of all pages (骑缝章), 4360 on
        /// the pages SET_MULTISEAL_STARTPAGE to SET_MULTISEAL_ENDPAGE, 15624 on every page; else on
        /// the page clicked.
        /// </summary>
        public int CurrAction
        {
            get => action;
            set
            {
                NotifyBeforeAction?.Invoke(this, new _DHWThrPostilEvents_NotifyBeforeActionEvent(value));
                action = value;
                Seal seal = pad.Armed;
                if (seal == null || (value != Riding && value != Pages && value != AllPages))
                    return;
                seal.Riding = value == Riding;
                seal.FirstPage = value == Pages ? Setting("SET_MULTISEAL_STARTPAGE", 1) : 1;
                seal.LastPage = value == Pages ? Setting("SET_MULTISEAL_ENDPAGE", PageCount) : PageCount;
            }
        }

        /// <summary>1 when the file opened, 0 when it could not be read.</summary>
        public int LoadFile(string path) => pad.Open(path) ? 1 : 0;

        public int IsOpened() => pad.File == null ? 0 : 1;

        /// <summary>Keeps a setting; SET_PRESTORE_SEALDATA ("SEALLIST:{type}-001||{name}||BMPDATA:{w},{h},{image};") readies that seal for the user logged in (0 before Login).</summary>
        public int SetValue(string name, string value)
        {
            values[name] = value;
            if (name != "SET_PRESTORE_SEALDATA")
                return 1;
            if (user == "")
                return 0;
            string[] bmp = value.Substring(value.IndexOf("BMPDATA:") + 8).TrimEnd(';').Split(',');
            pad.Armed = new Seal { Owner = user, Image = Convert.FromBase64String(bmp[2]) };
            return 1;
        }

        /// <summary>Logs in the holder of the signing certificate set (SET_JMJSERVER_GMCERTDATA): 1, or 0 without one.</summary>
        public int Login(string name, int type, int flags, string kind, string pin)
        {
            if (!values.TryGetValue("SET_JMJSERVER_GMCERTDATA", out string cert) || string.IsNullOrEmpty(cert))
                return 0;
            user = Read(cert).SubjectDN.GetValueList(X509Name.CN)[0];
            return 1;
        }

        public string GetCurrUserID() => user;

        public string GetNextNote(string userId, int type, string note) => pad.Next(userId, note);

        /// <summary>GET_AIPSIGN_ORIDATA: the data to sign of the seal placed last ("" while none waits); else a note's property: 12 its type ("251", a seal), 38 its state ("2", signed).</summary>
        public string GetValueEx(string name, int type, string s, int n, string s2) => name == "GET_AIPSIGN_ORIDATA" ? pending?.Digest ?? "" : pad.NoteValue(name, type);

        /// <summary>SET_AIPSIGN_ORIDATA:{certificate}: the signature (Base64) of the seal waiting; 1 when it verifies against that certificate, else 0.</summary>
        public int SetValueEx(string name, int type, int n, string value)
        {
            Seal seal = pending;
            const string key = "SET_AIPSIGN_ORIDATA:";
            if (seal == null || !name.StartsWith(key))
                return 0;
            try
            {
                var signer = new SM2Signer();
                signer.Init(false, Read(name.Substring(key.Length)).GetPublicKey());
                byte[] data = Encoding.UTF8.GetBytes(seal.Digest);
                signer.BlockUpdate(data, 0, data.Length);
                if (!signer.VerifySignature(Convert.FromBase64String(value)))
                    return 0;
            }
            catch (Exception)
            {
                return 0;
            }
            seal.Signature = value;
            seal.Certificate = name.Substring(key.Length);
            pending = null;
            NotifyAsyncCall?.Invoke(this, new _DHWThrPostilEvents_NotifyAsyncCallEvent(type));
            return 1;
        }

        /// <summary>1 when the PDF with the seals is written, 0 when that fails.</summary>
        public int SaveTo(string path, string format, int flags) => pad.SaveTo(path) ? 1 : 0;

        private int Setting(string name, int otherwise) => values.TryGetValue(name, out string value) && int.TryParse(value, out int page) ? page : otherwise;

        private static X509Certificate Read(string certificate) => new X509CertificateParser().ReadCertificate(Convert.FromBase64String(certificate));

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                pad.Close();
            base.Dispose(disposing);
        }
    }
}
