namespace QUANETIX.BT.App.forms2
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(PdfViewFrm));
            this.uiPanel2 = new QUANETIX.UI.UIPanel();
            this.uiButtonCancel = new QUANETIX.UI.UIButton();
            this.uiButtonOk = new QUANETIX.UI.UIButton();
            this.uiPanel1 = new QUANETIX.UI.UIPanel();
            this.axHWTDPostil1 = new AxHWTDPOSTILLib.AxHWTDPostil();
            this.uiPanel2.SuspendLayout();
            this.uiPanel1.SuspendLayout();
            ((System.ComponentModel.ISupportInitialize)(this.axHWTDPostil1)).BeginInit();
            this.SuspendLayout();
            // 
            // uiPanel2
            // 
            this.uiPanel2.Controls.Add(this.uiButtonCancel);
            this.uiPanel2.Controls.Add(this.uiButtonOk);
            this.uiPanel2.Dock = System.Windows.Forms.DockStyle.Bottom;
            this.uiPanel2.FillColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.uiPanel2.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiPanel2.Location = new System.Drawing.Point(0, 605);
            this.uiPanel2.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.uiPanel2.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiPanel2.Name = "uiPanel2";
            this.uiPanel2.RectColor = System.Drawing.Color.Transparent;
            this.uiPanel2.Size = new System.Drawing.Size(1000, 55);
            this.uiPanel2.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiPanel2.StyleCustomMode = true;
            this.uiPanel2.TabIndex = 2;
            this.uiPanel2.Text = null;
            this.uiPanel2.Visible = false;
            // 
            // uiButtonCancel
            // 
            this.uiButtonCancel.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiButtonCancel.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uiButtonCancel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiButtonCancel.Location = new System.Drawing.Point(896, 12);
            this.uiButtonCancel.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiButtonCancel.Name = "uiButtonCancel";
            this.uiButtonCancel.Size = new System.Drawing.Size(85, 30);
            this.uiButtonCancel.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiButtonCancel.TabIndex = 1;
            this.uiButtonCancel.Text = "取消";
            this.uiButtonCancel.Click += new System.EventHandler(this.uiButtonCancel_Click);
            // 
            // uiButtonOk
            // 
            this.uiButtonOk.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.uiButtonOk.Cursor = System.Windows.Forms.Cursors.Hand;
            this.uiButtonOk.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiButtonOk.Location = new System.Drawing.Point(792, 12);
            this.uiButtonOk.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiButtonOk.Name = "uiButtonOk";
            this.uiButtonOk.Size = new System.Drawing.Size(85, 30);
            this.uiButtonOk.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiButtonOk.TabIndex = 0;
            this.uiButtonOk.Text = "确定";
            this.uiButtonOk.Click += new System.EventHandler(this.uiButtonOk_Click);
            // 
            // uiPanel1
            // 
            this.uiPanel1.Controls.Add(this.axHWTDPostil1);
            this.uiPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.uiPanel1.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.uiPanel1.Location = new System.Drawing.Point(0, 35);
            this.uiPanel1.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.uiPanel1.MinimumSize = new System.Drawing.Size(1, 1);
            this.uiPanel1.Name = "uiPanel1";
            this.uiPanel1.Size = new System.Drawing.Size(1000, 570);
            this.uiPanel1.Style = QUANETIX.UI.UIStyle.Custom;
            this.uiPanel1.TabIndex = 3;
            this.uiPanel1.Text = null;
            // 
            // axHWTDPostil1
            // 
            this.axHWTDPostil1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.axHWTDPostil1.Enabled = true;
            this.axHWTDPostil1.Location = new System.Drawing.Point(0, 0);
            this.axHWTDPostil1.Name = "axHWTDPostil1";
            this.axHWTDPostil1.OcxState = ((System.Windows.Forms.AxHost.State)(resources.GetObject("axHWTDPostil1.OcxState")));
            this.axHWTDPostil1.Size = new System.Drawing.Size(1000, 570);
            this.axHWTDPostil1.TabIndex = 0;
            this.axHWTDPostil1.NotifyAfterAction += new AxHWTDPOSTILLib._DHWTDPostilEvents_NotifyAfterActionEventHandler(this.axHWTDPostil1_NotifyAfterAction);
            // 
            // PdfViewFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(1000, 660);
            this.Controls.Add(this.uiPanel1);
            this.Controls.Add(this.uiPanel2);
            this.Icon = global::QUANETIX.BT.App.Properties.Resources.Icon;
            this.MaximizeBox = true;
            this.MaximumSize = new System.Drawing.Size(1920, 1040);
            this.MinimizeBox = true;
            this.Name = "PdfViewFrm";
            this.RectColor = System.Drawing.Color.FromArgb(236, 241, 251);
            this.ShowIcon = true;
            this.ShowInTaskbar = true;
            this.ShowDragStretch = true;
            this.ShowRadius = false;
            this.ShowShadow = true;
            this.ShowRect = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "签章页面";
            this.TitleForeColor = System.Drawing.Color.FromArgb(59, 59, 59);
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.PdfViewFrm_FormClosed);
            this.Load += new System.EventHandler(this.PdfViewFrm_Load);
            this.uiPanel2.ResumeLayout(false);
            this.uiPanel1.ResumeLayout(false);
            ((System.ComponentModel.ISupportInitialize)(this.axHWTDPostil1)).EndInit();
            this.ResumeLayout(false);
        }

        private QUANETIX.UI.UIPanel uiPanel2;
        private QUANETIX.UI.UIButton uiButtonCancel;
        private QUANETIX.UI.UIButton uiButtonOk;
        private QUANETIX.UI.UIPanel uiPanel1;
        public AxHWTDPOSTILLib.AxHWTDPostil axHWTDPostil1;
    }
}
