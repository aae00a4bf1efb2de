/*
 * Drives the running program's bid wizard end to end: the constructor writes a history entry
 * pointing at a multi-stage test project, starts the program, waits for its main form and logs in
 * through the local phone-auth server. Each test then moves between steps with 下一步 (Next) or a
 * click on the step bar (StepBar), feeding files and page ranges straight into main.ConfData.
 * Every UI read goes through OnUi, which marshals onto the program's UI thread. The tests check
 * each step's refusals, the signing dialogs, the stage summary and the signed package's
 * TbFile.xml.
 */
using System;
using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Microsoft.Win32;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using BTApps.Tests.BatchSignTool;
using QUANETIX.BT.App;
using QUANETIX.BT.App.controls;
using QUANETIX.BT.App.ExpandablePanel;
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.App.forms2;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using Xunit;
using static BTApps.Tests.App.OpenProjectTests;
using static BTApps.Tests.App.ProgramTests;
using static BTApps.Tests.App.SigningFormsTests;
using PageSize = iTextSharp.text.PageSize;
using ProjectInfoFrm = QUANETIX.BT.App.forms2.ProjectInfoFrm;

namespace BTApps.Tests.App
{
    /// <summary>
    /// The bid wizard as the program shows it for a project opened and signed in: its steps moved
    /// through with 下一步 and the step bar, each step's check, the signing and the stages.
    /// </summary>
    [Collection("001 program")]
    public class WizardTests : IDisposable
    {
        private readonly MobileAuthServer.MobileAuthServer phone = new MobileAuthServer.MobileAuthServer();
        /// <summary>
        /// Path the signed package is saved to in the first test; its file name is what the stage
        /// form reports as generated.
        /// </summary>
        private readonly string saved = Path.Combine(TestFiles.NewDir(), "01.JMTBWJ");
        private readonly Thread program;
        private readonly MainFrm main;

        public WizardTests()
        {
            // The phone server is started before the program so the login in the last constructor
            // step has something to answer it.
            phone.Start();
            TestFiles.ForgetGoneDialogFolder();
            // The history file lists only this project, so the program opens it once started.
            new History { Nodes = { new HistoryNode { ProjectName = "p", Path = MultiStageProject() } } }.SerializerFile(HistoryFile);
            program = Start();
            main = WaitForm<MainFrm>();
            PhoneLogin(main, 1, "eqianbao");
        }

        public void Dispose()
        {
            // The finally block stops the phone server even when closing the program throws.
            try { Close(program); }
            finally { phone.Stop(); }
        }

        /// <summary>The test project as a multi-stage bid (Configuration1.xml beside StageInfo.xml) with a 唱标附件 to upload.</summary>
        private static string MultiStageProject()
        {
            // The archive is unpacked, altered and packed back under the same path, so the history
            // entry points at the changed project.
            string file = MakeProject(new Attachment { Token = "唱标附件", Tips = "请上传唱标附件" }), dir = TestFiles.NewDir();
            Assert.True(SevZipHelper.Un7Z(file, dir));
            // Configuration.xml is renamed to Configuration1.xml and a StageInfo.xml is added;
            // this layout is what the first test expects to produce a stage form reporting 2
            // stages.
            File.Move(Path.Combine(dir, "Configuration.xml"), Path.Combine(dir, "Configuration1.xml"));
            var stage = new SummaryItem { SummaryItemList = new List<SummaryItem> { new SummaryItem { Text = "阶段数量", Token = "ZB_PRJ_JDSL", Value = "2" } } };
            Assert.True(new Configuration { Summarys = new Summarys { SummaryTitleList = { new SummaryTitle { Token = "zb", SummaryItemList = { stage } } } } }.SerializerFile(Path.Combine(dir, "StageInfo.xml")));
            // The old archive is removed before the folder's files are packed back to the same
            // path.
            File.Delete(file);
            Assert.True(SevZipHelper.Zip7zFiles(Directory.GetFiles(dir).ToList(), file));
            return file;
        }

        /// <summary>
        /// Control.Invoke returns object, so the delegate's result is cast back to T.
        /// </summary>
        private T OnUi<T>(Func<T> f) => (T)main.Invoke(f);

        /// <summary>The step's page once the wizard shows it.</summary>
        private T Step<T>() where T : Form => Wait(() => OnUi(() => All(main).OfType<InfoFrm>().SingleOrDefault() is InfoFrm w ? All(w).OfType<T>().SingleOrDefault() : null));

        private InfoFrm Wizard => OnUi(() => main.Controls.OfType<InfoFrm>().Single());

        /// <summary>
        /// Clicks the 下一步 button on the wizard found afresh on the UI thread.
        /// </summary>
        private void Next() => Click(Wizard, "下一步");

        private void Attach(string token, string file, int pages)
        {
            ConfData conf = main.ConfData;
            // Writes a generated PDF with the given number of A4 pages into the project folder.
            File.Copy(MainFormTests.Pdf(TestFiles.NewDir(), file, Enumerable.Repeat(PageSize.A4, pages).ToArray()), Path.Combine(conf.FilePath, file));
            // Any earlier entry for the token is removed first, so the attachment list holds
            // exactly one entry for it.
            conf.Configuration.Attachments.AttachmentList.RemoveAll(a => a.Token == token);
            conf.Configuration.Attachments.AttachmentList.Add(new Attachment { Token = token, Value = file });
        }

        /// <summary>The 唱标附件 uploaded.</summary>
        private void Changbiao()
        {
            // The file only has to exist beside the project; its content is not a real
            // spreadsheet.
            File.WriteAllText(Path.Combine(main.ConfData.FilePath, "唱标.xlsx"), "唱标");
            main.ConfData.Configuration.Attachments.AttachmentList.Find(a => a.Token == "唱标附件").Value = "唱标.xlsx";
        }

        /// <summary>Step 3's page with every scoring point's pages set, and the point of the project's index given its ID.</summary>
        private void Ranges(BidEvaFrm page, string start, string end)
        {
            // The first scoring point gets ID "1"; without an ID the step-three check lists it as
            // 'id不存在' (see the last test).
            main.ConfData.PbbfEntity.DirectoryList[0].NodesList[0].NodeList[0].ID = "1";
            // The page's text boxes belong to the UI thread, so they are filled inside Invoke.
            main.Invoke((Action)(() =>
            {
                foreach (UcSubPanel point in All(page).OfType<UcSubPanel>())
                {
                    point.ucPanel1.txtStartPage.Text = start;
                    point.ucPanel1.txtEndPage.Text = end;
                }
            }));
        }

        /// <summary>A click on the step bar's step.</summary>
        private void StepBar(int step)
        {
            StepControl bar = Wizard.stepControl;
            // OnMouseClick is protected, so it is called by reflection. With four equal segments,
            // x = Width·(2·step−1)/8 is the middle of the step-th one: step 4 gives 7/8 of the
            // width. BeginInvoke returns at once, leaving the test thread free to wait for the
            // dialog the click opens.
            main.BeginInvoke((Action)(() => typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(bar, new object[] { new MouseEventArgs(MouseButtons.Left, 1, bar.Width * (2 * step - 1) / 8, 20, 0) })));
        }

        /// <summary>
        /// ExecuteNonQuery returns the affected row count, so a no-op UPDATE counts the rows
        /// matching the bound version and bidder name.
        /// </summary>
        private static int Rows(string sql) => SQLiteHelper.ExecuteNonQuery(sql, new SQLiteParameter("@version", "3.1"), new SQLiteParameter("@tbr_name", "示例投标有限公司"));

        [Fact]
        public void Wizard_TakesTheOpenedProjectThroughItsStepsToTheSignedPackage_ThenShowsTheStages()
        {
            Step<ProjectInfoFrm>();
            Assert.Equal("签章", Wizard.stepControl.Steps[3]);
            // Blanks the bidder name first, so the row count below proves moving past step one
            // wrote it back.
            Rows("UPDATE bid_file_info SET tbr_name = NULL WHERE version = @version;");
            Changbiao();
            Next();
            Step<UploadFrm>();
            // Exactly one row must now carry the bidder name and section 01.
            Assert.Equal(1, Rows("UPDATE bid_file_info SET version = version WHERE version = @version AND tbr_name = @tbr_name AND bid_section_no = '01';"));
            Attach("投标文件PDF_raw", "bid.pdf", 3);
            Attach("已标价工程量清单PDF", "bill.pdf", 2);
            Next();
            // The bid's 3 pages plus the bill's 2 give 5 pages, so a range of 1 to 5 passes step
            // three's check.
            Ranges(Step<BidEvaFrm>(), "1", "5");
            Next();
            Click(WaitForm<SingingFrm>(), "确定");
            var form = WaitForm<EsignFrm>();
            Tool(form, "扫码签章");
            ClickPage(form);
            Tool(form, "生成投标文件");
            WaitForm<MobileFrm4Jmf>();
            Scan("eqianbao-encrypt");
            SaveAs(saved);
            StageForm stages = WaitForm<StageForm>();
            // The stage form sums up the stage count from StageInfo.xml and the saved file's name.
            Assert.Equal("阶段数量：2\n已生成投标文件：01.JMTBWJ", OnUi(() => All(stages).OfType<Label>().Single().Text));
            Click(stages, "确定");
            Answer("提示", "OK");
            Sealed(main);
            // Reads the signs in the saved package's TbFile.xml into a token-to-value map.
            var tb = XmlHelper.DeserializeByPath<Signs>(Package(saved)["TbFile.xml"]).SignList.ToDictionary(s => s.Token, s => s.Value);
            Assert.Equal(("e签盾", "01"), (tb["authType"], tb["BidSectionNo"]));
        }

        [Fact]
        public void AJumpToTheLastStepFromStepOneOrTwo_FirstMergesTheCurrentFilesAndCountsTheirPages()
        {
            Step<ProjectInfoFrm>();
            Changbiao();
            Attach("投标文件PDF_raw", "bid.pdf", 3);
            Attach("已标价工程量清单PDF", "bill.pdf", 2);
            // The range is set on the model directly, not through step three's page, so the jump
            // alone has to merge and count 3 + 2 = 5 pages.
            Node point = main.ConfData.PbbfEntity.DirectoryList[0].NodesList[0].NodeList[0];
            (point.ID, point.StartPage, point.EndPage) = ("1", "1", "5");
            StepBar(4);
            // Cancelling the signing dialog leaves the wizard open, so it can go on to step two.
            Click(WaitForm<SingingFrm>(), "取消");

            Next();
            UploadFrm upload = Step<UploadFrm>();
            Click(OnUi(() => All(upload).OfType<UploadControl>().Single(s => s.titleLabel.Text == "投标报价(.18atb)")), "删除");
            // Deleting the bid price clears the recorded merged PDF; the wait lasts until its
            // value is empty.
            Wait(() => main.ConfData.Configuration.Attachments.AttachmentList.Find(a => a.Token == "投标文件PDF_merge").Value == "" ? "" : null);
            Attach("已标价工程量清单PDF", "bill2.pdf", 2);
            // A second jump must merge again with the new bill before the signing dialog can lead
            // on to EsignFrm.
            StepBar(4);
            Click(WaitForm<SingingFrm>(), "确定");
            WaitForm<EsignFrm>();
        }

        [Fact]
        public void StepChecks_RefuseWhatIsMissing_FromTheButtonAndTheStepBar_ThenCaShareSealsTheLastStep_OnceItsClientListens()
        {
            Step<ProjectInfoFrm>();
            // Five entries: a required number left empty, a number with a comma, a string over
            // 2000 characters, and two with no value and no Required flag, which the expected rows
            // show produce no row.
            GlobalHelper.TbItems.AddRange(new[] { new SummaryItem { Text = "投标报价", Required = "1", Kind = "number", Value = "" }, new SummaryItem { Text = "工期", Kind = "number", Value = "1,000" }, new SummaryItem { Text = "备注", Kind = "string", Value = new string('字', 2001) },
                new SummaryItem { Text = "让利", Kind = "number" }, new SummaryItem { Text = "说明", Kind = "string" } });
            StepControl bar = Wizard.stepControl;
            StepBar(3);
            CheckFrm check = WaitForm<CheckFrm>();
            // The step-one check also lists the 唱标附件 that the project requires and that has not
            // been uploaded yet.
            Assert.Equal(new[] { "项目信息|投标报价|必填项，当前值为空", "项目信息|工期|只允许输入数字", "项目信息|备注|不可超过2000字符", "项目信息|唱标附件|请上传唱标附件" }, CheckRows(check));
            Click(check, "取消");
            Closed(check);
            // The added entries are taken out again and the 唱标附件 uploaded, so 下一步 gets past step
            // one.
            GlobalHelper.TbItems.RemoveRange(1, 5);
            Changbiao();
            Next();
            Step<UploadFrm>();
            // Each pass presses 下一步 while one file is still missing: an error is shown and the
            // wizard stays on step two (StepIndex 2) until the file is attached.
            foreach (var (token, file) in new[] { ("投标文件PDF_raw", "bid.pdf"), ("已标价工程量清单PDF", "bill.pdf") })
            {
                Next();
                Answer("错误", "OK");
                Assert.Equal(2, bar.StepIndex);
                Attach(token, file, 2);
            }
            Next();
            BidEvaFrm index = Step<BidEvaFrm>();
            Next();
            check = WaitForm<CheckFrm>();
            // The other point's expected message is the one CheckPageIndex gives for an empty
            // range with 4 pages, which is what the two 2-page files add up to.
            Assert.Equal(new[] { "评标办法索引|商务标评审-报价|id不存在，请重新导入.zbwj文件进行制作!", "评标办法索引|其他-其他|" + CommonBusiness.CheckPageIndex(false, "", "", 4).Item2 }, CheckRows(check));
            Click(check, "确定");
            // Confirming the check does not move on; a tip asks for correct page indexes.
            Tip("请输入正确的页码索引！");

            Ranges(index, "1", "4");
            // Switching the auth type makes the last step the CAShareForm.
            GlobalHelper.AuthTpye = AuthTpyeEnum.EC_exe;
            // The registry handler for the detection tool points at a command that exits, so the
            // first 签章 fails with an error.
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CAShareDetectInstallTool\shell\open\command"))
                key.SetValue("", "/bin/true \"%1\""); // a client that never listens
            Next();
            Click(Step<CAShareForm>(), "签章");
            Answer("错误", "OK");
            // Once the client is registered, 签章 succeeds and the package is sealed.
            CAShareClient.CAShareClient.Register();
            Click(Step<CAShareForm>(), "签章");
            Answer("提示", "OK");
            Sealed(main);
        }
    }
}
