using System;
using System.Security.Cryptography;
using System.Text;

namespace QUANETIX.BT.Common
{
    /// <summary>The bid file's pieces: AES (ECB, PKCS7) with a key of 16, 24 or 32 characters.</summary>
    public static class AesEncryptHepler
    {
        /// <summary>A random text of length characters taken from alphabet.</summary>
        public static string GetIv(int length, string alphabet)
        {
            var bytes = new byte[length];
            using (var random = RandomNumberGenerator.Create())
                random.GetBytes(bytes);
            var text = new StringBuilder(length);
            foreach (byte b in bytes)
                text.Append(alphabet[b % alphabet.Length]);
            return text.ToString();
        }

        public static byte[] AESEncrypt(byte[] data, string key)
        {
            using (Aes aes = Create(key))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
                return encryptor.TransformFinalBlock(data, 0, data.Length);
        }

        /// <summary>The plain data; null when the key does not fit the data.</summary>
        public static byte[] AESDecrypt(byte[] data, string key)
        {
            try
            {
                using (Aes aes = Create(key))
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return decryptor.TransformFinalBlock(data, 0, data.Length);
            }
            catch (CryptographicException)
            {
                return null;
            }
        }

        private static Aes Create(string key)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.ECB;
            aes.Padding = PaddingMode.PKCS7;
            aes.Key = Encoding.UTF8.GetBytes(key);
            return aes;
        }
    }
}
