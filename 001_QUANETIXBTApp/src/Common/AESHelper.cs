using System;
using System.Security.Cryptography;
using System.Text;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// Text wrapped with a 解密符: AES-CBC, PKCS5 padding; the key is the SHA-256 of key, the IV
    /// the MD5 of iv (so both may be any text); the cipher text is Base64.
    /// </summary>
    public static class AESHelper
    {
        public static string AESEncrypt(string plain, string key, string iv)
        {
            byte[] data = Encoding.UTF8.GetBytes(plain);
            using (Aes aes = Create(key, iv))
            using (ICryptoTransform encryptor = aes.CreateEncryptor())
                return Convert.ToBase64String(encryptor.TransformFinalBlock(data, 0, data.Length));
        }

        /// <summary>The plain text; "" when the key or the IV does not fit.</summary>
        public static string AESDecrypt(string cipher, string key, string iv)
        {
            try
            {
                byte[] data = Convert.FromBase64String(cipher);
                using (Aes aes = Create(key, iv))
                using (ICryptoTransform decryptor = aes.CreateDecryptor())
                    return Encoding.UTF8.GetString(decryptor.TransformFinalBlock(data, 0, data.Length));
            }
            catch (Exception ex) when (ex is CryptographicException || ex is FormatException)
            {
                return string.Empty;
            }
        }

        private static Aes Create(string key, string iv)
        {
            Aes aes = Aes.Create();
            aes.Mode = CipherMode.CBC;
            aes.Padding = PaddingMode.PKCS7;
            using (var sha = SHA256.Create())
                aes.Key = sha.ComputeHash(Encoding.UTF8.GetBytes(key ?? ""));
            using (var md5 = MD5.Create())
                aes.IV = md5.ComputeHash(Encoding.UTF8.GetBytes(iv ?? ""));
            return aes;
        }
    }
}
