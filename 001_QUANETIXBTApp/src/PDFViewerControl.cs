using System.Windows.Forms;
using PdfiumViewer;

namespace QUANETIX.BT.App
{
    /// <summary>
    /// A PDF viewer (PdfiumViewer) on a local file, fitted to its width. CurPage is the 1-based page
    /// shown, and may be set before a file is opened; DocumentDispose releases the file.
    /// </summary>
    public class PDFViewerControl : UserControl
    {
        public PdfViewer pdfViewer;
        private int curPage = 1;

        public PDFViewerControl()
        {
            pdfViewer = new PdfViewer { Dock = DockStyle.Fill, ZoomMode = PdfViewerZoomMode.FitWidth };
            Controls.Add(pdfViewer);
        }

        public int CurPage
        {
            get => pdfViewer.Document == null ? curPage : pdfViewer.Renderer.Page + 1;
            set
            {
                curPage = value;
                if (pdfViewer.Document != null)
                    pdfViewer.Renderer.Page = value - 1;
            }
        }

        public void OpenLocalFile(string path)
        {
            DocumentDispose();
            pdfViewer.Document = PdfDocument.Load(this, path);
            pdfViewer.Renderer.Page = curPage - 1;
        }

        /// <summary>Closes the file shown, if any.</summary>
        public void DocumentDispose()
        {
            pdfViewer.Document?.Dispose();
            pdfViewer.Document = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                DocumentDispose();
            base.Dispose(disposing);
        }
    }
}
