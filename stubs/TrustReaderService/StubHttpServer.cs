// Part of the HTTP stand-ins (TrustReaderService, TsaService, MobileAuthServer): the listener loop
// they share; each answers its own requests.
using System.Net;
using System.Threading;

namespace Stubs
{
    public abstract class StubHttpServer
    {
        private readonly HttpListener listener = new HttpListener();

        protected StubHttpServer(params string[] prefixes)
        {
            Prefix = prefixes[0];
            foreach (string prefix in prefixes) listener.Prefixes.Add(prefix);
        }

        public string Prefix { get; private set; }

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

        protected abstract void Answer(HttpListenerContext ctx);
    }
}
