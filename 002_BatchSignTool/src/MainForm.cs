/*
 * Seals a batch of PDF files with one seal at one place. Added files go into parallel lists:
 * FileList, PageSizeList and the rows of lvFiles. Selecting a file renders its current page with
 * Docnet into pbPage, and the chosen seal is laid over it as a SealBox sized from millimetres and
 * the zoom. Reading the key fills certs and the user rows; picking a user reloads the seals, and
 * ParamInfo.ListStamp and lstSeal are kept index for index. The seal's place is held as fractions
 * of the preview's size, which SealFile turns into PDF points on each file's own page.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Windows.Forms;
using CalbeDor;
using Docnet.Core;
using Docnet.Core.Models;
using Docnet.Core.Readers;
using EStamper.Token;
using iTextSharp.text.pdf;
using UKey;

namespace BatchSignTool
{
    /// <summary>
    /// 批量签章主窗体: PDF files (FileDetail) into ParamInfo, seals from 004's StampUtil, the page
    /// preview with the SealBox on it, and sealing every file at the seal's place.
    /// </summary>
    public class MainForm : Form
    {
        public static MainForm Instance;

        private FlowLayoutPanel pnlTool;
        private ListView lvFiles;
        private UserItemList userList;
        private ListBox lstSeal;
        private Panel pnlView;
        private PictureBox pbPage;
        private TextBox txtPin;
        private TextBox txtOut;
        private Label lblPage;
        private SealBox sealBox;
        private Point grab;

        /// <summary>
        /// Key 上的证书, in the order of userList's rows
        /// </summary>
        private List<X509Certificate2> certs = new List<X509Certificate2>();
        private X509Certificate2 cert;

        public MainForm()
        {
            InitializeComponent();
            // Instance lets other code reach this window's public ClearSealBox and
            // RefreshStampLocation. An empty title keeps the text InitializeComponent set.
            Instance = this;
            string title = FileDetail.GetAppTitle();
            if (title != "")
                this.Text = title;
        }

        #region 文件
        private void btnAdd_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "添加文件";
            ofd.Filter = "PDF 文档 (*.pdf)|*.pdf";
            ofd.Multiselect = true;
            if (ofd.ShowDialog(this) != DialogResult.OK)
                return;
            // Each file adds one entry to FileList, PageSizeList and lvFiles, so index i names the
            // same file in all three. btnSign_Click relies on this to write each result into row
            // i.
            foreach (string file in ofd.FileNames)
            {
                FileDetail fd = new FileDetail(file);
                ParamInfo.FileList.Add(file);
                ParamInfo.PageSizeList.Add(fd.pageSize);
                lvFiles.Items.Add(new ListViewItem(new string[] { Path.GetFileName(file), fd.filePage.ToString(), fd.fileSize.ToString(), fd.fileTime, fd.pageSize, "" }));
            }
            // Selecting the first row raises lvFiles_SelectedIndexChanged, which shows its page at
            // once.
            if (lvFiles.SelectedItems.Count == 0 && lvFiles.Items.Count > 0)
                lvFiles.Items[0].Selected = true;
        }

        private void lvFiles_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lvFiles.SelectedIndices.Count == 0)
                return;
            // AtPage is not reset, so the new file opens at the last file's page, clamped by
            // ShowPage.
            ParamInfo.FilePath = ParamInfo.FileList[lvFiles.SelectedIndices[0]];
            ShowPage();
        }

        private void btnOut_Click(object sender, EventArgs e)
        {
            FolderBrowserDialog fbd = new FolderBrowserDialog();
            fbd.SelectedPath = ParamInfo.GetFloderPath();
            if (fbd.ShowDialog(this) == DialogResult.OK)
                txtOut.Text = fbd.SelectedPath;
        }
        #endregion

        #region 印章
        /// <summary>
        /// 读取Key: lists the certificates on the key; picking one loads its seals
        /// </summary>
        private void btnKey_Click(object sender, EventArgs e)
        {
            ParamInfo.PIN = txtPin.Text;
            // A container whose export gives null is skipped for both lists, so certs[i] and
            // names[i] describe the same certificate.
            certs.Clear();
            List<string> names = new List<string>();
            try
            {
                using (UKeyDevice key = UKeyDevice.Open(ParamInfo.PIN))
                {
                    foreach (string container in key.GetContainers())
                    {
                        byte[] raw = key.ExportCertificate(container);
                        if (raw == null)
                            continue;
                        certs.Add(new X509Certificate2(raw));
                        names.Add(certs[certs.Count - 1].GetNameInfo(X509NameType.SimpleName, false));
                    }
                }
            }
            catch (Exception ex)
            {
                // Names read before the error are still listed below.
                ShowMessage("读取Key失败：" + ex.Message);
            }
            userList.AddItems(names);
            foreach (UserSelectItem item in userList.Controls)
            {
                // The handler goes on the row's first child, the label that fills the row, because
                // a click on the label is not raised on the row itself.
                item.Controls[0].Click += (s, ev) => PickUser(item);
            }
        }

        private void PickUser(UserSelectItem item)
        {
            userList.SetSelectItem(item.GetItemName());
            item.SetItemSelect(true);
            // Rows count from 1 (see UserSelectItem.GetUserType), so subtracting 1 gives the row's
            // index in certs.
            cert = certs[userList.GetUserType() - 1];
            // The seal lists are cleared together so the loads below refill ListStamp and lstSeal
            // in step from index 0.
            ParamInfo.ListStamp.Clear();
            lstSeal.Items.Clear();
            StampUtil.ClearSealList();
            LoadStamps(() => StampUtil.GetLocalStamp(cert, 0));
            LoadStamps(() => StampUtil.GetLocalStamp(cert, DataDefine.AllStamp));
        }

        private void btnCloud_Click(object sender, EventArgs e)
        {
            LoadStamps(() => StampUtil.GetCloudStamp(cert));
        }

        private void btnSealFile_Click(object sender, EventArgs e)
        {
            OpenFileDialog ofd = new OpenFileDialog();
            ofd.Title = "打开印章文件";
            if (ofd.ShowDialog(this) != DialogResult.OK)
                return;
            OBVAVANStamp stamp = StampUtil.GetStampFromFile(ofd.FileName);
            if (stamp == null)
                ShowMessage("无法读取印章文件：" + ofd.FileName);
            else
                LoadStamps(() => new List<OBVAVANStamp> { stamp });
        }

        private void LoadStamps(Func<List<OBVAVANStamp>> load)
        {
            try
            {
                // Each seal adds one ListStamp entry and one lstSeal line, so lstSeal's index
                // stays valid for ListStamp. If load throws partway, seals added before it stay
                // listed.
                foreach (OBVAVANStamp stamp in load())
                {
                    ParamInfo.ListStamp.Add(stamp);
                    lstSeal.Items.Add(stamp.Name);
                }
            }
            catch (Exception ex)
            {
                ShowMessage("读取印章失败：" + ex.Message);
            }
        }

        private void lstSeal_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (lstSeal.SelectedIndex < 0)
                return;
            ParamInfo.selectStamp = ParamInfo.ListStamp[lstSeal.SelectedIndex];
            PlaceSeal();
        }

        /// <summary>
        /// Lays the selected seal on the page at its mm size and the current zoom, at the stored ratios.
        /// </summary>
        private void PlaceSeal()
        {
            OBVAVANStamp stamp = ParamInfo.selectStamp;
            // With no page rendered there is nothing to place on; ShowPage calls this again after
            // drawing.
            if (stamp == null || pbPage.Image == null)
                return;
            if (sealBox == null)
            {
                sealBox = new SealBox();
                // SealBox drags through user32; where that is missing the box follows the mouse here
                sealBox.MouseDown += (s, e) => grab = e.Location;
                // grab is the press point inside the box; each left-button move shifts the box by
                // the pointer's distance from it.
                sealBox.MouseMove += (s, e) =>
                {
                    if (e.Button == MouseButtons.Left)
                        sealBox.Location = new Point(sealBox.Left + e.X - grab.X, sealBox.Top + e.Y - grab.Y);
                };
                pbPage.Controls.Add(sealBox);
            }
            // Pixels per millimetre: the page renders at Zoom*DPI/72 pixels per point, and a
            // millimetre is 72/25.4 points. With DPI 96 and Zoom 1, px is about 3.78, so a 40 mm
            // seal is 151 pixels.
            float px = ParamInfo.DPI * ParamInfo.Zoom / 25.4f;
            sealBox.SetImage(new Bitmap(stamp.Image, (int)Math.Round(stamp.Width * px), (int)Math.Round(stamp.Height * px)));
            // pbPage sizes itself to its image, so the fractions keep the seal's place at any
            // zoom: percentX 0.25 on an 800-pixel page puts the left edge at 200.
            sealBox.Location = new Point((int)Math.Round(ParamInfo.percentX * pbPage.Width), (int)Math.Round(ParamInfo.percentY * pbPage.Height));
        }

        public void ClearSealBox()
        {
            if (sealBox != null)
            {
                pbPage.Controls.Remove(sealBox);
                sealBox.Dispose();
                sealBox = null;
            }
            ParamInfo.selectStamp = null;
            lstSeal.ClearSelected();
        }

        public void RefreshStampLocation(int left, int top)
        {
            // Dividing the pixel offsets by the picture's size gives the fractions that PlaceSeal
            // and SealFile read. Left 200 on an 800-pixel page gives 0.25.
            ParamInfo.X = left;
            ParamInfo.Y = top;
            ParamInfo.percentX = (float)left / pbPage.Width;
            ParamInfo.percentY = (float)top / pbPage.Height;
        }
        #endregion

        #region 预览
        /// <summary>
        /// Draws the current page of ParamInfo.FilePath at ParamInfo.Zoom (72 DPI base).
        /// </summary>
        private void ShowPage()
        {
            try
            {
                // Points (72 per inch) become pixels at DPI times Zoom. An A4 page, 595 points
                // wide, renders about 793 pixels wide at DPI 96 and Zoom 1.
                using (IDocReader doc = DocLib.Instance.GetDocReader(ParamInfo.FilePath, new PageDimensions(ParamInfo.Zoom * ParamInfo.DPI / 72)))
                {
                    ParamInfo.PageCount = doc.GetPageCount();
                    // This clamp keeps TurnPage and shorter files in range: page index 5 of a
                    // 5-page file shows index 4.
                    ParamInfo.AtPage = Math.Max(0, Math.Min(ParamInfo.AtPage, ParamInfo.PageCount - 1));
                    using (IPageReader page = doc.GetPageReader(ParamInfo.AtPage))
                    {
                        int w = page.GetPageWidth(), h = page.GetPageHeight();
                        byte[] bgra = page.GetImage();
                        Bitmap bmp = new Bitmap(w, h, PixelFormat.Format32bppArgb);
                        BitmapData data = bmp.LockBits(new Rectangle(0, 0, w, h), ImageLockMode.WriteOnly, PixelFormat.Format32bppArgb);
                        // Docnet's BGRA rows match Format32bppArgb's memory layout, but a bitmap
                        // row can be Stride bytes long, so each row is copied separately.
                        for (int y = 0; y < h; y++)
                            Marshal.Copy(bgra, y * w * 4, data.Scan0 + y * data.Stride, w * 4);
                        bmp.UnlockBits(data);
                        // The old image is disposed only after pbPage holds the new one, so it is
                        // never painted disposed.
                        Image old = pbPage.Image;
                        pbPage.Image = bmp;
                        if (old != null)
                            old.Dispose();
                    }
                }
            }
            catch (Exception ex)
            {
                ShowMessage("无法预览：" + ex.Message);
                return;
            }
            lblPage.Text = (ParamInfo.AtPage + 1) + "/" + ParamInfo.PageCount;
            PlaceSeal();
        }

        private void TurnPage(int step)
        {
            ParamInfo.AtPage += step;
            if (ParamInfo.FilePath != null)
                ShowPage();
        }

        private void SetZoom(float step)
        {
            ParamInfo.Zoom += step;
            if (ParamInfo.FilePath != null)
                ShowPage();
        }
        #endregion

        #region 签章
        /// <summary>
        /// 批量签章: every listed file, sealed on the chosen page, into OutPutPath under its own name.
        /// </summary>
        private void btnSign_Click(object sender, EventArgs e)
        {
            ParamInfo.OutPutPath = txtOut.Text;
            if (ParamInfo.FileList.Count == 0)
            {
                ShowMessage("请添加PDF文件");
                return;
            }
            if (ParamInfo.selectStamp == null)
            {
                ShowMessage("请选择印章");
                return;
            }
            if (String.IsNullOrEmpty(ParamInfo.OutPutPath))
            {
                ShowMessage("请选择输出目录");
                return;
            }
            StringBuilder report = new StringBuilder();
            // A failing file is reported in its own row, and the loop goes on to the next file.
            for (int i = 0; i < ParamInfo.FileList.Count; i++)
            {
                string file = ParamInfo.FileList[i];
                string result = "成功";
                try
                {
                    SealFile(file, Path.Combine(ParamInfo.OutPutPath, Path.GetFileName(file)));
                }
                catch (Exception ex)
                {
                    result = "失败：" + ex.Message;
                }
                lvFiles.Items[i].SubItems[5].Text = result;
                report.AppendLine(Path.GetFileName(file) + " " + result);
            }
            ShowMessage(report.ToString());
        }

        private static void SealFile(string file, string output)
        {
            OBVAVANStamp stamp = ParamInfo.selectStamp;
            // The size comes from each file's own page, so the fractional place scales to every
            // page size.
            float[] size = FileDetail.GetFilePageSize(file, ParamInfo.AtPage + 1);
            PdfReader reader = new PdfReader(file);
            try
            {
                MemoryStream mem = new MemoryStream();
                PdfStamper stamper = new PdfStamper(reader, mem);
                MemoryStream png = new MemoryStream();
                stamp.Image.Save(png, ImageFormat.Png);
                iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(png.ToArray());
                // mm to points (72 per inch); PDF's origin is the bottom left corner
                float w = stamp.Width * 72 / 25.4f, h = stamp.Height * 72 / 25.4f;
                img.ScaleAbsolute(w, h);
                // iTextSharp places the image's lower left corner measured from the page bottom,
                // while percentY is the top edge measured from the top. On an 842-point page with
                // percentY 0.1 and a 40 mm seal (h 113.4), y = 842 - 84.2 - 113.4 = 644.4.
                img.SetAbsolutePosition(ParamInfo.percentX * size[0], size[1] - ParamInfo.percentY * size[1] - h);
                // Pages count from 1 here, and a file shorter than the previewed page is sealed on
                // its last page.
                stamper.GetOverContent(Math.Min(ParamInfo.AtPage + 1, reader.NumberOfPages)).AddImage(img);
                // Close writes the finished PDF into mem; ToArray still works on the closed
                // MemoryStream.
                stamper.Close();
                File.WriteAllBytes(output, mem.ToArray());
            }
            finally
            {
                reader.Close();
            }
        }
        #endregion

        /// <summary>
        /// Every message of the window goes through here.
        /// </summary>
        protected virtual void ShowMessage(string text)
        {
            MessageBox.Show(this, text, this.Text);
        }

        private void AddButton(string text, EventHandler click)
        {
            Button btn = new Button();
            btn.Text = text;
            btn.AutoSize = true;
            btn.Click += click;
            pnlTool.Controls.Add(btn);
        }

        private void AddLabel(string text)
        {
            Label lbl = new Label();
            lbl.Text = text;
            lbl.AutoSize = true;
            lbl.Margin = new Padding(3, 8, 0, 0);
            pnlTool.Controls.Add(lbl);
        }

        /// <summary>
        /// Docking runs from the last added control back, so pnlTool spans the top, pnlSeal takes
        /// the right, lvFiles the left and pnlView the rest.
        /// </summary>
        private void InitializeComponent()
        {
            this.SuspendLayout();
            pnlView = new Panel();
            pnlView.Dock = DockStyle.Fill;
            pnlView.AutoScroll = true;
            pnlView.BackColor = Color.Gray;
            pbPage = new PictureBox();
            pbPage.SizeMode = PictureBoxSizeMode.AutoSize;
            pbPage.BackColor = Color.White;
            pnlView.Controls.Add(pbPage);

            lvFiles = new ListView();
            lvFiles.Dock = DockStyle.Left;
            lvFiles.Width = 460;
            lvFiles.View = View.Details;
            lvFiles.FullRowSelect = true;
            lvFiles.MultiSelect = false;
            lvFiles.HideSelection = false;
            foreach (string column in new string[] { "文件名", "页数", "大小(KB)", "日期", "页面大小", "结果" })
                lvFiles.Columns.Add(column, 75);
            lvFiles.SelectedIndexChanged += new EventHandler(lvFiles_SelectedIndexChanged);

            Panel pnlSeal = new Panel();
            pnlSeal.Dock = DockStyle.Right;
            pnlSeal.Width = 160;
            lstSeal = new ListBox();
            lstSeal.Dock = DockStyle.Fill;
            lstSeal.SelectedIndexChanged += new EventHandler(lstSeal_SelectedIndexChanged);
            userList = new UserItemList();
            userList.Dock = DockStyle.Top;
            pnlSeal.Controls.Add(lstSeal);
            pnlSeal.Controls.Add(userList);

            pnlTool = new FlowLayoutPanel();
            pnlTool.Dock = DockStyle.Top;
            pnlTool.AutoSize = true;
            AddButton("添加文件", btnAdd_Click);
            AddLabel("PIN码");
            txtPin = new TextBox();
            txtPin.Name = "txtPin";
            txtPin.PasswordChar = '*';
            txtPin.Width = 80;
            pnlTool.Controls.Add(txtPin);
            AddButton("读取Key", btnKey_Click);
            AddButton("云端印章", btnCloud_Click);
            AddButton("印章文件", btnSealFile_Click);
            AddButton("上一页", (s, e) => TurnPage(-1));
            AddButton("下一页", (s, e) => TurnPage(1));
            AddButton("放大", (s, e) => SetZoom(0.25f));
            AddButton("缩小", (s, e) => SetZoom(-0.25f));
            lblPage = new Label();
            lblPage.Name = "lblPage";
            lblPage.AutoSize = true;
            lblPage.Margin = new Padding(3, 8, 3, 0);
            pnlTool.Controls.Add(lblPage);
            AddLabel("输出目录");
            txtOut = new TextBox();
            txtOut.Name = "txtOut";
            txtOut.Width = 200;
            pnlTool.Controls.Add(txtOut);
            AddButton("浏览", btnOut_Click);
            AddButton("批量签章", btnSign_Click);

            this.Controls.Add(pnlView);
            this.Controls.Add(lvFiles);
            this.Controls.Add(pnlSeal);
            this.Controls.Add(pnlTool);
            this.ClientSize = new Size(1200, 760);
            this.Name = "MainForm";
            this.Text = "批量签章工具";
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
