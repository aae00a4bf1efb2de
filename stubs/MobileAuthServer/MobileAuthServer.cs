// Stand-in for the phone services that 001's mobileAuth requests call (安签宝 = axb, e签盾 =
// eqianbao, 数信签 = sasd): sign-in, 安签宝's cloud seals and the phone's encryption; the services
// and their phone apps can't be had. JSON over HTTP POST, each answer {success, message, result}:
//   <prefix><kind>/createLoginTask   makes a login task and answers its QR code (a PNG data URI of
//                                    "<kind>:<task id>"), the scan mode and the task id;
//   <prefix><kind>/queryLoginTask    {id}: before the task is confirmed, axb and eqianbao answer
//                                    success false, sasd success with no result; after, the login
//                                    data of the account that confirmed it, in the kind's fields
//                                    (sasd adds taskStatus "2"; axb's token is the task id);
//   <prefix>axb/queryImgCert         {token}: the seals (公章, its image) and the signing
//                                    certificate of the account logged in with that token;
//   <prefix>axb/createSignQrcodeTask {token, ywUuid, oriData}: a task ("axb-sign") to sign oriData,
//                                    with its QR code; signb true when a phone already signed for
//                                    that token and business (its account signs again, unasked);
//   <prefix>axb/querySignQrcodeTask  {qcid}: once confirmed, the signature (SM2, of oriData's UTF-8)
//                                    and the certificate of the account that confirmed it;
//   <prefix><kind>/createEncryptTask {data: [...]}: a task ("<kind>-encrypt") to encrypt the texts,
//                                    with its QR code;
//   <prefix><kind>/queryEncryptTask  {id}: once confirmed, the texts encrypted (SM2, Base64) to the
//                                    account that confirmed it and that account's certificate;
//   <prefix>scan                     {id | kind, account, name, code} plays the phone: the account
//                                    (its id, company name and company code) scans and confirms
//                                    the task (by id, else the kind's newest open task).
// Each account has its own SM2 key and certificate (CN its name, O its code), made when first used.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;
using QRCoder;
using Stubs;

namespace MobileAuthServer
{
    public class MobileAuthServer : Stubs.StubHttpServer
    {
        private static readonly string[] Kinds = { "axb", "eqianbao", "sasd" };
        private readonly ConcurrentDictionary<string, LoginTask> tasks = new ConcurrentDictionary<string, LoginTask>();
        private readonly ConcurrentDictionary<string, (AsymmetricCipherKeyPair key, X509Certificate certificate)> holders = new ConcurrentDictionary<string, (AsymmetricCipherKeyPair, X509Certificate)>();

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
                else if (method == "createEncryptTask")
                {
                    LoginTask task = NewTask(kind + "-encrypt", body["data"].ToObject<List<string>>(), out string qr);
                    reply = Reply(true, "", new { id = task.Id, image = qr, scanMode = "请使用手机APP扫码加密" });
                }
                else if (method == "queryEncryptTask")
                    reply = Confirmed(kind + "-encrypt", (string)body["id"], out LoginTask task)
                        ? Reply(true, "", new { cipher = task.Data.Select(d => Encrypt(task.Account, d)), encCert = Certificate(task.Account) })
                        : Reply(false, "等待扫码");
                else if (kind == "axb" && method == "queryImgCert")
                    reply = Confirmed("axb", (string)body["token"], out LoginTask login)
                        ? Reply(true, "", new { seals = new[] { new { sealName = "公章", imgFormat = "png", sealData = Convert.ToBase64String(SealImage.Draw(login.Account.name)) } }, signCert = Certificate(login.Account) })
                        : Reply(false, "登录已失效，请重新登录！");
                else if (kind == "axb" && method == "createSignQrcodeTask")
                    reply = CreateSign((string)body["token"], (string)body["ywUuid"], (string)body["oriData"]);
                else if (kind == "axb" && method == "querySignQrcodeTask")
                    reply = Confirmed("axb-sign", (string)body["qcid"], out LoginTask task)
                        ? Reply(true, "", new { signCert = Certificate(task.Account), signData = Sign(task.Account, task.Data[0]) })
                        : Reply(false, "等待扫码");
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

        private LoginTask NewTask(string kind, List<string> data, out string qr)
        {
            var task = new LoginTask { Id = Guid.NewGuid().ToString("N"), Kind = kind, Created = DateTime.Now, Data = data };
            tasks[task.Id] = task;
            using (var code = new QRCodeGenerator().CreateQrCode(kind + ":" + task.Id, QRCodeGenerator.ECCLevel.M))
                qr = "data:image/png;base64," + Convert.ToBase64String(new PngByteQRCode(code).GetGraphic(5));
            return task;
        }

        private object Create(string kind)
        {
            LoginTask task = NewTask(kind, null, out string qr);
            const string scanMode = "请使用手机APP扫码登录";
            if (kind == "axb")
                return Reply(true, "", new { image = qr, scanMode, qcid = task.Id });
            if (kind == "eqianbao")
                return Reply(true, "", new { base64 = qr, scanMode, taskId = task.Id });
            return Reply(true, "", new { base64 = qr, scanMode, obvavanUuid = task.Id });
        }

        private object CreateSign(string token, string ywUuid, string oriData)
        {
            if (!Confirmed("axb", token, out _))
                return Reply(false, "登录已失效，请重新登录！");
            LoginTask signed = tasks.Values.FirstOrDefault(t => t.Kind == "axb-sign" && t.Token == token && t.YwUuid == ywUuid && t.Account != null);
            LoginTask task = NewTask("axb-sign", new List<string> { oriData }, out string qr);
            task.Token = token;
            task.YwUuid = ywUuid;
            task.Account = signed?.Account;
            return Reply(true, "", new { signb = signed != null, qcid = task.Id, image = qr, scanMode = "请使用手机APP扫码签章" });
        }

        /// <summary>The task of that kind with that id, once an account has confirmed it.</summary>
        private bool Confirmed(string kind, string id, out LoginTask task) => tasks.TryGetValue(id ?? "", out task) && task.Kind == kind && task.Account != null;

        private (AsymmetricCipherKeyPair key, X509Certificate certificate) Holder(Account a) => holders.GetOrAdd(a.account, _ => SealCertificate.Make($"CN={a.name},O={a.code}"));

        private string Certificate(Account a) => Convert.ToBase64String(Holder(a).certificate.GetEncoded());

        private string Sign(Account a, string text)
        {
            var signer = new SM2Signer();
            signer.Init(true, Holder(a).key.Private);
            byte[] data = Encoding.UTF8.GetBytes(text);
            signer.BlockUpdate(data, 0, data.Length);
            return Convert.ToBase64String(signer.GenerateSignature());
        }

        private string Encrypt(Account a, string text)
        {
            var engine = new SM2Engine();
            engine.Init(true, new ParametersWithRandom(Holder(a).key.Public, new SecureRandom()));
            byte[] data = Encoding.UTF8.GetBytes(text);
            return Convert.ToBase64String(engine.ProcessBlock(data, 0, data.Length));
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
            public string Id, Kind, Token, YwUuid;
            public List<string> Data;
            public DateTime Created;
            public Account Account;
        }

        private class Account
        {
            public string account, name, code;
        }
    }
}
