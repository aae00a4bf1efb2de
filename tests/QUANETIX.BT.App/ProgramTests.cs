/*
 * Runs the real program inside the test process and drives its windows. Start invokes the
 * assembly's entry point on a background STA thread. The helpers then poll Application.OpenForms
 * with Wait until a form or control shows up, and reach each control through Invoke or BeginInvoke
 * on that thread, using BeginInvoke where the action opens a modal box. Each test first writes the
 * history file beside the executable, so the main window's cards are known, and ends in Close,
 * which requires the program thread to finish.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using System.Windows.Forms;
using QUANETIX.BT.App;
using QUANETIX.BT.App.forms;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using Xunit;

namespace BTApps.Tests.App
{
    /// <summary>
    /// 001 started as a user starts it: Program.Main on a UI thread of its own, its windows read
    /// and clicked through their controls. One collection: the program allows one instance.
    /// </summary>
    [Collection("001 program")]
    public class ProgramTests
    {
        /// <summary>
        /// The history the program starts on; WriteHistory overwrites it before each start, so one
        /// test's records never reach the next.
        /// </summary>
        internal static readonly string HistoryFile = Path.Combine(PathHelper.AppDir, "History.xml");

        /// <summary>
        /// Background, so a program that never ends cannot keep the test process alive; STA,
        /// because Windows Forms windows, dialogs and ActiveX controls need a single-threaded
        /// apartment. The caller keeps the thread to Join it in Close.
        /// </summary>
        internal static Thread Start()
        {
            var thread = new Thread(() => typeof(MainFrm).Assembly.EntryPoint.Invoke(null, new object[] { new string[0] })) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        internal static Form[] OpenForms()
        {
            // Enumerating throws InvalidOperationException when the UI thread opens or closes a
            // form meanwhile; an empty snapshot is returned instead, and the polling callers look
            // again.
            try { return Application.OpenForms.Cast<Form>().ToArray(); }
            catch (InvalidOperationException) { return new Form[0]; }
        }

        internal static T Wait<T>(Func<T> find) where T : class
        {
            // Polls every 100 ms for up to 20 s of wall-clock time. Callers that wait on a
            // condition return "" as a non-null marker, as in Cards(main).Length == 3 ? "" : null.
            for (var until = DateTime.Now.AddSeconds(20); DateTime.Now < until; Thread.Sleep(100))
            {
                T found = find();
                if (found != null)
                    return found;
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// Depth first, each control followed by its own descendants, the root excluded: a panel
        /// holding a button yields the panel, then the button.
        /// </summary>
        internal static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

        /// <summary>Clicks the button of this text once it can be clicked (PerformClick does nothing on a hidden or disabled one).</summary>
        internal static void Click(Control within, string text)
        {
            // Searched on the UI thread, which owns the controls; CanSelect is false for a hidden
            // or disabled button, so the wait lasts until the click can take effect.
            Button button = Wait(() => (Button)within.Invoke((Func<Button>)(() => All(within).OfType<Button>().FirstOrDefault(b => b.Text == text && b.CanSelect))));
            // Queued, not invoked: a click that shows a modal dialog would not return until that
            // dialog closed.
            within.BeginInvoke((Action)button.PerformClick);
        }

        /// <summary>The problems the check window lists, a row each as 项目|名称|问题.</summary>
        internal static string[] CheckRows(CheckFrm check) => (string[])check.Invoke((Func<string[]>)(() => check.grid.Rows.Cast<DataGridViewRow>()
            .Select(r => string.Join("|", r.Cells.Cast<DataGridViewCell>().Select(c => c.Value))).ToArray()));

        internal static T WaitForm<T>() where T : Form => Wait(() => OpenForms().OfType<T>().FirstOrDefault());

        /// <summary>Clicks a button of the message box with this title.</summary>
        internal static void Answer(string title, string button)
        {
            // Matched by title, by the runtime's message box form type and by visibility, so a box
            // already closed is not answered again.
            Form box = Wait(() => OpenForms().FirstOrDefault(f => f.Text == title && f.GetType().Name == "MessageBoxForm" && f.Visible));
            box.Invoke((Action)(() => box.Controls.OfType<Button>().First(b => b.Text == button).PerformClick()));
        }

        /// <summary>
        /// Ordered by the shown number parsed as an integer, so card 10 follows card 9 rather than
        /// card 1.
        /// </summary>
        private static HistoryControl[] Cards(MainFrm main) =>
            (HistoryControl[])main.Invoke((Func<HistoryControl[]>)(() => main.Controls.OfType<HistoryFrm>().Single().Controls.OfType<HistoryControl>().OrderBy(c => c.Number.ToInt()).ToArray()));

        internal static void Close(Thread program)
        {
            // newest first, each gone (a dialog's loop returned, Mono then destroys its handle) before
            // the next: a window closed while a dialog's loop still unwinds leaves the program's loop running
            foreach (Form form in Enumerable.Reverse(OpenForms()).Where(f => f.TopLevel && f.IsHandleCreated))
            {
                // Invoke, not BeginInvoke: the close has run before the wait below starts.
                try { form.Invoke((Action)form.Close); }
                catch (InvalidOperationException) { continue; } // gone meanwhile
                // Up to 50 rounds of 100 ms, 5 s per form, for it to leave OpenForms and lose its
                // handle.
                for (int i = 0; i < 50 && (OpenForms().Contains(form) || form.IsHandleCreated); i++)
                    Thread.Sleep(100);
            }
            Assert.True(program.Join(10000), "the program did not end; open: " + string.Join(", ", OpenForms().Select(f => f.GetType().Name + " " + f.Text)));
        }

        /// <summary>
        /// Writes count project files p0 to p(count-1) in a new folder and one record each, record
        /// i modified a day after record i-1, so the highest index is the newest; returns the paths
        /// by index.
        /// </summary>
        private static string[] WriteHistory(int count)
        {
            var history = new History();
            var files = new string[count];
            string dir = TestFiles.NewDir();
            for (int i = 0; i < count; i++)
            {
                files[i] = Path.Combine(dir, "p" + i + ".tbproj");
                File.WriteAllText(files[i], "project");
                history.Nodes.Add(new HistoryNode { ProjectName = "项目" + i, zbr = "招标人" + i, Path = files[i], ModifyTime = new DateTime(2024, 1, 1).AddDays(i) });
            }
            Assert.True(history.SerializerFile(HistoryFile));
            return files;
        }

        [Fact]
        public void Start_ShowsSplashThenTenNewestCards_AndASecondStartSaysAlreadyRunning()
        {
            // Twelve records, of which only the ten newest show: card 1 is record 11 and card 10
            // is record 2; records 1 and 0 are left out.
            WriteHistory(12);
            Thread program = Start();
            try
            {
                WaitForm<LoadingForm>();
                MainFrm main = WaitForm<MainFrm>();
                Assert.DoesNotContain(OpenForms(), f => f is LoadingForm);
                HistoryControl[] cards = Cards(main);
                Assert.Equal(Enumerable.Range(1, 10).Select(n => n.ToString()), cards.Select(c => c.Number));
                Assert.Equal(new[] { "项目11", "招标人11" }, new[] { cards[0].uiLinkLabelProjectName.Text, cards[0].Zbr });
                Assert.Equal("项目2", cards[9].uiLinkLabelProjectName.Text);
            }
            finally
            {
                Close(program);
            }

            // the second start meets the mutex held here as a running one holds it: a second
            // program's message box would disable the first one's windows from its own thread
            using (var running = new Mutex(true, Process.GetCurrentProcess().ProcessName))
            {
                Thread second = Start();
                // The second program's only window is this box; its OK lets that thread end
                // without a main window.
                Answer("提示", "OK");
                Assert.True(second.Join(10000));
                Assert.Empty(OpenForms().OfType<MainFrm>());
                // Released on the thread that took it; disposing it still owned would leave it
                // abandoned for the next wait.
                running.ReleaseMutex();
            }
        }

        [Fact]
        public void DeleteCard_AsksFirst_ThenDropsRecordAndFile_AndRenumbers()
        {
            // The cards show newest first as 项目2, 项目1, 项目0, so the middle card is record 1 with
            // files[1].
            string[] files = WriteHistory(3);
            Thread program = Start();
            try
            {
                MainFrm main = WaitForm<MainFrm>();
                HistoryControl middle = Cards(main)[1];
                Button delete = middle.Controls.OfType<Button>().Single();

                main.BeginInvoke((Action)delete.PerformClick);
                Answer("询问", "Cancel");
                Assert.Equal(3, Wait(() => Cards(main)).Length);
                Assert.True(File.Exists(files[1]));

                main.BeginInvoke((Action)delete.PerformClick);
                Answer("询问", "OK");
                // The two cards left renumber to 1 and 2 in newest-first order, while the history
                // file keeps the stored order, 项目0 then 项目2.
                HistoryControl[] cards = Wait(() => Cards(main).Length == 2 ? Cards(main) : null);
                Assert.Equal(new[] { "1", "2" }, cards.Select(c => c.Number));
                Assert.Equal(new[] { "项目2", "项目0" }, cards.Select(c => c.uiLinkLabelProjectName.Text));
                Assert.Equal(new[] { "项目0", "项目2" }, XmlHelper.DeserializeByPath<History>(HistoryFile).Nodes.Select(n => n.ProjectName));
                Assert.False(File.Exists(files[1]));
                Assert.True(File.Exists(files[0]) && File.Exists(files[2]));
            }
            finally
            {
                Close(program);
            }
        }

        [Fact]
        public void DeleteCard_OfTwoOfOneName_DropsItsOwnRecord_AndAMissingFilesCardDropsItsRecordOnOk()
        {
            // The cards show newest first as files[3], files[2], files[1], files[0]. Records 1 and
            // 2 share one name, and the newest card's file is gone.
            string[] files = WriteHistory(4);
            History history = XmlHelper.DeserializeByPath<History>(HistoryFile);
            history.Nodes[1].ProjectName = history.Nodes[2].ProjectName = "同名项目";
            Assert.True(history.SerializerFile(HistoryFile));
            File.Delete(files[3]);
            Thread program = Start();
            try
            {
                MainFrm main = WaitForm<MainFrm>();
                HistoryControl[] cards = Cards(main);
                // The card for files[2] shares its name with files[1]; the asserts below check by
                // path that only its own record and file went.
                main.BeginInvoke((Action)cards[1].Controls.OfType<Button>().Single().PerformClick);
                Answer("询问", "OK");
                Wait(() => Cards(main).Length == 3 ? "" : null);
                // cards still holds the controls read before the delete; its first is the card
                // whose file is missing, and opening it asks before the record is dropped.
                main.BeginInvoke((Action)cards[0].Open);
                Answer("询问", "OK");
                cards = Wait(() => Cards(main).Length == 2 ? Cards(main) : null);
                Assert.Equal(new[] { "1", "2" }, cards.Select(c => c.Number));
                Assert.Equal(new[] { files[1], files[0] }, cards.Select(c => c.Path));
                Assert.Equal(new[] { files[0], files[1] }, XmlHelper.DeserializeByPath<History>(HistoryFile).Nodes.Select(n => n.Path));
                Assert.False(File.Exists(files[2]));
            }
            finally
            {
                Close(program);
            }
        }

        [Fact]
        public void About_OpensFromTheMainWindow_WithThisVersion()
        {
            WriteHistory(0);
            Thread program = Start();
            try
            {
                MainFrm main = WaitForm<MainFrm>();
                Button about = (Button)main.Invoke((Func<Button>)(() => main.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).Single(b => b.Text == "关于")));
                main.BeginInvoke((Action)about.PerformClick);
                AboutFrm box = WaitForm<AboutFrm>();
                string texts = (string)box.Invoke((Func<string>)(() => string.Join("|", box.Controls.Cast<Control>().SelectMany(c => c.Controls.Cast<Control>()).Select(c => c.Text))));
                Assert.Contains("云帆投标文件制作软件" + GlobalHelper.LocalVersion, texts);
                Assert.Equal("V1.0.0.0", GlobalHelper.LocalVersion);
            }
            finally
            {
                Close(program);
            }
        }

        [Fact]
        public void IsUpdate_TrueOnlyWhenTheAddressAnswersANewerVersion()
        {
            Assert.False(CommonBusiness.IsUpdate(false));
            using (var listener = new HttpListener())
            {
                listener.Prefixes.Add("http://127.0.0.1:18090/");
                listener.Start();
                // Each round queues one answer and then asks once, so each IsUpdate call is served
                // by its own round's text: a higher version is newer; the same version and text
                // that is no version are not.
                foreach (var (answer, newer) in new[] { ("1.0.1", true), ("1.0.0.0", false), ("not a version", false) })
                {
                    listener.BeginGetContext(r =>
                    {
                        var context = listener.EndGetContext(r);
                        // Disposing the writer closes the response stream, which sends the answer
                        // and ends the request.
                        using (var writer = new StreamWriter(context.Response.OutputStream))
                            writer.Write(answer);
                    }, null);
                    Assert.Equal(newer, CommonBusiness.IsUpdate(false));
                }
            }
        }
    }
}
