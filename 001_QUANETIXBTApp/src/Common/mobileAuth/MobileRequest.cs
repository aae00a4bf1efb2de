using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace QUANETIX.BT.Common.mobileAuth
{
    /// <summary>
    /// A call to a phone sign-in service: Build() makes the HTTP POST to the method under the
    /// service's address (the App.config setting serviceKey), Execute() sends the request's Body
    /// as JSON and reads the JSON answer as T, synchronously.
    /// </summary>
    public abstract class MobileRequest<T>
    {
        private readonly string _serviceKey;
        private readonly string _method;
        private HttpWebRequest _request;

        protected MobileRequest(string serviceKey, string method)
        {
            _serviceKey = serviceKey;
            _method = method;
        }

        protected abstract object Body { get; }

        public MobileRequest<T> Build()
        {
            _request = WebRequest.CreateHttp(Util.GetAppSettingsValueByKey(_serviceKey).TrimEnd('/') + "/" + _method);
            _request.Method = "POST";
            _request.ContentType = "application/json; charset=utf-8";
            _request.Timeout = 10000;
            return this;
        }

        public T Execute()
        {
            byte[] body = Encoding.UTF8.GetBytes(JSONHelper.EntityToJSON(Body));
            try
            {
                using (Stream stream = _request.GetRequestStream())
                    stream.Write(body, 0, body.Length);
                using (var response = _request.GetResponse())
                using (var reader = new StreamReader(response.GetResponseStream(), Encoding.UTF8))
                    return JsonConvert.DeserializeObject<T>(reader.ReadToEnd());
            }
            catch (WebException e) when (e.InnerException is ThreadAbortException)
            {
                // Mono wraps the abort of a thread stopped while it waits here (a poller no longer
                // wanted): the request lets go of its connection and the abort goes on, which ends
                // the thread quietly
                _request.Abort();
                Thread.CurrentThread.Abort();
                throw;
            }
        }

        /// <summary>
        /// Execute for a poller: null when the request fails (the network, the service), logged
        /// under name; the poller asks again on its next pass.
        /// </summary>
        public T Poll(string name)
        {
            try
            {
                return Execute();
            }
            catch (WebException ex)
            {
                LogManager.Instance.Error($"{name}：{ex.Message}");
                return default(T);
            }
        }
    }
}
