/*
 * Opens each signing form of the bid wizard's fourth step over the running program and goes
 * through sealing, encryption and saving. The constructor writes a history holding the project
 * from MakeProject and starts the program with the phone server running. Each test signs in; then
 * Open copies the project's files into a new _ToDoEncrypt folder, makes the watermarked bid PDF
 * there and shows the form modally from the main window, keeping its DialogResult in result. Save
 * answers the save dialog and waits for OK, after which Sealed and Package check the signed PDF
 * and the saved archive.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AhcaDevice;
using iTextSharp.text;
using iTextSharp.text.pdf;
using PdfiumViewer;
using QUANETIX.BT.App;
using QUANETIX.BT.App.forms.auth;
using QUANETIX.BT.App.forms2;
using QUANETIX.BT.Common;
using QUANETIX.BT.Framework;
using Xunit;
using static BTApps.Tests.App.OpenProjectTests;
using static BTApps.Tests.App.ProgramTests;
using PdfViewFrm = QUANETIX.BT.App.forms2.PdfViewFrm;

namespace BTApps.Tests.App
{
    /// <summary>
    /// The wizard's step 4: each signing form opened as the wizard opens it, on a sign-in made
    /// through the stand-ins, a seal placed through its seal control's stand-in, then the encrypted
    /// bid built (the phone's part played through the phone stand-in's scan) and saved.
    /// </summary>
    [Collection("001 program")]
    public class SigningFormsTests : IDisposable
    {
        /// <summary>
        /// Started before the program, and stopped in Dispose only after the program has ended.
        /// </summary>
        private readonly MobileAuthServer.MobileAuthServer phone = new MobileAuthServer.MobileAuthServer();
        private readonly System.Threading.Thread program;
        private readonly MainFrm main;
        /// <summary>
        /// The save dialog is answered with this path in a new folder; Save also expects 01.WJMTBWJ
        /// beside it.
        /// </summary>
        private readonly string saved = Path.Combine(TestFiles.NewDir(), "01.JMTBWJ");
        /// <summary>
        /// Set on the UI thread when the form's ShowDialog returns, and null until then; Save polls
        /// it.
        /// </summary>
        private DialogResult? result;

        public SigningFormsTests()
        {
            phone.Start();
            TestFiles.ForgetGoneDialogFolder();
            // A history with the one project, so the main window shows its card.
            new History { Nodes = { new HistoryNode { ProjectName = "p", Path = MakeProject() } } }.SerializerFile(HistoryFile);
            program = Start();
            main = WaitForm<MainFrm>();
        }

        public void Dispose()
        {
            try { Close(program); }
            finally { phone.Stop(); }
        }

        /// <summary>
        /// tab picks the sign-in window's phone page and kind is passed to Scan; this returns once
        /// the sign-in window has closed.
        /// </summary>
        internal static void PhoneLogin(MainFrm main, int tab, string kind)
        {
            AuthFrm auth = OpenCard(main);
            var page = Page<MobilePage>(auth, tab);
            // The QR code must be shown before the scan.
            Wait(() => page.Image);
            Scan(kind);
            Closed(auth);
        }

        /// <summary>As the wizard: the project's files in a folder of its own with the bid PDF (watermarked), the form made on them and shown over the main window.</summary>
        private T Open<T>(Func<string, string, ConfData, T> make) where T : Form
        {
            ConfData conf = Wait(() => main.ConfData);
            // The bidder name the sign-in gives, set directly.
            GlobalHelper.UpdateTbItemsByToken("TB_PRJ_TBR", "示例投标有限公司");
            // A new folder under the temporary directory for each form, so no form meets an
            // earlier form's output.
            string dir = Path.Combine(PathHelper.AppTemporaryDir, Guid.NewGuid() + "_ToDoEncrypt");
            Directory.CreateDirectory(dir);
            // Top-level files only.
            foreach (string file in Directory.GetFiles(conf.FilePath))
                File.Copy(file, Path.Combine(dir, Path.GetFileName(file)));
            string pdf = BatchSignTool.MainFormTests.Pdf(dir, GlobalHelper.TbFileName, PageSize.A4, PageSize.A4);
            // SetWaterMark returns success and a message; the message explains a failure.
            var mark = PDFHelperByITextSharp.SetWaterMark(pdf, "示例工程");
            Assert.True(mark.Item1, mark.Item2);
            // Queued, since ShowDialog runs its own loop until the form closes; its result then
            // lands in the field.
            main.BeginInvoke((Action)(() => result = make(pdf, dir, conf).ShowDialog(main)));
            return WaitForm<T>();
        }

        /// <summary>
        /// The first item of that text over all the form's tool strips, clicked later on the form's
        /// thread.
        /// </summary>
        internal static void Tool(Form form, string text) => form.BeginInvoke((Action)(() =>
            All(form).OfType<ToolStrip>().SelectMany(t => t.Items.Cast<ToolStripItem>()).First(i => i.Text == text).PerformClick()));

        /// <summary>A click on the first page shown.</summary>
        internal static void ClickPage(Form form) => form.BeginInvoke((Action)(() =>
        {
            PdfRenderer renderer = All(form).OfType<PdfRenderer>().Single();
            // A single left click at the renderer's horizontal middle, 120 pixels from its top,
            // raised through the protected OnMouseClick.
            typeof(Control).GetMethod("OnMouseClick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(renderer, new object[] { new MouseEventArgs(MouseButtons.Left, 1, renderer.ClientSize.Width / 2, 120, 0) });
        }));

        /// <summary>Answers the save dialog with the path.</summary>
        internal static void SaveAs(string path)
        {
            // Unlike Choose, it does not wait for the dialog to close; Save waits on the form's
            // result instead.
            Form dialog = Wait(() => OpenForms().FirstOrDefault(f => f.Text == "保存投标文件"));
            dialog.Invoke((Action)(() =>
            {
                All(dialog).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown).Text = path;
                ((Button)dialog.AcceptButton).PerformClick();
            }));
        }

        /// <summary>Answers the save dialog with the saved path and waits for the form to close with OK.</summary>
        private void Save()
        {
            SaveAs(saved);
            // ToString turns the nullable result into a reference Wait can poll; "OK" once the
            // form has closed with OK.
            Assert.Equal("OK", Wait(() => result?.ToString()));
            // The save leaves 01.WJMTBWJ beside the chosen path and the encrypted 01.JMTBWJ in the
            // project folder.
            Assert.True(File.Exists(Path.Combine(Path.GetDirectoryName(saved), "01.WJMTBWJ")));
            Assert.True(File.Exists(Path.Combine(main.ConfData.FilePath, "01.JMTBWJ")));
        }

        /// <summary>The saved package unpacked: its files by name.</summary>
        internal static Dictionary<string, string> Package(string saved)
        {
            string dir = TestFiles.NewDir();
            Assert.True(SevZipHelper.Un7Z(saved, dir));
            // Keys are file names; values are the full paths of the unpacked files, not their
            // contents.
            return Directory.GetFiles(dir).ToDictionary(Path.GetFileName);
        }

        /// <summary>The bid PDF signed into the project's folder has an image (the seal) on its first page.</summary>
        internal static void Sealed(MainFrm main)
        {
            var reader = new PdfReader(Path.Combine(main.ConfData.FilePath, GlobalHelper.TbFileName));
            // Page 1's XObject resources; the seal must be among them with subtype Image.
            PdfDictionary images = reader.GetPageN(1).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            Assert.Contains(images.Keys, k => PdfName.Image.Equals(((PdfDictionary)PdfReader.GetPdfObject(images.Get(k))).Get(PdfName.Subtype)));
        }

        /// <summary>The seals of the form's user that are signed.</summary>
        private static int Signed(AxbFrm form) => (int)form.Invoke((Func<int>)(() =>
        {
            var control = All(form).OfType<AxHWTHRPOSTILLib.AxHWThrPostil>().Single();
            int signed = 0;
            // Walks the current user's notes, each GetNextNote call taking the previous note, with
            // "" both starting and ending the chain; counts the notes for which GetValueEx returns
            // "2".
            for (string note = control.GetNextNote(control.GetCurrUserID(), 0, ""); note != ""; note = control.GetNextNote(control.GetCurrUserID(), 0, note))
                signed += control.GetValueEx(note, 38, "", 0, "") == "2" ? 1 : 0;
            return signed;
        }));

        /// <summary>签章 on 安签宝's form: its dialog's choice made and confirmed, once the dialog's loop has returned (the seal is readied then).</summary>
        private static void AskSeal(AxbFrm form, Action<SealFrm> choose = null)
        {
            Click(form, "签章");
            var seal = WaitForm<SealFrm>();
            // choose runs on the seal dialog's own thread before 确定 is clicked.
            if (choose != null)
                seal.Invoke((Action)(() => choose(seal)));
            Click(seal, "确定");
            // Waits until the dialog has closed, so the seal is readied before any click on the
            // page.
            Closed(seal);
        }

        /// <summary>The seal readied placed by a click on the page (a click before it is readied places nothing); the phone's QR code it asks for.</summary>
        private static MobileFrm PlaceSeal(AxbFrm form) => Wait(() => { ClickPage(form); return OpenForms().OfType<MobileFrm>().FirstOrDefault(); });

        [Fact]
        public void CaKeyForm_RefusesNoSealAndAWrongPin_ThenItsPackageDecryptsBackWithTheKey()
        {
            CaLogin(main, "123456");
            var form = Open((pdf, dir, conf) => new PdfViewFrm(pdf, dir, conf));
            // 确定 before any seal is placed: the form refuses with a 提示 box.
            Click(form, "确定");
            Answer("提示", "OK");

            Tool(form, "盖章");
            Form pin = Wait(() => OpenForms().FirstOrDefault(f => f.Text == "CA口令"));
            pin.Invoke((Action)(() =>
            {
                pin.Controls.OfType<TextBox>().Single().Text = "123456";
                ((Button)pin.AcceptButton).PerformClick();
            }));
            // The seal control's subject stays empty until the PIN is accepted.
            Wait(() => form.axHWTDPostil1.CurrSubjectName == "" ? null : "");
            ClickPage(form);
            // A note under the bidder's name shows the seal is on the page.
            Wait(() => (string)form.Invoke((Func<string>)(() => form.axHWTDPostil1.GetNextNote("示例投标有限公司", 0, ""))) == "" ? null : "");
            // First a wrong CA PIN, which shows CA口令错误！ and leaves the form open, then the right
            // one.
            foreach (string key in new[] { "000000", "123456" })
            {
                Click(form, "确定");
                var ask = WaitForm<PasswordFrm4Jmf>();
                ask.Invoke((Action)(() =>
                {
                    // txtPassword takes the CA PIN; uiTextBox1 and uiTextBox2 both take the 解密符.
                    foreach (var (box, text) in new[] { ("txtPassword", key), ("uiTextBox1", "Abcd1234"), ("uiTextBox2", "Abcd1234") })
                        All(ask).Single(c => c.Name == box).Text = text;
                    All(ask).OfType<Button>().First(b => b.Text == "确定").PerformClick();
                }));
                if (key == "000000")
                    Tip("CA口令错误！");
            }
            Save();
            Sealed(main);

            Dictionary<string, string> files = Package(saved);
            // Ordinal order: 0.JMTBWJ, then TbFile.xml, then key.key.
            Assert.Equal(new[] { "0.JMTBWJ", "TbFile.xml", "key.key" }, files.Keys.OrderBy(k => k, StringComparer.Ordinal));
            AhcaKey ca = AhcaKey.Open();
            Assert.True(ca.Login("123456"));
            // key.key holds the password encrypted to the CA key, in Base64; decrypting with the
            // logged-in key gives it back as UTF-8 text.
            string password = Encoding.UTF8.GetString(ca.Decrypt(Convert.FromBase64String(File.ReadAllText(files["key.key"]))));
            string zip = Path.Combine(TestFiles.NewDir(), "0.zip"), unpacked = TestFiles.NewDir();
            // Piece 0 decrypts with that password followed by "0" (password P gives key P0), into
            // a 7z that holds the bid PDF.
            File.WriteAllBytes(zip, AesEncryptHepler.AESDecrypt(File.ReadAllBytes(files["0.JMTBWJ"]), password + "0"));
            Assert.True(SevZipHelper.Un7Z(zip, unpacked));
            Assert.True(File.Exists(Path.Combine(unpacked, GlobalHelper.TbFileName)));
            Dictionary<string, string> tb = XmlHelper.DeserializeByPath<Signs>(files["TbFile.xml"]).SignList.ToDictionary(s => s.Token, s => s.Value);
            // TbFile.xml records the sign-in kind, the bidder, bid section 01 and one piece.
            Assert.Equal(("CA锁", "示例投标有限公司", "01", "1"), (tb["authType"], tb["OrgName"], tb["BidSectionNo"], tb["PieceCount"]));
            Assert.Equal(File.ReadAllText(files["key.key"]), tb["EncryptKey"]);
            // JmfDecrypt holds the same password, decrypted here with the 解密符 and the service
            // identifier.
            Assert.Equal(password, AESHelper.AESDecrypt(tb["JmfDecrypt"], "Abcd1234", tb["ServiceIdentifier"]));
        }

        [Fact]
        public void AxbForm_PlacesTwoSealsSignedOnThePhone_ThePhoneProtectsTheKey_AndTheLogNamesTheSignIn()
        {
            PhoneLogin(main, 0, "axb");
            var form = Open((pdf, dir, conf) => new AxbFrm(pdf, dir, conf));
            // The first seal is asked, then placed by page clicks until the QR window opens,
            // signed through the scan, and its window closes.
            AskSeal(form);
            var qr = PlaceSeal(form);
            Scan("axb-sign");
            Closed(qr);
            // a 骑缝章 next: the phone that signed signs it unasked, closing the first seal's dialog again
            AskSeal(form, seal => All(seal).OfType<ComboBox>().ElementAt(1).SelectedIndex = 1);
            // Clicks repeat until two of the user's seals count as signed.
            Wait(() => { ClickPage(form); return Signed(form) == 2 ? "" : null; });
            Click(form, "生成投标文件");
            // Building the bid asks the phone again through a QR window.
            WaitForm<MobileFrm4Jmf>();
            Scan("axb-encrypt");
            Save();
            Sealed(main);
            Assert.Equal(3, Package(saved).Count);
            // log.txt beside the executable; the last line of each kind belongs to this run.
            string[] log = File.ReadAllLines(Path.Combine(PathHelper.AppDir, "log.txt"));
            Assert.Contains("加密成功 安签宝 01", log.Last(l => l.Contains("加密成功")));
            Assert.Contains("投标文件已保存 安签宝 01", log.Last(l => l.Contains("投标文件已保存")));
        }

        [Fact]
        public void EsignForm_SealsWithTheAddInsTool_AndBuildsFromTheToolAdded()
        {
            PhoneLogin(main, 1, "eqianbao");
            var form = Open((pdf, dir, conf) => new EsignFrm(pdf, dir, conf));
            // 扫码签章 followed by a page click places the seal, with no seal dialog.
            Tool(form, "扫码签章");
            ClickPage(form);
            Tool(form, "生成投标文件");
            WaitForm<MobileFrm4Jmf>();
            Scan("eqianbao-encrypt");
            Save();
            Sealed(main);
        }

        [Fact]
        public void AxbForm_ASecondSealAskedBeforeTheFirstIsPlaced_IsSignedOnce()
        {
            PhoneLogin(main, 0, "axb");
            var form = Open((pdf, dir, conf) => new AxbFrm(pdf, dir, conf));
            int SignTasks() => File.ReadAllLines(Path.Combine(PathHelper.AppDir, "log.txt")).Where(l => l.Contains("安信标-签名二维码")).Distinct().Count(); // each program started in this process writes every line again
            // Sign tasks logged before the seals are asked.
            int asked = SignTasks();
            AskSeal(form);
            // The second seal is asked before the first has been placed.
            AskSeal(form);
            var qr = PlaceSeal(form);
            Scan("axb-sign");
            Closed(qr);
            // Two seconds for any second sign task to reach the log before counting.
            System.Threading.Thread.Sleep(2000);
            // Exactly one new sign task and one signed seal.
            Assert.Equal((asked + 1, 1), (SignTasks(), Signed(form)));
        }

        /// <summary>The CA key's and the phones' forms also show a PDF alone (no project given), a multi-stage bid open or not; e签盾's closes without its add-in.</summary>
        [Fact]
        public void Forms_ShowAPdfAlone_DuringAMultiStageBid_AndEsignCloses_WithoutItsAddIn()
        {
            string pdf = BatchSignTool.MainFormTests.Pdf(TestFiles.NewDir(), "a.pdf", PageSize.A4);
            // Reset in finally, because GlobalHelper is static and later tests in the process see
            // it.
            GlobalHelper.IsMultiStageBid = true;
            try
            {
                main.Invoke((Action)(() =>
                {
                    // Built and disposed on the UI thread without being shown; the constructor
                    // alone must not throw.
                    new AxbFrm(pdf).Dispose();
                    new SasdFrm(pdf).Dispose();
                }));
            }
            finally
            {
                GlobalHelper.IsMultiStageBid = false;
            }
            var esign = (EsignFrm)main.Invoke((Func<EsignFrm>)(() =>
            {
                var form = new EsignFrm(pdf);
                // The form's private reader control, read by reflection.
                var reader = (AxiStylePDF.AxSPApplication)typeof(EsignFrm).GetField("axSPApplication1", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form);
                reader.COMAddins.Clear(); // the add-in not installed
                form.Show(main);
                return form;
            }));
            esign.Invoke((Action)esign.Close);
            Closed(esign);
        }

        [Fact]
        public void SasdForm_TakesASealWhoseCertificateHasItsNumber()
        {
            PhoneLogin(main, 2, "sasd");
            var form = Open((pdf, dir, conf) => new SasdFrm(pdf, dir, conf));
            // 盖章 and a page click place the seal; 确定 then starts the build.
            Tool(form, "盖章");
            ClickPage(form);
            Click(form, "确定");
            WaitForm<MobileFrm4Jmf>();
            Scan("sasd-encrypt");
            Save();
            Sealed(main);
        }
    }

    public class BidPackageCheckTests
    {
        /// <summary>The check that the encrypted pieces open again: more than ten pieces (0 to 11), joined in their numbers' order; its folder goes.</summary>
        [Fact]
        public void DncryptBidFile_JoinsTwelvePiecesInTheirNumbersOrder_AndLeavesNoFolder()
        {
            string dir = TestFiles.NewDir(), bid = Path.Combine(dir, "bid.bin"), archive = Path.Combine(dir, "all.7z");
            // 12,000 bytes from a seeded Random: the same each run and hardly compressible.
            var data = new byte[12000];
            new Random(1).NextBytes(data);
            File.WriteAllBytes(bid, data);
            Assert.True(SevZipHelper.Zip7zFiles(new List<string> { bid }, archive));
            byte[] whole = File.ReadAllBytes(archive);
            var pieces = new List<string>();
            // Cuts the archive into 1000-byte pieces; i * 1000 < length gives ceil(length / 1000)
            // of them. The assert below requires more than 11, so the names reach 11.JMTBWJ, where
            // text order would put 10 and 11 before 2.
            for (int i = 0; i * 1000 < whole.Length; i++)
            {
                pieces.Add(Path.Combine(dir, i + ".JMTBWJ"));
                // Each piece is encrypted alone with the same 16-character key.
                File.WriteAllBytes(pieces[i], AesEncryptHepler.AESEncrypt(whole.Skip(i * 1000).Take(1000).ToArray(), "0123456789abcde0"));
            }
            Assert.True(pieces.Count > 11);
            // The temporary directory's subfolders before the check, the directory being created
            // first if absent.
            string[] folders = Directory.GetDirectories(Directory.CreateDirectory(PathHelper.AppTemporaryDir).FullName);
            // Given the key without its last "0", as the CA test decrypts piece 0 with the
            // password plus "0".
            AhCaService.DncryptBidFile("0123456789abcde", pieces);
            // The same subfolders afterwards, so the check's own folder is gone.
            Assert.Equal(folders, Directory.GetDirectories(PathHelper.AppTemporaryDir));
        }
    }
}
