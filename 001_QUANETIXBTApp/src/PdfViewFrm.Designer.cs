namespace QUANETIX.BT.App
{
    partial class PdfViewFrm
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
            this.components = new System.ComponentModel.Container();
            this.toolbarPanel = new QUANETIX.UI.UIPanel();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.btnClearFile = new QUANETIX.UI.UIButton();
            this.btnEditFile = new QUANETIX.UI.UIButton();
            this.btnAddWord = new QUANETIX.UI.UIButton();
            this.btnLoadFile = new QUANETIX.UI.UIButton();
            this.btnExportFile = new QUANETIX.UI.UIButton();
            this.uiPanel2 = new QUANETIX.UI.UIPanel();
            this.pdfViewer1 = new PdfiumViewer.PdfViewer();
            this.uiToolTip1 = new QUANETIX.UI.UIToolTip(this.components);
            this.toolbarPanel.SuspendLayout();
            this.tableLayoutPanel1.SuspendLayout();
            this.uiPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // toolbarPanel
            // 
            this.toolbarPanel.Controls.Add(this.tableLayoutPanel1);
            this.toolbarPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.toolbarPanel.FillColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.toolbarPanel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.toolbarPanel.Location = new System.Drawing.Point(0, 0);
            this.toolbarPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.toolbarPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.toolbarPanel.Name = "toolbarPanel";
            this.toolbarPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.toolbarPanel.RectColor = System.Drawing.Color.Silver;
            this.toolbarPanel.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom | System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right;
            this.toolbarPanel.Size = new System.Drawing.Size(1149, 53);
            this.toolbarPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.toolbarPanel.StyleCustomMode = true;
            this.toolbarPanel.TabIndex = 0;
            this.toolbarPanel.Text = null;
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.Anchor = System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right;
            this.tableLayoutPanel1.ColumnCount = 6;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.btnClearFile, 4, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnEditFile, 2, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnAddWord, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnLoadFile, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.btnExportFile, 3, 0);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1146, 52);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // btnClearFile
            // 
            this.btnClearFile.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnClearFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnClearFile.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnClearFile.Location = new System.Drawing.Point(430, 11);
            this.btnClearFile.Margin = new System.Windows.Forms.Padding(10);
            this.btnClearFile.MinimumSize = new System.Drawing.Size(1, 1);
            this.btnClearFile.Name = "btnClearFile";
            this.btnClearFile.Size = new System.Drawing.Size(85, 30);
            this.btnClearFile.Style = QUANETIX.UI.UIStyle.Custom;
            this.btnClearFile.TabIndex = 1;
            this.btnClearFile.Text = "清除文件";
            this.btnClearFile.Click += new System.EventHandler(this.btnClearFile_Click);
            // 
            // btnEditFile
            // 
            this.btnEditFile.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnEditFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnEditFile.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnEditFile.Location = new System.Drawing.Point(220, 11);
            this.btnEditFile.Margin = new System.Windows.Forms.Padding(10);
            this.btnEditFile.MinimumSize = new System.Drawing.Size(1, 1);
            this.btnEditFile.Name = "btnEditFile";
            this.btnEditFile.Size = new System.Drawing.Size(85, 30);
            this.btnEditFile.Style = QUANETIX.UI.UIStyle.Custom;
            this.btnEditFile.TabIndex = 3;
            this.btnEditFile.Text = "编辑";
            this.btnEditFile.Visible = false;
            this.btnEditFile.Click += new System.EventHandler(this.btnEditFile_Click);
            // 
            // btnAddWord
            // 
            this.btnAddWord.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnAddWord.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnAddWord.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnAddWord.Location = new System.Drawing.Point(115, 11);
            this.btnAddWord.Margin = new System.Windows.Forms.Padding(10);
            this.btnAddWord.MinimumSize = new System.Drawing.Size(1, 1);
            this.btnAddWord.Name = "btnAddWord";
            this.btnAddWord.Size = new System.Drawing.Size(85, 30);
            this.btnAddWord.Style = QUANETIX.UI.UIStyle.Custom;
            this.btnAddWord.TabIndex = 4;
            this.btnAddWord.Text = "新建";
            this.uiToolTip1.SetToolTip(this.btnAddWord, "【新建】操作会覆盖已导入的文件");
            this.btnAddWord.Click += new System.EventHandler(this.btnAddWord_Click);
            // 
            // btnLoadFile
            // 
            this.btnLoadFile.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnLoadFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnLoadFile.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnLoadFile.Location = new System.Drawing.Point(10, 11);
            this.btnLoadFile.Margin = new System.Windows.Forms.Padding(10);
            this.btnLoadFile.MinimumSize = new System.Drawing.Size(1, 1);
            this.btnLoadFile.Name = "btnLoadFile";
            this.btnLoadFile.Size = new System.Drawing.Size(85, 30);
            this.btnLoadFile.Style = QUANETIX.UI.UIStyle.Custom;
            this.btnLoadFile.TabIndex = 0;
            this.btnLoadFile.Text = "导入文件";
            this.uiToolTip1.SetToolTip(this.btnLoadFile, "【导入文件】操作会覆盖已导入的文件");
            this.btnLoadFile.Click += new System.EventHandler(this.btnLoadFile_Click);
            // 
            // btnExportFile
            // 
            this.btnExportFile.Anchor = System.Windows.Forms.AnchorStyles.Right;
            this.btnExportFile.Cursor = System.Windows.Forms.Cursors.Hand;
            this.btnExportFile.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.btnExportFile.Location = new System.Drawing.Point(325, 11);
            this.btnExportFile.Margin = new System.Windows.Forms.Padding(10);
            this.btnExportFile.MinimumSize = new System.Drawing.Size(1, 1);
            this.btnExportFile.Name = "btnExportFile";
            this.btnExportFile.Size = new System.Drawing.Size(85, 30);
            this.btnExportFile.Style = QUANETIX.UI.UIStyle.Custom;
            this.btnExportFile.TabIndex = 2;
            this.btnExportFile.Text = "导出文件";
            this.btnExportFile.Visible = false;
            this.btnExportFile.Click += new System.EventHandler(this.btnExportFile_Click);
            // 
            // uiPanel2
            // 
            this.uiPanel2.AutoSize = true;
            this.uiPanel2.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.uiPanel2.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.uiPanel2.Controls.Add(this.pdfViewer1);
            this.uiPanel2.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiPanel2.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiPanel2.Location = new System.Drawing.Point(0, 53);
            this.uiPanel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.uiPanel2.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiPanel2.Name = "uiPanel2";
            this.uiPanel2.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.uiPanel2.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.uiPanel2.Size = new System.Drawing.Size(1149, 584);
            this.uiPanel2.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiPanel2.TabIndex = 1;
            this.uiPanel2.Text = null;
            // 
            // pdfViewer1
            // 
            this.pdfViewer1.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.pdfViewer1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pdfViewer1.Font = new System.Drawing.Font("微软雅黑", 10F);
            this.pdfViewer1.Location = new System.Drawing.Point(0, 0);
            this.pdfViewer1.Margin = new System.Windows.Forms.Padding(8, 9, 8, 9);
            this.pdfViewer1.Name = "pdfViewer1";
            this.pdfViewer1.ShowToolbar = false;
            this.pdfViewer1.Size = new System.Drawing.Size(1149, 584);
            this.pdfViewer1.TabIndex = 0;
            this.pdfViewer1.ZoomMode = PdfiumViewer.PdfViewerZoomMode.FitBest;
            // 
            // uiToolTip1
            // 
            this.uiToolTip1.BackColor = System.Drawing.Color.FromArgb(54, 54, 54);
            this.uiToolTip1.ForeColor = System.Drawing.Color.FromArgb(239, 239, 239);
            this.uiToolTip1.OwnerDraw = true;
            // 
            // PdfViewFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.BackgroundImage = global::QUANETIX.BT.App.Properties.Resources.背景_meitu_1;
            this.BackgroundImageLayout = System.Windows.Forms.ImageLayout.Zoom;
            this.ClientSize = new System.Drawing.Size(1149, 637);
            this.Controls.Add(this.uiPanel2);
            this.Controls.Add(this.toolbarPanel);
            this.Name = "PdfViewFrm";
            this.RectColor = System.Drawing.Color.Silver;
            this.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Left;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "PdfViewFrm";
            this.toolbarPanel.ResumeLayout(false);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.uiPanel2.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private QUANETIX.UI.UIPanel toolbarPanel;
        private QUANETIX.UI.UIPanel uiPanel2;
        private QUANETIX.UI.UIButton btnClearFile;
        private QUANETIX.UI.UIButton btnLoadFile;
        private QUANETIX.UI.UIButton btnExportFile;
        private PdfiumViewer.PdfViewer pdfViewer1;
        private QUANETIX.UI.UIButton btnEditFile;
        private QUANETIX.UI.UIButton btnAddWord;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private QUANETIX.UI.UIToolTip uiToolTip1;
    }
}
