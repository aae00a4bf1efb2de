// Stand-in for the cloud seal service that 004's TSAService client calls; the service can't be had.
// HTTP POST forms, as a web service takes them:
//   <prefix>TSAService.asmx/getToken      xml=<tsa_service> with servicetype TSA and trustid
//     issues a token when it holds seals for that certificate ID, else an empty result;
//   <prefix>TSAService.asmx/sealOperator  user=TSA, xml (+ servicetoken), signature (Base64)
//     checks the token was issued for that trustid and the request is signed, then answers with
//     the seals: every file in <seal folder>/<trustid>/, Base64, joined with %%.
// Each answer is a <map> of <entry key="..."> escaped inside <string xmlns="http://tempuri.org/">.
// The client's signing key is its own, so the signature is checked for form only.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Web;
using System.Xml.Linq;

namespace TsaService
{
    public class TsaServer : Stubs.StubHttpServer
    {
        private readonly ConcurrentDictionary<string, string> tokens = new ConcurrentDictionary<string, string>();
        private readonly string sealDir;

        public TsaServer(string sealDir, string prefix = "http://127.0.0.1:18080/") : base(prefix)
        {
            this.sealDir = sealDir;
        }

        protected override void Answer(HttpListenerContext ctx)
        {
            string map;
            try
            {
                string body = new StreamReader(ctx.Request.InputStream, Encoding.UTF8).ReadToEnd();
                var form = HttpUtility.ParseQueryString(body);
                XElement request = XElement.Parse(form["xml"]);
                string method = ctx.Request.Url.AbsolutePath.Split('/').Last();
                if (method == "getToken")
                    map = GetToken(request);
                else if (method == "sealOperator")
                    map = SealOperator(form["user"], request, form["signature"]);
                else
                    map = Map("result", "0", "error", "unknown method " + method);
            }
            catch (Exception ex)
            {
                map = Map("result", "0", "error", ex.Message);
            }
            XNamespace ns = "http://tempuri.org/";
            string reply = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>"
                + new XElement(ns + "string", map).ToString(SaveOptions.DisableFormatting);
            byte[] bytes = Encoding.UTF8.GetBytes(reply);
            ctx.Response.ContentType = "text/xml; charset=utf-8";
            ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
            ctx.Response.Close();
        }

        private string GetToken(XElement request)
        {
            string trustId = (string)request.Element("trustid");
            if ((string)request.Element("servicetype") != "TSA" || Seals(trustId).Length == 0)
                return Map("result", "", "error_msg", "no seals for certificate " + trustId);
            string token = Guid.NewGuid().ToString("N");
            tokens[token] = trustId;
            return Map("result", "1", "token", token);
        }

        private string SealOperator(string user, XElement request, string signature)
        {
            string trustId = (string)request.Element("trustid");
            string issuedFor;
            if (user != "TSA" || !tokens.TryGetValue((string)request.Element("servicetoken") ?? "", out issuedFor) || issuedFor != trustId)
                return Map("result", "0", "error", "invalid service token");
            if (string.IsNullOrEmpty(signature) || Convert.FromBase64String(signature).Length == 0)
                return Map("result", "0", "error", "request not signed");
            string seals = string.Join("%%", Seals(trustId).Select(f => Convert.ToBase64String(File.ReadAllBytes(f))));
            return Map("result", "1", "seal_data", seals);
        }

        private string[] Seals(string trustId)
        {
            string dir = Path.Combine(sealDir, trustId ?? "");
            if (string.IsNullOrEmpty(trustId) || !Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir).OrderBy(f => f, StringComparer.Ordinal).ToArray();
        }

        private static string Map(params string[] keysAndValues)
        {
            var map = new XElement("map");
            for (int i = 0; i < keysAndValues.Length; i += 2)
                map.Add(new XElement("entry", new XAttribute("key", keysAndValues[i]), keysAndValues[i + 1]));
            return map.ToString(SaveOptions.DisableFormatting);
        }
    }
}
