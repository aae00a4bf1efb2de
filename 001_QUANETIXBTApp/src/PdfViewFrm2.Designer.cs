namespace QUANETIX.BT.App
{
    partial class PdfViewFrm2
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.pdfViewerControl1 = new PDFViewerControl();
            this.SuspendLayout();
            // 
            // pdfViewerControl1
            // 
            this.pdfViewerControl1.BackColor = System.Drawing.Color.White;
            this.pdfViewerControl1.BackgroundImageLayout = System.Windows.Forms.ImageLayout.None;
            this.pdfViewerControl1.CurPage = 1;
            this.pdfViewerControl1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pdfViewerControl1.Location = new System.Drawing.Point(0, 35);
            this.pdfViewerControl1.Margin = new System.Windows.Forms.Padding(0);
            this.pdfViewerControl1.Name = "pdfViewerControl1";
            this.pdfViewerControl1.Size = new System.Drawing.Size(1000, 625);
            this.pdfViewerControl1.TabIndex = 0;
            // 
            // PdfViewFrm2
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 660);
            this.Controls.Add(this.pdfViewerControl1);
            this.Icon = QUANETIX.BT.App.Properties.Resources.Icon;
            this.MaximumSize = new System.Drawing.Size(1920, 1040);
            this.Name = "PdfViewFrm2";
            this.RectColor = System.Drawing.Color.FromArgb(236, 241, 251);
            this.ShowIcon = true;
            this.ShowRadius = false;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "PdfViewFrm2";
            this.TitleForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.Load += new System.EventHandler(this.PdfViewFrm2_Load);
            this.ResumeLayout(false);
        }

        private PDFViewerControl pdfViewerControl1;
    }
}
