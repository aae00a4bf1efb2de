// Stand-in for the local TrustReader signing service, which cannot be had here.
// http://localhost:53618/ConvertWord?<Base64 of {filePath, toFileType}> converts the file with the
// Spire.Doc stand-in and answers {"filePath": <Base64 of the output path>}.
// http://127.0.0.1:55661 takes {cmdtype, ...} posted as JSON: 5 lists the certificates (Base64) of
// the USB keys it sees, 43 stores a configuration value; /ClearUkeyStamp empties the seal slot.
// The keys it sees are the certificate files in KeyDir (a file removed is a key pulled out).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spire.Doc;

namespace TrustReaderService
{
    public class TrustReaderServer : Stubs.StubHttpServer
    {
        /// <summary>The USB keys plugged in: one certificate file each.</summary>
        public string KeyDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "UKeys");
        /// <summary>The seal loaded for stamping, until /ClearUkeyStamp.</summary>
        public byte[] StampSlot;
        /// <summary>cmdtype 43 settings: ctype to configvalue.</summary>
        public readonly Dictionary<int, uint> Config = new Dictionary<int, uint>();

        public TrustReaderServer(string convertPrefix = "http://localhost:53618/", string commandPrefix = "http://127.0.0.1:55661/")
            : base(convertPrefix, commandPrefix)
        {
        }

        protected override void Answer(HttpListenerContext ctx)
        {
            object reply;
            try
            {
                string raw = ctx.Request.RawUrl;
                string path = raw.Split('?')[0];
                string query = raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "";
                if (path.Equals("/ConvertWord", StringComparison.OrdinalIgnoreCase))
                    reply = ConvertWord(Uri.UnescapeDataString(query));
                else if (path.Equals("/ClearUkeyStamp", StringComparison.OrdinalIgnoreCase))
                {
                    StampSlot = null;
                    reply = new { ErrorCode = "00000000", ErrorMsg = "" };
                }
                else if (path == "/" && ctx.Request.HttpMethod == "POST")
                    reply = Command(JObject.Parse(new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd()));
                else
                    reply = new { code = -404, message = "unknown request: " + path };
            }
            catch (Exception ex)
            {
                reply = new { code = -1, message = ex.Message };
            }
            byte[] body = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(reply));
            ctx.Response.ContentType = "application/json;charset=UTF-8";
            ctx.Response.OutputStream.Write(body, 0, body.Length);
            ctx.Response.Close();
        }

        private object Command(JObject req)
        {
            switch ((int)req["cmdtype"])
            {
                case 5:
                    var certs = Directory.Exists(KeyDir) ? Directory.GetFiles(KeyDir).OrderBy(f => f)
                        .Select(f => Convert.ToBase64String(new X509Certificate2(f).RawData)).ToList() : new List<string>();
                    return new { ErrorCode = "00000000", ErrorMsg = "", Result = certs };
                case 43:
                    Config[(int)req["ctype"]] = (uint)req["configvalue"];
                    return new { ErrorCode = "00000000", ErrorMsg = "" };
                default:
                    return new { ErrorCode = "FFFFFFFF", ErrorMsg = "unknown cmdtype " + req["cmdtype"] };
            }
        }

        private static object ConvertWord(string base64Request)
        {
            JObject req = JObject.Parse(Encoding.UTF8.GetString(Convert.FromBase64String(base64Request)));
            string file = (string)req["filePath"];
            string type = ((string)req["toFileType"] ?? "").ToLower();
            if (type != "pdf" && type != "ofd") return new { code = -1, message = "只支持转换为PDF/OFD文档" };
            string outName = Path.ChangeExtension(file, "." + type);
            var doc = new Document();
            try
            {
                doc.LoadFromFile(file);
                doc.SaveToFile(outName, type == "pdf" ? FileFormat.PDF : FileFormat.OFD);
            }
            finally
            {
                doc.Close();
            }
            return new { code = 0, filePath = Convert.ToBase64String(Encoding.UTF8.GetBytes(outName)) };
        }
    }
}
