/*
 * End-to-end tests of the main window opening a packed project and signing in. They use
 * ProgramTests' helpers to start the program, wait for forms and close it. For each test the
 * constructor starts a phone sign-in server, packs a new project and writes a history listing it,
 * so the main window shows a card for it. It then starts the program on its own thread and waits
 * for MainFrm; Dispose closes the program before stopping the server. The static helpers drive an
 * AuthFrm: open it, pick a tab, play the phone's scan over HTTP, type the CA PIN, and wait for the
 * form to close or a tip to show. SlowPhone delays, fails or refuses the server's answers to test
 * the sign-in's polling. After loading, the tests check global login data and that the project
 * folder is packed back into its file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using AhcaDevice;
using QUANETIX.BT.App;
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using Xunit;
using static BTApps.Tests.App.ProgramTests;

namespace BTApps.Tests.App
{
    /// <summary>
    /// A project file opened from the main window and from its card, signed in by each phone kind
    /// (the phone sign-in stand-in hosted here, its scan call playing the phone) and by the CA key
    /// stand-in, loaded, and packed back into its file.
    /// </summary>
    [Collection("001 program")]
    public class OpenProjectTests : IDisposable
    {
        /// <summary>
        /// xUnit makes a new instance for each test, so each test gets its own server.
        /// </summary>
        private readonly MobileAuthServer.MobileAuthServer phone = new MobileAuthServer.MobileAuthServer();
        private readonly string project;
        private readonly Thread program;
        private readonly MainFrm main;

        public OpenProjectTests()
        {
            phone.Start();
            project = MakeProject();
            // The history holds one node pointing at the project, so the main window's card opens
            // this file.
            new History { Nodes = { new HistoryNode { ProjectName = "p", Path = project } } }.SerializerFile(HistoryFile);
            program = Start();
            main = WaitForm<MainFrm>();
        }

        public void Dispose()
        {
            // Closing the program comes first, and the server is stopped in finally even if
            // closing throws.
            try { Close(program); }
            finally { phone.Stop(); }
        }

        /// <summary>A packed project: its configuration (tender and bidder items, attachments) and its 评标办法 outline.</summary>
        internal static string MakeProject(params Attachment[] more)
        {
            string dir = TestFiles.NewDir(), folder = Path.Combine(dir, "p");
            Directory.CreateDirectory(folder);
            // Builds one summary title that holds one item, whose sub-items are the given token
            // and value pairs.
            SummaryTitle Title(string token, params (string, string)[] items) => new SummaryTitle
            {
                Token = token,
                SummaryItemList = { new SummaryItem { SummaryItemList = items.Select(i => new SummaryItem { Token = i.Item1, Value = i.Item2 }).ToList() } }
            };
            // The tender items (zb) give the project name, tenderer and section. The bidder item
            // TB_PRJ_TBR is empty. The 评标办法 attachment points at pbbf.xml, and the second
            // attachment has no file.
            var configuration = new Configuration
            {
                Version = "3.1",
                Summarys = new Summarys { SummaryTitleList = { Title("zb", ("ZB_PRJ_XMMC", "示例工程"), ("ZB_PRJ_ZBR", "示例招标人"), ("ZB_PRJ_BDH", "01")), Title("tb", ("TB_PRJ_TBR", "")) } },
                Attachments = new Attachments { AttachmentList = { new Attachment { Token = "评标办法", Value = "pbbf.xml" }, new Attachment { Token = "已标价工程量清单" } } }
            };
            var outline = new FileDirectorys { DirectoryList = { new FileDirectory { Text = "商务标评审", NodesList = { new Nodes { NodeList = { new Node { Text = "报价" } } } } } } };
            // Attachments from callers go after the two built in.
            configuration.Attachments.AttachmentList.AddRange(more);
            // Both files are written into folder p, which later becomes the project's contents.
            Assert.True(configuration.SerializerFile(Path.Combine(folder, "Configuration.xml")) && outline.SerializerFile(Path.Combine(folder, "pbbf.xml")));
            string file = Path.Combine(dir, "示例工程.tbproj");
            // Only the files in the folder are listed, so they sit at the top of the archive,
            // where Packed looks for names.
            Assert.True(SevZipHelper.Zip7zFiles(Directory.GetFiles(folder).ToList(), file));
            return file;
        }

        /// <summary>
        /// Invoke runs f on the UI thread and blocks until it returns, so controls are read on
        /// their own thread.
        /// </summary>
        private T OnUi<T>(Func<T> f) => (T)main.Invoke(f);

        private AuthFrm Open(Action open) => Open(main, open);

        /// <summary>
        /// BeginInvoke does not wait, because the open action may not return while the sign-in
        /// window is shown. The test thread waits for the AuthFrm instead.
        /// </summary>
        private static AuthFrm Open(MainFrm main, Action open)
        {
            main.BeginInvoke(open);
            return WaitForm<AuthFrm>();
        }

        private AuthFrm OpenCard() => OpenCard(main);

        internal static AuthFrm OpenCard(MainFrm main) // once the window has shown its card
        {
            // Waits until the main window holds one HistoryFrm with one HistoryControl, reading
            // both on the UI thread. Null means the card is not built yet, so the wait goes on.
            HistoryControl card = Wait(() => (HistoryControl)main.Invoke((Func<HistoryControl>)(() => main.Controls.OfType<HistoryFrm>().SingleOrDefault()?.Controls.OfType<HistoryControl>().SingleOrDefault())));
            return Open(main, card.Open);
        }

        internal static T Page<T>(AuthFrm auth, int tab) where T : Control =>
            (T)auth.Invoke((Func<T>)(() =>
            {
                if (auth.Header.SelectedIndex != tab) // selected again, the tab would ask for a second QR code
                    auth.Header.SelectedIndex = tab;
                // Each tab's page is the first control on that tab.
                return (T)auth.MainTabControl.TabPages[tab].Controls[0];
            }));

        /// <summary>
        /// Posts the kind, an account "acc-" plus kind, a company name and a code to the server's
        /// scan address. It repeats until the answer contains "success":true, because no task
        /// exists until the sign-in window has asked for one. The account comes back later as ouid
        /// or accountId.
        /// </summary>
        internal static void Scan(string kind)
        {
            // the phone's task is asked for once its window shows: scan until there is one
            using (var client = new WebClient { Encoding = Encoding.UTF8 })
                Wait(() => client.UploadString("http://127.0.0.1:18091/scan", "{\"kind\":\"" + kind + "\",\"account\":\"acc-" + kind + "\",\"name\":\"示例投标有限公司\",\"code\":\"91340100MA2T000001\"}") is string r && r.Contains("\"success\":true") ? r : null);
        }

        /// <summary>Once the window is gone and, for a dialog, its loop has returned (Mono destroys its handle then).</summary>
        internal static void Closed(Form form) => Wait(() => OpenForms().Contains(form) || form.IsHandleCreated ? null : form);

        /// <summary>
        /// Waits for any open form that has a label with exactly this text.
        /// </summary>
        internal static void Tip(string text) => Wait(() => OpenForms().FirstOrDefault(f => f.Controls.OfType<Label>().Any(l => l.Text == text)));

        private void CaLogin(string pin) => CaLogin(main, pin);

        /// <summary>
        /// Waits for the first tab's QR image, so the sign-in has finished starting before the CA
        /// tab is selected.
        /// </summary>
        internal static void CaLogin(MainFrm main, string pin)
        {
            AuthFrm auth = OpenCard(main);
            Wait(() => ((MobilePage)auth.MainTabControl.TabPages[0].Controls[0]).Image);
            EnterPin(auth, pin);
        }

        /// <summary>The CA key's PIN typed on the sign-in's CA tab and confirmed; once the sign-in is closed.</summary>
        private static void EnterPin(AuthFrm auth, string pin)
        {
            // Tab 3 is the CA tab.
            var page = Page<AhcaPage>(auth, 3);
            // Typing the PIN and clicking run on the UI thread without waiting, since the click
            // may end the dialog. Closed then waits for it.
            auth.BeginInvoke((Action)(() =>
            {
                page.Controls.OfType<TextBox>().Single().Text = pin;
                page.Controls.OfType<Button>().Single().PerformClick();
            }));
            Closed(auth);
        }

        [Fact]
        public void OpenFile_RecordsIt_SignsInByEachPhoneKind_AndLoadsTheProject()
        {
            // Opens the project from the main window itself, not from its card.
            AuthFrm auth = Open(main, () => main.OpenProjectFile(project));
            // Tab 0 is the axb phone page, shown first.
            var axb = (MobilePage)auth.MainTabControl.TabPages[0].Controls[0];
            // The QR image appears once the sign-in's task has been made, so the scan below can
            // find that task.
            Wait(() => axb.Image);
            Scan("axb");
            Closed(auth);
            // ConfData is set only once the project has been unpacked and loaded.
            Wait(() => main.ConfData);
            Assert.Equal(("示例投标有限公司", AuthTpyeEnum.Axb), (GlobalHelper.QueryLoginData4Axb.entName, GlobalHelper.AuthTpye));
            // The history node is rewritten with the project name and tenderer taken from the
            // project's zb items.
            HistoryNode node = XmlHelper.DeserializeByPath<History>(HistoryFile).Nodes.Single();
            Assert.Equal(("示例工程", "示例招标人", project), (node.ProjectName, node.zbr, node.Path));
            // Exactly one label among the window's child controls carries the current project's
            // name.
            Assert.Equal("当前项目：示例工程", OnUi(() => main.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Label>()).Single().Text));
            ConfData conf = main.ConfData;
            Assert.Equal(("3.1", "报价"), (GlobalHelper.ZbFileVersion, conf.PbbfEntity.DirectoryList[0].NodesList[0].NodeList[0].Text));
            Assert.True(GlobalHelper.IsExistBill && !GlobalHelper.IsExistPMInfo && !GlobalHelper.IsMultiStageBid);
            Assert.Equal("示例招标人", GlobalHelper.GetZbValueByToken("ZB_PRJ_ZBR"));
            // FilePath is the folder the project was unpacked into, and Configuration.xml sits
            // directly inside it.
            Assert.Equal(Path.Combine(conf.FilePath, "Configuration.xml"), conf.ConfigurationFilePath);

            // Each other phone kind signs in again from the card on its own tab. Each sign-in
            // reloads the project and gives a new ConfData, which the loop waits for before the
            // next kind.
            foreach (var (tab, kind) in new[] { (1, "eqianbao"), (2, "sasd") })
            {
                auth = OpenCard(main);
                var page = Page<MobilePage>(auth, tab);
                Wait(() => page.Image);
                Scan(kind);
                Closed(auth);
                Wait(() => main.ConfData != conf ? main.ConfData : null);
                conf = main.ConfData;
            }
            // Organisation and account come from the scan posted for eqianbao.
            Assert.Equal(("示例投标有限公司", "acc-eqianbao"), (GlobalHelper.QueryLoginTaskData.orgName, GlobalHelper.QueryLoginTaskData.ouid));
            Assert.Equal(("2", "acc-sasd", AuthTpyeEnum.Sasd), (GlobalHelper.QueryLoginTaskData4ASasd.taskStatus, GlobalHelper.QueryLoginTaskData4ASasd.accountId, GlobalHelper.AuthTpye));
        }

        [Fact]
        public void CaKey_RefusesAWrongPinAndACertificateOfAnotherOu_AcceptsTheRightPin()
        {
            // A wrong PIN shows the error tip and loads no project.
            CaLogin(main, "000000");
            Tip("CA口令错误！");
            Assert.Null(main.ConfData);

            CaLogin(main, "123456");
            ConfData conf = Wait(() => main.ConfData);
            // The key's certificate has the OU "374", and the sign-in is recorded as Ahca.
            Assert.Equal(("374", AuthTpyeEnum.Ahca), (AhCaService.GetCertificateOU(), GlobalHelper.AuthTpye));

            // The second key folder pairs the certificate from ahcakey999 with the same private
            // key file, so only the certificate differs.
            string key = AhcaKey.KeyPath, other = TestFiles.NewDir();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "QUANETIX.BT.App", "ahcakey999", "cert.pem"), Path.Combine(other, "cert.pem"));
            File.Copy(Path.Combine(key, "key.pem"), Path.Combine(other, "key.pem"));
            AhcaKey.KeyPath = other;
            try
            {
                CaLogin(main, "123456");
                // That certificate is refused with a tip. ConfData stays the same object, so
                // nothing is reloaded.
                Tip("请插入示例交易平台的Ca锁！");
                Assert.Same(conf, main.ConfData);
            }
            finally
            {
                // KeyPath is static, so it is restored in finally for the tests that follow.
                AhcaKey.KeyPath = key;
            }
        }

        /// <summary>
        /// The phone services with each login poll held (3 s), as behind a slow proxy, and each login
        /// task's making (HoldCreate); the first polls Failing answered 502, the kind Refuse's tasks
        /// refused; the kinds polled.
        /// </summary>
        private class SlowPhone : MobileAuthServer.MobileAuthServer
        {
            /// <summary>
            /// Poll handling and the test read this queue from different threads, so it is a
            /// concurrent queue. It records the kind of each poll in arrival order.
            /// </summary>
            internal readonly System.Collections.Concurrent.ConcurrentQueue<string> Polls = new System.Collections.Concurrent.ConcurrentQueue<string>();
            /// <summary>
            /// Failing counts down with Interlocked. With Failing = 2, the first two polls
            /// decrement it to 1 and 0 and get 502; the third reaches -1 and is answered normally.
            /// </summary>
            internal int Hold = 3000, HoldCreate, Failing;
            internal string Refuse;

            protected override void Answer(HttpListenerContext ctx)
            {
                // The path ends with the kind and then the action, so the second-to-last segment
                // names the kind.
                string[] path = ctx.Request.Url.AbsolutePath.Split('/');
                if (path.Last() == "queryLoginTask")
                {
                    Polls.Enqueue(path[path.Length - 2]);
                    if (Interlocked.Decrement(ref Failing) >= 0)
                    {
                        ctx.Response.StatusCode = 502;
                        ctx.Response.Close();
                        return;
                    }
                    // An answered poll is held for Hold milliseconds before the normal reply.
                    Thread.Sleep(Hold);
                }
                else if (path.Last() == "createLoginTask" && path[path.Length - 2] == Refuse)
                {
                    // Only the refused kind's task making gets this answer, with success false and
                    // a message.
                    byte[] refused = Encoding.UTF8.GetBytes("{\"success\":false,\"message\":\"服务暂停\"}");
                    ctx.Response.OutputStream.Write(refused, 0, refused.Length);
                    ctx.Response.Close();
                    return;
                }
                else if (path.Last() == "createLoginTask")
                    Thread.Sleep(HoldCreate);
                // Held polls, task making and every other request get the normal answer.
                base.Answer(ctx);
            }
        }

        /// <summary>The phone stand-in of the test replaced by this one while the action runs.</summary>
        private void With(SlowPhone slow, Action action)
        {
            // The test's own server is stopped first, so this server takes its place while the
            // action runs.
            phone.Stop();
            slow.Start();
            try { action(); }
            finally { slow.Stop(); }
        }

        [Fact]
        public void APollThatFails_IsMadeAgain_AndATaskRefused_ShowsWhy_AndClosesTheSignIn()
        {
            // With Hold at 0, polls are answered at once. The first two polls fail, and tasks for
            // eqianbao are refused.
            var flaky = new SlowPhone { Hold = 0, Failing = 2, Refuse = "eqianbao" };
            With(flaky, () =>
            {
                AuthFrm auth = OpenCard();
                // More than two polls means the sign-in kept polling after both 502 answers.
                Wait(() => flaky.Polls.Count > 2 ? "" : null);
                Scan("axb");
                Closed(auth);
                ConfData conf = Wait(() => main.ConfData);

                auth = OpenCard();
                // Selecting tab 1 asks for an eqianbao task, which is refused. The message box
                // titled 提示 is answered OK, and the sign-in then closes without reloading the
                // project.
                Page<MobilePage>(auth, 1);
                Answer("提示", "OK");
                Closed(auth);
                Assert.Same(conf, main.ConfData);
            });
        }

        [Fact]
        public void ATabLeftWhileItsTaskIsMade_StartsNoPoller()
        {
            // Each task takes 2 s to make, so tab 0's task is still being made when the test
            // leaves that tab.
            var slow = new SlowPhone { Hold = 0, HoldCreate = 2000 };
            With(slow, () =>
            {
                AuthFrm auth = OpenCard();
                // Leaves tab 0 at once, while its task is still being made.
                Page<MobilePage>(auth, 1);
                Wait(() => slow.Polls.Contains("eqianbao") ? "" : null);
                // No axb poll shows up in a further 1.5 s, so the task finished for the tab that
                // was left started no poller.
                Thread.Sleep(1500);
                Assert.DoesNotContain("axb", slow.Polls);
                Scan("eqianbao");
                Closed(auth);
                Wait(() => main.ConfData);
            });
        }

        [Fact]
        public void APollHeldWhenItsTabIsLeftOrTheKeySignsIn_StopsQuietly_AndTheSignInGoesOn()
        {
            // With the defaults, each poll is held for 3 s.
            var slow = new SlowPhone();
            With(slow, () =>
            {
                // runs then once a new poll of the kind is held
                void Held(string kind, Action then)
                {
                    // Counts the kind's polls before running then, and then waits for one more. So
                    // Held returns only once a new poll of that kind is being held at the server.
                    int polls = slow.Polls.Count(p => p == kind);
                    then();
                    Wait(() => slow.Polls.Count(p => p == kind) > polls ? "" : null);
                }
                AuthFrm auth = null;
                Held("axb", () => auth = OpenCard());
                // Switches tabs while the previous poll is still held, ending back on tab 0.
                foreach (var (tab, kind) in new[] { (1, "eqianbao"), (2, "sasd"), (0, "axb") })
                    Held(kind, () => Page<MobilePage>(auth, tab));
                Scan("axb");
                Closed(auth);
                ConfData conf = Wait(() => main.ConfData);

                Held("axb", () => auth = OpenCard());
                // The CA sign-in goes ahead while an axb poll is held.
                EnterPin(auth, "123456");
                Wait(() => main.ConfData != conf ? main.ConfData : null);
                // After the reload, the test waits 1 s and checks that no message box appeared, so
                // the held polls ended without showing an error.
                Thread.Sleep(1000);
                Assert.DoesNotContain(OpenForms(), f => f.GetType().Name == "MessageBoxForm");
            });
        }

        [Fact]
        public void OpenProject_IsPackedBackIntoItsFile_BeforeItIsOpenedAgain_ByTheBackupTimerAndOnClosing()
        {
            // The first sign-in unpacks the project, and a file is added to that folder.
            CaLogin(main, "123456");
            string folder = Wait(() => main.ConfData).FilePath;
            File.WriteAllText(Path.Combine(folder, "work.txt"), "kept");
            // The second sign-in opens the project again into a new folder. Finding work.txt there
            // shows the first folder was packed back before the reopening.
            CaLogin(main, "123456");
            folder = Wait(() => main.ConfData.FilePath != folder ? main.ConfData.FilePath : null);
            Assert.True(File.Exists(Path.Combine(folder, "work.txt")));

            File.WriteAllText(Path.Combine(folder, "timed.txt"), "kept");
            // The interval is shortened on the UI thread, so the backup timer packs the folder
            // within the wait.
            main.Invoke((Action)(() => main.timerBackup.Interval = 100));
            Wait(() => Packed().Contains("timed.txt") ? "" : null);

            File.WriteAllText(Path.Combine(folder, "more.txt"), "kept too");
            // Closing the program packs the folder once more, so the later file is in the archive.
            Close(program);
            Assert.Contains("more.txt", Packed());
        }

        /// <summary>
        /// Unpacks the project file into a new folder and returns the names of its top-level files.
        /// </summary>
        private List<string> Packed()
        {
            string dir = TestFiles.NewDir();
            Assert.True(SevZipHelper.Un7Z(project, dir));
            return Directory.GetFiles(dir).Select(Path.GetFileName).ToList();
        }
    }

    public class AuthTpyeEnumTests
    {
        [Fact]
        public void EachSignInsNamesShareOneValue_WithItsDescription()
        {
            // Each row lists the names that belong to one sign-in kind.
            var kinds = new[]
            {
                new[] { AuthTpyeEnum.Ahca },
                new[] { AuthTpyeEnum.Axb, AuthTpyeEnum.eqianbao },
                new[] { AuthTpyeEnum.Eqianbao, AuthTpyeEnum.Zwb },
                new[] { AuthTpyeEnum.Sasd },
                new[] { AuthTpyeEnum.None }, new[] { AuthTpyeEnum.SasdMiniPro }, new[] { AuthTpyeEnum.EC_exe }
            };
            // All names in a row are equal values.
            Assert.All(kinds, names => Assert.Single(names.Distinct()));
            // The rows' values all differ, giving one value for each kind.
            Assert.Equal(kinds.Length, kinds.Select(names => names[0]).Distinct().Count());
            // names[1 % names.Length] takes the second name of a two-name row and the only name
            // otherwise. Since a row's names share one value, either name gives the same
            // description.
            Assert.Equal(new[] { "CA锁", "安签宝", "e签盾", "数信签", "无", "安数通", "CA互认" }, kinds.Select(names => EnumUtil.GetDescription(names[1 % names.Length], true)));
        }
    }
}
