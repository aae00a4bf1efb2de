// Stand-in for the cloud seal service: serves the seals of a folder until stopped.
// usage: TsaService.exe [seal folder] [prefix]   (defaults: seals/ beside it, http://127.0.0.1:18080/)
using System;
using System.IO;
using System.Threading;

namespace TsaService
{
    internal static class Program
    {
        private static void Main(string[] args)
        {
            string seals = args.Length > 0 ? args[0] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "seals");
            var server = args.Length > 1 ? new TsaServer(seals, args[1]) : new TsaServer(seals);
            server.Start();
            Console.WriteLine("cloud seal service stand-in on " + server.Prefix + "TSAService.asmx, seals from " + seals);
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
