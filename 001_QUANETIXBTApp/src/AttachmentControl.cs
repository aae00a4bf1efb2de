/*
 * Shows one attachment field as a row: a label, a read-only text box holding the current value,
 * and upload, download and delete icon buttons, plus a hint and preview link shown only when a
 * template exists. The control does no file transfer itself; every action ends in the
 * AttachmentHandle event, which carries the action kind and a local path for the subscriber to
 * use. Uploads go through UploadFileForm when a template exists, or otherwise a plain file picker
 * with an existence check and a size limit.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;

namespace QUANETIX.BT.App
{

    public class AttachmentControl : UserControl
    {
        /// <summary>
        /// When false, the hint and preview panel is hidden and the upload button skips
        /// UploadFileForm.
        /// </summary>
        private readonly bool isExistTemplate;
        /// <summary>
        /// Read only for MBName, the name used when saving the template.
        /// </summary>
        private readonly Attachment cbfjAttachment;

        private TableLayoutPanel tableLayoutPanel1;
        public UISymbolLabel uISymbolLabel;
        private TableLayoutPanel tableLayoutPanel2;
        private UIButton uiButton1;
        private UIButton uiButton2;
        private UIButton uiButton3;
        public UITextBox uiTextBox;
        private UIToolTip uiToolTip1;
        private Panel panel1;
        private UILabel uiLabel1;
        private UILabel uiLabel2;
        private System.ComponentModel.IContainer components = null;

        public AttachmentControl(SummaryItem item, Attachment cbfjAttachment, bool isExistTemplate)
        {
            InitializeComponent();
            this.uISymbolLabel.Text = item.Text + ":";
            // The text box takes the item's token as its Name, so a parent can find it by token.
            this.uiTextBox.Name = item.Token;
            this.uiTextBox.Text = item.Value;
            this.uiTextBox.ReadOnly = true;

            if (!string.IsNullOrWhiteSpace(item.Tips))
                this.uiToolTip1.SetToolTip(this.uiButton1, item.Tips);

            this.uiToolTip1.SetToolTip(this.uiButton2, "下载");
            this.uiToolTip1.SetToolTip(this.uiButton3, "删除");

            this.cbfjAttachment = cbfjAttachment;
            this.isExistTemplate = isExistTemplate;

            if (!this.isExistTemplate)
            {
                panel1.Visible = false;
            }
        }

        /// <summary>
        /// This delegate is named EventHandler and so hides System.EventHandler inside the class,
        /// which is why InitializeComponent writes System.EventHandler in full.
        /// </summary>
        public delegate void EventHandler(object sender, EventArgs e, AttachmentEventEnum eventType, string filePath);

        /// <summary>
        /// For upload and both downloads the path is a local file chosen by the user; for DEL and
        /// PREVIEW it is empty. EventArgs is null on the UploadFileForm route.
        /// </summary>
        public event EventHandler AttachmentHandle;

        private void uiButton1_Click(object sender, EventArgs e)
        {
            if (isExistTemplate)
            {
                var uploadFileForm = new controls.UploadFileForm();
                uploadFileForm.ButtonClickHandler += UploadFileFormBtnHandle;
                uploadFileForm.ShowDialog(this);
                // IsOK is read after the modal form closes, so the event fires only if the user
                // confirmed there.
                if (uploadFileForm.IsOK)
                {
                    AttachmentHandle?.Invoke(this, null, AttachmentEventEnum.UPLOAD, uploadFileForm.FilePath);
                }

                // A form shown with ShowDialog is not disposed when it closes, so it is disposed
                // here.
                uploadFileForm.Dispose();
            }
            else
            {
                Upload(sender, e);
            }
        }

        private void uiButton2_Click(object sender, EventArgs e)
        {
            Download(sender, e);
        }

        /// <summary>
        /// Only the template download button name is acted on; any other name passed in is ignored.
        /// </summary>
        private void UploadFileFormBtnHandle(string btnName, string filePath)
        {
            switch (btnName)
            {
                case "模板下载":
                    string name = cbfjAttachment.MBName;

                    var saveFileDialog = new SaveFileDialog
                    {
                        Title = "请选择要保存的文件路径",
                        InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                        RestoreDirectory = true,
                        CheckPathExists = true,
                        OverwritePrompt = false,
                        Filter = "唱标附件模板|*" + Path.GetExtension(name),
                        FileName = Path.GetFileNameWithoutExtension(name) + "-" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(name)
                    };

                    if (saveFileDialog.ShowDialog() == DialogResult.OK)
                    {
                        AttachmentHandle?.Invoke(this, null, AttachmentEventEnum.DOWNLOAD_TEMPLATE, saveFileDialog.FileName);
                    }
                    saveFileDialog.Dispose();

                    break;
            }
        }

        private void Upload(object sender, EventArgs e)
        {
            using OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);
            fileDialog.Multiselect = false;
            // The dialog title is the item's Tips when set at construction, otherwise empty.
            fileDialog.Title = this.uiToolTip1.GetToolTip(this.uiButton1);
            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                string strName = fileDialog.FileName;

                //添加文件系统权限
				string account = "Administrator";
				string userName = Environment.UserName;
				string right = "F";
				// Right "F" is granted to both accounts on the chosen path before the file is
				// checked or handed on: the administrator the program runs as and the user who
				// chose it, not every user of the machine.
				FileHelper.AddDirectorySecurity(strName, account, right);
				FileHelper.AddDirectorySecurity(strName, userName, right);

                if (!File.Exists(strName))
                {
                    UIMessageTip.ShowError("该文件不存在！", 3000, null, null, false);
                    return;
                }

                FileInfo fileInfo = new FileInfo(strName);
                int limitSize = 50; //单位Ｍ
                // 50 * 1024 * 1024 = 52,428,800 bytes, which fits in int; a file of exactly that
                // size is accepted.
                if (fileInfo.Length > limitSize * 1024 * 1024)
                {
                    UIMessageTip.ShowWarning(string.Format("唱标附件大小不能超过{0}M！", limitSize), 3000, null, null, false);
                    return;
                }

                AttachmentHandle?.Invoke(this, e, AttachmentEventEnum.UPLOAD, strName);
                fileDialog.Dispose();
            }
        }

        private void Download(object sender, EventArgs e)
        {
            // The text box value supplies only the extension for the save name; with no value
            // there is nothing to download.
            string fileName = this.uiTextBox.Text;
            if (string.IsNullOrWhiteSpace(fileName))
                return;

            var saveFileDialog = new SaveFileDialog
            {
                Title = "请选择要保存的文件路径",
                InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                RestoreDirectory = true,
                CheckPathExists = true,
                OverwritePrompt = false,
                Filter = "唱标附件|*" + Path.GetExtension(fileName),
                FileName = "唱标附件-" + DateTime.Now.ToString("yyyyMMddHHmmss") + Path.GetExtension(fileName)
            };

            if (saveFileDialog.ShowDialog() == DialogResult.OK)
            {
                AttachmentHandle?.Invoke(this, e, AttachmentEventEnum.DOWNLOAD, saveFileDialog.FileName);
            }
            saveFileDialog.Dispose();
        }

        private void uiButton3_Click(object sender, EventArgs e)
        {
            // Raised straight away with no confirmation; any confirming is left to the subscriber.
            AttachmentHandle?.Invoke(this, e, AttachmentEventEnum.DEL, "");
        }

        private void uiLabel2_Click(object sender, EventArgs e)
        {
            AttachmentHandle?.Invoke(this, e, AttachmentEventEnum.PREVIEW, "");
        }

        protected override void Dispose(bool disposing)
        {
            // components holds the tooltip, which is created with it as container.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Row one puts the label in a 130px column, then the text box and three 27px icon buttons;
        /// row two holds the hint and the clickable preview label.
        /// </summary>
        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.uISymbolLabel = new UISymbolLabel();
            this.tableLayoutPanel2 = new TableLayoutPanel();
            this.uiButton1 = new UIButton();
            this.uiButton2 = new UIButton();
            this.uiButton3 = new UIButton();
            this.uiTextBox = new UITextBox();
            this.panel1 = new Panel();
            this.uiToolTip1 = new UIToolTip(this.components);
            this.uiLabel1 = new UILabel();
            this.uiLabel2 = new UILabel();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.panel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 130F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uISymbolLabel, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.panel1, 1, 1);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 2;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 25F));
            this.tableLayoutPanel1.Size = new Size(708, 45);
            this.tableLayoutPanel1.TabIndex = 5;
            // 
            // uISymbolLabel
            // 
            this.uISymbolLabel.Dock = DockStyle.Fill;
            this.uISymbolLabel.Font = new Font("微软雅黑", 10F);
            this.uISymbolLabel.Location = new Point(20, 0);
            this.uISymbolLabel.Margin = new Padding(20, 0, 0, 0);
            this.uISymbolLabel.MinimumSize = new Size(1, 1);
            this.uISymbolLabel.Name = "uISymbolLabel";
            this.uISymbolLabel.Padding = new Padding(19, 0, 0, 0);
            this.uISymbolLabel.RadiusSides = UICornerRadiusSides.None;
            this.uISymbolLabel.RectSides = ToolStripStatusLabelBorderSides.None;
            this.uISymbolLabel.Size = new Size(110, 25);
            this.uISymbolLabel.Style = UIStyle.Custom;
            this.uISymbolLabel.StyleCustomMode = true;
            this.uISymbolLabel.Symbol = 61545;
            this.uISymbolLabel.SymbolColor = Color.Red;
            this.uISymbolLabel.SymbolSize = 15;
            this.uISymbolLabel.TabIndex = 1;
            this.uISymbolLabel.Text = "uiSymbolLabel1";
            this.uISymbolLabel.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.ColumnCount = 4;
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 27F));
            this.tableLayoutPanel2.Controls.Add(this.uiButton1, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiButton2, 2, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiButton3, 3, 0);
            this.tableLayoutPanel2.Controls.Add(this.uiTextBox, 0, 0);
            this.tableLayoutPanel2.Dock = DockStyle.Fill;
            this.tableLayoutPanel2.Location = new Point(130, 0);
            this.tableLayoutPanel2.Margin = new Padding(0, 0, 24, 0);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 1;
            this.tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel2.Size = new Size(554, 25);
            this.tableLayoutPanel2.TabIndex = 2;
            // 
            // uiButton1
            // 
            this.uiButton1.BackgroundImage = global::QUANETIX.BT.App.Properties.Resources.上传;
            this.uiButton1.BackgroundImageLayout = ImageLayout.Center;
            this.uiButton1.Cursor = Cursors.Hand;
            this.uiButton1.FillColor = Color.Transparent;
            this.uiButton1.Font = new Font("微软雅黑", 12F);
            this.uiButton1.Location = new Point(476, 3);
            this.uiButton1.MinimumSize = new Size(1, 1);
            this.uiButton1.Name = "uiButton1";
            this.uiButton1.RectColor = Color.Transparent;
            this.uiButton1.Size = new Size(21, 19);
            this.uiButton1.Style = UIStyle.Custom;
            this.uiButton1.StyleCustomMode = true;
            this.uiButton1.TabIndex = 0;
            this.uiButton1.Click += new System.EventHandler(this.uiButton1_Click);
            // 
            // uiButton2
            // 
            this.uiButton2.BackgroundImage = global::QUANETIX.BT.App.Properties.Resources.下载;
            this.uiButton2.BackgroundImageLayout = ImageLayout.Center;
            this.uiButton2.Cursor = Cursors.Hand;
            this.uiButton2.FillColor = Color.Transparent;
            this.uiButton2.Font = new Font("微软雅黑", 12F);
            this.uiButton2.Location = new Point(503, 3);
            this.uiButton2.MinimumSize = new Size(1, 1);
            this.uiButton2.Name = "uiButton2";
            this.uiButton2.RectColor = Color.Transparent;
            this.uiButton2.Size = new Size(21, 19);
            this.uiButton2.Style = UIStyle.Custom;
            this.uiButton2.StyleCustomMode = true;
            this.uiButton2.TabIndex = 1;
            this.uiButton2.Click += new System.EventHandler(this.uiButton2_Click);
            // 
            // uiButton3
            // 
            this.uiButton3.BackgroundImage = global::QUANETIX.BT.App.Properties.Resources.删除;
            this.uiButton3.BackgroundImageLayout = ImageLayout.Center;
            this.uiButton3.Cursor = Cursors.Hand;
            this.uiButton3.FillColor = Color.Transparent;
            this.uiButton3.Font = new Font("微软雅黑", 12F);
            this.uiButton3.Location = new Point(530, 3);
            this.uiButton3.MinimumSize = new Size(1, 1);
            this.uiButton3.Name = "uiButton3";
            this.uiButton3.RectColor = Color.Transparent;
            this.uiButton3.Size = new Size(21, 19);
            this.uiButton3.Style = UIStyle.Custom;
            this.uiButton3.StyleCustomMode = true;
            this.uiButton3.TabIndex = 2;
            this.uiButton3.Click += new System.EventHandler(this.uiButton3_Click);
            // 
            // uiTextBox
            // 
            this.uiTextBox.Cursor = Cursors.IBeam;
            this.uiTextBox.Dock = DockStyle.Fill;
            this.uiTextBox.FillColor = Color.White;
            this.uiTextBox.Font = new Font("微软雅黑", 10F);
            this.uiTextBox.Location = new Point(4, 5);
            this.uiTextBox.Margin = new Padding(4, 5, 4, 5);
            this.uiTextBox.Maximum = 2147483647D;
            this.uiTextBox.Minimum = -2147483648D;
            this.uiTextBox.MinimumSize = new Size(1, 1);
            this.uiTextBox.Name = "uiTextBox";
            this.uiTextBox.Padding = new Padding(5);
            this.uiTextBox.RadiusSides = UICornerRadiusSides.None;
            this.uiTextBox.RectColor = Color.FromArgb(200, 200, 200);
            this.uiTextBox.Size = new Size(465, 25);
            this.uiTextBox.Style = UIStyle.Custom;
            this.uiTextBox.StyleCustomMode = true;
            this.uiTextBox.TabIndex = 3;
            // 
            // panel1
            // 
            this.panel1.Controls.Add(this.uiLabel2);
            this.panel1.Controls.Add(this.uiLabel1);
            this.panel1.Dock = DockStyle.Fill;
            this.panel1.Location = new Point(130, 25);
            this.panel1.Margin = new Padding(0);
            this.panel1.Name = "panel1";
            this.panel1.Size = new Size(578, 25);
            this.panel1.TabIndex = 3;
            // 
            // uiToolTip1
            // 
            this.uiToolTip1.BackColor = Color.FromArgb(54, 54, 54);
            this.uiToolTip1.ForeColor = Color.FromArgb(239, 239, 239);
            this.uiToolTip1.OwnerDraw = true;
            // 
            // uiLabel1
            // 
            this.uiLabel1.AutoSize = true;
            this.uiLabel1.Dock = DockStyle.Left;
            this.uiLabel1.Font = new Font("微软雅黑", 10F);
            this.uiLabel1.ForeColor = Color.DimGray;
            this.uiLabel1.Location = new Point(0, 0);
            this.uiLabel1.Name = "uiLabel1";
            this.uiLabel1.Size = new Size(233, 20);
            this.uiLabel1.Style = UIStyle.Custom;
            this.uiLabel1.StyleCustomMode = true;
            this.uiLabel1.TabIndex = 0;
            this.uiLabel1.Text = "上传文件后，请点击预览进行确认。";
            this.uiLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // uiLabel2
            // 
            this.uiLabel2.AutoSize = true;
            this.uiLabel2.Cursor = Cursors.Hand;
            this.uiLabel2.Dock = DockStyle.Left;
            this.uiLabel2.Font = new Font("微软雅黑", 10F);
            this.uiLabel2.ForeColor = Color.FromArgb(44, 155, 255);
            this.uiLabel2.Location = new Point(233, 0);
            this.uiLabel2.Name = "uiLabel2";
            this.uiLabel2.Size = new Size(37, 20);
            this.uiLabel2.Style = UIStyle.Custom;
            this.uiLabel2.StyleCustomMode = true;
            this.uiLabel2.TabIndex = 1;
            this.uiLabel2.Text = "预览";
            this.uiLabel2.TextAlign = ContentAlignment.MiddleCenter;
            this.uiLabel2.Click += new System.EventHandler(this.uiLabel2_Click);
            // 
            // AttachmentControl
            // 
            this.AutoScaleDimensions = new SizeF(6F, 12F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "AttachmentControl";
            this.Size = new Size(708, 45);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel2.ResumeLayout(false);
            this.panel1.ResumeLayout(false);
            this.panel1.PerformLayout();
            this.ResumeLayout(false);
        }
    }
}
