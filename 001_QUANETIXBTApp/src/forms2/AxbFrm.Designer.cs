using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    partial class AxbFrm
    {
        /// <summary>
        /// 必需的设计器变量。
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// 清理所有正在使用的资源。
        /// </summary>
        /// <param name="disposing">如果应释放托管资源，为 true；否则为 false。</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows 窗体设计器生成的代码

        /// <summary>
        /// 设计器支持所需的方法 - 不要修改
        /// 使用代码编辑器修改此方法的内容。
        /// </summary>
        private void InitializeComponent()
        {
            tableLayoutPanel1 = new TableLayoutPanel();
            panel1 = new Panel();
            scanSignatureBtn = new QUANETIX.UI.UIButton();
            generateBtn = new QUANETIX.UI.UIButton();
            tableLayoutPanel1.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 1;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(panel1, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(2, 35);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 2;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 50F));
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(996, 623);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // panel1
            // 
            panel1.BackColor = Color.Transparent;
            panel1.Controls.Add(scanSignatureBtn);
            panel1.Controls.Add(generateBtn);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Margin = new Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new Size(996, 50);
            panel1.TabIndex = 1;
            // 
            // scanSignatureBtn
            // 
            scanSignatureBtn.Cursor = Cursors.Hand;
            scanSignatureBtn.Font = new System.Drawing.Font("微软雅黑", 10F);
            scanSignatureBtn.Location = new Point(34, 11);
            scanSignatureBtn.MinimumSize = new Size(1, 1);
            scanSignatureBtn.Name = "scanSignatureBtn";
            scanSignatureBtn.Size = new Size(80, 30);
            scanSignatureBtn.Style = QUANETIX.UI.UIStyle.Custom;
            scanSignatureBtn.TabIndex = 9;
            scanSignatureBtn.Text = "签章";
            scanSignatureBtn.Click += scanSignatureBtn_Click;
            // 
            // generateBtn
            // 
            generateBtn.Cursor = Cursors.Hand;
            generateBtn.Font = new System.Drawing.Font("微软雅黑", 10F);
            generateBtn.Location = new Point(143, 11);
            generateBtn.MinimumSize = new Size(1, 1);
            generateBtn.Name = "generateBtn";
            generateBtn.Size = new Size(100, 30);
            generateBtn.Style = QUANETIX.UI.UIStyle.Custom;
            generateBtn.TabIndex = 8;
            generateBtn.Text = "生成投标文件";
            generateBtn.Click += generateBtn_Click;
            // 
            // AxbFrm
            // 
            AutoScaleDimensions = new SizeF(10F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(244, 244, 244);
            ClientSize = new Size(1000, 660);
            Controls.Add(tableLayoutPanel1);
            Icon = QUANETIX.BT.App.Properties.Resources.Icon;
            Margin = new Padding(2);
            MaximizeBox = false;
            MaximumSize = new Size(1920, 1040);
            MinimizeBox = false;
            Name = "AxbFrm";
            Padding = new Padding(2, 35, 2, 2);
            RectColor = Color.FromArgb(44, 155, 255);
            ShowDragStretch = true;
            ShowIcon = true;
            ShowRadius = false;
            ShowRect = false;
            ShowShadow = true;
            StartPosition = FormStartPosition.CenterParent;
            Style = QUANETIX.UI.UIStyle.Custom;
            StyleCustomMode = true;
            Text = "签章页面";
            TitleForeColor = Color.FromArgb(59, 59, 59);
            FormClosing += AxbFrm_FormClosing;
            FormClosed += AxbFrm_FormClosed;
            Load += AxbFrm_Load;
            tableLayoutPanel1.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion

        private TableLayoutPanel tableLayoutPanel1;
        private QUANETIX.UI.UIButton generateBtn;
        private QUANETIX.UI.UIButton scanSignatureBtn;
        private Panel panel1;
    }
}
