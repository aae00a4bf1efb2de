/*
 * Shows a dialog that asks for a CA password and, optionally, a decryption key typed twice.
 * CheckData validates the input, and on success writes the key into the shared GlobalHelper state
 * and sets the inherited password field. The radio buttons pick whether a key is set: the choice
 * resizes the form and shows or hides the key panel. When GlobalHelper.ExistJmfFile is true, the
 * constructor locks the dialog onto the no-key option.
 */
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Drawing;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public class PasswordFrm4Jmf : PasswordControl
    {
        private UITextBox txtPassword;
        private Label label1;
        private Label label2;
        private Label label3;
        private Label label4;
        private RadioButton radioButton1;
        private RadioButton radioButton2;
        private Panel panel1;
        private Label label5;
        private UITextBox uiTextBox1;
        private UITextBox uiTextBox2;
        private Label label6;
        private Panel panel2;
        private LinkLabel linkLabel1;
        /// <summary>
        /// Holds designer components, which Dispose releases.
        /// </summary>
        private System.ComponentModel.IContainer components = null;

        public PasswordFrm4Jmf()
        {
            InitializeComponent();
            this.RectColor = Common.StyleHelper.FormTitleColor;
            this.txtPassword.Focus();
            // Checking radioButton2 here raises radioButton1_CheckedChanged, which shrinks the
            // form, clears both key boxes and hides panel2. Disabling radioButton1 stops the user
            // from switching back.
            if (GlobalHelper.ExistJmfFile)
            {
                radioButton2.Checked = true;
                uiTextBox1.ReadOnly = true;
                uiTextBox2.ReadOnly = true;
                radioButton1.Enabled = false;
            }
        }

        /// <summary>
        /// Checks run in a fixed order. The first failure shows a tip, focuses the offending box
        /// and returns false, so nothing is written to GlobalHelper or password.
        /// </summary>
        protected override bool CheckData()
        {
            if (string.IsNullOrWhiteSpace(txtPassword.Text))
            {
                UIMessageTip.ShowError("请输入CA口令!");
                txtPassword.Focus();
                return false;
            }
            if (radioButton1.Checked)
            {
                if (string.IsNullOrWhiteSpace(uiTextBox1.Text))
                {
                    UIMessageTip.ShowError("请输入解密符!");
                    uiTextBox1.Focus();
                    return false;
                }
                if (string.IsNullOrWhiteSpace(uiTextBox2.Text))
                {
                    UIMessageTip.ShowError("请确认解密符!");
                    uiTextBox2.Focus();
                    return false;
                }
                // This is the string extension CheckJmf, not the private KeyPress filter below. It
                // runs before the equality test, so a bad format is reported against the first
                // box.
                if (!uiTextBox1.Text.CheckJmf())
                {
                    UIMessageTip.ShowError("请确认解密符长度为8~20位,且至少包含小写字母、大写字母或数字中的两种!");
                    uiTextBox1.Focus();
                    return false;
                }
                if (uiTextBox1.Text != uiTextBox2.Text)
                {
                    UIMessageTip.ShowError("解密符不一致!");
                    uiTextBox2.Focus();
                    return false;
                }
                GlobalHelper.IsJmf = true;
                GlobalHelper.Jmf = uiTextBox1.Text;
            }
            // In a multi-stage bid with no key chosen, GlobalHelper.IsJmf and Jmf keep whatever
            // values they already held.
            if (!GlobalHelper.IsMultiStageBid && radioButton2.Checked)
            {
                GlobalHelper.IsJmf = false;
                GlobalHelper.Jmf = string.Empty;
            }
            password = txtPassword.Text;
            return true;
        }

        /// <summary>
        /// Enter reuses the inherited OK handler, so it follows the same path as clicking OK.
        /// </summary>
        private void PasswordFrm4Jmf_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter)
            {
                btnOK_Click(sender, e);
            }
        }

        //解密符
        private void uiTextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckJmf(e);
        }
        private void uiTextBox2_KeyPress(object sender, KeyPressEventArgs e)
        {
            CheckJmf(e);
        }
        /// <summary>
        /// Setting Handled to true drops the typed character. Char.IsLetterOrDigit accepts letters
        /// and digits of any script, not only ASCII.
        /// </summary>
        private void CheckJmf(KeyPressEventArgs e)
        {
            if (Char.IsLetterOrDigit(e.KeyChar) || (e.KeyChar == (char)Keys.Back))  //退格键
            {
                e.Handled = false;
            }
            else
            {
                UIMessageTip.ShowError("请输入数字或字母!");
                e.Handled = true;
            }
        }

        /// <summary>
        /// Both radio buttons share this handler, and one change fires it twice (once for the
        /// button unchecking). The Checked tests make only the newly checked button act. The height
        /// 400 fits panel2 (y 200, height 138) above pnlBtm.
        /// </summary>
        private void radioButton1_CheckedChanged(object sender, EventArgs e)
        {
            if (radioButton1.Checked)
            {
                this.Height = 400;
                panel2.Visible = true;
            }
            if (radioButton2.Checked)
            {
                this.Height = 262;
                uiTextBox1.Text = uiTextBox2.Text = "";
                panel2.Visible = false;
            }
        }

        private void linkLabel1_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
        {
            System.Diagnostics.Process.Start("https://files.example/help/decrypt-guide.pdf");
        }

        /// <summary>
        /// Starts from the base parameters so existing styles stay, then ORs in one more
        /// extended-style bit.
        /// </summary>
        protected override CreateParams CreateParams
        {
            get
            {
                CreateParams cp = base.CreateParams;
                cp.ExStyle |= 0x02000000;
                return cp;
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
        /// radioButton1 starts checked, so the form opens at full height with panel2 visible.
        /// </summary>
        private void InitializeComponent()
        {
            this.txtPassword = new UITextBox();
            this.label1 = new Label();
            this.label2 = new Label();
            this.label3 = new Label();
            this.label4 = new Label();
            this.radioButton1 = new RadioButton();
            this.radioButton2 = new RadioButton();
            this.panel1 = new Panel();
            this.label5 = new Label();
            this.uiTextBox1 = new UITextBox();
            this.uiTextBox2 = new UITextBox();
            this.label6 = new Label();
            this.panel2 = new Panel();
            this.linkLabel1 = new LinkLabel();
            this.panel1.SuspendLayout();
            this.panel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // pnlBtm
            // 
            this.pnlBtm.FillColor = Color.Transparent;
            this.pnlBtm.Location = new Point(1, 342);
            this.pnlBtm.RectColor = Color.Transparent;
            this.pnlBtm.RectDisableColor = Color.Silver;
            this.pnlBtm.Size = new Size(518, 55);
            this.pnlBtm.Style = UIStyle.Custom;
            this.pnlBtm.StyleCustomMode = true;
            // 
            // txtPassword
            // 
            this.txtPassword.Cursor = Cursors.IBeam;
            this.txtPassword.FillColor = Color.White;
            this.txtPassword.Font = new Font("微软雅黑", 12F);
            this.txtPassword.Location = new Point(140, 57);
            this.txtPassword.Margin = new Padding(4, 5, 4, 5);
            this.txtPassword.Maximum = 2147483647D;
            this.txtPassword.Minimum = -2147483648D;
            this.txtPassword.MinimumSize = new Size(1, 1);
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.Padding = new Padding(5);
            this.txtPassword.PasswordChar = '*';
            this.txtPassword.RectColor = Color.FromArgb(224, 224, 224);
            this.txtPassword.Size = new Size(343, 29);
            this.txtPassword.Style = UIStyle.Custom;
            this.txtPassword.StyleCustomMode = true;
            this.txtPassword.TabIndex = 1;
            this.txtPassword.Watermark = "请输入";
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new Point(37, 57);
            this.label1.Name = "label1";
            this.label1.Size = new Size(80, 21);
            this.label1.TabIndex = 2;
            this.label1.Text = "CA口令：";
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new Point(37, 113);
            this.label2.Name = "label2";
            this.label2.Size = new Size(138, 21);
            this.label2.TabIndex = 3;
            this.label2.Text = "是否设置解密符：";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new Point(45, 18);
            this.label3.Name = "label3";
            this.label3.Size = new Size(74, 21);
            this.label3.TabIndex = 4;
            this.label3.Text = "解密符：";
            // 
            // label4
            // 
            this.label4.AutoSize = true;
            this.label4.Location = new Point(45, 74);
            this.label4.Name = "label4";
            this.label4.Size = new Size(106, 21);
            this.label4.TabIndex = 5;
            this.label4.Text = "确认解密符：";
            // 
            // radioButton1
            // 
            this.radioButton1.AutoSize = true;
            this.radioButton1.Checked = true;
            this.radioButton1.Location = new Point(0, 0);
            this.radioButton1.Name = "radioButton1";
            this.radioButton1.Size = new Size(44, 25);
            this.radioButton1.TabIndex = 6;
            this.radioButton1.TabStop = true;
            this.radioButton1.Text = "是";
            this.radioButton1.UseVisualStyleBackColor = true;
            this.radioButton1.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // radioButton2
            // 
            this.radioButton2.AutoSize = true;
            this.radioButton2.Location = new Point(77, 0);
            this.radioButton2.Name = "radioButton2";
            this.radioButton2.Size = new Size(44, 25);
            this.radioButton2.TabIndex = 7;
            this.radioButton2.Text = "否";
            this.radioButton2.UseVisualStyleBackColor = true;
            this.radioButton2.CheckedChanged += new EventHandler(this.radioButton1_CheckedChanged);
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.radioButton1);
            this.panel1.Controls.Add(this.radioButton2);
            this.panel1.Location = new Point(181, 113);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(302, 29);
            this.panel1.TabIndex = 8;
            // 
            // label5
            // 
            this.label5.BackColor = Color.Transparent;
            this.label5.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label5.ForeColor = Color.Red;
            this.label5.Location = new Point(41, 145);
            this.label5.Name = "label5";
            this.label5.Size = new Size(442, 52);
            this.label5.TabIndex = 9;
            this.label5.Text = "* 如果设置了解密符，在开标解密环节可以直接输入解密符进行解密。解密符与投标文件一一对应，且不支持修改，请谨记自己设置的解密符。多阶段标段只需设置一次解密符！①输入CA口令；②输入解密符；③确认解密符。";
            // 
            // uiTextBox1
            // 
            this.uiTextBox1.Cursor = Cursors.IBeam;
            this.uiTextBox1.FillColor = Color.White;
            this.uiTextBox1.Font = new Font("微软雅黑", 12F);
            this.uiTextBox1.Location = new Point(147, 14);
            this.uiTextBox1.Margin = new Padding(4, 5, 4, 5);
            this.uiTextBox1.Maximum = 2147483647D;
            this.uiTextBox1.Minimum = -2147483648D;
            this.uiTextBox1.MinimumSize = new Size(1, 1);
            this.uiTextBox1.Name = "uiTextBox1";
            this.uiTextBox1.Padding = new Padding(5);
            this.uiTextBox1.PasswordChar = '*';
            this.uiTextBox1.RectColor = Color.FromArgb(224, 224, 224);
            this.uiTextBox1.Size = new Size(343, 29);
            this.uiTextBox1.Style = UIStyle.Custom;
            this.uiTextBox1.StyleCustomMode = true;
            this.uiTextBox1.TabIndex = 10;
            this.uiTextBox1.Watermark = "请输入";
            this.uiTextBox1.KeyPress += new KeyPressEventHandler(this.uiTextBox1_KeyPress);
            // 
            // uiTextBox2
            // 
            this.uiTextBox2.Cursor = Cursors.IBeam;
            this.uiTextBox2.FillColor = Color.White;
            this.uiTextBox2.Font = new Font("微软雅黑", 12F);
            this.uiTextBox2.Location = new Point(148, 70);
            this.uiTextBox2.Margin = new Padding(4, 5, 4, 5);
            this.uiTextBox2.Maximum = 2147483647D;
            this.uiTextBox2.Minimum = -2147483648D;
            this.uiTextBox2.MinimumSize = new Size(1, 1);
            this.uiTextBox2.Name = "uiTextBox2";
            this.uiTextBox2.Padding = new Padding(5);
            this.uiTextBox2.PasswordChar = '*';
            this.uiTextBox2.RectColor = Color.FromArgb(224, 224, 224);
            this.uiTextBox2.Size = new Size(343, 29);
            this.uiTextBox2.Style = UIStyle.Custom;
            this.uiTextBox2.StyleCustomMode = true;
            this.uiTextBox2.TabIndex = 11;
            this.uiTextBox2.Watermark = "请输入";
            this.uiTextBox2.KeyPress += new KeyPressEventHandler(this.uiTextBox2_KeyPress);
            // 
            // label6
            // 
            this.label6.BackColor = Color.Transparent;
            this.label6.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.label6.ForeColor = Color.Red;
            this.label6.Location = new Point(45, 104);
            this.label6.Name = "label6";
            this.label6.Size = new Size(446, 21);
            this.label6.TabIndex = 12;
            this.label6.Text = "* 8~20位,要求至少包含小写字母、大写字母或数字中的两种";
            // 
            // panel2
            // 
            this.panel2.Controls.Add(this.label6);
            this.panel2.Controls.Add(this.uiTextBox2);
            this.panel2.Controls.Add(this.label3);
            this.panel2.Controls.Add(this.uiTextBox1);
            this.panel2.Controls.Add(this.label4);
            this.panel2.Location = new Point(1, 200);
            this.panel2.Name = "panel2";
            this.panel2.Size = new Size(518, 138);
            this.panel2.TabIndex = 13;
            // 
            // linkLabel1
            // 
            this.linkLabel1.AutoSize = true;
            this.linkLabel1.Font = new Font("微软雅黑", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            this.linkLabel1.Location = new Point(370, 180);
            this.linkLabel1.Name = "linkLabel1";
            this.linkLabel1.Size = new Size(56, 17);
            this.linkLabel1.TabIndex = 14;
            this.linkLabel1.TabStop = true;
            this.linkLabel1.Text = "了解更多";
            this.linkLabel1.LinkClicked += new LinkLabelLinkClickedEventHandler(this.linkLabel1_LinkClicked);
            // 
            // PasswordFrm4Jmf
            // 
            this.AutoScaleMode = AutoScaleMode.None;
            this.BackColor = Color.White;
            this.ClientSize = new Size(520, 400);
            this.Controls.Add(this.linkLabel1);
            this.Controls.Add(this.label5);
            this.Controls.Add(this.panel1);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.label1);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.panel2);
            this.Name = "PasswordFrm4Jmf";
            this.ShowRadius = false;
            this.ShowRect = false;
            this.ShowShadow = true;
            this.Style = UIStyle.Custom;
            this.StyleCustomMode = true;
            this.Text = "请输入CA口令";
            this.TitleForeColor = Color.FromArgb(59, 59, 59);
            this.TopMost = true;
            this.KeyDown += new KeyEventHandler(this.PasswordFrm4Jmf_KeyDown);
            this.Controls.SetChildIndex(this.panel2, 0);
            this.Controls.SetChildIndex(this.txtPassword, 0);
            this.Controls.SetChildIndex(this.label1, 0);
            this.Controls.SetChildIndex(this.label2, 0);
            this.Controls.SetChildIndex(this.pnlBtm, 0);
            this.Controls.SetChildIndex(this.panel1, 0);
            this.Controls.SetChildIndex(this.label5, 0);
            this.Controls.SetChildIndex(this.linkLabel1, 0);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.panel2.ResumeLayout(false);
            this.panel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
