/*
 * Shows a PDF from the app's Resources folder in a viewer that fills the edit form, loading it
 * when the form loads.
 */
using QUANETIX.BT.Common;
using QUANETIX.UI;
using PdfiumViewer;
using System;
using System.ComponentModel;
using System.IO;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public class PdfReaderFrm : UIEditForm
    {
        public PdfiumViewer.PdfViewer pdfViewer;

        private IContainer components = null;

        /// <summary>
        /// 构造函数
        /// </summary>
        public PdfReaderFrm()
        {
            InitializeComponent();
            this.RectColor = StyleHelper.FormTitleColor;
        }

        /// <summary>
        /// If the file is missing, nothing is loaded and nothing is reported.
        /// </summary>
        private void PdfReaderFrm_Load(object sender, EventArgs e)
        {
            this.Text = "项目经理材料导入要求";
            string file = Path.Combine(PathHelper.AppDir, "Resources/pmInfo.pdf");
            if (File.Exists(file))
            {
                pdfViewer.Visible = true;
                // Any previously loaded document is disposed before being replaced.
                pdfViewer.Document?.Dispose();
                pdfViewer.Document = PdfDocument.Load(this, file);
                // Sets the renderer zoom to 1.5 after the document is loaded.
                pdfViewer.Renderer.Zoom = 1.5F;
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Docks the viewer to fill the form and brings it and the bottom panel to the front of the
        /// child order.
        /// </summary>
        private void InitializeComponent()
        {
            this.pdfViewer = new PdfiumViewer.PdfViewer();
            this.SuspendLayout();
            // 
            // pnlBtm
            // 
            this.pnlBtm.FillColor = System.Drawing.Color.White;
            this.pnlBtm.Location = new System.Drawing.Point(1, 642);
            this.pnlBtm.RectColor = System.Drawing.Color.Transparent;
            this.pnlBtm.Size = new System.Drawing.Size(898, 55);
            this.pnlBtm.Style = QUANETIX.UI.UIStyle.Custom;
            // 
            // pdfViewer
            // 
            this.pdfViewer.BackColor = System.Drawing.Color.White;
            this.pdfViewer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pdfViewer.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.pdfViewer.Location = new System.Drawing.Point(1, 35);
            this.pdfViewer.Margin = new System.Windows.Forms.Padding(0);
            this.pdfViewer.Name = "pdfViewer";
            this.pdfViewer.Size = new System.Drawing.Size(898, 607);
            this.pdfViewer.TabIndex = 2;
            this.pdfViewer.ZoomMode = PdfiumViewer.PdfViewerZoomMode.FitWidth;
            // 
            // PdfReaderFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(900, 700);
            this.Controls.Add(this.pdfViewer);
            this.Name = "PdfReaderFrm";
            this.ShowRadius = false;
            this.ShowRect = false;
            this.ShowShadow = true;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "PdfReaderFrm";
            this.Load += new System.EventHandler(this.PdfReaderFrm_Load);
            this.Controls.SetChildIndex(this.pnlBtm, 0);
            this.Controls.SetChildIndex(this.pdfViewer, 0);
            this.ResumeLayout(false);
        }
    }
}
