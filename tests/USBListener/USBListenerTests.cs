/*
 * Exercises the USB listener's named-pipe server by reaching its private members through
 * reflection. Run calls the message handler on an STA thread while a Forms timer plays the user on
 * any open window, and Serve plus Client drive the same server over a real byte-mode pipe. The
 * tests cover the process start modes, file dialogs, QR windows, seal and signing commands, EXIT,
 * StopServer and key removal through WndProc, checking each reply's JSON code field.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Pipes;
using System.Linq;
using System.Reflection;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using NetCALib;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using USBListener;
using Xunit;

namespace BTApps.Tests.USBListener
{
    /// <summary>
    /// Tests in the TrustReader collection run one at a time, so this class and the converter tests
    /// do not overlap on the pipe name, dialogs or local service.
    /// </summary>
    [Collection("TrustReader")]
    public class USBListenerTests
    {
        private static readonly string Bin = AppDomain.CurrentDomain.BaseDirectory;
        private static readonly Type ServerType = typeof(MessageForm).Assembly.GetType("USBListener.SimpleNamedPipeServer");

        private static object NewServer() => Activator.CreateInstance(ServerType);

        /// <summary>Runs one pipe command through the server's own handling on an STA thread, as its
        /// pipe thread does; every 200 ms `user` gets each open window (dialog, message box, QR).
        /// The function returned waits for the reply.</summary>
        private static Func<(JObject reply, bool goOn)> Run(object server, string message, Action<Form> user = null)
        {
            (JObject, bool) result = default;
            // An exception on the worker thread is kept here and rethrown by the returned
            // function, so it fails the test instead of being lost.
            Exception error = null;
            var thread = new Thread(() =>
            {
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                // A Forms timer ticks only while its thread pumps messages, which the modal
                // windows opened by the handler do; the form list is copied first because a click
                // can close a form and change OpenForms.
                timer.Tick += (s, e) => { foreach (Form f in Application.OpenForms.Cast<Form>().ToList()) user?.Invoke(f); };
                timer.Start();
                try
                {
                    // The second argument is passed by reference; reflection writes the handler's
                    // value back into args, which is then read as goOn.
                    object[] args = { message, true };
                    var reply = (string)ServerType.GetMethod("ProcessClientMessage", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, args);
                    result = (JObject.Parse(reply), (bool)args[1]);
                }
                catch (Exception ex) { error = ex; }
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            // Returning a function lets a test send a second command, such as a close, while the
            // first still waits on its window; calling it joins the thread for up to 30 s.
            return () =>
            {
                Assert.True(thread.Join(30000), message);
                if (error != null) throw error;
                return result;
            };
        }

        private static JObject Handle(string message, Action<Form> user = null) => Run(NewServer(), message, user)().reply;

        /// <summary>The user: types a path into a file dialog, then presses the window's default button.</summary>
        private static Action<Form> Answer(string path = null) => f =>
        {
            // The first control in depth-first order whose type is exactly ComboBox and whose text
            // is editable takes the path; a window without an AcceptButton gets no click.
            var box = All(f).OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
            if (box != null) box.Text = path;
            (f.AcceptButton as Button)?.PerformClick();
        };

        /// <summary>
        /// Yields each control before its own children, so controls nested in panels are searched
        /// too.
        /// </summary>
        private static IEnumerable<Control> All(Control c) => c.Controls.Cast<Control>().SelectMany(k => new[] { k }.Concat(All(k)));

        private static void Set(object server, string field, object value) => ServerType.GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).SetValue(server, value);

        /// <summary>The server's pipe thread on a byte-mode pipe (Mono opens no message-mode one): waits
        /// for a client, then runs the server's own HandleClientCommunication.</summary>
        private static Thread Serve(object server)
        {
            // Client connects by this same name; the pipe goes into _server and _isRunning is set
            // so the server's own loop and StopServer treat it as started.
            var pipe = new NamedPipeServerStream("TrustUSBNamedPipe", PipeDirection.InOut, 1, PipeTransmissionMode.Byte, PipeOptions.Asynchronous, 4096, 4096);
            Set(server, "_server", pipe);
            Set(server, "_isRunning", true);
            var thread = new Thread(() =>
            {
                try
                {
                    // Any exception, from the wait or from the handler called through reflection,
                    // ends the thread quietly; being a background thread, it does not keep the
                    // test process alive.
                    pipe.WaitForConnection();
                    ServerType.GetMethod("HandleClientCommunication", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(server, null);
                }
                catch { }
            }) { IsBackground = true };
            thread.SetApartmentState(ApartmentState.STA);
            // _serverThread is set so that StopServer acts on the thread started here.
            Set(server, "_serverThread", thread);
            thread.Start();
            return thread;
        }

        /// <summary>A client of that pipe: sends each line, and reads a reply (an indented JSON object).</summary>
        private static (NamedPipeClientStream pipe, StreamWriter send, Func<JObject> reply) Client()
        {
            var pipe = new NamedPipeClientStream(".", "TrustUSBNamedPipe", PipeDirection.InOut);
            pipe.Connect(5000);
            var reader = new StreamReader(pipe, Encoding.UTF8);
            return (pipe, new StreamWriter(pipe) { AutoFlush = true }, () =>
            {
                var read = Task.Run(() =>
                {
                    var text = new StringBuilder();
                    string line;
                    // Lines are joined without line breaks until one that is exactly }, the
                    // indented reply's closing brace, or the end of the stream; nested closing
                    // braces are indented, so they do not end the read.
                    do { line = reader.ReadLine(); text.Append(line); } while (line != null && line != "}");
                    return text.ToString();
                });
                // The read runs as a task so that a missing reply fails after 10 s instead of
                // blocking the test.
                Assert.True(read.Wait(10000), "no reply");
                return JObject.Parse(read.Result);
            });
        }

        /// <summary>
        /// Loads key.pfx from the NetCAKey folder beside the test binaries, opened with an empty
        /// password.
        /// </summary>
        private static X509Certificate2 KeyCert() => new X509Certificate2(File.ReadAllBytes(Path.Combine(Bin, "NetCAKey", "key.pfx")), "");

        [Fact]
        public void Start_EachModeKeepsRunning_AndThePipeModesRunThePipeServer()
        {
            // Each mode gets its own working folder, so each process writes its own
            // USBListener.log and the logs can be told apart.
            var runs = new[] { "USB", "PIPE", "" }.Select(mode =>
            {
                string dir = TestFiles.NewDir();
                var psi = new ProcessStartInfo("mono", "\"" + Path.Combine(Bin, "USBListener.exe") + "\" " + mode) { UseShellExecute = false, WorkingDirectory = dir };
                return (mode, log: Path.Combine(dir, "USBListener.log"), proc: Process.Start(psi));
            }).ToList();
            // no message-mode pipe under Mono: the pipe server's thread logs the failure and retries
            bool Logged(string log) => File.Exists(log) && File.ReadAllText(log).Contains("ServerWorker");
            try
            {
                // Waits up to 20 s for the log line from each pipe mode, then one more second so a
                // process that quits soon after starting has time to exit; the USB run must stay
                // up without that line.
                SpinWait.SpinUntil(() => runs.All(r => r.mode == "USB" || Logged(r.log)), 20000);
                Thread.Sleep(1000);
                foreach (var run in runs)
                {
                    Assert.False(run.proc.HasExited, run.mode);
                    Assert.Equal(run.mode != "USB", Logged(run.log));
                }
            }
            finally
            {
                foreach (var run in runs) if (!run.proc.HasExited) run.proc.Kill();
            }
        }

        [Fact]
        public void OpenFileAndSaveFile_ReturnThePathChosenInTheDialog()
        {
            TestFiles.ForgetGoneDialogFolder();
            string dir = TestFiles.NewDir();
            string pdf = Path.Combine(dir, "a.pdf");
            File.WriteAllText(pdf, "%PDF");
            JObject open = Handle("OpenFile_pdf", Answer(pdf));
            Assert.Equal(0, (int)open["code"]);
            Assert.Equal(pdf, (string)open["filePath"]);

            // Saving needs no existing file: out.ofd is only typed into the dialog and must come
            // back unchanged.
            string ofd = Path.Combine(dir, "out.ofd");
            Assert.Equal(ofd, (string)Handle("SaveFile_ofd", Answer(ofd))["filePath"]);
        }

        [Fact]
        public void QRCode_ShowEndsWithZeroWhenTheImageGoes_AndMinus111WhenTheWindowIsClosed()
        {
            string png = Path.Combine(TestFiles.NewDir(), "qr.png");
            File.Copy(Path.Combine(Bin, "NetCAKey", "STAFF_1.png"), png);
            string show = "QRCode=" + JsonConvert.SerializeObject(new { Type = "Show", QRCodePath = png, Tip = "scan" });
            // The callback deletes the image once its window is open; the handler then finishes by
            // itself with code 0.
            Assert.Equal(0, (int)Handle(show, f => { if (f is ImageForm) File.Delete(png); })["code"]);

            File.Copy(Path.Combine(Bin, "NetCAKey", "STAFF_1.png"), png);
            object server = NewServer();
            // The show runs on the same server instance as the later close, which must end it from
            // another thread.
            var shown = Run(server, show);
            SpinWait.SpinUntil(() => Application.OpenForms.OfType<ImageForm>().Any(f => f.Visible), 10000);
            Assert.Equal(0, (int)Run(server, "QRCode={\"Type\":\"Close\"}")().reply["code"]);
            Assert.Equal(-111, (int)shown().reply["code"]);

            // no image to scan: not a scan
            string gone = "QRCode=" + JsonConvert.SerializeObject(new { Type = "Show", QRCodePath = png + ".gone", Tip = "scan" });
            // Answer() types no path and only presses the default button of whatever window
            // appears.
            Assert.Equal(-111, (int)Handle(gone, Answer())["code"]);

            // over the pipe: the close request sent while the window shows closes it
            Serve(NewServer());
            var client = Client();
            using (client.pipe)
            {
                client.send.WriteLine(show);
                SpinWait.SpinUntil(() => Application.OpenForms.OfType<ImageForm>().Any(f => f.Visible), 10000);
                client.send.WriteLine("QRCode={\"Type\":\"Close\"}");
                // Replies arrive in order: the show's -111 first, then the close's 0; the image is
                // removed once the show has answered.
                try { Assert.Equal(-111, (int)client.reply()["code"]); }
                finally { File.Delete(png); }
                Assert.Equal(0, (int)client.reply()["code"]);
                client.send.WriteLine("EXIT");
                client.reply();
            }
        }

        [Fact]
        public void YSTSeal_GivesTheKeysCertificateAndSeals_OrTheErrorWhenTheDriverIsMissing()
        {
            // Installed is static, so it is set back in finally to leave the driver present for
            // the rest of this test and for later tests.
            NetCACom.Installed = false;
            try
            {
                JObject err = Handle("YSTSeal", Answer());
                Assert.Equal(-101, (int)err["code"]);
                Assert.Equal("粤商通驱动未安装", (string)err["message"]);
            }
            finally { NetCACom.Installed = true; }

            JObject seal = Handle("YSTSeal");
            Assert.Equal(0, (int)seal["code"]);
            // Cert must be the same DER bytes as the certificate in key.pfx, and each seal list
            // must hold exactly one base64 PNG from the NetCAKey folder.
            Assert.Equal(KeyCert().RawData, Convert.FromBase64String((string)seal["Cert"]));
            string B64(string name) => Convert.ToBase64String(File.ReadAllBytes(Path.Combine(Bin, "NetCAKey", name)));
            Assert.Equal(new[] { B64("STAFF_1.png") }, seal["personSeal"].ToObject<string[]>());
            Assert.Equal(new[] { B64("ORGANIZATION_1.png") }, seal["unitSeal"].ToObject<string[]>());
        }

        [Fact]
        public void YSTSign_ReturnsASignatureThatVerifiesWithTheCertificate()
        {
            // Rebuilding from RawData keeps only the public certificate, so the check relies on
            // the reply and the public key alone.
            var cert = new X509Certificate2(KeyCert().RawData);
            byte[] hash = SHA256.Create().ComputeHash(Encoding.UTF8.GetBytes("bid file"));
            // The command carries a base64 SHA-256 of the text and the base64 certificate;
            // SignedValue must verify as an RSA PKCS#1 v1.5 signature over that hash.
            string msg = "YSTSign=" + JsonConvert.SerializeObject(new { cmdtype = 0, msg = "", Hash = Convert.ToBase64String(hash), Cert = Convert.ToBase64String(cert.RawData) });
            byte[] sig = Convert.FromBase64String((string)Handle(msg)["SignedValue"]);
            Assert.True(cert.GetRSAPublicKey().VerifyHash(hash, sig, HashAlgorithmName.SHA256, RSASignaturePadding.Pkcs1));
        }

        [Fact]
        public void Exit_EndsTheConnection()
        {
            // EXIT answers code 0 and sets the by-reference flag to false, which ends the
            // connection.
            var (reply, goOn) = Run(NewServer(), "EXIT")();
            Assert.Equal(0, (int)reply["code"]);
            Assert.False(goOn);

            // over the pipe: a message that fails is answered with its error, and the connection goes on
            Thread thread = Serve(NewServer());
            var client = Client();
            using (client.pipe)
            {
                // Truncated JSON after YSTSign= makes the handler fail; the error comes back with
                // code -1 and the next command is still read, and after EXIT the thread must end
                // within 5 s.
                client.send.WriteLine("YSTSign={\"Hash\":");
                Assert.Equal(-1, (int)client.reply()["code"]);
                client.send.WriteLine("EXIT");
                Assert.Equal(0, (int)client.reply()["code"]);
            }
            Assert.True(thread.Join(5000));
        }

        [Fact]
        public void StopServer_EndsThePipeThreadWaitingForAClient()
        {
            object server = NewServer();
            Thread thread = Serve(server);
            // The pause gives the served thread time to reach WaitForConnection before StopServer
            // is called.
            Thread.Sleep(200);
            ServerType.GetMethod("StopServer").Invoke(server, null);
            // StopServer must have ended the thread by the time it returns; the pipe is disposed
            // either way so a later test can open the same name.
            try { Assert.False(thread.IsAlive); }
            finally { ((IDisposable)ServerType.GetField("_server", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(server))?.Dispose(); }
        }

        [Fact]
        public void KeyRemoved_ClearsTheSealSlotOnlyWhenNoCertificateIsLeft()
        {
            string keys = TestFiles.NewDir();
            // Two files hold the same certificate: removing one must leave the slot in place, and
            // removing both must clear it.
            foreach (string name in new[] { "a.cer", "b.cer" }) File.WriteAllBytes(Path.Combine(keys, name), KeyCert().RawData);
            var service = new TrustReaderService.TrustReaderServer { KeyDir = keys, StampSlot = new byte[] { 1 } };
            service.Start();
            try
            {
                var form = new MessageForm();
                // A device-removal-complete message is built against a real MessageForm handle and
                // passed straight to its protected WndProc, as the window would receive it.
                var m = Message.Create(form.Handle, (int)USBNotification.WM_DEVICECHANGE, (IntPtr)USBNotification.DBT_DEVICEREMOVECOMPLETE, IntPtr.Zero);
                MethodInfo wndProc = typeof(MessageForm).GetMethod("WndProc", BindingFlags.NonPublic | BindingFlags.Instance);
                File.Delete(Path.Combine(keys, "a.cer"));
                wndProc.Invoke(form, new object[] { m });
                Assert.NotNull(service.StampSlot);
                Assert.Equal(1u << 21, service.Config[11]);
                File.Delete(Path.Combine(keys, "b.cer"));
                wndProc.Invoke(form, new object[] { m });
                Assert.Null(service.StampSlot);
            }
            finally { service.Stop(); }
        }
    }
}
