/*
 * Launches the local signature client when needed, then sends the given message to it over a local
 * WebSocket.
 */
using QUANETIX.BT.Common;
using System;
using System.Net.WebSockets;
using System.Threading;
using System.Threading.Tasks;

namespace QUANETIX.BT.App.forms.cashare
{
    /// <summary>
    /// 调用服务
    /// </summary>
    public class CAShareDetectInstallTool
    {
        //未安装直接调用不成功 
        // CAShareDetectInstallTool   CAShareDetectInstallTool://websocket?flag=0
        public static async Task Start(string msg)
        {
            LogManager.Instance.Info("CAShare Start",msg);
            Services.Start();
            // Blocks this thread one second so the newly launched client can begin listening.
            Thread.Sleep(1000);
            await Services.WebSocket(msg);           

        }
    }


}
