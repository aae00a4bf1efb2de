/*
 * Shows the PDF kept for a selected tree node in a PdfiumViewer control, and lets the user import,
 * create, edit, export or clear that file. The fields are static, so the current node, the working
 * paths and the page configuration are shared by every instance and carry over from one page to
 * the next. Selecting a node makes ParentDataChanged look up the node's PDF and optional Word file
 * in the configured directory tree and pass the path to ShowPdf. The import and new flows write
 * files with fresh GUID names into the file folder and record them through SavePgbfAttachment,
 * which serializes the whole tree to the attachment path. Only after that are the files they
 * replace deleted, while RecoveryViewFrm undoes all of this for one node. Before files are deleted
 * or handed to the Word form, the viewer's document is disposed.
 */
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using PdfiumViewer;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.BT.App
{
    public partial class PdfViewFrm : UIPage
    {
        /// <summary>
        /// Because it is static, a page built without data keeps using the configuration from the
        /// last constructor that received some.
        /// </summary>
        public static PdfViewData _data;
        /// <summary>
        /// Folder holding every node's files; Value and Word in the tree are file names joined to
        /// this folder.
        /// </summary>
        public static string _filePath = string.Empty;
        public static string _attachmentPath = string.Empty;
        public static string _importedPdfPath = string.Empty;//本地临时路径
        public static string _importedWordPath = string.Empty;//本地临时路径
        public static bool isExistBill = false;//是否是清单（标书模块）
        public static string _parentNodeText = string.Empty;//树的父节点
        public static string _currentNodeText = string.Empty;//当前树节点

        /// <summary>
        /// Raised with true after a file is recorded for a node and with false after the node is
        /// cleared.
        /// </summary>
        public delegate void setTips(bool isShow);
        public static event setTips EventSetTips;//委托，更新评审报告tips
        /// <param name="data">界面配置数据</param>
        public PdfViewFrm(PdfViewData data = null)
        {
            InitializeComponent();

            if (data != null)
            {
                // Only a constructor given data replaces the shared configuration and paths.
                _data = data;
                _filePath = _data.FilePath;
                _attachmentPath = _data.AttachmentPath;
                // a new page shows no node yet (else the node a page showed before is not shown)
                _currentNodeText = string.Empty;
            }

            // The viewer keeps the loaded PDF open, and disposing it with the page releases that
            // file.
            this.Disposed += (s, e) =>
            {
                pdfViewer1.Document?.Dispose();
            };
        }

        /// <summary>
        /// 主数据源树状态改变:响应函数
        /// </summary>
        /// <param name="node"></param>
        /// <param name="pageIndex"></param>
        internal void ParentDataChanged(TreeNode node, int pageIndex)
        {
            WaitHelper.Close();
            // Selecting the same node again does nothing and the shown document stays. The
            // constructor empties _currentNodeText, so the first node picked on a new page is
            // loaded.
            if (node.Text == _currentNodeText) return;

            // The paths are reset before the lookup, so when the node has no file, Clear and
            // Export find null and treat the node as empty.
            _importedPdfPath = null;
            _importedWordPath = null;
            // A root node has no parent, so its own text serves as the directory name, which
            // matches how SavePgbfAttachment files it.
            _parentNodeText = node.Parent?.Text;
            _currentNodeText = node.Text;
            if (_parentNodeText.IsNull()) _parentNodeText = _currentNodeText;
            pdfViewer1.Visible = false;
            uiPanel2.Visible = false;
            btnEditFile.Visible = false;

            var tips = $"{_currentNodeText}打开失败";
            try
            {
                isExistBill = false;
                // Only the priced bill under the business review branch counts as a bill node.
                // That flag shows Export, restricts import to .18atb and ties the 投标报价 item to
                // this node.
                if (_currentNodeText.Contains("已标价工程量清单") && _parentNodeText.Contains("商务标评审"))
                    isExistBill = true;//对工程量清单的特殊处理

                btnExportFile.Visible = isExistBill;

                // The lookup reads only the first Nodes group of the directory whose Text equals
                // the parent text, then the first node with the current text. For example, parent
                // "商务标评审" and node "已标价工程量清单" give that entry's Value, joined to _filePath.
                var fileNode = _data.FileDirectorys.DirectoryList.Where(d => d.Text == _parentNodeText).FirstOrDefault()?.NodesList.FirstOrDefault()
                    ?.NodeList.Where(n => n.Text == _currentNodeText).FirstOrDefault();
                // With no entry or an empty Value the view stays hidden, and the finally block
                // closes the wait dialog.
                if ((fileNode?.Value).IsNull()) return;

                WaitHelper.Show("正在打开中，请稍候...");

                _importedPdfPath = Path.Combine(_filePath, fileNode.Value);
                // A Word companion makes the node editable; without one, Edit stays hidden.
                if (fileNode.Word.IsNotNull())
                {
                    btnEditFile.Visible = true;
                    _importedWordPath = Path.Combine(_filePath, fileNode.Word);
                }
                // A missing file only produces an error, and the node's entry in the tree is left
                // as it is.
                if (!File.Exists(_importedPdfPath))
                {
                    WaitHelper.Close();
                    UIMessageDialog.ShowErrorDialog(this, $"{_currentNodeText}文件不存在！", UIStyle.Red);
                    return;
                }
                ShowPdf(_importedPdfPath);
            }
            catch (Exception ex)
            {
                // Errors are only logged here, and the view stays hidden.
                LogManager.Instance.Error(new string[] { tips, ex.ToString() });
            }
            finally
            {
                WaitHelper.Close();
            }
        }

        /// <summary>
        /// 导入Pdf
        /// </summary>
        private void btnLoadFile_Click(object sender, EventArgs e)
        {
            //备份原文件
            var oldPdfPath = _importedPdfPath;
            // These backups let the node keep its previous files if the import fails. The old
            // files are deleted only once the new ones are in place.
            var oldWordPath = _importedWordPath;
            try
            {
                // Bill nodes accept only .18atb, while other nodes accept PDF and Word files.
                using var open = new OpenFileDialog()
                {
                    Filter = isExistBill ? "工程量清单(*.18atb;)|*.18atb;" : "导入文件(*.pdf;*.PDF;*.doc;*.docx;)|*.pdf;*.PDF;*.doc;*.docx;",
                    Title = "请选择文件"
                };
                if (open.ShowDialog() == DialogResult.OK)
                {
                    var filename = open.FileName;
                    if (!File.Exists(filename))
                    {
                        UIMessageDialog.ShowErrorDialog(this, "该文件不存在!", UIStyle.Red);
                        return;
                    }
                    // The extension is lowercased so ".PDF" matches. Const.ExtStr has to list
                    // every extension this method handles.
                    var ext = Path.GetExtension(filename).ToLower();
                    // the bill (.18atb) goes to the bill's node only
                    if (!Const.ExtStr.Contains(ext) || (ext == ".18atb" && !isExistBill))
                    {
                        UIMessageDialog.ShowErrorDialog(this, "不支持的文件格式!", UIStyle.Red);
                        return;
                    }

                    WaitHelper.Show("正在导入文件，请稍候...");

                    //生成临时WordPath，与PdfPath
                    var id = Guid.NewGuid().ToString();
                    var newPdfName = id + ".pdf";
                    // A fresh GUID name means the new file never lands on the path of the file the
                    // viewer may still hold open.
                    _importedPdfPath = Path.Combine(_filePath, newPdfName);
                    // A PDF is copied as it is; for Word files OfficeFrm produces the PDF at this
                    // path.
                    if (".pdf" == ext)
                    {
                        File.Copy(filename, _importedPdfPath);
                    }
                    // The Word copy keeps its own extension. This branch returns before the save
                    // below, because ShowPdfByOfficeFrm records and shows both files once
                    // OfficeFrm closes.
                    if (Const.ExtWordStr.Contains(ext))
                    {
                        _importedWordPath = Path.Combine(_filePath, id + ext);
                        File.Copy(filename, _importedWordPath);

                        // The wait dialog is closed before the modal Word form opens.
                        WaitHelper.Close();
                        OpenOfficeFrm(OfficeFrmEntryMode.Load);//播放的是pdf，Load指word导入
                        FileHelper.DeleteFile(oldPdfPath);
                        FileHelper.DeleteFile(oldWordPath);
                        return;
                    }

                    if (isExistBill && ext.Equals(".18atb"))
                    {
                        WaitHelper.SetTip("文件解析中，请稍候...");
                        // The bill is copied under its own name with overwrite, so importing the
                        // same bill again replaces the earlier copy.
                        var cachePath = Path.Combine(_filePath, Path.GetFileName(filename));
                        File.Copy(filename, cachePath, true);

                        //生成.18atb=>PDF
                        var bill = XmlHelper.DeserializeByPath<JingJiBiao>(cachePath);
                        // When parsing fails, the previous PDF path is restored and the old files
                        // are kept.
                        if (bill == null) {
                            _importedPdfPath = oldPdfPath;
                            WaitHelper.Close();
                            UIMessageDialog.ShowErrorDialog(this, "工程量清单导入失败!", UIStyle.Red);
                            return;
                        }
                        // 投标报价 shows the bill's total (ProjectInfoFrm locks it while there is a bill)
                        GlobalHelper.UpdateTbItemsByToken("TB_PRJ_TBBJY", bill.Zj);
                        WaitHelper.SetTip("正在转成PDF，请稍候...");
                        // The conversion must run before the merge, which takes the report output
                        // path and should leave the combined PDF at the new GUID path. If nothing
                        // is there, ShowPdf clears the node instead of showing it.
                        XmlBillHelper.XmlToPdf(bill);
                        var finallyReportPath = PathHelper.AppTempCopeDirByReport;

                        WaitHelper.SetTip("正在合并PDF，请稍候...");
                        MergePdfHelper.MergePdfFiles(finallyReportPath, _importedPdfPath);//合成PDF
                    }

                    WaitHelper.SetTip("正在打开中，请稍候...");
                    // ShowPdf disposes the old document before loading, which is why the old files
                    // can be deleted afterwards.
                    ShowPdf(_importedPdfPath);//播放的是pdf

                    // Only the PDF name is recorded and the Word name is stored empty, so Edit is
                    // not offered when this node is selected again.
                    SavePgbfAttachment(newPdfName, "");//保存文件到文件树
                    EventSetTips?.Invoke(true);//更新评审报告tips

                    FileHelper.DeleteFile(oldPdfPath);
                    FileHelper.DeleteFile(oldWordPath);
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error(new string[] { ex.ToString() });
                // The node keeps the files it had.
                _importedPdfPath = oldPdfPath;
                WaitHelper.Close();
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UIStyle.Red);
            }
            finally
            {
                WaitHelper.Close();
            }
        }

        /// <summary>
        /// 恢复查看界面
        /// </summary>
        private void RecoveryViewFrm()
        {
            //先释放文件流=》清除已播放的Pdf文件=》执行后续操作
            pdfViewer1.Document?.Dispose();
            // The viewer is detached from the disposed document before it is hidden.
            pdfViewer1.Document = null;
            pdfViewer1.Visible = false;
            uiPanel2.Visible = false;
            btnEditFile.Visible = false;
            // Both files are deleted only after the document is released. Then empty names are
            // recorded, so the node keeps its entry but ParentDataChanged finds no Value.
            FileHelper.DeleteFile(_importedPdfPath);
            FileHelper.DeleteFile(_importedWordPath);
            SavePgbfAttachment("", "");
            EventSetTips?.Invoke(false);//更新评审报告tips
            // Null paths make Clear and Export treat the node as empty.
            _importedPdfPath = null;
            _importedWordPath = null;

            // Clearing the bill also empties the 投标报价 item that the import filled from the bill
            // total.
            if (isExistBill)//对工程量清单的特殊处理
            {
                GlobalHelper.UpdateTbItemsByToken("TB_PRJ_TBBJY", "");
            }
        }

        /// <summary>
        /// 展示PDF
        /// </summary>
        private void ShowPdf(string pdfPath)
        {
            // The check reads the field, not the parameter; every caller passes _importedPdfPath.
            // A node whose file is missing gets cleared in the tree instead of showing an error.
            if (_importedPdfPath.IsNull() || !File.Exists(_importedPdfPath))
            {
                RecoveryViewFrm();
                return;
            }
            if (!pdfViewer1.Visible) pdfViewer1.Visible = true;
            if (!uiPanel2.Visible) uiPanel2.Visible = true;

            pdfViewer1.Document?.Dispose();
            pdfViewer1.Document = null;
            // Any earlier document is released first so its file is not kept open, and the zoom is
            // set after the new document is attached.
            pdfViewer1.Document = PdfDocument.Load(this, pdfPath);
            pdfViewer1.Renderer.Zoom = 1.5;//默认缩放倍数
        }

        /// <summary>
        /// 清除文件
        /// </summary>
        private void btnClearFile_Click(object sender, EventArgs e)
        {
            // A node with nothing loaded has nothing to clear.
            if (_importedPdfPath == null) return;
            try
            {
                RecoveryViewFrm();

                UIMessageDialog.ShowInfoDialog(this, "文件清除完成，请重新上传!", Style);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error(new string[] { $"btnClearFile_Click:{ex}" });
            }
        }

        /// <summary>
        /// 保存pdf文件到文件树
        /// </summary>
        /// <param name="pdfName">文件名</param>
        private void SavePgbfAttachment(string pdfName = "", string wordName = "")
        {
            //保存文件
            var f = _data.FileDirectorys;
            // If no directory matches the parent text, one is created with a single Nodes group,
            // the same first group that ParentDataChanged reads.
            var f_d = f.DirectoryList.Where(d => d.Text == _parentNodeText).FirstOrDefault();//获取父节点
            if (f_d == null)
            {
                var newNodes = new Nodes();
                newNodes.NodeList.Add(new Node { Text = _currentNodeText, Value = pdfName, Word = wordName });
                var fileDirectory = new FileDirectory()
                {
                    Text = _parentNodeText,
                    NodesList = new List<Nodes>() { newNodes }
                };
                f.DirectoryList.Add(fileDirectory);
            }
            else
            {
                // Only the first Nodes group is searched or extended, matching the lookup in
                // ParentDataChanged.
                var f_ns = f_d.NodesList.FirstOrDefault();
                var f_n = f_ns.NodeList.Where(n => n.Text == _currentNodeText).FirstOrDefault();
                if (f_n == null)
                {
                    f_ns.NodeList.Add(new Node { Text = _currentNodeText, Value = pdfName, Word = wordName });
                }
                else
                {
                    f_n.Value = pdfName;
                    f_n.Word = wordName;
                }
            }
            // Every save rewrites the whole tree to the attachment file.
            XmlHelper.SerializerFile(_data.FileDirectorys, _attachmentPath);
        }

        /// <summary>
        /// 导出已标价工程量清单
        /// </summary>
        private void btnExportFile_Click(object sender, EventArgs e)
        {
            var tips = "已标价工程量清单提取失败！";
            try
            {
                // Null means no file was loaded or found for this node.
                if (_importedPdfPath == null)
                {
                    UIMessageDialog.ShowInfoDialog(this, "请先导入工程量清单！", Style);
                    return;
                }
                if (!File.Exists(_importedPdfPath))
                {
                    UIMessageDialog.ShowErrorDialog(this, tips, UIStyle.Red);
                    LogManager.Instance.Error(new string[] { tips });
                    return;
                }

                //生成要保存的路径
                var save = new SaveFileDialog
                {
                    Title = "请选择要保存的文件路径",
                    InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop),
                    RestoreDirectory = true,
                    CheckPathExists = true,//显示警告如果用户指定主文件不存在
                    OverwritePrompt = true,//显示警告如果用户指定的文件名已经存在
                    Filter = "已标价工程量清单|*.pdf",
                    FileName = "已标价工程量清单"
                };
                if (save.ShowDialog() == DialogResult.OK)
                {
                    // Overwrite is allowed because the dialog's OverwritePrompt has already asked
                    // the user.
                    File.Copy(_importedPdfPath, save.FileName, true);
                    save.Dispose();

                    UIMessageDialog.ShowInfoDialog(this, "提取成功！", Style);
                    LogManager.Instance.Info(new string[] { "已标价工程量清单 提取成功" });
                }                
            }
            catch (Exception ex)
            {
                UIMessageDialog.ShowErrorDialog(this, tips, UIStyle.Red);
                LogManager.Instance.Error(new string[] { ex.ToStr() });
            }
        }

        /// <summary>
        /// 修改
        /// </summary>
        private void btnEditFile_Click(object sender, EventArgs e)
        {
            OpenOfficeFrm(OfficeFrmEntryMode.Edit);
        }

        /// <summary>
        /// 【修改】打开Word
        /// </summary>
        /// <param name="entryMode">打开方式</param>
        private void OpenOfficeFrm(OfficeFrmEntryMode entryMode)
        {
            //先释放文件流=》清除已播放的Pdf文件=》执行后续操作
            pdfViewer1.Document?.Dispose();
            pdfViewer1.Document = null;
            pdfViewer1.Visible = false;
            uiPanel2.Visible = false;

            try
            {
                // OfficeFrm receives both paths: Load converts the copied Word file, AddWord
                // creates files at the new GUID paths, and Edit opens the existing Word file.
                using (var officeFrm = new OfficeFrm(entryMode, _importedWordPath, _importedPdfPath))
                {
                    officeFrm.ShowDialog(this);
                    // After the modal closes, the names are recorded and the PDF is shown. If no
                    // PDF was produced, ShowPdf clears the node.
                    ShowPdfByOfficeFrm(officeFrm.IsCancelOrException);
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error(new string[] { $"OfficeFrm打开失败:{entryMode},{ex}" });
                // The advice in the message depends on the mode: create outside, edit outside, or
                // import a PDF.
                var frmTips = "未安装Office或软航驱动，";
                if (entryMode == OfficeFrmEntryMode.AddWord)
                {
                    frmTips += "请在软件外新建后重新导入！";
                }
                else if (entryMode == OfficeFrmEntryMode.Edit)
                {
                    frmTips += "请在软件外修改后重新导入！";
                }
                else frmTips += "请导入PDF文件！";

                UIMessageDialog.ShowErrorDialog(this, frmTips, UIStyle.Red);
            }
        }

        /// <summary>
        /// 【修改】Word展示Pdf
        /// </summary>
        private void ShowPdfByOfficeFrm(bool isCancelOrException)
        {
            btnEditFile.Visible = true;
            // Both names are stored, so Edit is offered again when the node is reselected.
            SavePgbfAttachment(Path.GetFileName(_importedPdfPath), Path.GetFileName(_importedWordPath));
            EventSetTips?.Invoke(true);//更新评审报告tips
            ShowPdf(_importedPdfPath);
        }

        /// <summary>
        /// 【新建】=》生成新的Pdf和Word
        /// </summary>
        private void btnAddWord_Click(object sender, EventArgs e)
        {
            // The user is asked only when a Word file exists, so a node with only a PDF is
            // replaced without asking.
            if (_importedWordPath.IsNotNull() && File.Exists(_importedWordPath))
            {
                if (!UIMessageDialog.ShowAskDialog(this, "【新建】操作会清除已导入的文件, 确定要【新建】吗？", UIStyle.Blue))
                {
                    return;
                }
            }            
            try
            {
                var oldPdfPath = _importedPdfPath;
                var oldWordPath = _importedWordPath;
                var id = Guid.NewGuid().ToString();
                _importedPdfPath = Path.Combine(_filePath, id + ".pdf");
                // New documents start as .doc under the same GUID as their PDF.
                _importedWordPath = Path.Combine(_filePath, id + ".doc");
                OpenOfficeFrm(OfficeFrmEntryMode.AddWord);
                // OpenOfficeFrm handles its own errors, so these deletions run after it returns
                // either way.
                FileHelper.DeleteFile(oldPdfPath);
                FileHelper.DeleteFile(oldWordPath);
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error(new string[] { $"新建Word失败:{ex}" });
                UIMessageDialog.ShowErrorDialog(this, "新建Word失败，请在软件外新建后重新导入！", UIStyle.Red);
            }
        }
    }
}
