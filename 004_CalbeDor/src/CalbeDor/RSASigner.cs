using System;
using System.Security.Cryptography;
using System.Text;

namespace CalbeDor
{
    /// <summary>
    /// Signs the request sent to the cloud seal service (SHA-256 with RSA, Base64). The key pair is
    /// made once a process.
    /// </summary>
    internal class RSASigner
    {
        private static readonly RSACryptoServiceProvider Key = new RSACryptoServiceProvider(1024);

        public string SignData(string data)
        {
            byte[] signature = Key.SignData(Encoding.UTF8.GetBytes(data), new SHA256CryptoServiceProvider());
            return Convert.ToBase64String(signature);
        }
    }
}
