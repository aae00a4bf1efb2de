using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;

namespace QUANETIX.BT.Common
{
    public static class OsHelper
    {
        /// <summary>The byte count in the unit (1 KB = 1024 B).</summary>
        public static double ToFileFormat(this long bytes, FileHelper.FileSizeUnit unit) => bytes / Math.Pow(1024, (int)unit);

        /// <summary>This machine's internet address: its first public IPv4 address, else its local one.</summary>
        public static string GetInternetIp()
        {
            IPAddress[] addresses = V4();
            return (addresses.FirstOrDefault(a => !IsPrivate(a)) ?? addresses.FirstOrDefault())?.ToString() ?? string.Empty;
        }

        /// <summary>This machine's local IPv4 address ("" when it has none).</summary>
        public static string GetLocalTp() => V4().FirstOrDefault()?.ToString() ?? string.Empty;

        private static IPAddress[] V4()
        {
            try
            {
                return Dns.GetHostAddresses(Dns.GetHostName()).Where(a => a.AddressFamily == AddressFamily.InterNetwork && !IPAddress.IsLoopback(a)).ToArray();
            }
            catch (SocketException)
            {
                return new IPAddress[0];
            }
        }

        private static bool IsPrivate(IPAddress address)
        {
            byte[] b = address.GetAddressBytes();
            return b[0] == 10 || (b[0] == 172 && b[1] >= 16 && b[1] < 32) || (b[0] == 192 && b[1] == 168) || (b[0] == 169 && b[1] == 254);
        }
    }
}
