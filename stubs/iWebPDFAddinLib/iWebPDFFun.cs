// Stand-in for the iWebPDF add-in (ProgId KingGrid.iWebPDFFun; a COM add-in that is not to be had
// here): a PDF viewer on the PdfiumViewer stand-in that implements the add-in's interface
// IiWebPDFFun. It opens, shows, pages, zooms and closes a local file; it has no toolbar, menus or
// seals, so the tool calls change nothing and it holds no signatures.
// The program that uses it compiles this file: the interface is an embedded interop type of that
// program (TypeIdentifier), which no other assembly can implement, and Mono has no type
// equivalence between copies of it. Its ProgId lets a host that cannot name the class find it.
using System;
using System.Runtime.InteropServices;
using PdfiumViewer;

namespace iWebPDFAddinLib
{
    [ProgId("KingGrid.iWebPDFFun")]
    public class iWebPDFFun : PdfViewer, IiWebPDFFun
    {
        public iWebPDFFun()
        {
            ZoomMode = PdfViewerZoomMode.FitWidth;
        }

        /// <summary>1 while a file is open.</summary>
        public int isOpen { get; set; }
        public bool ShowMenus { get; set; }
        public bool ShowPostil { get; set; }
        public bool ShowTitle { get; set; }
        public bool ShowTools { get; set; }
        public bool ShowTabBarVisible { get; set; }
        public int ShowDigitalSignature { get; set; }

        /// <summary>Zoom in percent.</summary>
        public int Zoom
        {
            get => (int)Math.Round(Renderer.Zoom * 100);
            set => Renderer.Zoom = value / 100.0;
        }

        /// <summary>The 1-based page shown.</summary>
        public int CurPage
        {
            get => Renderer.Page + 1;
            set => Renderer.Page = value - 1;
        }

        /// <summary>1 when the file opened, 0 when it could not be read.</summary>
        public int WebOpenLocalFile(string sFileName)
        {
            WebClose();
            try
            {
                Document = PdfDocument.Load(this, sFileName);
            }
            catch (Exception)
            {
                return 0;
            }
            return isOpen = 1;
        }

        public int WebClose()
        {
            Document?.Dispose();
            Document = null;
            isOpen = 0;
            return 1;
        }

        public int EnableTools(string sTools, int bEnable) => 1;

        public void AppendTools(string strIndex, string Caption, int lIcon)
        {
        }

        public void EnableUserTools(string strIndex, bool blEnabled)
        {
        }

        /// <summary>The add-in's settings (its app secret) serve its signing only.</summary>
        public bool SetFieldByName(string Name, string Value) => true;

        public int SignatureCount() => 0;

        public string SignatureItem(int nIndex) => string.Empty;

        public int HasPreSignature() => 0;

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                WebClose();
            base.Dispose(disposing);
        }
    }
}
