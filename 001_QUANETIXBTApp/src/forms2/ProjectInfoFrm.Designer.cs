namespace QUANETIX.BT.App.forms2
{
    partial class ProjectInfoFrm
    {
        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.Panel contentPanel;
        private QUANETIX.UI.UITitlePanel zbPanel;
        private QUANETIX.UI.UITitlePanel tbPanel;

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
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.contentPanel = new System.Windows.Forms.Panel();
            this.tbPanel = new QUANETIX.UI.UITitlePanel();
            this.zbPanel = new QUANETIX.UI.UITitlePanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.contentPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.BackColor = System.Drawing.Color.White;
            this.tableLayoutPanel1.ColumnCount = 3;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 70F));
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 15F));
            this.tableLayoutPanel1.Controls.Add(this.contentPanel, 1, 0);
            this.tableLayoutPanel1.Dock = System.Windows.Forms.DockStyle.Fill;
            this.tableLayoutPanel1.Location = new System.Drawing.Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(1436, 575);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // contentPanel
            // 
            this.contentPanel.AutoScroll = true;
            this.contentPanel.Controls.Add(this.tbPanel);
            this.contentPanel.Controls.Add(this.zbPanel);
            this.contentPanel.Dock = System.Windows.Forms.DockStyle.Fill;
            this.contentPanel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.contentPanel.Location = new System.Drawing.Point(219, 5);
            this.contentPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.contentPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.contentPanel.Name = "contentPanel";
            this.contentPanel.Size = new System.Drawing.Size(997, 565);
            this.contentPanel.TabIndex = 0;
            // 
            // tbPanel
            // 
            this.tbPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.tbPanel.FillColor = System.Drawing.Color.White;
            this.tbPanel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.tbPanel.ForeColor = System.Drawing.Color.Black;
            this.tbPanel.Location = new System.Drawing.Point(0, 30);
            this.tbPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.tbPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.tbPanel.Name = "tbPanel";
            this.tbPanel.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
            this.tbPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.tbPanel.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.None;
            this.tbPanel.Size = new System.Drawing.Size(997, 30);
            this.tbPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.tbPanel.TabIndex = 1;
            this.tbPanel.Text = "投标部分（带*为唱标必填项，请认真填写！）";
            this.tbPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.tbPanel.TitleColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.tbPanel.TitleHeight = 30;
            // 
            // zbPanel
            // 
            this.zbPanel.Dock = System.Windows.Forms.DockStyle.Top;
            this.zbPanel.FillColor = System.Drawing.Color.White;
            this.zbPanel.Font = new System.Drawing.Font("微软雅黑", 12F);
            this.zbPanel.ForeColor = System.Drawing.Color.Black;
            this.zbPanel.Location = new System.Drawing.Point(0, 0);
            this.zbPanel.Margin = new System.Windows.Forms.Padding(4, 5, 4, 5);
            this.zbPanel.MinimumSize = new System.Drawing.Size(1, 1);
            this.zbPanel.Name = "zbPanel";
            this.zbPanel.Padding = new System.Windows.Forms.Padding(0, 30, 0, 0);
            this.zbPanel.RadiusSides = QUANETIX.UI.UICornerRadiusSides.None;
            this.zbPanel.RectSides = System.Windows.Forms.ToolStripStatusLabelBorderSides.None;
            this.zbPanel.Size = new System.Drawing.Size(997, 30);
            this.zbPanel.Style = QUANETIX.UI.UIStyle.Custom;
            this.zbPanel.TabIndex = 0;
            this.zbPanel.Text = "招标部分";
            this.zbPanel.TextAlign = System.Windows.Forms.HorizontalAlignment.Left;
            this.zbPanel.TitleColor = System.Drawing.Color.FromArgb(244, 244, 244);
            this.zbPanel.TitleHeight = 30;
            // 
            // ProjectInfoFrm
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(10F, 21F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.Color.White;
            this.ClientSize = new System.Drawing.Size(1436, 575);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "ProjectInfoFrm";
            this.Style = QUANETIX.UI.UIStyle.Custom;
            this.Text = "ProjectInfoFrm";
            this.Load += new System.EventHandler(this.ProjectInfoFrm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.contentPanel.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
