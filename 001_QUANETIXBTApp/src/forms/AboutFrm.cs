using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms
{
    /// <summary>
    /// 关于软件窗体
    /// </summary>
    public class AboutFrm : UIForm
    {
        private UILabel uiLabel1;
        private UIImageButton uiImageButton1;
        private UILabel uiLabel3;
        private UILabel uiLabel2;
        private TableLayoutPanel tableLayoutPanel1;
        private UILabel uiLabel4;
        private TableLayoutPanel tableLayoutPanel2;
        private UIPanel uiPanel1;
        private UILinkLabel uiLinkLabel1;
        private IContainer components = null;

        public AboutFrm()
        {
            // Must run first, because the lines below overwrite or append to the text the designer
            // sets.
            InitializeComponent();
            RectColor = StyleHelper.FormTitleColor;
            this.uiLabel1.Text = "云帆投标文件制作软件" + GlobalHelper.LocalVersion;
            // The += keeps the designer's label prefix and adds the value after it.
            this.uiLabel2.Text += "示例科技有限公司";
            this.uiLabel3.Text += "400-000-0000";
            this.uiLinkLabel1.Text = "http://www.vendor.example";
        }

        private void uiLinkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            // Launches whatever text the link label holds, so changing its text changes the
            // target.
            System.Diagnostics.Process.Start(this.uiLinkLabel1.Text);
        }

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
            ComponentResourceManager resources = new ComponentResourceManager(typeof(AboutFrm));
            this.uiLabel1 = new UILabel();
            this.uiImageButton1 = new UIImageButton();
            this.uiLabel3 = new UILabel();
            this.uiLabel2 = new UILabel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.uiPanel1 = new UIPanel();
            this.uiLinkLabel1 = new UILinkLabel();
            this.uiLabel4 = new UILabel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            ((ISupportInitialize)(this.uiImageButton1)).BeginInit();
            this.tableLayoutPanel1.SuspendLayout();
            this.uiPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            //
            // uiLabel1
            //
            this.uiLabel1.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.uiLabel1.AutoSize = true;
            this.uiLabel1.Font = new Font("微软雅黑", 14F);
            this.uiLabel1.Location = new Point(3, 112);
            this.uiLabel1.Name = "uiLabel1";
            this.uiLabel1.Size = new Size(534, 25);
            this.uiLabel1.Style = UIStyle.Custom;
            this.uiLabel1.TabIndex = 1;
            this.uiLabel1.Text = "云帆投标文件制作软件";
            this.uiLabel1.TextAlign = ContentAlignment.MiddleCenter;
            //
            // uiImageButton1
            //
            this.uiImageButton1.Anchor = AnchorStyles.None;
            this.uiImageButton1.BackColor = Color.Transparent;
            this.uiImageButton1.BackgroundImageLayout = ImageLayout.None;
            this.uiImageButton1.Cursor = Cursors.Hand;
            this.uiImageButton1.Font = new Font("微软雅黑", 12F);
            this.uiImageButton1.Image = (Image)resources.GetObject("uiImageButton1.Image");
            this.uiImageButton1.Location = new Point(222, 3);
            this.uiImageButton1.Name = "uiImageButton1";
            this.uiImageButton1.Size = new Size(96, 96);
            this.uiImageButton1.TabIndex = 2;
            this.uiImageButton1.TabStop = false;
            this.uiImageButton1.Text = null;
            //
            // uiLabel3
            //
            this.uiLabel3.AutoSize = true;
            this.uiLabel3.Dock = DockStyle.Left;
            this.uiLabel3.Font = new Font("微软雅黑", 12F);
            this.uiLabel3.Location = new Point(3, 33);
            this.uiLabel3.Name = "uiLabel3";
            this.uiLabel3.Size = new Size(90, 33);
            this.uiLabel3.Style = UIStyle.Custom;
            this.uiLabel3.TabIndex = 3;
            this.uiLabel3.Text = "服务热线：";
            this.uiLabel3.TextAlign = ContentAlignment.MiddleLeft;
            //
            // uiLabel2
            //
            this.uiLabel2.AutoSize = true;
            this.uiLabel2.Dock = DockStyle.Left;
            this.uiLabel2.Font = new Font("微软雅黑", 12F);
            this.uiLabel2.Location = new Point(3, 0);
            this.uiLabel2.Name = "uiLabel2";
            this.uiLabel2.Size = new Size(90, 33);
            this.uiLabel2.Style = UIStyle.Custom;
            this.uiLabel2.TabIndex = 2;
            this.uiLabel2.Text = "版权所有：";
            this.uiLabel2.TextAlign = ContentAlignment.MiddleLeft;
            //
            // tableLayoutPanel1
            //
            this.tableLayoutPanel1.ColumnCount = 1;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiLabel2, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.uiLabel3, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.uiPanel1, 0, 2);
            this.tableLayoutPanel1.Location = new Point(93, 243);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 3;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            this.tableLayoutPanel1.Size = new Size(360, 100);
            this.tableLayoutPanel1.TabIndex = 4;
            //
            // uiPanel1
            //
            this.uiPanel1.Controls.Add(this.uiLinkLabel1);
            this.uiPanel1.Controls.Add(this.uiLabel4);
            this.uiPanel1.Dock = DockStyle.Fill;
            this.uiPanel1.FillColor = Color.Transparent;
            this.uiPanel1.FillDisableColor = Color.Transparent;
            this.uiPanel1.Font = new Font("微软雅黑", 12F);
            this.uiPanel1.Location = new Point(4, 71);
            this.uiPanel1.Margin = new Padding(4, 5, 4, 5);
            this.uiPanel1.MinimumSize = new Size(1, 1);
            this.uiPanel1.Name = "uiPanel1";
            this.uiPanel1.RadiusSides = UICornerRadiusSides.None;
            this.uiPanel1.RectColor = Color.Transparent;
            this.uiPanel1.RectSides = ToolStripStatusLabelBorderSides.None;
            this.uiPanel1.Size = new Size(352, 24);
            this.uiPanel1.Style = UIStyle.Custom;
            this.uiPanel1.TabIndex = 4;
            this.uiPanel1.Text = null;
            //
            // uiLinkLabel1
            //
            this.uiLinkLabel1.ActiveLinkColor = Color.FromArgb(220, 155, 40);
            this.uiLinkLabel1.AutoSize = true;
            this.uiLinkLabel1.Dock = DockStyle.Left;
            this.uiLinkLabel1.Font = new Font("微软雅黑", 12F);
            this.uiLinkLabel1.ForeColor = Color.FromArgb(48, 48, 48);
            this.uiLinkLabel1.LinkBehavior = LinkBehavior.AlwaysUnderline;
            this.uiLinkLabel1.LinkColor = Color.FromArgb(48, 48, 48);
            this.uiLinkLabel1.Location = new Point(90, 0);
            this.uiLinkLabel1.Margin = new Padding(0);
            this.uiLinkLabel1.Name = "uiLinkLabel1";
            this.uiLinkLabel1.Size = new Size(104, 21);
            this.uiLinkLabel1.Style = UIStyle.Custom;
            this.uiLinkLabel1.TabIndex = 5;
            this.uiLinkLabel1.TabStop = true;
            this.uiLinkLabel1.Text = "uiLinkLabel1";
            this.uiLinkLabel1.VisitedLinkColor = Color.FromArgb(230, 80, 80);
            this.uiLinkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.uiLinkLabel1_LinkClicked);
            //
            // uiLabel4
            //
            this.uiLabel4.AutoSize = true;
            this.uiLabel4.Dock = DockStyle.Left;
            this.uiLabel4.Font = new Font("微软雅黑", 12F);
            this.uiLabel4.Location = new Point(0, 0);
            this.uiLabel4.Name = "uiLabel4";
            this.uiLabel4.Size = new Size(90, 21);
            this.uiLabel4.Style = UIStyle.Custom;
            this.uiLabel4.TabIndex = 4;
            this.uiLabel4.Text = "公司官网：";
            this.uiLabel4.TextAlign = ContentAlignment.MiddleLeft;
            //
            // tableLayoutPanel2
            //
            this.tableLayoutPanel2.Anchor = AnchorStyles.Left | AnchorStyles.Right;
            this.tableLayoutPanel2.ColumnCount = 1;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.uiImageButton1, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiLabel1, 0, 1);
            this.tableLayoutPanel2.Location = new Point(3, 63);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new Size(540, 148);
            this.tableLayoutPanel2.TabIndex = 5;
            //
            // AboutFrm
            //
            this.AutoScaleDimensions = new SizeF(10F, 21F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(546, 405);
            this.Controls.Add(this.tableLayoutPanel2);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Icon = QUANETIX.BT.App.Properties.Resources.Icon;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AboutFrm";
            this.RectColor = Color.FromArgb(236, 241, 251);
            this.ShowIcon = true;
            this.ShowRadius = false;
            this.ShowRect = false;
            this.ShowShadow = true;
            this.Style = UIStyle.Custom;
            this.Text = "关于";
            this.TitleForeColor = Color.FromArgb(59, 59, 59);
            ((ISupportInitialize)(this.uiImageButton1)).EndInit();
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.uiPanel1.ResumeLayout(false);
            this.uiPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
