/*
 * Runs a single-instance named-pipe server on a dedicated foreground STA thread; it serves one
 * client at a time and answers text commands with JSON lines. ServerWorker loops: it creates the
 * pipe, waits for a connection and hands it to HandleClientCommunication. That method reads each
 * request, passes it to ProcessClientMessage and writes the reply. The pipe is torn down after
 * each client. Commands open modal file dialogs (MainForm), show a QR-code form (ImageForm) or
 * call YSTSigner, all on this same thread, so the pipe waits until each UI closes. The QR-code
 * branch shares _reader and _nextMessage with the read loop, so a close request can arrive while
 * the form is open.
 */
using System;
using System.Text;
using System.IO.Pipes;
using System.IO;
using System.Threading;
using System.Windows.Forms;

namespace USBListener
{
    class NamedPipeServerUtil
    {
        /// <summary>
        /// Replaces the static server reference without stopping an earlier instance;
        /// RestartPipeServer is the path that stops the old one first.
        /// </summary>
        public static void StartPipeServer()
        {
            server = new SimpleNamedPipeServer();
            server.StartServer();
        }

        public static void RestartPipeServer()
        {
            if (server != null)
            {
                // StopServer waits at most 3 seconds for the old worker. The pipe allows one
                // instance, so a worker still holding it makes the new worker's pipe creation
                // throw. The new worker then logs this and retries every second.
                server.StopServer();
                server = null;
            }
            server = new SimpleNamedPipeServer();
            server.StartServer();
        }

        static SimpleNamedPipeServer server;
    }

    class SimpleNamedPipeServer
    {
        private const string PipeName = "TrustUSBNamedPipe";
        private static string logPath = "C:\\ProgramData\\TrustReader\\Temp\\fileInfo.log";
        private NamedPipeServerStream _server;
        private bool _isRunning;
        private Thread _serverThread;
        MainForm _form = null;
        ImageForm _imgForm = null;
        StreamReader _reader = null;
        /// <summary>
        /// Holds a pending ReadLineAsync started while a QR form is shown; the read loop takes it
        /// with Interlocked.Exchange, so the line it yields is processed instead of being lost.
        /// </summary>
        System.Threading.Tasks.Task<string> _nextMessage = null;

        /// <summary>
        /// 等待读写文件通知
        /// </summary>
        public void StartServer()
        {
            // Prevents a second worker from being started on the same instance.
            if (_isRunning) return;
            try
            {
                _isRunning = true;
                _serverThread = new Thread(ServerWorker);
                // A foreground thread keeps the process alive after Main returns in PIPE mode, and
                // STA is needed for the WinForms dialogs created on this thread.
                _serverThread.IsBackground = false;
                _serverThread.ApartmentState = ApartmentState.STA;
                _serverThread.Start();
            }
            catch
            {
            }
        }

        private void ServerWorker()
        {
            while (_isRunning)
            {
                try
                {
                    // At most one server instance, in message mode with 4096-byte in and out
                    // buffers, so a second client cannot connect while one is being served.
                    _server = new NamedPipeServerStream(
                        PipeName,
                        PipeDirection.InOut,
                        1,
                        PipeTransmissionMode.Message,
                        PipeOptions.Asynchronous,
                        4096,
                        4096);

                    // Blocks until a client connects; StopServer unblocks it by connecting
                    // briefly.
                    _server.WaitForConnection();
                    HandleClientCommunication();
                }
                catch (Exception ex)
                {
                    HttpUtil.Log("ServerWorker: " + ex.Message);
                    // The one-second pause stops a repeating failure, such as a pipe that cannot
                    // be created, from spinning the loop.
                    if (_isRunning) Thread.Sleep(1000);
                }
                finally
                {
                    // Runs after every client, whether the session ended normally or not, so the
                    // next iteration creates a fresh pipe instance.
                    CleanupServer();
                }
            }
        }

        private void HandleClientCommunication()
        {
            try
            {
                using (var reader = new StreamReader(_server, Encoding.UTF8))
                using (var writer = new StreamWriter(_server, Encoding.UTF8))
                {
                    bool continueConnection = true;
                    // Published so the QR-code Shown handler can start an asynchronous read on
                    // this same reader.
                    _reader = reader;

                    while (continueConnection && _server.IsConnected && _isRunning)
                    {
                        try
                        {
                            var nextMessage = Interlocked.Exchange(ref _nextMessage, null); //二维码显示期间读到的消息
                            // Result blocks until the pending line arrives; ReadLine returns null
                            // when the client disconnects, which becomes an empty message below.
                            var message = nextMessage != null ? nextMessage.Result : reader.ReadLine();
                            //多行读取
                            StringBuilder requestMsg = new StringBuilder();
                            requestMsg.Append(message);
                            // While Peek reports another character, the following buffered lines
                            // are appended without separators, so a body split over lines such as
                            // QRCode={ and "Type":"Show"} becomes one request.
                            while (reader.Peek() > 0)
                            {
                                message = reader.ReadLine();
                                requestMsg.Append(message);
                            }
                            message = requestMsg.ToString();


                            // An empty message on a live connection is skipped; on a dropped
                            // connection the loop ends and the pipe is recycled.
                            if (string.IsNullOrEmpty(message))
                            {
                                if (!_server.IsConnected) break;
                                continue;
                            }
                            var response = ProcessClientMessage(message, ref continueConnection);

                            writer.WriteLine(response);
                            writer.Flush();

                            if (!continueConnection) break;
                        }
                        catch (IOException ioEx)
                        {
                            // An IO error ends this client's session; the error JSON is written
                            // here unflushed, and disposing the writer tries to send it.
                            continueConnection = false;
                            string info = HttpUtil.SerializeObject(new { code = -1, message = ioEx.Message });
                            writer.WriteLine(info);
                            WriteDataToFile(info);
                        }
                        catch (Exception ex)
                        {
                            // Other errors keep the connection open and reply with code -1 and the
                            // exception message.
                            string info = HttpUtil.SerializeObject(new { code = -1, message = ex.Message });
                            writer.WriteLine(info);
                            writer.Flush();
                            WriteDataToFile(info);
                        }
                        Thread.Sleep(10);
                    }
                }
            }
            catch (Exception ex)
            {
                HttpUtil.Log("HandleClientCommunication:" + ex.Message);
                // Rethrown so ServerWorker logs it and recycles the pipe.
                throw;
            }
        }

        //使弹出页面前置到最顶层
        void SetFormTop(System.Windows.Forms.Form form)
        {
            if (form != null)
            {
                form.TopMost = true;
                form.BringToFront();
                form.Focus();
            }
        }

        private string ProcessClientMessage(string message, ref bool continueConnection)
        {
            // Prefix commands (YSTSign, QRCode=) are checked first, then exact commands in the
            // switch. A QRCode= message also reaches the switch but matches no case, so its
            // returnInfo is kept. An unknown command returns an empty string, which the loop still
            // writes as an empty line.
            string returnInfo = "";

            //粤商通签名
            if (message.StartsWith("YSTSign"))
            {
                // The rest is JSON with base64 Hash and Cert; whatever string GetSignValue returns
                // is placed in SignedValue under code 0.
                string msg = message.Replace("YSTSign=", "");
                var p = new { cmdtype = 0, msg = "success", Hash = "", Cert = "" };
                p = HttpUtil.DeserializeAnonymousType(msg, p);
                //返回的是base64编码的签名结果
                string signValueBase64 = YSTSigner.GetSignValue(p.Hash, p.Cert);
                var d = new { code = 0, message = "success", SignedValue = signValueBase64 };
                return HttpUtil.SerializeObject(d);
            }
            if (message.StartsWith("QRCode="))
            {
                string msg = message.Replace("QRCode=", "");
                var p = new { Type = "", QRCodePath = "", Tip = "" };
                p = HttpUtil.DeserializeAnonymousType(msg, p);
                if (p.Type == "Show")
                {
                    // The form is shown modally on this thread, so the read loop does not run
                    // until it closes.
                    _imgForm = new ImageForm(p.QRCodePath, p.Tip);
                    SetFormTop(_imgForm);
                    //二维码显示期间继续读取管道，收到关闭二维码的请求时关闭窗体
                    var form = _imgForm;
                    // Once the form is visible, a single asynchronous read starts. If that line is
                    // a QRCode= request whose Type is not Show and this form is still current,
                    // BeginInvoke closes the form on its UI thread. The line also stays in
                    // _nextMessage, so after this Show request is answered the loop processes the
                    // close request and replies code 0 with its own message.
                    form.Shown += (s, e) =>
                    {
                        if (_reader == null) return;
                        _nextMessage = _reader.ReadLineAsync();
                        _nextMessage.ContinueWith(t =>
                        {
                            if (_imgForm == form && t.Result != null && t.Result.StartsWith("QRCode=") && HttpUtil.DeserializeAnonymousType(t.Result.Replace("QRCode=", ""), p).Type != "Show")
                                form.BeginInvoke(new Action(form.Close));
                        });
                    };

                    // OK comes only from the timer seeing the shown image file deleted; a close by
                    // the pipe, the user or the timeout gives Cancel and code -111.
                    if (_imgForm.ShowDialog() == DialogResult.OK)
                    {
                        returnInfo = HttpUtil.SerializeObject(new { code = 0, message = "扫码成功" });
                    }
                    else
                    {
                        returnInfo = HttpUtil.SerializeObject(new { code = -111, message = "用户手动关闭二维码" });
                    }
                    _imgForm.Dispose(); //释放窗体及其计时器
                    _imgForm = null;
                }
                else
                {
                    if (_imgForm != null)
                    {
                        _imgForm.Close();
                    }
                    // Replies code 0 whether or not a form was open.
                    returnInfo = HttpUtil.SerializeObject(new { code = 0, message = "关闭成功" });
                }
            }

            switch (message)
            {
                case "OpenFile":
                case "OpenFile_pdf":
                case "OpenFile_ofd":
                    {
                        if (_form == null)
                        {
                            // ShowDialog returns once MainForm_Load has run its file dialog and
                            // closed the form; the path is read afterwards and is null when the
                            // user cancels.
                            _form = new MainForm(message);
                            _form.ShowDialog();
                        }
                        else
                        {
                            SetFormTop(_form);
                        }

                        string filePath = _form.GetFilePath();
                        _form.Close();
                        _form = null;
                        var fileInfo = new { code = 0, message = "success", filePath = filePath };
                        returnInfo = HttpUtil.SerializeObject(fileInfo);
                        WriteDataToFile(returnInfo);
                        break;
                    }
                case "SaveFile":
                case "SaveFile_pdf":
                case "SaveFile_ofd":
                    {
                        if (_form == null)
                        {
                            // Same flow as the open case, with MainForm choosing the save dialog
                            // because the message lacks "OpenFile".
                            _form = new MainForm(message);
                            _form.ShowDialog();
                        }
                        else
                        {
                            SetFormTop(_form);
                        }

                        string filePath = _form.GetFilePath();
                        _form.Close();
                        _form = null;
                        var fileInfo = new { code = 0, message = "success", filePath = filePath };
                        returnInfo = HttpUtil.SerializeObject(fileInfo);
                        WriteDataToFile(returnInfo);
                        break;
                    }
                case "YSTSeal":
                    {
                        // Initializes the service each time and returns the seal-data JSON or a
                        // -101 error JSON.
                        returnInfo = YSTSigner.GetYSTStamp();
                        WriteDataToFile(returnInfo);
                        break;
                    }
                case "EXIT":
                    // Ends only this client's session after replying success; ServerWorker then
                    // waits for the next client.
                    continueConnection = false;
                    returnInfo = HttpUtil.GetSuccessString();
                    WriteDataToFile(returnInfo);
                    break;
            }
            return returnInfo;
        }

        private void CleanupServer()
        {
            try
            {
                if (_server != null)
                {
                    // Disconnect is called only on a live connection; Close and Dispose release
                    // the handle so the next loop can create a pipe with the same name.
                    if (_server.IsConnected)
                    {
                        _server.Disconnect();
                    }
                    _server.Close();
                    _server.Dispose();
                    _server = null;
                }
            }
            catch (Exception)
            {
            }
        }

        public void StopServer()
        {
            // Clearing the flag first makes ServerWorker and the read loop stop after their
            // current step.
            _isRunning = false;

            // 立即关闭服务器连接
            try
            {
                if (_server != null && _server.IsConnected)
                {
                    _server.Close(); // 直接关闭连接
                    _server = null;
                }
                else if (_server != null)
                {
                    // 等待连接的线程关闭管道也不返回，连接一次使其返回并结束
                    using (var client = new NamedPipeClientStream(".", PipeName)) client.Connect(1000);
                }
            }
            catch (Exception)
            {
            }

            if (_serverThread != null && _serverThread.IsAlive)
            {
                // Waits at most 3 seconds, so a worker blocked in a modal form or a read can still
                // be running when this returns.
                _serverThread.Join(3000);
            }
        }

        private void WriteDataToFile(string jsonData)
        {
        }
    }
}
