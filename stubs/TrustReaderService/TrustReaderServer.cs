// Stand-in for the local TrustReader signing service, which cannot be had here.
// http://localhost:53618/ConvertWord?<Base64 of {filePath, toFileType}> converts the file with the
// Spire.Doc stand-in and answers {"filePath": <Base64 of the output path>}.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Spire.Doc;

namespace TrustReaderService
{
    public class TrustReaderServer
    {
        private readonly HttpListener listener = new HttpListener();

        public TrustReaderServer(string convertPrefix = "http://localhost:53618/")
        {
            listener.Prefixes.Add(convertPrefix);
        }

        public void Start()
        {
            listener.Start();
            new Thread(Serve) { IsBackground = true }.Start();
        }

        public void Stop()
        {
            listener.Close();
        }

        private void Serve()
        {
            while (listener.IsListening)
            {
                HttpListenerContext ctx;
                try { ctx = listener.GetContext(); }
                catch { return; }
                ThreadPool.QueueUserWorkItem(_ => Answer(ctx));
            }
        }

        private void Answer(HttpListenerContext ctx)
        {
            object reply;
            try
            {
                string raw = ctx.Request.RawUrl;
                string path = raw.Split('?')[0];
                string query = raw.Contains("?") ? raw.Substring(raw.IndexOf('?') + 1) : "";
                if (path.Equals("/ConvertWord", StringComparison.OrdinalIgnoreCase))
                    reply = ConvertWord(Uri.UnescapeDataString(query));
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
