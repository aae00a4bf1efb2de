// Stand-in for the phone sign-in services that 001's mobileAuth requests call (安签宝 = axb,
// e签盾 = eqianbao, 数信签 = sasd); the services and their phone apps can't be had. JSON over HTTP
// POST, each answer {success, message, result}:
//   <prefix><kind>/createLoginTask   makes a login task and answers its QR code (a PNG data URI of
//                                    "<kind>:<task id>"), the scan mode and the task id;
//   <prefix><kind>/queryLoginTask    {id}: before the task is confirmed, axb and eqianbao answer
//                                    success false, sasd success with no result; after, the login
//                                    data of the account that confirmed it, in the kind's fields
//                                    (sasd adds taskStatus "2");
//   <prefix>scan                     {id | kind, account, name, code} plays the phone: the account
//                                    (its id, company name and company code) scans and confirms
//                                    the task (by id, else the kind's newest open task).
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using QRCoder;

namespace MobileAuthServer
{
    public class MobileAuthServer : Stubs.StubHttpServer
    {
        private static readonly string[] Kinds = { "axb", "eqianbao", "sasd" };
        private readonly ConcurrentDictionary<string, LoginTask> tasks = new ConcurrentDictionary<string, LoginTask>();

        public MobileAuthServer(string prefix = "http://127.0.0.1:18091/") : base(prefix)
        {
        }

        protected override void Answer(HttpListenerContext ctx)
        {
            object reply;
            try
            {
                JObject body = JObject.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd() is string s && s.Trim().Length > 0 ? s : "{}");
                string[] path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
                string method = path.Last(), kind = path.Length > 1 ? path[path.Length - 2] : "";
                if (method == "scan")
                    reply = Scan(body);
                else if (!Kinds.Contains(kind))
                    reply = Reply(false, "unknown service " + kind);
                else if (method == "createLoginTask")
                    reply = Create(kind);
                else if (method == "queryLoginTask")
                    reply = Query(kind, (string)body["id"]);
                else
                    reply = Reply(false, "unknown method " + method);
            }
            catch (Exception ex)
            {
                reply = Reply(false, ex.Message);
            }
            byte[] bytes = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            ctx.Response.ContentType = "application/json; charset=utf-8";
            ctx.Response.KeepAlive = false;
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private object Create(string kind)
        {
            var task = new LoginTask { Id = Guid.NewGuid().ToString("N"), Kind = kind, Created = DateTime.Now };
            tasks[task.Id] = task;
            string qr;
            using (var data = new QRCodeGenerator().CreateQrCode(kind + ":" + task.Id, QRCodeGenerator.ECCLevel.M))
                qr = "data:image/png;base64," + Convert.ToBase64String(new PngByteQRCode(data).GetGraphic(5));
            const string scanMode = "请使用手机APP扫码登录";
            if (kind == "axb")
                return Reply(true, "", new { image = qr, scanMode, qcid = task.Id });
            if (kind == "eqianbao")
                return Reply(true, "", new { base64 = qr, scanMode, taskId = task.Id });
            return Reply(true, "", new { base64 = qr, scanMode, obvavanUuid = task.Id });
        }

        private object Query(string kind, string id)
        {
            if (id == null || !tasks.TryGetValue(id, out LoginTask task) || task.Kind != kind)
                return Reply(false, "任务不存在");
            Account a = task.Account;
            if (a == null)
                return kind == "sasd" ? Reply(true, "") : Reply(false, "等待扫码");
            if (kind == "axb")
                return Reply(true, "", new { ouid = a.account, szhyh = a.code, entName = a.name, token = task.Id });
            if (kind == "eqianbao")
                return Reply(true, "", new { orgCertNo = a.code, orgName = a.name, ouid = a.account });
            return Reply(true, "", new { taskStatus = "2", accountId = a.account, companyCode = a.code, companyName = a.name });
        }

        private object Scan(JObject body)
        {
            string id = (string)body["id"], kind = (string)body["kind"];
            LoginTask task = id != null ? (tasks.TryGetValue(id, out LoginTask t) ? t : null)
                : tasks.Values.Where(t => t.Kind == kind && t.Account == null).OrderByDescending(t => t.Created).FirstOrDefault();
            if (task == null)
                return Reply(false, "没有待确认的任务");
            task.Account = body.ToObject<Account>();
            return Reply(true, "", new { id = task.Id });
        }

        private static object Reply(bool success, string message, object result = null) => new { success, message, result };

        private class LoginTask
        {
            public string Id, Kind;
            public DateTime Created;
            public Account Account;
        }

        private class Account
        {
            public string account, name, code;
        }
    }
}
