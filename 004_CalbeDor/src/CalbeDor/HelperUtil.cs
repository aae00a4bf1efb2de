/*
 * Shared helpers: a hash over bytes with an algorithm chosen by name, bytes as hex with
 * BitConverter's dashes removed ({0x0A,0xFF} gives "0AFF"), and a Base64 test handed to
 * OBVAVANStampDecoder.
 */
using System;
using System.Security.Cryptography;

namespace CalbeDor
{
    internal static class HelperUtil
    {
        public static byte[] ComputeHash(string hashName, byte[] data)
        {
            using (HashAlgorithm hash = HashAlgorithm.Create(hashName))
            {
                return hash.ComputeHash(data);
            }
        }

        public static string ByteToHexString(byte[] bytes)
        {
            return BitConverter.ToString(bytes).Replace("-", "");
        }

        public static bool IsBase64String(string str)
        {
            return OBVAVANStampDecoder.IsBase64String(str);
        }
    }
}
