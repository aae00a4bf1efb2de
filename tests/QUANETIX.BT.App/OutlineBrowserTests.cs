using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BTApps.Tests.BatchSignTool;
using QUANETIX.BT.App;
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using QUANETIX.UI;
using Xunit;
using static BTApps.Tests.App.ProgramTests;
using static BTApps.Tests.App.WizardUploadIndexTests;
using PageSize = iTextSharp.text.PageSize;

namespace BTApps.Tests.App
{
    /// <summary>
    /// The outline browser (项目目录 on the main window's bar) on a project opened in the program:
    /// its tree and the document page of a node, driven through their controls and the file dialogs.
    /// </summary>
    [Collection("001 program")]
    public class OutlineBrowserTests : IDisposable
    {
        /// <summary>
        /// A fresh folder for the files the tests write and pick, such as x.txt, a.pdf and
        /// bill.pdf.
        /// </summary>
        private readonly string dir = TestFiles.NewDir();
        private readonly MobileAuthServer.MobileAuthServer phone = new MobileAuthServer.MobileAuthServer();
        private readonly Thread program;
        private readonly MainFrm main;

        public OutlineBrowserTests()
        {
            // The history is written before Start, so the project 'p' made by MakeProject is in
            // place when the program runs.
            new History { Nodes = { new HistoryNode { ProjectName = "p", Path = OpenProjectTests.MakeProject() } } }.SerializerFile(HistoryFile);
            TestFiles.ForgetGoneDialogFolder();
            // Started before the program so the phone side of the sign-in in Open is already
            // listening.
            phone.Start();
            program = Start();
            main = WaitForm<MainFrm>();
        }

        /// <summary>
        /// The browser's pages not shown when it closed are not disposed with it (InfoFrm2 keeps
        /// them aside); they go here, else a later program start in this process finds them first
        /// among the open forms.
        /// </summary>
        public void Dispose()
        {
            // Each page is disposed through its own Invoke, because Windows Forms controls must be
            // disposed on the thread that created them.
            foreach (Form page in OpenForms().Where(f => f is ProjectInfoFrm || f is PdfViewFrm))
                page.Invoke((Action)page.Dispose);
            // The finally stops the phone server even when closing the program throws.
            try { Close(program); }
            finally { phone.Stop(); }
        }

        /// <summary>Opens the project from its card, signed in by the phone once its QR code is there.</summary>
        private ConfData Open()
        {
            // The ConfData from before lets the last Wait tell the new project's data from the
            // old, since the lambda gives null until main.ConfData changes.
            ConfData before = main.ConfData;
            AuthFrm auth = OpenProjectTests.OpenCard(main);
            // The scan is made only once the QR image is on the first tab's MobilePage.
            Wait(() => ((MobilePage)auth.MainTabControl.TabPages[0].Controls[0]).Image);
            OpenProjectTests.Scan("axb");
            return Wait(() => main.ConfData != before ? main.ConfData : null);
        }

        private UINavMenu Browse()
        {
            Click(main, "项目目录");
            // The host is matched both by its title and by holding a ProjectInfoFrm, which is the
            // page the browser shows first.
            Form host = Wait(() => OpenForms().FirstOrDefault(f => f.Text == "项目目录" && All(f).OfType<ProjectInfoFrm>().Any()));
            return (UINavMenu)host.Invoke((Func<UINavMenu>)(() => All(host).OfType<UINavMenu>().Single()));
        }

        private static void CloseBrowser(UINavMenu menu) => menu.Invoke((Action)(() => ((Form)menu.TopLevelControl).Close()));

        /// <summary>The tree, a line a node ("parent/child"), with its tip.</summary>
        private static string[] Tree(UINavMenu menu) => (string[])menu.Invoke((Func<string[]>)(() =>
        {
            // Reflection reads the private _tips map, whose text is appended to a node's line, for
            // example "√" on a node that holds a file.
            var tips = (Dictionary<TreeNode, string>)typeof(UINavMenu).GetField("_tips", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
            string Line(TreeNode n) => (n.Parent == null ? "" : n.Parent.Text + "/") + n.Text + (tips.TryGetValue(n, out string tip) ? tip : "");
            // Only two levels are listed: each top node, then its direct children.
            return menu.Nodes.Cast<TreeNode>().SelectMany(n => new[] { Line(n) }.Concat(n.Nodes.Cast<TreeNode>().Select(Line))).ToArray();
        }));

        /// <summary>Selects the node with this line in the tree and answers the document page shown.</summary>
        private static PdfViewFrm Select(UINavMenu menu, string line) => (PdfViewFrm)menu.Invoke((Func<PdfViewFrm>)(() =>
        {
            // A node is matched on the line form without its tip, so "商务标评审/报价" is found whether
            // or not it is ticked. Single throws when no node or more than one node matches.
            TreeNode node = menu.Nodes.Cast<TreeNode>().SelectMany(n => new[] { n }.Concat(n.Nodes.Cast<TreeNode>()))
                .Single(n => (n.Parent == null ? "" : n.Parent.Text + "/") + n.Text == line);
            menu.SelectedNode = node;
            return All(menu.Parent).OfType<PdfViewFrm>().Single();
        }));

        /// <summary>
        /// The null-conditional gives null while the viewer has no document, so a Wait on it goes
        /// on until a file is loaded.
        /// </summary>
        private static object Pages(PdfViewFrm page) => page.Invoke((Func<object>)(() => All(page).OfType<PdfiumViewer.PdfViewer>().Single().Document?.PageCount));

        /// <summary>
        /// This reads the outline file on disk rather than the program's memory, using the
        /// section's first Nodes entry, and gives null when no node has that text.
        /// </summary>
        private static Node Saved(ConfData conf, string directory, string node) =>
            XmlHelper.DeserializeByPath<FileDirectorys>(conf.PbbfFilePath).DirectoryList.Single(d => d.Text == directory).NodesList[0].NodeList.SingleOrDefault(n => n.Text == node);

        [Fact]
        public void Browser_ImportsAPdfOnANode_ShownTickedAndKept_ThenClearsIt()
        {
            // Before any project is opened, 项目目录 answers with a 提示 box.
            Click(main, "项目目录");
            Answer("提示", "OK");
            ConfData conf = Open();
            UINavMenu menu = Browse();
            PdfViewFrm page = Select(menu, "商务标评审/报价");

            // An empty text file is picked first and must be refused with 错误 before the real PDF
            // is accepted.
            File.WriteAllText(Path.Combine(dir, "x.txt"), "");
            Click(page, "导入文件");
            Pick(Path.Combine(dir, "x.txt"));
            Answer("错误", "OK");
            Click(page, "导入文件");
            // The PDF has two A4 pages, so the viewer's page count must reach 2.
            Pick(MainFormTests.Pdf(dir, "a.pdf", PageSize.A4, PageSize.A4));
            Assert.Equal(2, Wait(() => Pages(page)));
            // The saved Value is a path relative to the project folder, and the lambda stays null
            // until it is non-empty.
            string pdf = Path.Combine(conf.FilePath, Wait(() => Saved(conf, "商务标评审", "报价").Value.Length > 0 ? Saved(conf, "商务标评审", "报价").Value : null));
            Assert.True(File.Exists(pdf));
            Assert.Contains("商务标评审/报价√", Tree(menu));

            // Reopening the browser checks that the tick comes from the saved outline and not from
            // the old tree.
            CloseBrowser(menu);
            menu = Browse();
            Assert.Contains("商务标评审/报价√", Tree(menu));
            page = Select(menu, "商务标评审/报价");
            Assert.Equal(2, Wait(() => Pages(page)));
            Click(page, "清除文件");
            Answer("提示", "OK");
            // Clearing deletes the stored copy and empties the node's Value, so the node's line
            // loses its tick.
            Assert.False(File.Exists(pdf));
            Assert.Equal("", Saved(conf, "商务标评审", "报价").Value);
            Assert.Contains("商务标评审/报价", Tree(menu));

            // one browser: 项目目录 brings it to the front, and another project opened gets its own
            Form host = (Form)menu.TopLevelControl;
            Click(main, "项目目录");
            // An empty Invoke runs only after the work queued ahead of it on the main window's
            // thread, so the checks below follow the click's handling.
            main.Invoke((Action)(() => { }));
            Assert.Same(host, OpenForms().Single(f => f.Text == "项目目录"));
            conf = Open();
            menu = Browse();
            Assert.True(host.IsDisposed);
            Assert.Same(menu.TopLevelControl, OpenForms().Single(f => f.Text == "项目目录"));
            // EventSetTips is a static event, so after the old host is disposed only the new
            // browser's InfoFrm2 may remain subscribed.
            var tips = (Delegate)typeof(PdfViewFrm).GetField("EventSetTips", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);
            Assert.Equal(new object[] { All(menu.TopLevelControl).OfType<InfoFrm2>().Single() }, tips.GetInvocationList().Select(d => d.Target));

            // its project information again: the page shown before goes
            Select(menu, "商务标评审/报价");
            // Selecting the first node, 项目信息, must drop the page shown before and leave one
            // ProjectInfoFrm.
            menu.Invoke((Action)(() => menu.SelectedNode = menu.Nodes[0]));
            InfoFrm2 browser = All(menu.TopLevelControl).OfType<InfoFrm2>().Single();
            Assert.Equal(2, browser.doinvokeParent.GetInvocationList().Length);
            Assert.Single(OpenForms().OfType<ProjectInfoFrm>());

            // a tender without its 评标办法 shows no outline
            CloseBrowser(menu);
            // The 评标办法 attachment is removed only from the configuration in memory, after which
            // 项目目录 answers 错误.
            conf.Configuration.Attachments.AttachmentList.RemoveAll(a => a.Token == "评标办法");
            Click(main, "项目目录");
            Answer("错误", "OK");
        }

        /// <summary>Whether this process's Writer (the Office control stand-in's soffice.bin, on its profile) runs.</summary>
        private static bool Writer() => Directory.GetDirectories("/proc").Any(d =>
        {
            // Linux /proc is read, matching the Writer profile named after this process's id so
            // Writers of other processes are not counted. A process that ends mid-scan raises
            // IOException and counts as not running.
            try { return File.ReadAllText(Path.Combine(d, "cmdline")) is string c && c.Contains("soffice.bin") && c.Contains("officecontrol-profile-" + Process.GetCurrentProcess().Id); }
            catch (IOException) { return false; }
        });

        [Fact]
        public void NewWordFile_ItsEditorClosedBeforeWriter_EndsWriterAndItsLock()
        {
            ConfData conf = Open();
            PdfViewFrm page = Select(Browse(), "商务标评审/报价");
            Click(page, "新建");
            OfficeFrm editor = WaitForm<OfficeFrm>();
            // The test waits for both Writer and a .~lock. file in the project folder before
            // closing the editor.
            Wait(() => Writer() && Directory.GetFiles(conf.FilePath, ".~lock.*").Any() ? "" : null);
            editor.Invoke((Action)editor.Close);
            // After the editor closes, both Writer and the lock file must be gone.
            Wait(() => Writer() || Directory.GetFiles(conf.FilePath, ".~lock.*").Any() ? null : "");
        }

        /// <summary>
        /// EvalType "1" sections are leaves; other sections list their nodes and end with 其他; the
        /// 其他 section is the last entry; 商务标评审 gets the bill's node, the one node a .18atb goes to.
        /// </summary>
        [Fact]
        public void Tree_LeavesSectionsBillNodeAndOthers_TheBillImportedOnItsNodeOnly_SettingTheBidPrice_AndExported()
        {
            ConfData conf = Open();
            FileDirectory Section(string text, string evalType, params (string, string)[] nodes) => new FileDirectory
            {
                Text = text,
                EvalType = evalType,
                NodesList = { new Nodes { NodeList = nodes.Select(n => new Node { Text = n.Item1, Value = n.Item2 }).ToList() } }
            };
            // The outline is written before Browse, so the tree is built from these sections.
            new FileDirectorys
            {
                DirectoryList =
                {
                    Section("其他", "2", ("其他", "o.pdf")),
                    Section("资格审查", "1", ("资格审查", "q.pdf")),
                    Section("技术标评审", "2", ("施工方案", ""), ("其他", "t.pdf")),
                    Section("商务标评审", "2", ("报价", null))
                }
            }.SerializerFile(conf.PbbfFilePath);
            UINavMenu menu = Browse();
            // 其他 is written first but listed last, and EvalType "1" 资格审查 has no children. Nodes
            // with a non-empty value are ticked, while 报价 with a null value is not, and 商务标评审
            // gains 已标价工程量清单 and 其他.
            Assert.Equal(new[] { "项目信息", "资格审查√", "技术标评审", "技术标评审/施工方案", "技术标评审/其他√", "商务标评审", "商务标评审/报价",
                "商务标评审/已标价工程量清单", "商务标评审/其他", "其他√" }, Tree(menu));

            PdfViewFrm page = Select(menu, "技术标评审/施工方案");
            Click(page, "导入文件");
            Pick(Bill);
            // The bill is refused on any node but its own, and the node's Value stays "".
            Answer("错误", "OK");
            Assert.Equal("", Saved(conf, "技术标评审", "施工方案").Value);

            // The summary item has to exist for the import to set the bid price, which the bill
            // gives as 52600.00.
            GlobalHelper.TbItems.Add(new SummaryItem { Text = "投标报价", Token = "TB_PRJ_TBBJY", Value = "" });
            page = Select(menu, "商务标评审/已标价工程量清单");
            Click(page, "导入文件");
            Pick(Bill);
            Assert.Equal(2, Wait(() => Pages(page)));
            Assert.Equal("52600.00", GlobalHelper.GetValueByToken("TB_PRJ_TBBJY"));
            Assert.True(File.Exists(Path.Combine(conf.FilePath, Wait(() => Saved(conf, "商务标评审", "已标价工程量清单")).Value)));
            Assert.Contains("商务标评审/已标价工程量清单√", Tree(menu));
            Click(page, "导出文件");
            Pick(Path.Combine(dir, "bill.pdf"));
            Answer("提示", "OK");
            // Exporting writes the two-page bill to the path picked.
            Assert.Equal(2, PDFHelperByITextSharp.GetPageCount(Path.Combine(dir, "bill.pdf")));
        }
    }
}
