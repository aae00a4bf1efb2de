namespace QUANETIX.BT.App
{
    partial class ProjectInfoFrm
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
            this.headerPanel = new QUANETIX.UI.UIPanel();
            this.rightPanel = new QUANETIX.UI.UIPanel();
            this.leftPanel = new QUANETIX.UI.UIPanel();
            this.zbPanel = new QUANETIX.UI.UITitlePanel();
            this.tbPanel = new QUANETIX.UI.UITitlePanel();
            this.headerPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // headerPanel
            // 
            this.headerPanel.Controls.Add(this.rightPanel);
            this.headerPanel.Controls.Add(this.leftPanel);
            this.headerPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPanel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.headerPanel.Location = new System.Drawing.Point(0, 0);
            this.headerPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.headerPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.headerPanel.Name = "headerPanel";
            this.headerPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.headerPanel.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.None;
            this.headerPanel.Size = new System.Drawing.Size(978, 35);
            this.headerPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.headerPanel.TabIndex = 0;
            this.headerPanel.Text = null;
            // 
            // rightPanel
            // 
            this.rightPanel.AutoSize = true;
            this.rightPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.rightPanel.FillColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.rightPanel.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.rightPanel.Location = new System.Drawing.Point(380, 0);
            this.rightPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.rightPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.rightPanel.Name = "rightPanel";
            this.rightPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.rightPanel.RectColor = System.Drawing.Color.Silver;
            this.rightPanel.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom;
            this.rightPanel.Size = new System.Drawing.Size(598, 35);
            this.rightPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.rightPanel.TabIndex = 1;
            this.rightPanel.Text = "内     容";
            // 
            // leftPanel
            // 
            this.leftPanel.Dock = System.Windows.Forms.DockStyle.Left;
            this.leftPanel.FillColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.leftPanel.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.leftPanel.Location = new System.Drawing.Point(0, 0);
            this.leftPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.leftPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.leftPanel.Name = "leftPanel";
            this.leftPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.leftPanel.RectColor = System.Drawing.Color.Silver;
            this.leftPanel.RectSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom | System.Windows.Forms.ToolStripStatusLabelBorderSides.Left) | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right));
            this.leftPanel.Size = new System.Drawing.Size(380, 35);
            this.leftPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.leftPanel.TabIndex = 0;
            this.leftPanel.Text = "名    称";
            // 
            // zbPanel
            // 
            this.zbPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.zbPanel.FillColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.zbPanel.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.zbPanel.ForeColor = System.Drawing.Color.Black;
            this.zbPanel.Location = new System.Drawing.Point(0, 35);
            this.zbPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.zbPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.zbPanel.Name = "zbPanel";
            this.zbPanel.Padding = new System.Windows.Forms.Padding(0, 35, 0, 0);
            this.zbPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.zbPanel.RectColor = System.Drawing.Color.Silver;
            this.zbPanel.RectSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)((System.Windows.Forms.ToolStripStatusLabelBorderSides.Bottom | System.Windows.Forms.ToolStripStatusLabelBorderSides.Left) | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right));
            this.zbPanel.ShowCollapse = true;
            this.zbPanel.Size = new System.Drawing.Size(978, 239);
            this.zbPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.zbPanel.TabIndex = 1;
            this.zbPanel.Text = "招标部分";
            this.zbPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.zbPanel.TitleColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.zbPanel.TitleInterval = 20;
            // 
            // tbPanel
            // 
            this.tbPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tbPanel.FillColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.tbPanel.Font = new System.Drawing.Font("微软雅黑", 11F);
            this.tbPanel.ForeColor = System.Drawing.Color.Black;
            this.tbPanel.Location = new System.Drawing.Point(0, 274);
            this.tbPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.tbPanel.Name = "tbPanel";
            this.tbPanel.Padding = new System.Windows.Forms.Padding(0, 35, 0, 0);
            this.tbPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.tbPanel.RectColor = System.Drawing.Color.Silver;
            this.tbPanel.RectSides = ((System.Windows.Forms.ToolStripStatusLabelBorderSides)(System.Windows.Forms.ToolStripStatusLabelBorderSides.Left | System.Windows.Forms.ToolStripStatusLabelBorderSides.Right));
            this.tbPanel.ShowCollapse = true;
            this.tbPanel.Size = new System.Drawing.Size(978, 345);
            this.tbPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.tbPanel.TabIndex = 2;
            this.tbPanel.Text = "投标部分（ * 号部分为必填项）";
            this.tbPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.tbPanel.TitleColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.tbPanel.TitleInterval = 20;
            // 
            // ProjectInfoFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.FromArgb(250, 250, 250);
            this.ClientSize = new System.Drawing.Size(978, 619);
            this.Controls.Add(this.tbPanel);
            this.Controls.Add(this.zbPanel);
            this.Controls.Add(this.headerPanel);
            this.Name = "ProjectInfoFrm";
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Symbol = 61544;
            this.Text = "项目信息";
            this.headerPanel.ResumeLayout(false);
            this.headerPanel.PerformLayout();
            this.ResumeLayout(false);
        }

        private QUANETIX.UI.UIPanel headerPanel;
        private QUANETIX.UI.UIPanel rightPanel;
        private QUANETIX.UI.UIPanel leftPanel;
        private QUANETIX.UI.UITitlePanel zbPanel;
        private QUANETIX.UI.UITitlePanel tbPanel;
    }
}
