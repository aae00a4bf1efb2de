/*
 * Drives a page where each scoring item of the evaluation method is matched to a page range of the
 * bid PDF shown beside it. On load, MakeTbFile picks the PDF token, first merging the raw bid with
 * the project manager and priced bill files when needed. That PDF is then opened, and the left
 * menu is filled from the scoring index tree held in _pbbfEntity. Every menu edit is written into
 * the matching node and the whole tree is serialized back to its XML file. The save button walks
 * every panel, checks each range against the page count, updates the valid nodes and serializes
 * again. tbFilePageCount, set when a PDF is opened, is the page limit those checks use, and
 * pdfViewerType records which viewer control page jumps go to.
 */
using QUANETIX.BT.App.ExpandablePanel;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;

namespace QUANETIX.BT.App.forms2
{
    /// <summary>
    /// 评分标索引窗口
    /// </summary>
    public class BidEvaFrm : UI.UIPage
    {
        #region 全局参数

        /// <summary>
        /// 配置参数
        /// </summary>
        private ConfData _confData;
        /// <summary>
        /// 物料包附件列表
        /// </summary>
        private List<Attachment> _attachmentList;
        /// <summary>
        /// 评分办法索引原始数据
        /// </summary>
        private FileDirectorys _pbbfEntity;
        /// <summary>
        /// 评分办法索引文件地址
        /// </summary>
        private string _pbbfFilePath = string.Empty;

        /// <summary>
        /// PDF文件路径
        /// </summary>
        private string _filePath = string.Empty;
        /// <summary>
        /// PDF预览控件 1 是老
        /// </summary>
        public PDFViewerControl pdfViewer1;

        /// <summary>
        ///  PDF预览控件 2 是新
        /// </summary>
        public IWebPDFFunControl pdfViewer2;

        /// <summary>
        /// Which viewer OpenPDFViewer created: 1 for pdfViewer1, 2 for pdfViewer2, and 0 while none
        /// is open, in which case PreviewPDFByPage moves no page.
        /// </summary>
        private int pdfViewerType;

        /// <summary>
        /// TZB文件页数
        /// </summary>
        public int tbFilePageCount = -1;

        #endregion

        /// <summary>
        /// Reads the working folder, the attachment list (null when the configuration or its
        /// attachments are missing), the scoring index tree and that tree's XML path from confData.
        /// </summary>
        public BidEvaFrm(ConfData confData)
        {
            // Creates tableLayoutPanel2 and ucNavMenu1, which OpenPDFViewer and the Load handler
            // fill later.
            InitializeComponent();

            _confData = confData;
            _filePath = _confData.FilePath;
            _attachmentList = _confData.Configuration?.Attachments?.AttachmentList;
            _pbbfEntity = _confData.PbbfEntity;//评分办法匹配
            _pbbfFilePath = _confData.PbbfFilePath;
        }

        /// <summary>
        /// Opens the PDF first so tbFilePageCount is known, then makes sure an "其他" directory
        /// exists and gives the menu one entry per directory.
        /// </summary>
        private void BidEvaFrm_Load(object sender, EventArgs e)
        {
            PreviewPDF(MakeTbFile());

            #region 评分办法索引数据

            // The "其他" directory is added only when no directory already has that text, so
            // reloading does not add a second one; it goes into _pbbfEntity itself, so the next
            // serialization saves it.
            if (_pbbfEntity.DirectoryList.Where(d => d.Text == "其他").FirstOrDefault() == null)
            {
                Nodes nodesQT = new Nodes();
                nodesQT.NodeList.Add(new Node() { Text = "其他" }); //默认增加一个子节点，防止生成文件报错，删除之前的子节点
                FileDirectory fileDirectoryQT = new FileDirectory()
                {
                    Text = "其他",
                    NodesList = new List<Nodes>() { nodesQT }
                };
                _pbbfEntity.DirectoryList.Add(fileDirectoryQT);
            }
            // 将标轨数据赋值评分办法匹配窗口
            Dictionary<FileDirectory, List<Node>> menus = new Dictionary<FileDirectory, List<Node>>();
            // Only the nodes of each directory's first Nodes group are listed, which is also the
            // only group UpdatePgbfAttachment searches.
            foreach (var d in _pbbfEntity?.DirectoryList)
            {
                List<Node> tempList = new List<Node>();
                foreach (var n in d?.NodesList[0]?.NodeList)
                {
                    tempList.Add(n);
                }
                menus.Add(d, tempList);
            }
            ucNavMenu1.Menus = menus;
            #endregion
        }

        /// <summary>
        /// Makes the bid PDF whose pages the index is set on and answers its token: the merged one
        /// (made again from the current files when it is missing) when the tender asks for the
        /// bill or the project manager's information, else the raw one. The wizard also calls it
        /// when it jumps past this page to step 4.
        /// </summary>
        public string MakeTbFile()
        {
            // Starts from the raw bid; the merge token is returned only when the tender has a bill
            // or project manager information.
            var showPdfToken = "投标文件PDF_raw";
            if (GlobalHelper.IsExistBill || GlobalHelper.IsExistPMInfo)
            {
                // 预览合并文件
                string mergeFileName = _attachmentList?.Find(m => m.Token == "投标文件PDF_merge")?.Value; //合并投标文件
                // Merging is skipped while a merged file is recorded and still present in
                // _filePath; a missing record or a deleted file both lead to a fresh merge.
                if (string.IsNullOrWhiteSpace(mergeFileName) || !File.Exists(Path.Combine(_filePath, mergeFileName)))
                {
                    // Path.Combine throws on a null path, so a raw bid attachment must be recorded
                    // before a merge can run.
                    string raw = _attachmentList.Find(a => a.Token == "投标文件PDF_raw")?.Value;//未合并前的投标文件
                    string rawPath = Path.Combine(_confData.FilePath, raw);

                    // Marks list the bid first, then the manager information, then the priced bill
                    // under the titles given; the latter two are added only when they are recorded
                    // and present on disk.
                    List<Mark> marks = new List<Mark>()
                    {
                        new Mark(){ Title="投标文件",FilePath = rawPath },
                    };

                    //匹配项目经理信息
                    string pmInfoFileName = _attachmentList.Find(a => a.Token == "项目经理信息")?.Value; //项目经理信息
                    if (!string.IsNullOrWhiteSpace(pmInfoFileName))
                    {
                        string pmInfoPath = Path.Combine(_confData.FilePath, pmInfoFileName);
                        if (File.Exists(pmInfoPath))
                        {
                            marks.Add(new Mark() { Title = "项目经理信息", FilePath = pmInfoPath });
                        }
                    }
                    string priceListFileName = _attachmentList.Find(a => a.Token == "已标价工程量清单PDF")?.Value; //已标价工程量清单PDF
                    if (!string.IsNullOrWhiteSpace(priceListFileName))
                    {
                        string priceListFullPath = Path.Combine(_confData.FilePath, priceListFileName);
                        if (File.Exists(priceListFullPath))
                        {
                            marks.Add(new Mark() { Title = "投标报价", FilePath = priceListFullPath });
                        }
                    }

                    // A new GUID name gives each merge its own file in _filePath.
                    var mergePdfName = Guid.NewGuid().ToString() + ".pdf";
                    PDFHelperByITextSharp.MergePdf(marks, Path.Combine(_filePath, mergePdfName));
                    // Records the new file under the merge token and writes the configuration XML,
                    // so the next call finds it and skips merging.
                    SaveAttachment(mergePdfName, "投标文件PDF_merge");
                }
                showPdfToken = "投标文件PDF_merge";
            }
            return showPdfToken;
        }


        /// <summary>
        /// 菜单项事件
        /// </summary>
        /// <param name="parentTitle"></param>
        /// <param name="parentID"></param>
        /// <param name="subTitle"></param>
        /// <param name="subID"></param>
        /// <param name="panelInfo"></param>
        /// <param name="eventType"></param>
        private void ucNavMenu1_ExecView(string parentTitle, string parentID, string subTitle, string subID, PanelInfo panelInfo, EventTypeEnum eventType)
        {
            // Every menu event, including checkbox and page-text edits, is stored in the tree and
            // written to XML before any check, so a range that fails the check below is still
            // saved.
            UpdatePgbfAttachment(parentTitle, parentID, subTitle, subID, panelInfo.NoPageIndex, panelInfo.StartPage, panelInfo.EndPage);
            //评分办法索引事件，点击按钮进行文件预览跳页
            if (EventTypeEnum.PageIndexCheckedChanged != eventType && EventTypeEnum.PageTextChanged != eventType)
            {
                // Item1 is the pass flag and Item2 the message shown when the range is rejected;
                // on rejection the viewer is not moved.
                var tupleCheckPageIndex = CommonBusiness.CheckPageIndex(panelInfo.NoPageIndex, panelInfo.StartPage, panelInfo.EndPage, tbFilePageCount);
                if (!tupleCheckPageIndex.Item1)
                {
                    UIMessageDialog.ShowErrorDialog(this, tupleCheckPageIndex.Item2, UI.UIStyle.Red);
                    return;
                }
                // A node marked as having no page index passes the check but has no page to jump
                // to.
                if (!panelInfo.NoPageIndex)
                {
                    PreviewPDFByPage(panelInfo.StartPage);
                }
            }
        }
        /// <summary>
        /// 根据页吗进行预览
        /// </summary>
        /// <param name="pageText"></param>
        private void PreviewPDFByPage(string pageText)
        {
            // Text that is not an integer is ignored, so the viewer stays where it is.
            if (int.TryParse(pageText, out int pageInt))
            {
                // Only the viewer that OpenPDFViewer created is touched; the other field may still
                // be null.
                if (pdfViewerType == 1) pdfViewer1.CurPage = pageInt;
                if (pdfViewerType == 2) pdfViewer2.CurPage = pageInt;
            }
        }

        /// <summary>
        /// 预览文件
        /// </summary>
        /// <param name="token">附件标志</param>
        private void PreviewPDF(string token)
        {
            try
            {
                string attachPath = _attachmentList?.Where(m => m.Token == token)?.FirstOrDefault()?.Value; //投标文件
                if (!string.IsNullOrWhiteSpace(attachPath))
                {
                    string tzbPath = Path.Combine(_filePath, attachPath);
                    if (File.Exists(tzbPath))
                    {
                        // The count is read before the viewer is opened because OpenPDFViewer uses
                        // it to choose the control.
                        tbFilePageCount = PDFHelperByITextSharp.GetPageCount(tzbPath);
                        OpenPDFViewer(tzbPath);
                    }
                }
            }
            catch (Exception ex)
            {
                // Errors from reading or opening the PDF are shown and logged but not rethrown, so
                // Load still goes on to build the menu.
                UIMessageDialog.ShowErrorDialog(this, ex.Message, UI.UIStyle.Red);

                LogManager.Instance.Error("预览PDF", ex?.ToString());
            }
        }

        /// <summary>
        /// 更新评分办法索引原始数据有效性
        /// </summary>
        /// <param name="parentNodeText"></param>
        /// <param name="parentID"></param>
        /// <param name="currentNodeText"></param>
        /// <param name="subID"></param>
        /// <param name="isNoPageIndex"></param>
        /// <param name="startPage"></param>
        /// <param name="endPage"></param>
        private void UpdatePgbfAttachment(string parentNodeText, string parentID, string currentNodeText, string subID, bool isNoPageIndex, string startPage, string endPage)
        {
            // Without both IDs, nodes are found by text. Every directory with the parent text, and
            // every node in its first group with the child text, gets the same values. With both
            // IDs, only the first match by ID is changed.
            if (string.IsNullOrWhiteSpace(parentID) || string.IsNullOrWhiteSpace(subID))
            {
                var selectResult = _pbbfEntity?.DirectoryList?.Where(d => d.Text == parentNodeText)?.ToList();
                selectResult.ForEach(d =>
                {
                    var selectedNodes = d?.NodesList?.FirstOrDefault()?.NodeList?.Where(n => n.Text == currentNodeText)?.ToList();
                    selectedNodes.ForEach(node =>
                    {
                        if (isNoPageIndex)
                        {
                            // Choosing no page index clears both page texts, so a stored node
                            // never holds a range together with the "no index" flag.
                            startPage = endPage = string.Empty;
                        }
                        node.NoPageIndex = isNoPageIndex;
                        node.StartPage = startPage;
                        node.EndPage = endPage;
                    });
                });
            }
            else
            {
                // Both IDs must name an existing directory and a node in its first group, since
                // the assignments below need a node.
                var node = _pbbfEntity?.DirectoryList?.Where(d => d.ID == parentID)?.FirstOrDefault()?.NodesList?.FirstOrDefault()?.NodeList?.Where(n => n.ID == subID)?.FirstOrDefault();
                if (isNoPageIndex)
                {
                    startPage = endPage = string.Empty;
                }
                node.NoPageIndex = isNoPageIndex;
                node.StartPage = startPage;
                node.EndPage = endPage;
            }

            // The whole tree is written on every call, so each menu event rewrites the XML file;
            // on failure only a message is shown and the in-memory change is kept.
            bool isSuccess = XmlHelper.SerializerFile(_pbbfEntity, _pbbfFilePath);
            if (!isSuccess)
            {
                UIMessageDialog.ShowErrorDialog(this, "评分办法索引保存失败！",UI.UIStyle.Red);
                return;
            }
        }

        #region 打开PDF预览窗口
        /// <summary>
        /// 打开PDF预览窗口
        /// </summary>
        /// <param name="filePath"></param>
        private void OpenPDFViewer(string filePath)
        {
            //判断页码
            var fileInfo = new FileInfo(filePath);
            // The size is taken in MB so it can be compared with the 200 limit below.
            var length = OsHelper.ToFileFormat(fileInfo.Length, FileHelper.FileSizeUnit.MB);

            // Files under 5000 pages and under 200 MB open in PDFViewerControl; anything at or
            // over either limit uses IWebPDFFunControl. For example, 4999 pages of 150 MB gives
            // type 1, while 5000 pages gives type 2.
            if (tbFilePageCount < 5000 && length < 200)
            {
                pdfViewer1 = new PDFViewerControl();
                pdfViewer1.BackColor = Color.White;
                pdfViewer1.BackgroundImageLayout = ImageLayout.Zoom;
                pdfViewer1.Dock = DockStyle.Fill;
                pdfViewer1.Location = new Point(0, 65);
                pdfViewer1.Margin = new Padding(0);
                pdfViewer1.Size = new Size(1086, 510);
                pdfViewer1.TabIndex = 0;
                // Row 1 of tableLayoutPanel2 is the area under the 65-pixel notes row.
                tableLayoutPanel2.Controls.Add(pdfViewer1, 0, 1);
                pdfViewer1.OpenLocalFile(filePath);//老PDF引擎
                pdfViewerType = 1;
            }
            else
            {
                //web pdf
                pdfViewer2 = new IWebPDFFunControl();
                pdfViewer2.BackColor = Color.White;
                pdfViewer2.BackgroundImageLayout = ImageLayout.Zoom;
                pdfViewer2.Dock = DockStyle.Fill;
                pdfViewer2.Location = new Point(0, 65);
                pdfViewer2.Margin = new Padding(0);
                pdfViewer2.Size = new Size(1086, 510);
                pdfViewer2.TabIndex = 0;
                tableLayoutPanel2.Controls.Add(pdfViewer2, 0, 1);
                pdfViewer2.OpenLocalFile(filePath);//WEB PDF
                pdfViewerType = 2;
            }
        }

        #endregion

        /// <summary>
        /// 一键保存办法阿索引
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void uiButton1_Click(object sender, EventArgs e)
        {
            List<CheckData> checkDataList = new List<CheckData>();
            // Reads the values straight from each panel's text boxes and checkbox, so ranges typed
            // without firing a menu event are saved too.
            foreach (var c in ucNavMenu1.FlowLayoutPanel1.Controls)
            {
                //评审项
                string reviewItemName = ((UcParentPanel)c).Title;
                string reviewItemID = ((UcParentPanel)c).ID;

                // Panels and sub-panels without a title are skipped and not checked.
                if (string.IsNullOrWhiteSpace(reviewItemName)) continue;

                foreach (var s in ((UcParentPanel)c).SubPanels)
                {
                    //评分点
                    string indicatorName = ((UcSubPanel)s).Title;
                    string indicatorID = ((UcSubPanel)s).ID;

                    if (string.IsNullOrWhiteSpace(indicatorName)) continue;

                    string startPage = ((UcSubPanel)s).ucPanel1.txtStartPage.Text;
                    string endPage = ((UcSubPanel)s).ucPanel1.txtEndPage.Text;
                    bool isNoPageIndex = ((UcSubPanel)s).ucPanel1.chkPageIndex.Checked;

                    // A range that fails is collected as "review item-indicator" with its message,
                    // and that node keeps its earlier stored values; the loop goes on so that all
                    // problems are listed together.
                    var tupleCheckPageIndex = CommonBusiness.CheckPageIndex(isNoPageIndex, startPage, endPage, tbFilePageCount);
                    if (!tupleCheckPageIndex.Item1)
                    {
                        checkDataList.Add(new CheckData() { ProjectName = "页码索引", Name = reviewItemName + "-" + indicatorName, Type = tupleCheckPageIndex.Item2 });
                        continue;
                    }

                    // Passing the IDs lets UpdatePgbfAttachment match by ID when both are set; it
                    // also writes the XML for each valid item.
                    UpdatePgbfAttachment(reviewItemName, reviewItemID, indicatorName, indicatorID, isNoPageIndex, startPage, endPage);
                }
            }
            //进行保存
            bool isSuccess = XmlHelper.SerializerFile(_pbbfEntity, _pbbfFilePath);
            // The final write runs even when some items failed, so all valid ones are kept; a
            // write failure stops before any result dialog.
            if (!isSuccess)
            {
                UIMessageDialog.ShowErrorDialog(this, "评分办法索引保存失败！", UI.UIStyle.Red);
                return;
            }
            // Success is reported only when no item failed; otherwise CheckFrm lists the failures
            // modally and is disposed once it is closed.
            if (checkDataList.Count == 0)
            {
                UIMessageDialog.ShowInfoDialog(this, "保存成功！", Style);
            }
            else
            {
                CheckFrm frm = new CheckFrm(checkDataList);
                frm.Owner = this;
                frm.ShowDialog();
                frm.Dispose();
            }
        }

        /// <summary>
        /// 保存附件信息
        /// </summary>
        /// <param name="value">附件名称</param>
        /// <param name="token">附件标识</param>
        private void SaveAttachment(string value, string token)
        {
            // Only the first attachment with the token is updated, and a new one is added when
            // none exists; _attachmentList must not be null here. The whole configuration is then
            // written back to its XML path.
            var attachment = _attachmentList.Where(a => a.Token == token)?.FirstOrDefault();
            if (attachment == null)
            {
                _attachmentList.Add(new Attachment() { DisplayName = "TzbAttachment", Value = value, Token = token });
            }
            else
            {
                attachment.Value = value;
            }
            //进行更新配置信息xml
            XmlHelper.SerializerFile(_confData.Configuration, _confData.ConfigurationFilePath);
        }

        #region 窗体控件

        private TableLayoutPanel tableLayoutPanel1;
        private TableLayoutPanel tableLayoutPanel2;
        private TableLayoutPanel tableLayoutPanel3;
        private UcNavMenu ucNavMenu1;
        private Panel panel1;
        private UIButton uiButton1;
        private UISymbolLabel uiSymbolLabel1;
        private TableLayoutPanel tableLayoutPanel4;
        private Label label1;
        private Label label2;
        private Label label3;
        private IContainer components = null;

        /// <summary>
        /// Disposes the designer container, then lets the base page dispose its own resources.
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
        /// Lays out a fixed 350-pixel menu column beside a column holding the notes row and the PDF
        /// row, and wires the Load, menu and save button handlers.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(BidEvaFrm));
            tableLayoutPanel1 = new TableLayoutPanel();
            tableLayoutPanel2 = new TableLayoutPanel();
            tableLayoutPanel4 = new TableLayoutPanel();
            label3 = new Label();
            label2 = new Label();
            label1 = new Label();
            tableLayoutPanel3 = new TableLayoutPanel();
            ucNavMenu1 = new UcNavMenu();
            panel1 = new Panel();
            uiButton1 = new UIButton();
            uiSymbolLabel1 = new UISymbolLabel();
            tableLayoutPanel1.SuspendLayout();
            tableLayoutPanel2.SuspendLayout();
            tableLayoutPanel4.SuspendLayout();
            tableLayoutPanel3.SuspendLayout();
            panel1.SuspendLayout();
            SuspendLayout();
            // 
            // tableLayoutPanel1
            // 
            tableLayoutPanel1.ColumnCount = 2;
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Absolute, 350F));
            tableLayoutPanel1.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Controls.Add(tableLayoutPanel2, 1, 0);
            tableLayoutPanel1.Controls.Add(tableLayoutPanel3, 0, 0);
            tableLayoutPanel1.Dock = DockStyle.Fill;
            tableLayoutPanel1.Location = new Point(0, 0);
            tableLayoutPanel1.Margin = new Padding(0);
            tableLayoutPanel1.Name = "tableLayoutPanel1";
            tableLayoutPanel1.RowCount = 1;
            tableLayoutPanel1.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel1.Size = new Size(1436, 575);
            tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            tableLayoutPanel2.ColumnCount = 1;
            tableLayoutPanel2.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Controls.Add(tableLayoutPanel4, 0, 0);
            tableLayoutPanel2.Dock = DockStyle.Fill;
            tableLayoutPanel2.Location = new Point(350, 0);
            tableLayoutPanel2.Margin = new Padding(0);
            tableLayoutPanel2.Name = "tableLayoutPanel2";
            tableLayoutPanel2.RowCount = 2;
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Absolute, 65F));
            tableLayoutPanel2.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel2.Size = new Size(1086, 575);
            tableLayoutPanel2.TabIndex = 0;
            // 
            // tableLayoutPanel4
            // 
            tableLayoutPanel4.ColumnCount = 1;
            tableLayoutPanel4.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel4.Controls.Add(label3, 0, 2);
            tableLayoutPanel4.Controls.Add(label2, 0, 1);
            tableLayoutPanel4.Controls.Add(label1, 0, 0);
            tableLayoutPanel4.Dock = DockStyle.Fill;
            tableLayoutPanel4.Location = new Point(0, 2);
            tableLayoutPanel4.Margin = new Padding(0, 2, 0, 2);
            tableLayoutPanel4.Name = "tableLayoutPanel4";
            tableLayoutPanel4.RowCount = 3;
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33333F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Percent, 33.33334F));
            tableLayoutPanel4.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel4.Size = new Size(1086, 61);
            tableLayoutPanel4.TabIndex = 1;
            // 
            // label3
            // 
            label3.AutoSize = true;
            label3.Dock = DockStyle.Fill;
            label3.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            label3.Location = new Point(3, 40);
            label3.Name = "label3";
            label3.Size = new Size(1080, 21);
            label3.TabIndex = 2;
            label3.Text = "    3.请将所有评审项（评分点）都设置页码索引，全部设置完成后请点击“一键保存”。";
            label3.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label2
            // 
            label2.AutoSize = true;
            label2.Dock = DockStyle.Fill;
            label2.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            label2.Location = new Point(3, 20);
            label2.Name = "label2";
            label2.Size = new Size(1080, 20);
            label2.TabIndex = 1;
            label2.Text = "    2.投标文件没有评审项对应内容时，页码索引可选择“无”。";
            label2.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // label1
            // 
            label1.AutoSize = true;
            label1.Dock = DockStyle.Fill;
            label1.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            label1.Location = new Point(3, 0);
            label1.Name = "label1";
            label1.Size = new Size(1080, 20);
            label1.TabIndex = 0;
            label1.Text = "注：1.评标办法索引，即将评审项（评分点）匹配到投标文件正文对应页码。";
            label1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // tableLayoutPanel3
            // 
            tableLayoutPanel3.ColumnCount = 1;
            tableLayoutPanel3.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.Controls.Add(ucNavMenu1, 0, 1);
            tableLayoutPanel3.Controls.Add(panel1, 0, 0);
            tableLayoutPanel3.Dock = DockStyle.Fill;
            tableLayoutPanel3.Location = new Point(0, 0);
            tableLayoutPanel3.Margin = new Padding(0);
            tableLayoutPanel3.Name = "tableLayoutPanel3";
            tableLayoutPanel3.RowCount = 2;
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 40F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
            tableLayoutPanel3.RowStyles.Add(new RowStyle(SizeType.Absolute, 20F));
            tableLayoutPanel3.Size = new Size(350, 575);
            tableLayoutPanel3.TabIndex = 1;
            // 
            // ucNavMenu1
            // 
            ucNavMenu1.Anchor = AnchorStyles.Top | AnchorStyles.Bottom | AnchorStyles.Left;
            ucNavMenu1.AutoScroll = true;
            ucNavMenu1.BackColor = Color.White;
            ucNavMenu1.Font = new Font("宋体", 9F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(134)));
            ucNavMenu1.Location = new Point(0, 40);
            ucNavMenu1.Margin = new Padding(0);
            ucNavMenu1.Menus = (Dictionary<FileDirectory, List<Node>>)resources.GetObject("ucNavMenu1.Menus");
            ucNavMenu1.Name = "ucNavMenu1";
            ucNavMenu1.Size = new Size(350, 535);
            ucNavMenu1.TabIndex = 1;
            ucNavMenu1.ExecView += new UcNavMenu.EventHandler(ucNavMenu1_ExecView);
            // 
            // panel1
            // 
            panel1.Controls.Add(uiButton1);
            panel1.Controls.Add(uiSymbolLabel1);
            panel1.Dock = DockStyle.Fill;
            panel1.Location = new Point(0, 0);
            panel1.Margin = new Padding(0);
            panel1.Name = "panel1";
            panel1.Size = new Size(350, 40);
            panel1.TabIndex = 2;
            // 
            // uiButton1
            // 
            uiButton1.Cursor = Cursors.Hand;
            uiButton1.Font = new Font("微软雅黑", 10F);
            uiButton1.Location = new Point(257, 9);
            uiButton1.Margin = new Padding(0);
            uiButton1.MinimumSize = new Size(1, 1);
            uiButton1.Name = "uiButton1";
            uiButton1.Size = new Size(80, 25);
            uiButton1.Style = UI.UIStyle.Custom;
            uiButton1.TabIndex = 4;
            uiButton1.Text = "一键保存";
            uiButton1.Click += new EventHandler(uiButton1_Click);
            // 
            // uiSymbolLabel1
            // 
            uiSymbolLabel1.Dock = DockStyle.Left;
            uiSymbolLabel1.Font = new Font("微软雅黑", 12F);
            uiSymbolLabel1.Location = new Point(0, 0);
            uiSymbolLabel1.Margin = new Padding(0);
            uiSymbolLabel1.MinimumSize = new Size(1, 1);
            uiSymbolLabel1.Name = "uiSymbolLabel1";
            uiSymbolLabel1.Padding = new Padding(28, 0, 0, 0);
            uiSymbolLabel1.Radius = 0;
            uiSymbolLabel1.RadiusSides = UICornerRadiusSides.None;
            uiSymbolLabel1.RectSides = ToolStripStatusLabelBorderSides.None;
            uiSymbolLabel1.Size = new Size(160, 40);
            uiSymbolLabel1.Style = UI.UIStyle.Custom;
            uiSymbolLabel1.Symbol = 61584;
            uiSymbolLabel1.TabIndex = 3;
            uiSymbolLabel1.Text = "评标办法索引";
            uiSymbolLabel1.TextAlign = ContentAlignment.MiddleLeft;
            // 
            // BidEvaFrm
            // 
            AutoScaleDimensions = new SizeF(10F, 21F);
            AutoScaleMode = AutoScaleMode.Font;
            BackColor = Color.FromArgb(244, 244, 244);
            ClientSize = new Size(1436, 575);
            Controls.Add(tableLayoutPanel1);
            Name = "BidEvaFrm";
            Style = UI.UIStyle.Custom;
            Text = "BidEvaluationFrm";
            Load += new EventHandler(BidEvaFrm_Load);
            tableLayoutPanel1.ResumeLayout(false);
            tableLayoutPanel2.ResumeLayout(false);
            tableLayoutPanel4.ResumeLayout(false);
            tableLayoutPanel4.PerformLayout();
            tableLayoutPanel3.ResumeLayout(false);
            panel1.ResumeLayout(false);
            ResumeLayout(false);
        }

        #endregion
    }
}
