/*
 * Lets the user import, preview and delete up to three attachments: the main tender file (PDF or
 * Word), the priced bill (.18atb) and the project manager PDF, each through its own UploadControl
 * in the left panel, with the chosen file shown in a PDF viewer on the right. Every import copies
 * or converts the picked file into the project folder under a new GUID name, records that name
 * under a token through SaveAttachment, which rewrites the configuration file, and then opens it
 * with OpenPDFViewer. PreviewPDF, DeleteFun and the Load handler find the stored file again by the
 * same token strings, so those strings must match across all of them. A large main tender PDF may
 * have its images compressed with Spire.Pdf before it is stored.
 */
using QUANETIX.BT.App.controls;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.Forms;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using Spire.Pdf.Utilities;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    public class UploadFrm : UIPage
    {
        /// <summary>
        /// Holds the project folder, attachment list, evaluation index entity and file paths; the
        /// constructor copies them into fields once.
        /// </summary>
        private ConfData _confData;
        /// <summary>
        /// Holds the same list object as the configuration, so entries changed here are what
        /// SaveAttachment writes out when it serializes the configuration.
        /// </summary>
        private List<Attachment> _attachmentList;
        /// <summary>
        /// Evaluation index data; DeleteFun clears its page ranges when the main tender file is
        /// removed and writes it back to _pbbfFilePath.
        /// </summary>
        private FileDirectorys _pbbfEntity;
        private string _pbbfFilePath;
        /// <summary>
        /// Project folder where every imported file is stored and against which stored attachment
        /// names are resolved.
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// Static, so shared by every instance; holds the full path of the file last imported or
        /// previewed and is reset to empty when an import fails or a file is deleted.
        /// </summary>
        public static string _importedPdfPath = string.Empty;
        /// <summary>
        /// OpenPDFViewer creates one of these two viewers per call, depending on the file's page
        /// count and size.
        /// </summary>
        public PDFViewerControl pdfViewerControl1;
        public IWebPDFFunControl pdfViewer2;

        private UITitlePanel uiTitlePanel1;
        private TableLayoutPanel tableLayoutPanel1;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Control for the main tender file; unlike the bill and project manager controls it is
        /// added on every load.
        /// </summary>
        private UploadControl tbControl = new UploadControl();

        /// <summary>
        /// 投标报价控件
        /// </summary>
        private UploadControl billControl = new UploadControl();

        /// <summary>
        /// 项目经理控件
        /// </summary>
        private UploadControl pmInfoControl = new UploadControl();

        /// <summary>
        /// Values are read once here, so later changes to confData's paths or attachment list
        /// reference are not seen by this page.
        /// </summary>
        public UploadFrm(ConfData confData)
        {
            InitializeComponent();
            this._confData = confData;
            _filePath = _confData.FilePath;
            _attachmentList = _confData.Configuration?.Attachments?.AttachmentList;
            _pbbfEntity = _confData.PbbfEntity;
            _pbbfFilePath = _confData.PbbfFilePath;
        }

        /// <summary>
        /// Builds the optional bill and project manager controls only when their global flags are
        /// set, and always builds the main tender control.
        /// </summary>
        private void UploadFrm_Load(object sender, EventArgs e)
        {
            // Runs before tbControl is configured; this works because tbControl is created by its
            // field initializer, and OpenPDFViewer only toggles its visibility.
            PreviewPDF("投标文件PDF_raw");

            if (GlobalHelper.IsExistBill)
            {
                billControl.titleLabel.Text = "投标报价(.18atb)";
                billControl.label3.Text = "投标报价";
                billControl.btnImport.Text = "导入投标报价";
                billControl.Dock = DockStyle.Top;
                billControl.ImportEvent += btnBillImport_Click;
                billControl.PreviewEvent += btnBillPreview_Click;
                billControl.DeleteEvent += btnBillDelete_Click;
                uiTitlePanel1.Controls.Add(billControl);

                // The file panel is shown only when the recorded name exists as a file in the
                // project folder; an empty name or a missing file shows the import button instead.
                string fileName = _attachmentList?.Where(m => m.Token == "已标价工程量清单PDF")?.FirstOrDefault()?.Value;
                if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(Path.Combine(_filePath, fileName)))
                {
                    billControl.btnImport.Visible = false;
                    billControl.tableLayoutPanel.Visible = true;
                }
                else
                {
                    billControl.btnImport.Visible = true;
                    billControl.tableLayoutPanel.Visible = false;
                }
            }

            if (GlobalHelper.IsExistPMInfo)
            {
                pmInfoControl.titleLabel.Text = "项目经理信息";
                pmInfoControl.label3.Text = "项目经理信息";
                pmInfoControl.btnImport.Text = "导入项目经理信息";
                pmInfoControl.Dock = DockStyle.Top;
                pmInfoControl.ImportEvent += PMImportEvent;
                pmInfoControl.PreviewEvent += PMPreviewEvent;
                pmInfoControl.DeleteEvent += PMDeleteEvent;
                uiTitlePanel1.Controls.Add(pmInfoControl);

                // Same rule as for the bill control, using List.Find on the project manager token.
                string fileName = _attachmentList?.Find(m => m.Token == "项目经理信息")?.Value;
                if (!string.IsNullOrWhiteSpace(fileName) && File.Exists(Path.Combine(_filePath, fileName)))
                {
                    pmInfoControl.btnImport.Visible = false;
                    pmInfoControl.tableLayoutPanel.Visible = true;
                }
                else
                {
                    pmInfoControl.btnImport.Visible = true;
                    pmInfoControl.tableLayoutPanel.Visible = false;
                }
            }
            tbControl.titleLabel.Text = "投标文件";
            tbControl.label3.Text = "投标文件";
            tbControl.btnImport.Text = "导入投标文件";
            tbControl.Dock = DockStyle.Top;
            tbControl.ImportEvent += btnTbImport_Click;
            tbControl.PreviewEvent += btnTbPreview_Click;
            tbControl.DeleteEvent += btnTbDelete_Click;
            uiTitlePanel1.Controls.Add(tbControl);
        }

        /// <summary>
        /// Imports a PDF or Word file as the main tender file, stores it as "&lt;guid&gt;.pdf" in
        /// the project folder and opens it for confirmation.
        /// </summary>
        private void btnTbImport_Click(object sender, EventArgs e)
        {
            // Declared outside the try so the finally block can delete the temporary converted
            // PDF; it stays empty for PDF input.
            string wordToPdfPath = string.Empty;

            try
            {
                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    fileDialog.Title = "导入投标文件";
                    fileDialog.Filter = "导入文件(*.pdf;*.PDF;*.doc;*.docx;)|*.pdf;*.PDF;*.doc;*.docx;";
                    fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                    if (fileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    string filePath = fileDialog.FileName;
                    if (!File.Exists(filePath))
                    {
                        throw new Exception("该文件不存在!");
                    }

                    string fileExt = Path.GetExtension(filePath).ToLower();
                    // The extension is lowercased first, so a file ending in ".PDF" is checked and
                    // handled as ".pdf".
                    if (!Const.tbFileExt.Contains(fileExt))
                    {
                        throw new Exception("不支持的文件格式!");
                    }

                    WaitHelper.Show("正在导入文件，请稍候...");

                    // One GUID names both the stored PDF and, for Word input, the kept copy of the
                    // original, e.g. "<guid>.pdf" and "<guid>.docx"; DeleteFun relies on this
                    // shared base name to remove the Word copy.
                    string fileGuid = Guid.NewGuid().ToString();
                    string fileName = fileGuid + ".pdf";
                    string fileName_x = fileGuid + fileExt;

                    _importedPdfPath = Path.Combine(_filePath, fileName);

                    // This is the file the confirmation dialog shows: the stored PDF for PDF
                    // input, the temporary converted PDF for Word input.
                    string pdfToConfirm = wordToPdfPath;
                    if (".pdf" == fileExt)
                    {
                        // Either compresses into the project folder or, below the size threshold,
                        // simply copies the file there.
                        CompressedPDF(filePath, _importedPdfPath);
                        pdfToConfirm = _importedPdfPath;
                    }

                    if (Const.ExtWordStr.Contains(fileExt))
                    {
                        WaitHelper.SetTip("Word转PDF中，请稍候...");

                        string importDocPath = Path.Combine(_filePath, fileName_x);
                        // The Word original is kept in the project folder beside the PDF made from
                        // it.
                        File.Copy(filePath, importDocPath);

                        // Conversion writes to the temporary directory; CompressedPDF then copies
                        // or compresses the result into the project folder, and the finally block
                        // removes the temporary file.
                        wordToPdfPath = Path.Combine(PathHelper.AppTemporaryDir, fileName);
                        if (!PdfHelper.WordToPDF(importDocPath, wordToPdfPath))
                        {
                            throw new Exception("Word导入失败，请转成PDF后，重新导入！");
                        }

                        CompressedPDF(wordToPdfPath, _importedPdfPath);

                        pdfToConfirm = wordToPdfPath;

                    }

                    // The viewer opens before the configuration is saved, so a failure while
                    // opening leaves the attachment record unchanged.
                    OpenPDFViewer(_importedPdfPath, "投标文件PDF_raw");

                    SaveAttachment(fileName, "投标文件PDF_raw");

                    WaitHelper.Close();

                    using MessageDialog onTopmost = new MessageDialog("系统提示", "去确认", pdfToConfirm, "");
                    onTopmost.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();
                // Hides the progress form that CompressedPDF leaves open when compression throws.
                StatusFormService.HideStatusForm();

                UIMessageDialog.ShowErrorDialog(this, ex.Message);
                _importedPdfPath = string.Empty;

                LogManager.Instance.Error(new string[] { "导入投标文件", ex?.ToString() });
            }
            finally
            {
                // Runs on success, on failure and on the early return after a cancelled file
                // dialog.
                FileHelper.DeleteFile(wordToPdfPath);
            }
        }

        /// <summary>
        /// 大文件时压缩PDF中的图片
        /// </summary>
        private void CompressedPDF(string input, string output)
        {
            // Compresses only when the file is over 150 MB and either GlobalHelper.IsHfzx is set
            // or the project code equals one of the two listed values; in every other case the
            // input is copied to output, overwriting it.
            FileInfo fileInfo = new FileInfo(input);
            double fileLength = fileInfo.Length.ToFileFormat(FileHelper.FileSizeUnit.MB);
            string projectCode = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");
            if ((GlobalHelper.IsHfzx || projectCode == "22AT81076204376-001" || projectCode == "22AT51036005273-001") && fileLength > 150)
            {
                // Swaps the wait indicator for a 100-step progress form; the end of this branch
                // hides it and reopens the wait indicator so the caller's later WaitHelper.Close
                // still has something to close.
                WaitHelper.Close();
                StatusFormService.ShowStatusForm(100, "正在压缩中，请稍候......", 0);
                LogManager.Instance.Info(new string[] { $"-------------------PDF压缩开始 {DateTime.Now}------------------" });
                try
                {
                    using (var doc = new Spire.Pdf.PdfDocument())
                    {
                        // Load a PDF file
                        doc.LoadFromFile(input);
                        // Makes the save write the whole document rather than appending changes to
                        // the loaded file.
                        doc.FileInfo.IncrementalUpdate = false;

                        int prePageProgress = 0;
                        int pagesCount = doc.Pages.Count;
                        PdfImageHelper imageHelper = new PdfImageHelper();

                        foreach (Spire.Pdf.PdfPageBase pageObject in doc.Pages)
                        {
                            if (pageObject == null)
                            {
                                continue;
                            }
                            // 获得当前页码
                            int curPageIndex = doc.Pages.IndexOf(pageObject) + 1;
                            // Steps the progress form once each time the whole-number percentage
                            // rises; with 3 pages the values are 33, 66, 100, and with 400 pages
                            // page 1 gives 0 and causes no step, while page 4 gives 1.
                            int actPageProgress = (curPageIndex * 100) / pagesCount;
                            StatusFormService.SetDescription($"正在压缩中（第{curPageIndex}页），请稍候......");

                            if (actPageProgress > prePageProgress)
                            {
                                StatusFormService.StepIt();
                                prePageProgress = actPageProgress;
                            }

                            PdfImageInfo[] imageInfos = imageHelper.GetImagesInfo(pageObject);

                            // 判断当前页是否含有图片
                            if (imageInfos.Length > 0)
                            {
                                Console.WriteLine($"第{curPageIndex}页 {DateTime.Now}");

                                for (int i = 0; i < imageInfos.Length; i++)
                                {
                                    // 获取与图片相关信息
                                    var imageInfo = imageInfos[i];

                                    Image img = imageInfo.Image;

                                    // Images under 500 pixels in both width and height are
                                    // skipped; an image reaching 500 in either dimension is
                                    // compressed.
                                    if (img.Size.Width < 500 && img.Size.Height < 500)
                                    {
                                        continue;
                                    }

                                    Console.WriteLine($"    第{i + 1}张 {img.Size.Width}x{img.Size.Height}");

                                    // 压缩图片
                                    pageObject.TryCompressImage(i);
                                }

                                // Every image extracted for this page is disposed, including
                                // skipped ones, after the compression loop has finished.
                                foreach (var imageInfo in imageInfos)
                                {
                                    imageInfo.Image?.Dispose();
                                }
                            }
                        }

                        // 保存
                        doc.SaveToFile(output);

                        doc?.Close();
                        doc?.Dispose();
                    }
                }
                finally
                {
                    // Forces collection after the document is released, even when loading or
                    // saving threw.
                    GC.Collect();
                    GC.WaitForPendingFinalizers();
                    GC.Collect();
                }
                // Reached only without an exception; if one is thrown the progress form stays open
                // and the caller's catch hides it.
                LogManager.Instance.Info(new string[] { $"-------------------PDF压缩结束 {DateTime.Now}------------------" });

                StatusFormService.HideStatusForm();
                WaitHelper.Show("正在打开中，请稍候...");
            }
            else
            {
                File.Copy(input, output, true);
            }
        }

        /// <summary>
        /// 大文件时通过外部压缩程序压缩PDF
        /// </summary>
        private void CompressedPDFByExe(string input, string output)
        {
            // Same size and project condition as CompressedPDF, but compression is done by running
            // CompressPDF.exe from the application folder.
            FileInfo fileInfo = new FileInfo(input);
            double fileLength = fileInfo.Length.ToFileFormat(FileHelper.FileSizeUnit.MB);
            string projectCode = GlobalHelper.GetZbValueByToken("ZB_PRJ_BDH");
            if ((GlobalHelper.IsHfzx || projectCode == "22AT81076204376-001" || projectCode == "22AT51036005273-001") && fileLength > 150)
            {
                WaitHelper.Close();
                LogManager.Instance.Info(new string[] { $"-------------------PDF压缩开始 {DateTime.Now}------------------" });
                Process process = new Process();
                try
                {
                    // Ends any running processes with KillProcess's default name before starting
                    // and again after finishing.
                    KillProcess();

                    string exePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "CompressPDF.exe");
                    // Both paths are quoted so paths containing spaces still reach the program as
                    // two arguments.
                    ProcessStartInfo start = new ProcessStartInfo(exePath, $"\"{input}\" \"{output}\"");
                    start.Verb = "runas";
                    process.StartInfo = start;
                    process?.Start();

                    process?.WaitForExit();

                    // Success is judged by whether the output file exists, not by the process exit
                    // code.
                    if (!File.Exists(output))
                    {
                        throw new Exception("压缩失败！");
                    }
                }
                finally
                {
                    process?.Dispose();

                    KillProcess();
                }
                LogManager.Instance.Info(new string[] { $"-------------------PDF压缩结束 {DateTime.Now}------------------" });

                WaitHelper.Show("正在打开中，请稍候...");
            }
            else
            {
                File.Copy(input, output, true);
            }
        }

        /// <summary>
        /// Kills and closes every running process whose name matches processName.
        /// </summary>
        private void KillProcess(string processName = "QUANETIX.CompressPDF")
        {
            var proList = Process.GetProcessesByName(processName);
            foreach (var item in proList)
            {
                item?.Kill();
                item?.Close();
            }
        }

        private void btnTbPreview_Click(object sender, EventArgs e)
        {
            PreviewPDF("投标文件PDF_raw");
        }

        private void btnTbDelete_Click(object sender, EventArgs e)
        {
            // The import button is shown again before DeleteFun runs, whether or not the deletion
            // then succeeds.
            tbControl.btnImport.Visible = true;
            tbControl.tableLayoutPanel.Visible = false;
            DeleteFun("投标文件PDF_raw");
        }

        /// <summary>
        /// Imports a .18atb bill, which is read as XML, turned into PDF, merged into one stored PDF
        /// and recorded under two tokens.
        /// </summary>
        private void btnBillImport_Click(object sender, EventArgs e)
        {

            try
            {
                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    fileDialog.Title = "导入投标报价";
                    fileDialog.Filter = "工程量清单(*.18atb;)|*.18atb;";
                    fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                    if (fileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    string filePath = fileDialog.FileName;
                    if (!File.Exists(filePath))
                    {
                        throw new Exception("该文件不存在!");
                    }

                    // Only the lowercased extension is checked; the copied file keeps the original
                    // extension as written.
                    string extname = Path.GetExtension(filePath).ToLower();

                    if (!extname.Equals(".18atb"))
                    {
                        throw new Exception("不支持的文件格式!");
                    }

                    WaitHelper.Show("文件解析中，请稍候...");

                    string fileGuid = Guid.NewGuid().ToString();
                    string fileName = fileGuid + ".pdf";
                    string fileName_x = fileGuid + Path.GetExtension(filePath);
                    string atbFileNameNew = Path.Combine(_filePath, fileName_x);

                    // The original .18atb is copied into the project folder under the GUID name
                    // and then parsed from that copy.
                    File.Copy(filePath, atbFileNameNew, true);

                    // A null result from XML deserialization counts as a failed import.
                    JingJiBiao jingJiBiao = XmlHelper.DeserializeByPath<JingJiBiao>(atbFileNameNew);
                    if (jingJiBiao == null)
                    {
                        throw new Exception("投标报价导入失败!");
                    }

                    WaitHelper.SetTip("正在转成PDF，请稍候...");

                    XmlBillHelper.XmlToPdf(jingJiBiao);

                    WaitHelper.SetTip("正在合并PDF，请稍候...");

                    _importedPdfPath = Path.Combine(_filePath, fileName);

                    // The merge takes its input from PathHelper.AppTempCopeDirByReport and writes
                    // a single PDF to the stored path.
                    MergePdfHelper.MergePdfFiles(PathHelper.AppTempCopeDirByReport, _importedPdfPath);

                    OpenPDFViewer(_importedPdfPath, "已标价工程量清单PDF");

                    // The PDF goes under the token used by Load, preview and delete, and the raw
                    // .18atb under a second token; each call rewrites the configuration file.
                    SaveAttachment(fileName, "已标价工程量清单PDF");
                    SaveAttachment(fileName_x, "已标价工程量清单");

                    WaitHelper.Close();

                    // Unlike the main tender import, this path has no temporary file, so the
                    // dialog shows the stored merged PDF.
                    MessageDialog onTopmost = new MessageDialog("系统提示", "去确认", _importedPdfPath, "");
                    onTopmost.ShowDialog(this);
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();

                UIMessageDialog.ShowErrorDialog(this, ex.Message);
                _importedPdfPath = string.Empty;

                LogManager.Instance.Error(new string[] { "导入投标报价", ex?.ToString() });
            }
        }

        private void btnBillPreview_Click(object sender, EventArgs e)
        {
            PreviewPDF("已标价工程量清单PDF");
        }

        private void btnBillDelete_Click(object sender, EventArgs e)
        {
            billControl.btnImport.Visible = true;
            billControl.tableLayoutPanel.Visible = false;
            DeleteFun("已标价工程量清单PDF");
        }

        /// <summary>
        /// Imports the project manager file as-is, with no conversion or compression, after the
        /// user accepts PdfReaderFrm.
        /// </summary>
        private void PMImportEvent(object sender, EventArgs e)
        {
            try
            {
                PdfReaderFrm frm = new PdfReaderFrm();
                frm.ShowDialog(this);

                // Leaves without any file dialog unless the reader form reports IsOK.
                if (!frm.IsOK) return;

                using (OpenFileDialog fileDialog = new OpenFileDialog())
                {
                    fileDialog.Title = "导入项目经理信息";
                    fileDialog.Filter = "导入文件(*.pdf;*.PDF;)|*.pdf;*.PDF;";
                    fileDialog.InitialDirectory = Environment.GetFolderPath(Environment.SpecialFolder.Desktop);

                    if (fileDialog.ShowDialog() != DialogResult.OK)
                    {
                        return;
                    }

                    string filePath = fileDialog.FileName;
                    if (!File.Exists(filePath))
                    {
                        throw new Exception("该文件不存在!");
                    }

                    string extname = Path.GetExtension(filePath).ToLower();
                    // The dialog offers only PDFs, but the extension is checked against the same
                    // list as the main tender import.
                    if (!Const.tbFileExt.Contains(extname))
                    {
                        throw new Exception("不支持的文件格式!");
                    }

                    WaitHelper.Show("正在导入文件，请稍候...");

                    // The stored name is the GUID plus the lowercased original extension.
                    string fileName = Guid.NewGuid().ToString() + extname;

                    _importedPdfPath = Path.Combine(_filePath, fileName);
                    File.Copy(filePath, _importedPdfPath, true);

                    OpenPDFViewer(_importedPdfPath, "项目经理信息");
                    SaveAttachment(fileName, "项目经理信息");

                    WaitHelper.Close();
                }
            }
            catch (Exception ex)
            {
                WaitHelper.Close();

                UIMessageDialog.ShowErrorDialog(this, ex.Message);
                _importedPdfPath = string.Empty;

                LogManager.Instance.Error(new string[] { "导入项目经理信息", ex?.ToString() });
            }
        }

        private void PMDeleteEvent(object sender, EventArgs e)
        {
            // The import button is shown again before DeleteFun runs, as for the other two
            // controls.
            pmInfoControl.btnImport.Visible = true;
            pmInfoControl.tableLayoutPanel.Visible = false;
            DeleteFun("项目经理信息");
        }

        private void PMPreviewEvent(object sender, EventArgs e)
        {
            PreviewPDF("项目经理信息");
        }

        /// <summary>
        /// Updates the first attachment with this token, or adds one when none exists, then
        /// serializes the whole configuration, so every call is saved to disk at once.
        /// </summary>
        private void SaveAttachment(string value, string token)
        {
            var attachment = _attachmentList.Where(a => a.Token == token).FirstOrDefault();
            if (attachment == null)
            {
                // New entries always get the DisplayName "TzbAttachment".
                _attachmentList.Add(new Attachment() { DisplayName = "TzbAttachment", Value = value, Token = token });
            }
            else
            {
                // DeleteFun passes an empty value to clear a slot; the entry remains, and the
                // IsNullOrWhiteSpace checks elsewhere treat it as having no file.
                attachment.Value = value;
            }
            _confData.Configuration.SerializerFile(_confData.ConfigurationFilePath);
        }

        /// <summary>
        /// Chooses the viewer type by size: 300 pages at 50 MB opens in PDFViewerControl, while
        /// 6000 pages or 250 MB opens in IWebPDFFunControl.
        /// </summary>
        private void OpenPDFViewer(string fileName, string token)
        {
            FileInfo fileInfo = new FileInfo(fileName);
            double fileLength = fileInfo.Length.ToFileFormat(FileHelper.FileSizeUnit.MB);
            // The page count comes from the iTextSharp helper, so the whole file is read before
            // any viewer is created.
            int pageCount = PDFHelperByITextSharp.GetPageCount(fileName);

            // Both previous viewers are disposed before the new one is added to the same table
            // cell.
            pdfViewerControl1?.Dispose();
            pdfViewer2?.Dispose();

            if (pageCount < 5000 && fileLength < 200)
            {
                pdfViewerControl1 = new PDFViewerControl
                {
                    BackColor = Color.White,
                    BackgroundImageLayout = ImageLayout.Zoom,
                    CurPage = 1,
                    Dock = DockStyle.Fill,
                    Location = new Point(250, 0),
                    Margin = new Padding(0),
                    Size = new Size(1186, 575),
                    TabIndex = 2
                };
                // Column 1, row 0 is the right-hand area of the layout; column 0 holds the upload
                // panel.
                tableLayoutPanel1.Controls.Add(pdfViewerControl1, 1, 0);
                pdfViewerControl1.OpenLocalFile(fileName);
            }
            else
            {
                pdfViewer2 = new IWebPDFFunControl
                {
                    BackColor = Color.White,
                    BackgroundImageLayout = ImageLayout.Zoom,
                    Dock = DockStyle.Fill,
                    Location = new Point(250, 0),
                    Margin = new Padding(0),
                    Size = new Size(1186, 575),
                    TabIndex = 2
                };
                tableLayoutPanel1.Controls.Add(pdfViewer2, 1, 0);
                pdfViewer2.OpenLocalFile(fileName);
            }

            // The token decides which control swaps its import button for the file panel; any
            // other token only opens the viewer.
            if ("投标文件PDF_raw" == token)
            {
                tbControl.btnImport.Visible = false;
                tbControl.tableLayoutPanel.Visible = true;
            }

            if ("已标价工程量清单PDF" == token)
            {
                billControl.btnImport.Visible = false;
                billControl.tableLayoutPanel.Visible = true;
            }

            if ("项目经理信息" == token)
            {
                pmInfoControl.btnImport.Visible = false;
                pmInfoControl.tableLayoutPanel.Visible = true;
            }
        }

        /// <summary>
        /// Opens the file stored under token if one is recorded and present; a missing name or file
        /// does nothing visible beyond the wait indicator.
        /// </summary>
        private void PreviewPDF(string token)
        {
            try
            {
                WaitHelper.Show("正在打开中，请稍候...");

                string fileName = _attachmentList?.Where(m => m.Token == token)?.FirstOrDefault()?.Value;
                if (!string.IsNullOrWhiteSpace(fileName))
                {
                    // Set before the existence check, so it holds the recorded path even when the
                    // file is missing.
                    _importedPdfPath = Path.Combine(_filePath, fileName);
                    if (File.Exists(_importedPdfPath))
                    {
                        OpenPDFViewer(_importedPdfPath, token);
                    }
                }

                WaitHelper.Close();
            }
            catch (Exception ex)
            {
                WaitHelper.Close();

                UIMessageDialog.ShowErrorDialog(this, ex.Message);

                LogManager.Instance.Error(new string[] { "预览PDF", ex?.ToString() });
            }
        }

        /// <summary>
        /// Deletes the file stored under token together with its companion files and records, then
        /// removes the merged tender file and GlobalHelper.TbFileName, which every later import
        /// must rebuild.
        /// </summary>
        private void DeleteFun(string token)
        {
            try
            {
                // The viewer documents are released before any file is deleted.
                pdfViewerControl1?.DocumentDispose();
                pdfViewer2?.Dispose();

                string fileName = _attachmentList?.Where(m => m.Token == token)?.FirstOrDefault()?.Value;
                // With no recorded file this returns here, so none of the later cleanup or the
                // success tip happens.
                if (string.IsNullOrWhiteSpace(fileName)) return;

                FileHelper.DeleteFile(Path.Combine(_filePath, fileName));

                // The GUID base name is used to find the companions saved at import, such as
                // "<guid>.docx" next to "<guid>.pdf".
                string fileNameWithoutExtension = Path.GetFileNameWithoutExtension(fileName);

                if ("投标文件PDF_raw" == token)
                {
                    FileHelper.DeleteFile(Path.Combine(_filePath, fileNameWithoutExtension + ".doc"));
                    FileHelper.DeleteFile(Path.Combine(_filePath, fileNameWithoutExtension + ".docx"));
                }

                if ("已标价工程量清单PDF" == token)
                {
                    FileHelper.DeleteFile(Path.Combine(_filePath, fileNameWithoutExtension + ".18atb"));
                    // Clears the raw .18atb record alongside the deleted .18atb file.
                    SaveAttachment("", "已标价工程量清单");
                }

                _importedPdfPath = string.Empty;

                // Clears this token's record after its companion files are gone.
                SaveAttachment("", token);

                // 删除评标索引
                if ("投标文件PDF_raw" == token)
                {
                    // Only the first entry of each directory's NodesList has its page ranges
                    // reset; missing lists are replaced by empty ones, so null entries are
                    // skipped.
                    foreach (var directory in _pbbfEntity?.DirectoryList ?? new List<FileDirectory>())
                    {
                        foreach (var node in directory?.NodesList?.FirstOrDefault()?.NodeList ?? new List<Node>())
                        {
                            node.NoPageIndex = false;
                            node.StartPage = "";
                            node.EndPage = "";
                        }
                    }
                    _pbbfEntity?.SerializerFile(_pbbfFilePath);
                }

                // Runs for every token, so deleting any attachment also removes the merged tender
                // PDF and its record.
                string mergeFileName = _attachmentList?.Where(m => m.Token == "投标文件PDF_merge")?.FirstOrDefault()?.Value;
                if (!string.IsNullOrWhiteSpace(mergeFileName))
                {
                    FileHelper.DeleteFile(Path.Combine(_filePath, mergeFileName));
                    SaveAttachment("", "投标文件PDF_merge");
                }

                // The GlobalHelper.TbFileName file in the project folder is deleted on every
                // deletion that gets this far.
                FileHelper.DeleteFile(Path.Combine(_filePath, GlobalHelper.TbFileName));

                UIMessageTip.Show("删除成功，请在导入文件后，重新设置评标办法索引！");
            }
            catch (Exception ex)
            {
                UIMessageDialog.ShowErrorDialog(this, ex?.Message);

                LogManager.Instance.Error(new string[] { "删除", ex?.ToString() });
            }
        }

        /// <summary>
        /// Disposes the designer container only on an explicit dispose, then lets the base page
        /// release itself.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Sets up a two-column layout: a fixed 250-pixel left column holding uiTitlePanel1, where
        /// the upload controls are docked, and a right column filling the rest, where OpenPDFViewer
        /// places the viewer.
        /// </summary>
        private void InitializeComponent()
        {
            this.uiTitlePanel1 = new UITitlePanel();
            this.tableLayoutPanel1 = new TableLayoutPanel();
            this.tableLayoutPanel1.SuspendLayout();
            this.SuspendLayout();
            // 
            // uiTitlePanel1
            // 
            this.uiTitlePanel1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            this.uiTitlePanel1.FillColor = Color.White;
            this.uiTitlePanel1.FillDisableColor = Color.Transparent;
            this.uiTitlePanel1.Font = new Font("微软雅黑", 12F);
            this.uiTitlePanel1.ForeColor = Color.Black;
            this.uiTitlePanel1.Location = new Point(0, 0);
            this.uiTitlePanel1.Margin = new Padding(0);
            this.uiTitlePanel1.MinimumSize = new Size(1, 1);
            this.uiTitlePanel1.Name = "uiTitlePanel1";
            this.uiTitlePanel1.Padding = new Padding(0, 35, 0, 0);
            this.uiTitlePanel1.RadiusSides = UICornerRadiusSides.None;
            this.uiTitlePanel1.RectSides = ToolStripStatusLabelBorderSides.None;
            this.uiTitlePanel1.Size = new Size(250, 575);
            this.uiTitlePanel1.Style = UIStyle.Custom;
            this.uiTitlePanel1.TabIndex = 3;
            this.uiTitlePanel1.Text = "导入文件";
            this.uiTitlePanel1.TitleColor = Color.FromArgb(244, 244, 244);
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 250F));
            this.tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.uiTitlePanel1, 0, 0);
            this.tableLayoutPanel1.Dock = DockStyle.Fill;
            this.tableLayoutPanel1.Location = new Point(0, 0);
            this.tableLayoutPanel1.Margin = new Padding(0);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 1;
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            this.tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            this.tableLayoutPanel1.Size = new Size(1436, 575);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // UploadFrm
            // 
            this.AutoScaleDimensions = new SizeF(10F, 21F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.BackColor = Color.White;
            this.ClientSize = new Size(1436, 575);
            this.Controls.Add(this.tableLayoutPanel1);
            this.Name = "UploadFrm";
            this.Style = UIStyle.Custom;
            this.Text = "UploadFrm";
            this.Load += new EventHandler(this.UploadFrm_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.ResumeLayout(false);
        }
    }
}
