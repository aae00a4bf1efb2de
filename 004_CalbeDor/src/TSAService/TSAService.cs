using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace TSAService
{
    /// <summary>
    /// Client of the cloud seal service (a web service called with HTTP POST): each call posts its
    /// arguments as a form to Url/method and hands back the reply as it comes, still wrapped in
    /// &lt;string xmlns="http://tempuri.org/"&gt; and escaped (StampUtil unwraps it).
    /// </summary>
    public class TSAService
    {
        public string Url { get; set; }

        public string getToken(string xml)
        {
            return Post("getToken", new NameValueCollection { { "xml", xml } });
        }

        public string sealOperator(string user, string xml, string signature)
        {
            return Post("sealOperator", new NameValueCollection { { "user", user }, { "xml", xml }, { "signature", signature } });
        }

        private string Post(string method, NameValueCollection form)
        {
            using (WebClient client = new WebClient())
            {
                return Encoding.UTF8.GetString(client.UploadValues(Url + "/" + method, form));
            }
        }
    }
}
