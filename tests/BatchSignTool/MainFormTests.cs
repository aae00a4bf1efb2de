/*
 * Drives MainForm as its user would and checks what it shows and writes. Helpers walk the control
 * tree to find controls by type, name or text, and press buttons. A timer fills in the file
 * dialogs a click opens, and protected mouse handlers are raised through reflection. The
 * constructor resets ParamInfo's static state and points the key path at ukey/ beside the test
 * binaries, so each test starts from the same empty form. The tests cover start-up, adding files,
 * reading seals from the key, the cloud and a file, a wrong PIN, paging, zooming and dragging in
 * the preview, and sealing every file.
 */
extern alias CalbeDorLib;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using BatchSignTool;
using CalbeDorLib::CalbeDor;
using iTextSharp.text;
using iTextSharp.text.pdf;
using UKey;
using Xunit;

namespace BTApps.Tests.BatchSignTool
{
    // 002's state is static (ParamInfo, StampUtil, the key path, the seal service port): run alone
    [CollectionDefinition("BatchSignTool", DisableParallelization = true)]
    public class BatchSignToolCollection { }

    /// <summary>002 driven as its user does: buttons, the file dialogs, the seal lists, the mouse.</summary>
    [Collection("BatchSignTool")]
    public class MainFormTests : IDisposable
    {
        /// <summary>
        /// Holds the ukey and seals folders the tests read.
        /// </summary>
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private readonly string dir = TestFiles.NewDir();
        /// <summary>
        /// Set by Start and disposed after each test.
        /// </summary>
        private UserForm form;

        /// <summary>The window with its messages kept instead of shown.</summary>
        private class UserForm : MainForm
        {
            /// <summary>
            /// The form's messages in the order given; the tests compare these instead of reading
            /// dialogs.
            /// </summary>
            public readonly List<string> Said = new List<string>();
            protected override void ShowMessage(string text) => Said.Add(text);
        }

        public MainFormTests()
        {
            // xUnit makes a new instance per test, so the static lists and selection would
            // otherwise carry files and seals over from the last test.
            ParamInfo.FileList.Clear();
            ParamInfo.PageSizeList.Clear();
            ParamInfo.ListStamp.Clear();
            ParamInfo.selectStamp = null;
            ParamInfo.FilePath = null;
            // The sizes the tests expect assume zoom 0.5: A4's 595x842 points show as 297x421
            // pixels.
            ParamInfo.Zoom = 0.5f;
            ParamInfo.AtPage = 0;
            ParamInfo.percentX = ParamInfo.percentY = 0;
            UKeyDevice.KeyPath = Path.Combine(Bin, "ukey");
            TestFiles.ForgetGoneDialogFolder();
        }

        public void Dispose() => form?.Dispose();

        private void Start()
        {
            form = new UserForm();
            form.Show();
        }

        /// <summary>
        /// The first size opens the document, and each SetPageSize takes effect at the next
        /// NewPage. One paragraph per page is needed because iText writes no page that has no
        /// content.
        /// </summary>
        internal static string Pdf(string dir, string name, params iTextSharp.text.Rectangle[] pages)
        {
            string path = Path.Combine(dir, name);
            using (var file = new FileStream(path, FileMode.Create))
            {
                var doc = new Document(pages[0]);
                PdfWriter.GetInstance(doc, file);
                doc.Open();
                foreach (var size in pages)
                {
                    doc.SetPageSize(size);
                    doc.NewPage();
                    doc.Add(new Paragraph(name));
                }
                doc.Close();
            }
            return path;
        }

        /// <summary>
        /// Walks depth-first, so nested controls are found as well as direct children.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));
        private T One<T>() => All(form).OfType<T>().First();
        private Control Named(string name) => All(form).First(c => c.Name == name);
        private PictureBox Page => All(form).OfType<PictureBox>().First(p => !(p is SealBox));
        /// <summary>
        /// Null once no seal lies on the page; more than one seal throws.
        /// </summary>
        private SealBox Seal => All(form).OfType<SealBox>().SingleOrDefault();
        private void Click(string button) => All(form).OfType<Button>().First(b => b.Text == button).PerformClick();
        /// <summary>
        /// Calls a protected On* method, so the control's handlers run as if the mouse had acted,
        /// with no real input.
        /// </summary>
        private static void Raise(Control c, string on, EventArgs e) => typeof(Control).GetMethod(on, BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { e });

        /// <summary>Clicks the button, then types the path into the file dialog it opens and presses Open.</summary>
        private void Choose(string button, string path)
        {
            // The click blocks while the dialog runs its own message loop. The timer ticks inside
            // that loop, types the path into each other open form's plain editable combo box and
            // presses its accept button, which ends the dialog and lets the click return.
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms.Cast<Form>().Where(f => f != form).ToList())
                {
                    All(f).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                    (f.AcceptButton as Button)?.PerformClick();
                }
            };
            timer.Start();
            Click(button);
            timer.Dispose();
        }

        /// <summary>Two files of different sizes: a has two A4 pages, b one of 400x300.</summary>
        private (string a, string b) AddFiles()
        {
            string a = Pdf(dir, "a.pdf", PageSize.A4, PageSize.A4), b = Pdf(dir, "b.pdf", new iTextSharp.text.Rectangle(400, 300));
            Choose("添加文件", a);
            Choose("添加文件", b);
            return (a, b);
        }

        /// <summary>The key read with the PIN, its user picked, the first seal picked.</summary>
        private void PickSeal()
        {
            // 123456 is the test key's PIN. Clicking the first child of the user item picks that
            // user, and index 0 picks the first seal listed.
            Named("txtPin").Text = "123456";
            Click("读取Key");
            Raise(One<UserSelectItem>().Controls[0], "OnClick", EventArgs.Empty);
            One<ListBox>().SelectedIndex = 0;
        }

        [Fact]
        public void Start_ProgramMainShowsMainForm_WithItsOwnTitleWithoutTheReaderConfig()
        {
            // The entry point runs the program's message loop and returns only after the timer has
            // read the title and closed the window.
            string title = null;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (s, e) =>
            {
                foreach (MainForm f in Application.OpenForms.OfType<MainForm>().ToList()) { title = f.Text; f.Close(); }
            };
            timer.Start();
            typeof(MainForm).Assembly.EntryPoint.Invoke(null, null);
            timer.Dispose();
            Assert.Equal("批量签章工具", title);
            Assert.IsType<MainForm>(MainForm.Instance);
        }

        [Fact]
        public void AddFiles_ListsEachWithItsDetails_AndPreviewsTheFirst()
        {
            Start();
            var (a, b) = AddFiles();
            Assert.Equal(new[] { a, b }, ParamInfo.FileList);
            Assert.Equal(new[] { "595x842", "400x300" }, ParamInfo.PageSizeList);
            var row = One<ListView>().Items[0].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text).ToArray();
            // The row reads name, pages, size in whole KB (integer division), last access time,
            // then page size.
            Assert.Equal(new[] { "a.pdf", "2", (new FileInfo(a).Length / 1024).ToString() }, row.Take(3));
            Assert.Equal(new FileInfo(a).LastAccessTime.ToString("yyyy-MM-dd HH:mm"), row[3]);
            Assert.Equal("595x842", row[4]);
            Assert.Equal(a, ParamInfo.FilePath);
            // The preview shows the first file at zoom 0.5: 595x842 becomes 297x421.
            Assert.Equal(new Size(297, 421), Page.Image.Size);
        }

        [Fact]
        public void Seals_FromTheKeyTheCloudAndAFile_PickingOneLaysItOnThePage()
        {
            Start();
            AddFiles();
            PickSeal();
            Assert.Equal("123456", ParamInfo.PIN);
            Assert.Equal("BTApps Demo", One<UserSelectItem>().GetItemName());
            Assert.Equal(new[] { "示例公司公章", "个人签名", "示例公司合同章", "示例公司财务章" }, ParamInfo.ListStamp.Select(s => s.Name));
            Assert.Same(ParamInfo.ListStamp[0], ParamInfo.selectStamp);
            // 40x30 mm at zoom 0.5 and 72 DPI
            Assert.Equal(new Size(57, 43), Seal.Image.Size);

            // Serves the seals folder beside the binaries. It is stopped in finally so the port is
            // freed even when the click throws.
            var cloud = new TsaService.TsaServer(Path.Combine(Bin, "seals"));
            cloud.Start();
            try { Click("云端印章"); }
            finally { cloud.Stop(); }
            // The third key seal, exported to a file and chosen again, is appended after the four
            // key seals and the two cloud seals.
            string file = Path.Combine(dir, "seal.dat");
            StampUtil.ExportData(ParamInfo.ListStamp[2], file);
            Choose("印章文件", file);
            Assert.Equal(new[] { "云端公章", "云端合同章", "示例公司合同章" }, One<ListBox>().Items.Cast<string>().Skip(4));
            // No step reported a message, so the key, the cloud and the file were each read
            // without error.
            Assert.Empty(form.Said);
        }

        [Fact]
        public void ReadKey_WithAWrongPin_IsRefused_AndListsNoUser()
        {
            Start();
            Named("txtPin").Text = "000000";
            Click("读取Key");
            // The message is the form's prefix followed by the device's exception text.
            Assert.Equal(new[] { "读取Key失败：wrong PIN" }, form.Said);
            Assert.Empty(All(form).OfType<UserSelectItem>());
        }

        [Fact]
        public void Preview_TurnsPagesZooms_AndTheSealIsDraggedKeptInPlaceAndDeleted()
        {
            Start();
            AddFiles();
            PickSeal();
            Control pageNo = Named("lblPage");
            // Two clicks on a two-page file stop at the last page; AtPage is 0-based, so it reads
            // 1.
            Click("下一页");
            Click("下一页");
            Assert.Equal(("2/2", 1), (pageNo.Text, ParamInfo.AtPage));
            Click("上一页");
            Assert.Equal("1/2", pageNo.Text);

            // Pressing at 5,5 and moving to 155,205 moves the seal by 150,200. Its percent
            // position is taken against the 297x421 preview.
            Raise(Seal, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 5, 5, 0));
            Raise(Seal, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 155, 205, 0));
            Assert.Equal((150, 200), (ParamInfo.X, ParamInfo.Y));
            Assert.Equal((150f / 297, 200f / 421), (ParamInfo.percentX, ParamInfo.percentY));

            Click("放大");
            // Zoom grows from 0.5 to 0.75: the page becomes 446x631 and the seal keeps its
            // relative spot, 150,200 becoming 225,300.
            Assert.Equal(new Size(446, 631), Page.Image.Size);
            Assert.Equal(new Point(225, 300), Seal.Location);
            Assert.Equal(new Size(85, 64), Seal.Image.Size);

            // A right press followed by 删除 removes the seal and clears the selected stamp.
            Raise(Seal, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
            Seal.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "删除").PerformClick();
            Assert.Null(Seal);
            Assert.Null(ParamInfo.selectStamp);
        }

        [Fact]
        public void SealAll_StampsEveryFileAtTheSameRelativeSpot_IntoTheOutputFolder()
        {
            Start();
            // Each click is missing one thing, and the messages come in that order: files, then
            // seal, then output folder. The status column stays empty throughout.
            Click("批量签章");
            var (a, b) = AddFiles();
            Click("批量签章");
            PickSeal();
            Click("批量签章");
            Assert.Equal(new[] { "请添加PDF文件", "请选择印章", "请选择输出目录" }, form.Said);
            Assert.Equal(new[] { "", "" }, One<ListView>().Items.Cast<ListViewItem>().Select(i => i.SubItems[5].Text));

            // The drag puts the seal's top-left corner at 100,150 on the 297x421 preview.
            Raise(Seal, "OnMouseDown", new MouseEventArgs(MouseButtons.Left, 1, 0, 0, 0));
            Raise(Seal, "OnMouseMove", new MouseEventArgs(MouseButtons.Left, 0, 100, 150, 0));
            string outDir = TestFiles.NewDir();
            Named("txtOut").Text = outDir;
            byte[] inA = File.ReadAllBytes(a), inB = File.ReadAllBytes(b);
            Click("批量签章");

            Assert.Equal($"a.pdf 成功{Environment.NewLine}b.pdf 成功{Environment.NewLine}", form.Said.Last());
            Assert.Equal(new[] { "成功", "成功" }, One<ListView>().Items.Cast<ListViewItem>().Select(i => i.SubItems[5].Text));
            // Sealing writes only into the output folder, so both inputs stay byte for byte the
            // same.
            Assert.Equal(inA, File.ReadAllBytes(a));
            Assert.Equal(inB, File.ReadAllBytes(b));
            foreach (var (name, w, h) in new[] { ("a.pdf", 595f, 842f), ("b.pdf", 400f, 300f) })
            {
                var reader = new PdfReader(Path.Combine(outDir, name));
                string content = System.Text.Encoding.ASCII.GetString(reader.GetPageContent(1));
                // Takes the width, height, x and y from the cm matrix placed just before the
                // image's Do.
                float[] cm = Regex.Match(content, @"([\d.]+) 0 0 ([\d.]+) ([\d.]+) ([\d.]+) cm\s*/\w+ Do").Groups.Cast<Group>().Skip(1).Select(g => float.Parse(g.Value)).ToArray();
                reader.Close();
                // 40x30 mm in points, left edge 100/297 of the width, top edge 150/421 down the height
                Assert.Equal(113.4, cm[0], 1);
                // 40x30 mm is 113.4x85.0 points. PDF y counts from the bottom, so the top edge
                // lies h - y - height down; for a.pdf that is 842*150/421 = 300, giving y = 457.
                Assert.Equal(85.0, cm[1], 1);
                Assert.Equal(100.0 / 297, cm[2] / w, 3);
                Assert.Equal(150.0 / 421, (h - cm[3] - cm[1]) / h, 3);
            }
        }
    }
}
