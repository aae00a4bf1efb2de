// Stand-in for the NetCA/YST key library (NetCALib.NetCACom), which cannot be had here.
// The key is a folder (KeyDir, by default NetCAKey beside the program): key.pfx holds its
// certificate with the private key (no password), <KIND>_<n>.png the seal images it holds
// (STAFF = person, ORGANIZATION / ARTIFIFCIAL = unit). Installed and ServiceStarts put the
// library in its "driver not installed" and "service not started" states.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;

namespace NetCALib
{
    public class NetCACom
    {
        public static string KeyDir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "NetCAKey");
        public static bool Installed = true;
        public static bool ServiceStarts = true;

        private readonly List<X509Certificate2> mounted = new List<X509Certificate2>();

        public bool IsNetCAInstall()
        {
            return Installed;
        }

        public bool StartYSTSerice()
        {
            return ServiceStarts;
        }

        /// <summary>Mounts the certificate of the key that is plugged in.</summary>
        public void MountAllYSTCerts()
        {
            mounted.Clear();
            X509Certificate2 cert = KeyCert();
            if (cert != null) mounted.Add(new X509Certificate2(cert.RawData));
        }

        public X509Certificate2 SelectCert()
        {
            if (mounted.Count == 0) throw new Exception("未找到粤商通证书");
            return mounted[0];
        }

        /// <summary>The key's seal images of the kinds asked for (kinds joined by "||").</summary>
        public List<byte[]> GetSealData(X509Certificate2 cert, string kind)
        {
            var seals = new List<byte[]>();
            if (!IsKeyCert(cert)) return seals;
            foreach (string k in kind.Split(new[] { "||" }, StringSplitOptions.RemoveEmptyEntries))
                foreach (string file in Directory.GetFiles(KeyDir, k + "_*.png").OrderBy(f => f))
                    seals.Add(File.ReadAllBytes(file));
            return seals;
        }

        /// <summary>Signs the hash (PKCS#1) with the key's private key; Base64, or "" when the
        /// certificate is not the key's.</summary>
        public string GetSignValue(X509Certificate2 cert, byte[] hash)
        {
            if (!IsKeyCert(cert)) return "";
            HashAlgorithmName alg;
            switch (hash.Length)
            {
                case 20: alg = HashAlgorithmName.SHA1; break;
                case 32: alg = HashAlgorithmName.SHA256; break;
                case 48: alg = HashAlgorithmName.SHA384; break;
                case 64: alg = HashAlgorithmName.SHA512; break;
                default: return "";
            }
            return Convert.ToBase64String(KeyCert().GetRSAPrivateKey().SignHash(hash, alg, RSASignaturePadding.Pkcs1));
        }

        private static bool IsKeyCert(X509Certificate2 cert)
        {
            X509Certificate2 key = KeyCert();
            return key != null && cert != null && key.Thumbprint == cert.Thumbprint;
        }

        private static X509Certificate2 KeyCert()
        {
            string pfx = Path.Combine(KeyDir, "key.pfx");
            return File.Exists(pfx) ? new X509Certificate2(File.ReadAllBytes(pfx), "") : null;
        }
    }
}
