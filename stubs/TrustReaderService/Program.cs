// Stand-in for the local TrustReader signing service: runs the stand-in server until stopped.
using System;
using System.Threading;

namespace TrustReaderService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var server = new TrustReaderServer();
            server.Start();
            Console.WriteLine("TrustReader stand-in listening on http://localhost:53618/ and http://127.0.0.1:55661/ (keys: " + server.KeyDir + ")");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
