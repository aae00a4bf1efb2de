/*
 * A hidden, nearly invisible helper form that shows a single Open or Save file dialog when it
 * loads, then closes itself. The command string passed to the constructor is stored in OpenType.
 * "pdf" or "ofd" in that string narrows the file filter, and "OpenFile" chooses the open dialog;
 * anything else gets the save dialog. The chosen path is kept in filePath and read through
 * GetFilePath, so a caller shows the form modally and queries it after ShowDialog returns.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Drawing;

namespace USBListener
{
    public partial class MainForm : Form
    {
        public MainForm()
        {
            InitializeComponent();
            this.Size = new Size(10, 10);
        }

        private string OpenType;

        public MainForm(string openType)
        {
            InitializeComponent();
            this.Size = new Size(10, 10);
            OpenType = openType;
            TopMost = true;
            ShowIcon = false;
            ShowInTaskbar = false;
        }

        private string filePath;

        /// <summary>  
        /// 打开文件  
        /// </summary>  
        private string GetOpenFilePath(string fileType="")
        {
            //创建对话框  
            OpenFileDialog openDialog = new OpenFileDialog();
            //对话框标题  
            openDialog.Title = "打开文档";
            string strFilter = "PDF 和 OFD 文档 (*.pdf;*.ofd)|*.pdf;*.ofd";
            if (fileType == "pdf") strFilter = "PDF 文档 (*.pdf)|*.pdf";
            else if (fileType == "ofd") strFilter = "OFD 文档 (*.ofd)|*.ofd";
            openDialog.Filter = strFilter;
            if (openDialog.ShowDialog(this) == DialogResult.OK)
            {
                filePath = openDialog.FileName;
            }
            // A cancelled dialog leaves filePath unchanged, which is null on a fresh form.
            return filePath;
        }

        /// <summary>  
        /// 文档另存为  
        /// </summary>  
        private string GetSaveFilePath(string fileType="")
        {
            SaveFileDialog sfd = new SaveFileDialog();
            sfd.Title = "文档另存为";
            string strFilter = "PDF 文档 (*.pdf)|*.pdf|OFD 文档 (*.ofd)|*.ofd";
            if (fileType == "pdf") strFilter = "PDF 文档 (*.pdf)|*.pdf";
            else if (fileType == "ofd") strFilter = "OFD 文档 (*.ofd)|*.ofd";
            sfd.Filter = strFilter;
            //如果在文档另存为的时候，用户点击的是保存按钮  
            if (sfd.ShowDialog(this) == System.Windows.Forms.DialogResult.OK)
            {
                filePath = sfd.FileName;
            }
            // Like the open case, a cancel returns the earlier value, null for a new form.
            return filePath;
        }

        private void SavePath(string FilePath)
        {
            try
            {
                HttpUtil.Log(FilePath, "Path.log");
            }
            catch
            {
            }
        }

        public string GetFilePath()
        {
            return filePath;
        }

        private void MainForm_Load(object sender, EventArgs e)
        {
            this.Visible = true;
            this.TopMost = true;
            string fileType = "";
            // The order of these checks matters: a string containing both pdf and ofd gets the pdf
            // filter, and "SaveFile_ofd" gives fileType "ofd" and, lacking "OpenFile", the save
            // dialog.
            if (OpenType.Contains("pdf"))
            {
                fileType = "pdf";
            }
            else if (OpenType.Contains("ofd"))
            {
                fileType = "ofd";
            }

           if (OpenType.Contains("OpenFile"))
            {
                GetOpenFilePath(fileType);
            }
            else
            {
                GetSaveFilePath(fileType);
            }
            // Closing from Load ends the caller's modal ShowDialog as soon as the file dialog
            // returns.
            Close();
        }

    }
}
