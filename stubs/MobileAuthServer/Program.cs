// Stand-in for the phone services (sign-in, 安签宝's cloud seals, encryption): serves them until stopped.
// usage: MobileAuthServer.exe [prefix]   (default http://127.0.0.1:18091/)
using System;
using System.Threading;

namespace MobileAuthServer
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            var server = args.Length > 0 ? new MobileAuthServer(args[0]) : new MobileAuthServer();
            server.Start();
            Console.WriteLine("phone services stand-in on " + server.Prefix + " (axb/, eqianbao/, sasd/, scan)");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
