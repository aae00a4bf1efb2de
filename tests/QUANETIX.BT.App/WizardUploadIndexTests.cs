/*
 * Tests the wizard's upload and scoring-index pages built from a project opened in the running
 * program, each hosted in a window of its own, plus the PDF rules those pages rely on. The
 * constructor opens a project that requires a 项目经理信息 attachment, logs in with a CA PIN and keeps
 * the loaded ConfData; the upload test then imports, checks and deletes files through the real
 * file dialog, checking both the in-memory attachment list and the configuration saved on disk.
 * WizardPdfRuleTests calls the page-range check, merging, watermark, compression and bill-to-PDF
 * helpers directly on files in a temporary folder.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BTApps.Tests.BatchSignTool;
using Docnet.Core;
using Docnet.Core.Models;
using iTextSharp.text.pdf;
using QUANETIX.BT.App;
using QUANETIX.BT.App.controls;
using QUANETIX.BT.App.ExpandablePanel;
using QUANETIX.BT.App.forms2;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.Forms;
using QUANETIX.BT.Framework;
using Xunit;
using static BTApps.Tests.App.ProgramTests;
using PageSize = iTextSharp.text.PageSize;

namespace BTApps.Tests.App
{
    /// <summary>
    /// The bid wizard's steps 2 (importing the bid's files) and 3 (the scoring index), each page made
    /// from a project opened in the program and hosted in a window of its own, driven through its
    /// controls and the file dialogs.
    /// </summary>
    [Collection("001 program")]
    public class WizardUploadIndexTests : IDisposable
    {
        /// <summary>
        /// The sample bill priced file copied next to the test binaries; the bill tests here read
        /// it both through the upload page and directly.
        /// </summary>
        internal static readonly string Bill = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUANETIX.BT.App", "示例报价.18atb");
        private readonly string dir = TestFiles.NewDir();
        private readonly MobileAuthServer.MobileAuthServer phone = new MobileAuthServer.MobileAuthServer();
        private readonly Thread program;
        private readonly MainFrm main;
        private readonly ConfData conf;

        public WizardUploadIndexTests()
        {
            string project = OpenProjectTests.MakeProject(new Attachment { Token = "项目经理信息" });
            new History { Nodes = { new HistoryNode { ProjectName = "p", Path = project } } }.SerializerFile(HistoryFile);
            TestFiles.ForgetGoneDialogFolder();
            phone.Start();
            program = Start();
            main = WaitForm<MainFrm>();
            // The CA login needs the phone server started above; ConfData is then awaited, because
            // it is only set once the project has loaded.
            OpenProjectTests.CaLogin(main, "123456");
            conf = Wait(() => main.ConfData);
        }

        public void Dispose()
        {
            try { Close(program); }
            finally { phone.Stop(); }
        }

        private T OnUi<T>(Func<T> f) => (T)main.Invoke(f);

        /// <summary>
        /// Builds the page on the UI thread and docks it to fill a 1436×575 host window, so the
        /// page is laid out and shown as it would be in the wizard.
        /// </summary>
        private T Show<T>(Func<T> make) where T : Form => OnUi(() =>
        {
            T page = make();
            var host = new Form { ClientSize = new Size(1436, 575) };
            page.Dock = DockStyle.Fill;
            host.Controls.Add(page);
            host.Show();
            page.Show();
            return page;
        });

        /// <summary>Types the path into the file dialog that opens and presses Open.</summary>
        internal static void Pick(string path)
        {
            // The open-file dialog is found among the open forms by its class name alone.
            Form dialog = Wait(() => OpenForms().FirstOrDefault(f => f.GetType().Name == "DialogForm"));
            dialog.Invoke((Action)(() =>
            {
                // The path goes into the editable combo box of exactly type ComboBox; pressing the
                // accept button then opens it.
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            }));
        }

        /// <summary>The import's notice: 去确认 shows the file in PdfViewFrm2, closed again; its page count.</summary>
        private static int Confirm()
        {
            MessageDialog notice = WaitForm<MessageDialog>();
            Click(notice, "去确认");
            PdfViewFrm2 viewer = WaitForm<PdfViewFrm2>();
            // The page count comes back boxed; the cast to int throws if the viewer has no
            // document loaded.
            int pages = (int)viewer.Invoke((Func<object>)(() => All(viewer).OfType<PDFViewerControl>().Single().pdfViewer.Document?.PageCount));
            viewer.Invoke((Action)viewer.Close);
            // Waits for the notice to be closed after the viewer, so the next step doesn't find it
            // still open.
            OpenProjectTests.Closed(notice);
            return pages;
        }

        /// <summary>
        /// Reads the in-memory record; Single throws if the token is missing or duplicated.
        /// </summary>
        private string Attached(string token) => conf.Configuration.Attachments.AttachmentList.Single(a => a.Token == token).Value;

        private string InFolder(string token) => Path.Combine(conf.FilePath, Attached(token));

        /// <summary>
        /// Reads the configuration file on disk instead, showing what the page has persisted; the
        /// wait loops below poll it until it matches.
        /// </summary>
        private string Saved(string token) => XmlHelper.DeserializeByPath<Configuration>(conf.ConfigurationFilePath)?.Attachments.AttachmentList.Single(a => a.Token == token).Value; // null while the file is being written

        [Fact]
        public void UploadPage_ImportsTheBidAsPdfOrWord_TheBill_AndThePmFileAfterTheGuide_EachRecorded_AndDeletes()
        {
            UploadFrm page = Show(() => new UploadFrm(conf));
            UploadControl Section(string title) => OnUi(() => All(page).OfType<UploadControl>().Single(s => s.titleLabel.Text == title));
            UploadControl bid = Section("投标文件"), bill = Section("投标报价(.18atb)"), pm = Section("项目经理信息");

            Click(bid, "导入投标文件");
            Pick(MainFormTests.Pdf(dir, "bid.pdf", PageSize.A4, PageSize.A4, PageSize.A4));
            // The viewer opened from the notice shows the 3-page PDF that was picked.
            Assert.Equal(3, Confirm());
            string pdf = InFolder("投标文件PDF_raw");
            // The copied PDF sits in the project folder, and its name is recorded in the
            // configuration saved on disk.
            Assert.True(File.Exists(pdf) && Saved("投标文件PDF_raw") == Path.GetFileName(pdf));
            Assert.Equal(3, OnUi(() => page.pdfViewerControl1.pdfViewer.Document.PageCount));

            // A start page is set first so the delete below can be shown to clear the scoring
            // index's saved start page.
            conf.PbbfEntity.DirectoryList[0].NodesList[0].NodeList[0].StartPage = "1";
            Click(bid, "删除");
            // Deleting clears the saved record; the loop waits until it reads empty, then the
            // copied file has to be gone too.
            Assert.Equal("", Wait(() => Saved("投标文件PDF_raw") == "" ? "" : null));
            Assert.False(File.Exists(pdf));
            Assert.Equal("", XmlHelper.DeserializeByPath<FileDirectorys>(conf.PbbfFilePath).DirectoryList[0].NodesList[0].NodeList[0].StartPage);

            File.WriteAllText(Path.Combine(dir, "x.txt"), "");
            Click(bid, "导入投标文件");
            // A text file is refused with an error dialog.
            Pick(Path.Combine(dir, "x.txt"));
            Answer("错误", "OK");
            Click(bid, "导入投标文件");
            Pick(TestFiles.Docx(dir, "bid.docx", "投标函"));
            Confirm();
            pdf = InFolder("投标文件PDF_raw");
            // A Word bid is converted to PDF, and the .docx is kept beside it under the same base
            // name.
            Assert.True(File.Exists(pdf) && File.Exists(Path.ChangeExtension(pdf, ".docx")));

            Click(bill, "导入投标报价");
            Pick(Bill);
            // The bill file becomes a 2-page PDF, kept beside the copied .18atb under the same
            // base name.
            Assert.Equal(2, Confirm());
            string billPdf = InFolder("已标价工程量清单PDF"), atb = InFolder("已标价工程量清单");
            Assert.True(File.Exists(billPdf) && File.Exists(atb) && Path.GetFileNameWithoutExtension(billPdf) == Path.GetFileNameWithoutExtension(atb));

            Click(pm, "导入项目经理信息");
            // Importing the project manager file first shows a one-page guide; the file dialog
            // only comes after its 确定.
            PdfReaderFrm guide = WaitForm<PdfReaderFrm>();
            Assert.Equal(1, Wait(() => (object)guide.pdfViewer.Document?.PageCount));
            Click(guide, "确定");
            Pick(MainFormTests.Pdf(dir, "pm.pdf", PageSize.A4));
            // The wait lasts until the attachment is recorded, then its file must be in the
            // project folder.
            Assert.True(File.Exists(Wait(() => Attached("项目经理信息") != null ? InFolder("项目经理信息") : null)));

            // Deleting the bill clears both its PDF and its .18atb record, and both files are
            // removed.
            Click(bill, "删除");
            Wait(() => Saved("已标价工程量清单PDF") == "" ? "" : null);
            Assert.Equal("", Saved("已标价工程量清单"));
            Assert.False(File.Exists(billPdf) || File.Exists(atb));
        }

        [Fact]
        public void IndexPage_MergesBidPmAndBill_ListsThePoints_SavesARangeAndJumpsToIt_ListsTheRangesRefused()
        {
            // The local function shadows the wizard tests' helper of the same name, writing its
            // source PDFs into this test's folder.
            void Attach(string token, string file, int pages)
            {
                File.Copy(MainFormTests.Pdf(dir, file, Enumerable.Repeat(PageSize.A4, pages).ToArray()), Path.Combine(conf.FilePath, file));
                conf.Configuration.Attachments.AttachmentList.RemoveAll(a => a.Token == token);
                conf.Configuration.Attachments.AttachmentList.Add(new Attachment { Token = token, Value = file });
            }
            Attach("投标文件PDF_raw", "bid.pdf", 3);
            Attach("项目经理信息", "pm.pdf", 1);
            Attach("已标价工程量清单PDF", "bill.pdf", 2);

            BidEvaFrm page = Show(() => new BidEvaFrm(conf));
            // Building the page merges the bid, the PM file and the bill: 3 + 1 + 2 = 6 pages.
            Assert.True(File.Exists(InFolder("投标文件PDF_merge")));
            Assert.Equal(6, page.tbFilePageCount);
            UcParentPanel[] items = OnUi(() => All(page).OfType<UcParentPanel>().ToArray());
            Assert.Equal(new[] { "商务标评审", "其他" }, items.Select(i => i.Title));
            UcSubPanel price = items[0].SubPanels.Cast<UcSubPanel>().Single(), other = items[1].SubPanels.Cast<UcSubPanel>().Single();
            Assert.Equal(("报价", "其他"), (price.Title, other.Title));

            OnUi(() => price.ucPanel1.txtStartPage.Text = "4");
            OnUi(() => price.ucPanel1.txtEndPage.Text = "5");
            Click(price, "预览");
            // Preview jumps the viewer to the start page of the range and saves the range to the
            // scoring index file.
            Assert.Equal(4, OnUi(() => page.pdfViewer1.CurPage));
            Node saved = XmlHelper.DeserializeByPath<FileDirectorys>(conf.PbbfFilePath).DirectoryList[0].NodesList[0].NodeList[0];
            Assert.Equal(("4", "5"), (saved.StartPage, saved.EndPage));

            OnUi(() => other.ucPanel1.txtStartPage.Text = "5");
            OnUi(() => other.ucPanel1.txtEndPage.Text = "9");
            // A range of 5 to 9 passes the end of the 6 merged pages, so saving is refused and the
            // viewer stays on page 4.
            Click(other, "保存");
            Answer("错误", "OK");
            Assert.Equal(4, OnUi(() => page.pdfViewer1.CurPage));

            Click(page, "一键保存");
            CheckFrm check = WaitForm<CheckFrm>();
            // The save-all check lists only the refused range, naming the total of 6 pages.
            Assert.Equal(new[] { "页码索引|其他-其他|结束页码不能大于投标文件总页数（6页）" }, CheckRows(check));
            Click(check, "取消");
            OpenProjectTests.Closed(check);
        }
    }

    /// <summary>The rules the two pages rest on: page ranges, merging, the watermark, compressing a big PDF, the bill's PDF.</summary>
    [Collection("001 program")]
    public class WizardPdfRuleTests : IDisposable
    {
        private readonly string dir = TestFiles.NewDir();

        /// <summary>
        /// Removes the folder and everything in it after each test.
        /// </summary>
        public void Dispose() => Directory.Delete(dir, true);

        private static string[] Texts(string pdf)
        {
            // Docnet reads each page's text; pages are numbered from 0 here.
            using (var doc = DocLib.Instance.GetDocReader(pdf, new PageDimensions(1)))
                return Enumerable.Range(0, doc.GetPageCount()).Select(i =>
                {
                    using (var page = doc.GetPageReader(i))
                        return page.GetText();
                }).ToArray();
        }

        private static float[] Widths(string pdf)
        {
            var reader = new PdfReader(pdf);
            // iTextSharp numbers pages from 1; an A4 page measures 595 points wide.
            float[] widths = Enumerable.Range(1, reader.NumberOfPages).Select(n => reader.GetPageSize(n).Width).ToArray();
            reader.Close();
            return widths;
        }

        [Fact]
        public void CheckPageIndex_WholePagesFromOneToThePageCount_UnlessNone()
        {
            // With true as the first argument the range isn't checked: even '' to 'x' passes.
            Assert.True(CommonBusiness.CheckPageIndex(true, "", "x", 6).Item1);
            Assert.True(CommonBusiness.CheckPageIndex(false, "2", "6", 6).Item1);
            Assert.True(CommonBusiness.CheckPageIndex(false, "3", "3", 6).Item1);
            // Refused, in order: empty start, a letter, a fraction, page 0, start after end, end
            // past the 6 pages, and a negative page count.
            foreach (var (start, end, count) in new[] { ("", "2", 6), ("a", "2", 6), ("1.5", "2", 6), ("0", "2", 6), ("4", "3", 6), ("2", "7", 6), ("1", "1", -1) })
                Assert.False(CommonBusiness.CheckPageIndex(false, start, end, count).Item1, $"{start}-{end} of {count}");
            Assert.Equal("结束页码不能大于投标文件总页数（6页）", CommonBusiness.CheckPageIndex(false, "2", "7", 6).Item2);
        }

        [Fact]
        public void Merge_KeepsTheListsOrderWithABookmarkEach_AndAFoldersByName()
        {
            string a = MainFormTests.Pdf(dir, "a.pdf", PageSize.A4, PageSize.A4), b = MainFormTests.Pdf(dir, "b.pdf", new iTextSharp.text.Rectangle(400, 300));
            string merged = Path.Combine(dir, "merged.pdf");
            PDFHelperByITextSharp.MergePdf(new List<Mark> { new Mark { Title = "投标文件", FilePath = a }, new Mark { Title = "投标报价", FilePath = b } }, merged);
            // List order is kept: a's two A4 pages, then b's 400-point-wide page.
            Assert.Equal(new[] { 595f, 595f, 400f }, Widths(merged));
            var reader = new PdfReader(merged);
            // The Page entry starts with the page number, so splitting on the space keeps just the
            // number: b's bookmark lands on page 3.
            Assert.Equal(new[] { "投标文件 1", "投标报价 3" }, SimpleBookmark.GetBookmark(reader).Select(m => m["Title"] + " " + ((string)m["Page"]).Split(' ')[0]));
            reader.Close();

            string folder = Directory.CreateDirectory(Path.Combine(dir, "reports")).FullName;
            File.Copy(a, Path.Combine(folder, "02.pdf"));
            File.Copy(b, Path.Combine(folder, "01.pdf"));
            // Merging a folder takes its files by name, so 01.pdf (b, 400 wide) comes before
            // 02.pdf.
            MergePdfHelper.MergePdfFiles(folder, merged);
            Assert.Equal(new[] { 400f, 595f, 595f }, Widths(merged));
        }

        [Fact]
        public void WaterMark_IsOnEveryPage_AndAFileThatIsNoPdfFails()
        {
            string pdf = MainFormTests.Pdf(dir, "w.pdf", PageSize.A4, PageSize.A4);
            // Success comes back as true with an empty message.
            Assert.Equal(Tuple.Create(true, ""), PDFHelperByITextSharp.SetWaterMark(pdf, "示例工程"));
            Assert.All(Texts(pdf), text => Assert.Contains("示例工程", text));
            File.WriteAllText(pdf, "no pdf");
            // A file that isn't a PDF makes the call report false.
            Assert.False(PDFHelperByITextSharp.SetWaterMark(pdf, "示例工程").Item1);
        }

        /// <summary>Over 150 MB (a padding stream) with a photo-like image: compressed for a 合肥 centre project.</summary>
        [Fact]
        public void BigPdfOfAHfzxProject_IsCompressed_AndKeepsItsPages()
        {
            string input = Path.Combine(dir, "big.pdf"), output = Path.Combine(dir, "out.pdf");
            // Seeded random pixels give the same 1200×1000 RGB image on every run.
            var pixels = new byte[1200 * 1000 * 3];
            new Random(1).NextBytes(pixels);
            using (var file = new FileStream(input, FileMode.Create))
            {
                var doc = new iTextSharp.text.Document(PageSize.A4);
                PdfWriter writer = PdfWriter.GetInstance(doc, file);
                doc.Open();
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(1200, 1000, 3, 8, pixels);
                image.ScaleToFit(500, 500);
                doc.Add(image);
                doc.NewPage();
                doc.Add(new iTextSharp.text.Paragraph("2"));
                // A 151 MiB (151 << 20 bytes) stream referenced from the catalog takes the file
                // past 150 MB without adding pages.
                writer.ExtraCatalog.Put(new PdfName("Padding"), writer.AddToBody(new PdfStream(new byte[151 << 20])).IndirectReference);
                doc.Close();
            }
            GlobalHelper.IsHfzx = true;
            try
            {
                // CompressedPDF is private, so it is called by reflection on a page built from an
                // empty ConfData.
                typeof(UploadFrm).GetMethod("CompressedPDF", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(new UploadFrm(new ConfData()), new object[] { input, output });
            }
            finally
            {
                // The project flag is reset and the wait window closed even if compressing throws,
                // so later tests don't inherit them.
                GlobalHelper.IsHfzx = false;
                WaitHelper.Close();
            }
            Assert.Equal(2, PDFHelperByITextSharp.GetPageCount(output));
            // The output must be at least 1,000,000 bytes smaller, yet keep both pages.
            Assert.True(new FileInfo(output).Length < new FileInfo(input).Length - 1000000);
            Assert.Equal(2, Texts(output).Length);
        }

        [Fact]
        public void BillPdf_HasTheCoverWithTheTotal_ThenThePricedItems()
        {
            JingJiBiao bill = XmlHelper.DeserializeByPath<JingJiBiao>(WizardUploadIndexTests.Bill);
            // A file that is not a PDF, named to sort first, is put in the report folder; the
            // 2-page result below shows it is not merged.
            File.WriteAllText(Path.Combine(PathHelper.AppTempCopeDirByReport, "00旧.pdf"), "stale");
            XmlBillHelper.XmlToPdf(bill);
            string merged = Path.Combine(dir, "bill.pdf");
            MergePdfHelper.MergePdfFiles(PathHelper.AppTempCopeDirByReport, merged);
            string[] texts = Texts(merged);
            Assert.Equal(2, texts.Length);
            // The first page is the cover with the project, the bidder and the total of 52600.00.
            Assert.All(new[] { "示例工程", "示例投标有限公司", "52600.00" }, s => Assert.Contains(s, texts[0]));
            // The second page lists the priced item: 800 × 25.00 = 20000.00.
            Assert.All(new[] { "010101002001", "挖一般土方", "800", "25.00", "20000.00" }, s => Assert.Contains(s, texts[1]));
        }
    }
}
