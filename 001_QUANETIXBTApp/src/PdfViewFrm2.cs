/*
 * Shows the PDF whose path the constructor receives in a viewer that fills the form. The file
 * opens only when the form loads, and the zoom is then set to 1.2.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using Newtonsoft.Json;
using PdfiumViewer;
using System;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public partial class PdfViewFrm2 : UIForm
    {
        private readonly string pdfPath;
        public PdfViewFrm2(string pdfPath)
        {
            InitializeComponent();
            RectColor = StyleHelper.FormTitleColor;
            this.pdfPath = pdfPath;
        }

        private void PdfViewFrm2_Load(object sender, EventArgs e)
        {
            pdfViewerControl1.OpenLocalFile(pdfPath);
            pdfViewerControl1.pdfViewer.Renderer.Zoom = 1.2;
        }

    }
}
