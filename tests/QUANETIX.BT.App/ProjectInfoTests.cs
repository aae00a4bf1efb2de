/*
 * Tests the bid wizard's project-information page against the running program, and some of the
 * wizard's check rules without it. Each ProjectInfoTests test gets a fresh program on an empty
 * history. The page is built on the main window's UI thread inside a host form owned by the main
 * window, so OnUi marshals every read and write, and Close later ends the host with the rest.
 * Values are checked both in the text boxes and through GlobalHelper.GetValueByToken, which the
 * page writes as text changes. File dialogs are answered by Choose. WizardCheckTests build their
 * objects on the test thread and need no program.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using QUANETIX.BT.App;
using QUANETIX.BT.App.controls;
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.App.forms2;
using QUANETIX.BT.Common;
using QUANETIX.BT.Common.mobileAuth.response.axb;
using QUANETIX.BT.Common.mobileAuth.response.eqianbao;
using QUANETIX.BT.Common.mobileAuth.response.sasd;
using QUANETIX.BT.Framework;
using Xunit;
using static BTApps.Tests.App.ProgramTests;
using ProjectInfoFrm = QUANETIX.BT.App.forms2.ProjectInfoFrm;

namespace BTApps.Tests.App
{
    /// <summary>
    /// The bid wizard's step 1 (项目信息) shown for an open project: the tender and bidder items, the
    /// bidder's name from the sign-in, and the 唱标附件 row with its upload dialog and file dialogs.
    /// </summary>
    [Collection("001 program")]
    public class ProjectInfoTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test has its own folder.
        /// </summary>
        private readonly string dir = TestFiles.NewDir();
        private readonly Thread program;
        private readonly MainFrm main;
        /// <summary>The phone sign-in stand-in, for a test that opens the sign-in; it runs until the program has ended.</summary>
        private MobileAuthServer.MobileAuthServer phone;

        public ProjectInfoTests()
        {
            TestFiles.ForgetGoneDialogFolder();
            // An empty history, so the main window opens with no cards.
            new History().SerializerFile(HistoryFile);
            program = Start();
            main = WaitForm<MainFrm>();
        }

        public void Dispose()
        {
            // Close runs first, so the program has ended before the server stops. The finally
            // still stops the server when Close's assertion fails; phone is null in tests that
            // started none.
            try { Close(program); }
            finally { phone?.Stop(); }
        }

        /// <summary>Tender items, bidder items (the name, a number, a text) and the 唱标附件 with its template.</summary>
        private static Configuration NewConfiguration(string template = "唱标模板.xlsx")
        {
            // Each title holds its items inside one inner SummaryItem.
            SummaryTitle Title(string token, params SummaryItem[] items) => new SummaryTitle { Token = token, SummaryItemList = { new SummaryItem { SummaryItemList = items.ToList() } } };
            // Each item is visible ("1") and labelled with its own token.
            SummaryItem Item(string token, string kind, string value = "") => new SummaryItem { Token = token, Text = token, Kind = kind, Value = value, Visible = "1" };
            // Only the tender's project name has a value; the bidder's items start empty and are
            // filled by the sign-in or by the test.
            return new Configuration
            {
                Version = "7.1",
                Summarys = new Summarys { SummaryTitleList = { Title("zb", Item("ZB_PRJ_XMMC", "string", "示例工程")), Title("tb", Item("TB_PRJ_TBR", "string"), Item("TB_PRJ_TBBJ", "number"), Item("TB_PRJ_BZ", "string")) } },
                Attachments = new Attachments { AttachmentList = { new Attachment { Token = "唱标附件", Tips = "请上传唱标附件", MBName = template } } }
            };
        }

        private T OnUi<T>(Func<T> f) => (T)main.Invoke(f);

        private void OnUi(Action a) => main.Invoke(a);

        /// <summary>The page for the project, hosted in a window as the wizard's panel hosts it.</summary>
        private ProjectInfoFrm ShowPage(ConfData conf) => OnUi(() =>
        {
            // Shown on main's thread with main as owner, so the host is among OpenForms and Close
            // ends it.
            var host = new Form { ClientSize = new Size(1200, 700) };
            var page = new ProjectInfoFrm(conf) { Dock = DockStyle.Fill };
            host.Controls.Add(page);
            host.Show(main);
            page.Show();
            return page;
        });

        /// <summary>
        /// Keyed by each entry's inner text box name, which the tests look up by item token;
        /// ToDictionary throws if two entries share a name.
        /// </summary>
        private Dictionary<string, TextBox> Boxes(ProjectInfoFrm page) =>
            OnUi(() => All(page).OfType<EditControl>().ToDictionary(e => e.uiTextBox.Name, e => (TextBox)e.uiTextBox));

        /// <summary>
        /// Raises the protected OnClick by reflection, which also works for a Label (预览) that has
        /// no PerformClick. The call is queued, so a modal dialog it opens does not block.
        /// </summary>
        private void Click(Control c) => main.BeginInvoke((Action)(() => c.GetType().GetMethod("OnClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(c, new object[] { EventArgs.Empty })));

        /// <summary>Answers the file dialog now open with this path.</summary>
        private static void Choose(string path)
        {
            // The file dialog is recognized by an editable ComboBox of exactly that type, its file
            // name entry; derived combo boxes do not match.
            Form dialog = Wait(() => OpenForms().FirstOrDefault(f => f.Visible && All(f).OfType<ComboBox>().Any(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown)));
            dialog.Invoke((Action)(() =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            }));
            // Returns once the dialog is hidden, so the chosen path has been taken.
            Wait(() => dialog.Visible ? null : dialog);
        }

        /// <summary>
        /// Only waits for a window with a direct Label of this text; the tip is left open.
        /// </summary>
        private static void Tip(string text) => Wait(() => OpenForms().FirstOrDefault(f => f.Controls.OfType<Label>().Any(l => l.Text == text)));

        private static Button Button(Form form, string text) => (Button)form.Invoke((Func<Button>)(() => All(form).OfType<Button>().First(b => b.Text == text)));

        [Fact]
        public void Page_FillsTheBidderFromTheCaKey_KeepsEdits_AndUploadsOpensDownloadsAndDeletesTheAttachment()
        {
            // The project file is a 7z of Configuration.xml and the template.
            string packed = Path.Combine(dir, "p");
            Directory.CreateDirectory(packed);
            NewConfiguration().SerializerFile(Path.Combine(packed, "Configuration.xml"));
            File.WriteAllText(Path.Combine(packed, "唱标模板.xlsx"), "template");
            string project = Path.Combine(dir, "示例工程.tbproj"), excel = Path.Combine(dir, "报价.xlsx");
            Assert.True(SevZipHelper.Zip7zFiles(Directory.GetFiles(packed).ToList(), project));
            File.WriteAllText(excel, "bid");

            phone = new MobileAuthServer.MobileAuthServer();
            phone.Start();
            // Queued, because opening the project shows the sign-in dialog modally.
            main.BeginInvoke((Action)(() => main.OpenProjectFile(project)));
            AuthFrm auth = WaitForm<AuthFrm>();
            // the first phone page's QR code first: a sign-in page left early shows an error later
            Wait(() => ((MobilePage)auth.MainTabControl.TabPages[0].Controls[0]).Image);
            auth.BeginInvoke((Action)(() =>
            {
                // Header tab 3 and the fourth page of MainTabControl are the CA key's sign-in;
                // typing the PIN and clicking its button signs in.
                auth.Header.SelectedIndex = 3;
                var ca = (AhcaPage)auth.MainTabControl.TabPages[3].Controls[0];
                ca.Controls.OfType<TextBox>().Single().Text = "123456";
                ca.Controls.OfType<Button>().Single().PerformClick();
            }));
            // ConfData stays null until the project has been opened after the sign-in; attachments
            // are stored in its folder.
            ConfData conf = Wait(() => main.ConfData);
            string folder = conf.FilePath;
            ProjectInfoFrm page = ShowPage(conf);

            Dictionary<string, TextBox> boxes = Boxes(page);
            // The tender's project name comes from the configuration and the bidder's name from
            // the CA sign-in; both are read-only, and the bidder's name is also what
            // GetValueByToken returns.
            Assert.Equal(("示例工程", true), (boxes["ZB_PRJ_XMMC"].Text, boxes["ZB_PRJ_XMMC"].ReadOnly));
            Assert.Equal(("示例投标有限公司", true), (boxes["TB_PRJ_TBR"].Text, boxes["TB_PRJ_TBR"].ReadOnly));
            Assert.Equal("示例投标有限公司", GlobalHelper.GetValueByToken("TB_PRJ_TBR"));
            // A text written on the UI thread reaches GlobalHelper at once.
            OnUi(() => boxes["TB_PRJ_BZ"].Text = "备注");
            Assert.False(boxes["TB_PRJ_BZ"].ReadOnly);
            Assert.Equal("备注", GlobalHelper.GetValueByToken("TB_PRJ_BZ"));

            AttachmentControl row = OnUi(() => All(page).OfType<AttachmentControl>().Single());
            // Ordered left to right: upload, download, delete, as used below.
            Button[] buttons = OnUi(() => All(row).OfType<Button>().OrderBy(b => b.Left).ToArray());
            Attachment attachment = conf.Configuration.Attachments.AttachmentList.Single();
            Click(buttons[0]);
            UploadFileForm upload = WaitForm<UploadFileForm>();
            Click(Button(upload, "选择文件"));
            Choose(excel);
            Click(Button(upload, "确定"));
            string stored = Wait(() => attachment.Value);
            // The upload stores a copy under a new GUID name with the source's extension: 32 hex
            // digits and 4 hyphens make the 36 characters before .xlsx. The row's text box shows
            // that name.
            Assert.Matches("^[0-9a-f-]{36}\\.xlsx$", stored);
            Assert.Equal(("bid", stored), (File.ReadAllText(Path.Combine(folder, stored)), row.uiTextBox.Text));

            // Mono starts no data file (Access denied), opener or not: the page shows that error
            Click(OnUi(() => All(row).OfType<Label>().Single(l => l.Text == "预览")));
            Answer("提示", "OK");

            string copy = Path.Combine(dir, "copy.xlsx"), template = Path.Combine(dir, "template.xlsx");
            // Download saves the stored copy where the file dialog says, and a 提示 box confirms it.
            Click(buttons[1]);
            Choose(copy);
            Answer("提示", "OK");
            Assert.Equal("bid", File.ReadAllText(copy));

            Click(buttons[0]);
            upload = WaitForm<UploadFileForm>();
            // 下载模板 saves the project's template, here the text "template".
            Click(Button(upload, "下载模板"));
            Choose(template);
            Answer("提示", "OK");
            Assert.Equal("template", File.ReadAllText(template));
            Click(Button(upload, "取消"));
            Wait(() => upload.Visible ? null : upload);

            // Delete empties the attachment's value, removes the stored copy and clears the row.
            Click(buttons[2]);
            Wait(() => attachment.Value == "" ? "" : null);
            Assert.False(File.Exists(Path.Combine(folder, stored)));
            Assert.Equal("", row.uiTextBox.Text);
        }

        [Fact]
        public void BidderName_EachSignInKindReadsItsOwnLogin_AndStaysOpenWithoutOne()
        {
            // Each sign-in kind has its own login object, each set with a different name, so a
            // kind that reads another kind's object fails.
            GlobalHelper.QueryLoginTaskData = new EqbLoginData { orgName = "e签盾公司" };
            GlobalHelper.QueryLoginData4Axb = new QueryLoginData { entName = "安签宝公司" };
            GlobalHelper.QueryLoginTaskData4ASasd = new SasdLoginData { companyName = "数信签公司" };
            // EC_exe has no name here: the box must stay empty and editable. GetValueByToken may
            // then give null, hence the ?? "".
            foreach (var (kind, name) in new[] { (AuthTpyeEnum.Eqianbao, "e签盾公司"), (AuthTpyeEnum.Axb, "安签宝公司"), (AuthTpyeEnum.Sasd, "数信签公司"), (AuthTpyeEnum.EC_exe, "") })
            {
                GlobalHelper.AuthTpye = kind;
                // A new page for each round, on the same folder with a fresh configuration;
                // earlier hosts stay open until Close.
                TextBox box = Boxes(ShowPage(new ConfData { FilePath = dir, Configuration = NewConfiguration() }))["TB_PRJ_TBR"];
                Assert.Equal((name, name != ""), (box.Text, box.ReadOnly));
                Assert.Equal(name, GlobalHelper.GetValueByToken("TB_PRJ_TBR") ?? "");
            }
        }

        [Fact]
        public void Entries_NumbersTakeOnlyDigitsAndDot_AndAreCutAt15_TextsAt2000_TabsAndBreaksKeptAsSpaces()
        {
            Dictionary<string, TextBox> boxes = Boxes(ShowPage(new ConfData { FilePath = dir, Configuration = NewConfiguration() }));
            // Raises OnKeyPress directly; Handled true means the page swallowed the key.
            bool Refused(TextBox box, char key) => OnUi(() =>
            {
                var e = new KeyPressEventArgs(key);
                // The method comes from typeof(Control), but invoking a virtual method still runs
                // the box's own override.
                typeof(Control).GetMethod("OnKeyPress", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(box, new object[] { e });
                return e.Handled;
            });
            // The number item takes digits, the dot and backspace, and refuses letters and the
            // minus sign; the text item takes letters.
            Assert.Equal(new[] { false, false, false, true, true }, new[] { '5', '.', '\b', 'a', '-' }.Select(k => Refused(boxes["TB_PRJ_TBBJ"], k)));
            Assert.False(Refused(boxes["TB_PRJ_BZ"], 'a'));

            // 17 digits in the number box: a tip names the token, and both the box and the value
            // keep the first 15.
            OnUi(() => boxes["TB_PRJ_TBBJ"].Text = "12345678901234567");
            Tip("【TB_PRJ_TBBJ】不可超过15位");
            OnUi(() => boxes["TB_PRJ_BZ"].Text = new string('字', 2001));
            Tip("【TB_PRJ_BZ】不可超过2000字符");
            Assert.Equal(("123456789012345", 2000), (GlobalHelper.GetValueByToken("TB_PRJ_TBBJ"), GlobalHelper.GetValueByToken("TB_PRJ_BZ").Length));
            Assert.Equal("123456789012345", boxes["TB_PRJ_TBBJ"].Text);
            // CR and LF each become a space and the tab one more: "第一行\r\n第二行\t完" gives "第一行  第二行
            // 完".
            OnUi(() => boxes["TB_PRJ_BZ"].Text = "第一行\r\n第二行\t完");
            Assert.Equal("第一行  第二行 完", GlobalHelper.GetValueByToken("TB_PRJ_BZ"));
        }

        [Fact]
        public void Attachment_RowRefusesAFileOver50M_UploadDialogRefusesNoFileAndNonExcel()
        {
            // A template name that is absent from the folder.
            var conf = new ConfData { FilePath = dir, Configuration = NewConfiguration("没有的模板.xlsx") };
            Attachment attachment = conf.Configuration.Attachments.AttachmentList.Single();
            ProjectInfoFrm page = ShowPage(conf);
            string big = Path.Combine(dir, "big.xlsx");
            // 50 × 1024 × 1024 + 1 = 52,428,801 bytes, one byte over the limit, set by length
            // without writing contents.
            using (var file = File.Create(big))
                file.SetLength(50L * 1024 * 1024 + 1);
            // The row's leftmost button, found inside the row's nested panels; with this
            // configuration the click is answered directly by a file dialog.
            Click(OnUi(() => All(page).OfType<AttachmentControl>().Single().Controls[0].Controls[1].Controls.OfType<Button>().OrderBy(b => b.Left).First()));
            Choose(big);
            Tip("唱标附件大小不能超过50M！");
            // The refused file sets nothing, so the value is still null as configured.
            Assert.Null(attachment.Value);

            string text = Path.Combine(dir, "a.txt");
            File.WriteAllText(text, "not excel");
            // The upload dialog is shown alone, modally over main, to check its own refusals.
            main.BeginInvoke((Action)(() => new UploadFileForm().ShowDialog(main)));
            UploadFileForm upload = WaitForm<UploadFileForm>();
            Click(Button(upload, "确定"));
            Tip("请选择文件！");
            Click(Button(upload, "选择文件"));
            Choose(text);
            Click(Button(upload, "确定"));
            Tip("请导入excel文件！");
            // After both refusals the dialog is still open and reports no OK.
            Assert.True(upload.Visible && !upload.IsOK);
            Click(Button(upload, "取消"));
            Wait(() => upload.Visible ? null : upload);
        }
    }

    /// <summary>The rules behind the wizard's checks: the configuration validator, the problem list, the bid row.</summary>
    public class WizardCheckTests
    {
        [Fact]
        public void XmlValidator_TakesAConfiguration_RefusesOtherText()
        {
            string path = Path.Combine(TestFiles.NewDir(), "c.xml");
            new Configuration { Version = "1" }.SerializerFile(path);
            // A Configuration as serialized here passes with an empty message.
            Assert.Equal((true, ""), XmlValidator.ValidateXml(File.ReadAllText(path)).ToValueTuple());
            // Another root element, text that is not XML and null are each refused with a message.
            foreach (string xml in new[] { "<Other />", "not xml", null })
            {
                Tuple<bool, string> result = XmlValidator.ValidateXml(xml);
                Assert.False(result.Item1);
                Assert.NotEmpty(result.Item2);
            }
        }

        [Fact]
        public void CheckFrm_ListsEachProblem_AndOkSetsIsOK()
        {
            // Built on the test thread, outside the program, which is why this class has no
            // collection.
            using (var form = new CheckFrm(new List<CheckData> { new CheckData { ProjectName = "项目信息", Name = "投标报价", Type = "只允许输入数字" }, new CheckData { ProjectName = "评标办法索引", Name = "商务-报价", Type = "页码错误" } }))
            {
                Assert.Equal(new[] { "项目", "名称", "问题" }, form.grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
                Assert.Equal(new[] { "项目信息|投标报价|只允许输入数字", "评标办法索引|商务-报价|页码错误" },
                    form.grid.Rows.Cast<DataGridViewRow>().Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))));
                // Shown first, because PerformClick does nothing on a button whose form is hidden.
                form.Show();
                form.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).Single(b => b.Text == "确定").PerformClick();
                Assert.True(form.IsOK);
            }
        }

        [Fact]
        public void OpeningAProject_ForgetsTheLastProjects解密符_AndAddsItsVersionsBidRowOnce_InTheDatabaseBesideTheExe()
        {
            // A GUID version, so the database row belongs to this test alone.
            string folder = TestFiles.NewDir(), version = Guid.NewGuid().ToString();
            new Configuration { Version = version }.SerializerFile(Path.Combine(folder, "Configuration.xml"));
            (GlobalHelper.IsJmf, GlobalHelper.Jmf) = (true, "Abcd1234");
            // Loading forgets a 解密符 left set by an earlier project, here IsJmf true with
            // "Abcd1234".
            GlobalHelper.LoadProject(folder, "p");
            Assert.Equal((false, ""), (GlobalHelper.IsJmf, GlobalHelper.Jmf));
            // A second load of the same version must add no second row: the UPDATE below must
            // affect exactly one.
            GlobalHelper.LoadProject(folder, "p");
            Assert.Equal(1, SQLiteHelper.ExecuteNonQuery("UPDATE bid_file_info SET tbr_name = @tbr_name WHERE version = @version;",
                new SQLiteParameter("@tbr_name", "示例投标有限公司"), new SQLiteParameter("@version", version)));
            // Read back through a connection of its own to bidfile.db beside the executable.
            using (var connection = new SQLiteConnection("Data Source=" + Path.Combine(PathHelper.AppDir, "bidfile.db")))
            using (var command = new SQLiteCommand("SELECT tbr_name FROM bid_file_info WHERE version = @version", connection))
            {
                connection.Open();
                command.Parameters.AddWithValue("@version", version);
                Assert.Equal("示例投标有限公司", command.ExecuteScalar());
            }
        }
    }
}
