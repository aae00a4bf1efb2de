using QUANETIX.BT.Common;
using Microsoft.Win32;
using System;
using System.Diagnostics;
using System.Net.WebSockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace QUANETIX.BT.App.forms.cashare
{
    public static class Services
    {
        /// <summary>
        /// 启动中间件
        /// </summary>
        public static  void Start()
        {
            try
            {
               
                // Launches the client only when fewer than five processes of that name are
                // running. With five or more it assumes the client is already up and does nothing.
                if (Process.GetProcessesByName("CAShareSignatureClient").Length < 5)
                {//进程少于5个说明没打开..
                    // The client is located through its registered URL protocol handler. If the
                    // key is missing, key is null and the catch turns that into the "not
                    // installed" error.
                    using RegistryKey key = Registry.ClassesRoot.OpenSubKey("CAShareDetectInstallTool\\shell\\open\\command", false);
                    // Removes the quoted "%1" placeholder from the command line, leaving only the
                    // executable path.
                    var exepatch = key.GetValue("").ToString().Replace("\"%1\"", "").Trim();

                    Process p = new Process();
                    p.StartInfo.UseShellExecute = false;
                    p.StartInfo.RedirectStandardOutput = true;
                    p.StartInfo.RedirectStandardInput = true;
                    p.StartInfo.CreateNoWindow = true;
                    p.StartInfo.Arguments = "CAShareDetectInstallTool://websocket?flag=0";//参数
                    p.StartInfo.FileName = exepatch;
                    p.Start();
                    // its output is read (and let go) as it comes, so a full pipe never stops it
                    p.BeginOutputReadLine();
                }
            }
            catch (Exception ex)
            {
                LogManager.Instance.Error("cashare.Start", ex.ToString());
                // Any failure while looking up or starting the client is logged and rethrown as
                // this single message, so callers see no distinction between "not installed" and
                // "failed to start".
                throw new Exception("CA互认检测安装工具未安装或者启动失败！\r\n请重新安装https://download.example/cashare");

            }
        }
        /// <summary>
        /// websocket 调用
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="retries">attempts left after this one</param>
        /// <returns></returns>
        public static async Task WebSocket(string msg, int retries = 10)
        {
            try
            {
                using ClientWebSocket _webSocket = new ClientWebSocket();
                CancellationToken _cancellation = new CancellationToken();
                string url = "ws://127.0.0.1:12345";
                Console.WriteLine(_webSocket.State);
                Console.WriteLine("开始连接 web");
                await _webSocket.ConnectAsync(new Uri(url), _cancellation);
                Console.WriteLine(_webSocket.State);
                byte[] bsend = Encoding.UTF8.GetBytes(msg);
                await _webSocket.SendAsync(new ArraySegment<byte>(bsend), WebSocketMessageType.Text, true, _cancellation);
                Console.WriteLine(_webSocket.State);

                Console.WriteLine(_webSocket.State);

            }
            catch (Exception ex)
            {
                // Any exception, such as the client not listening yet, is logged. The method then
                // waits one second on the calling thread and calls itself again with the same
                // message, until the attempts run out: then the exception goes to the caller.
                LogManager.Instance.Error("WebSocket", ex?.ToString());//部分流关闭导致异常
                                                                       //还未启动
                if (retries <= 0)
                    throw;
                Thread.Sleep(1000);
                await Services.WebSocket(msg, retries - 1);

            }

        }

    }
}
