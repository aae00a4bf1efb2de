using System;
using System.Collections.Generic;
using UKey;

namespace CalbeDor
{
    /// <summary>
    /// The seal store of the USB key: opens the key once and reads a container's numbered seal
    /// slots and named seal files, handing their data on as Base64. Dispose closes the key; the
    /// next call opens it again.
    /// </summary>
    internal static class SafUtil
    {
        private static UKeyDevice _device;

        internal static UKeyDevice Device
        {
            get
            {
                if (_device == null)
                    _device = UKeyDevice.Open();
                return _device;
            }
        }

        /// <summary>Up to length bytes of a slot; "" when the slot holds nothing.</summary>
        public static string GetUkeySpaceSeal(string container, int spaceId, int length)
        {
            byte[] data = Device.ReadSpace(container, spaceId, length);
            return data == null || data.Length == 0 ? "" : Convert.ToBase64String(data);
        }

        public static List<string> GetUkeyFileName(string container)
        {
            return new List<string>(Device.GetFileNames(container));
        }

        public static int GetUkeyFileSize(string container, string fileName)
        {
            return Device.GetFileSize(container, fileName);
        }

        public static string GetUkeyFileSeal(string container, string fileName, int length)
        {
            return Convert.ToBase64String(Device.ReadFile(container, fileName, 0, length));
        }

        public static void Dispose()
        {
            if (_device != null)
                _device.Dispose();
            _device = null;
        }
    }
}
