using System;
using System.IO;
using System.Text;
using AhcaDevice;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// The CA USB key: PIN login, its certificate and the certificate's fields, SM2 encryption to
    /// a certificate and decryption by the key. A failure is told by GetLastErrorInfo.
    /// </summary>
    public static class AhcaPkiSignUtils
    {
        private static AhcaKey _key;
        private static string _lastError;

        /// <summary>Logs in to the inserted key with the PIN; false when there is no key or the PIN is wrong.</summary>
        public static bool EccSignInit(string pin)
        {
            _lastError = null;
            try
            {
                _key = AhcaKey.Open();
            }
            catch (IOException)
            {
                _key = null;
                _lastError = "未检测到CA锁，请插入CA锁！";
                return false;
            }
            if (_key.Login(pin))
                return true;
            _lastError = "CA口令错误！";
            return false;
        }

        /// <summary>The logged-in key's certificate (PEM); index 0 is its only one.</summary>
        public static string GetCertPem(int index) => index == 0 ? _key?.CertificatePem : null;

        /// <summary>
        /// A field of the certificate by its code: 3007 the holder's (unit's) name, 3005 the unit
        /// code (O), 2007 the organisation code (O too), 3006 the unit's department (OU), 3031
        /// the holder's unique id (serialNumber), 3041 valid from, 3042 and 3043 valid to (as
        /// yyyy-MM-dd HH:mm:ss, local time). "" for a field the certificate lacks.
        /// </summary>
        public static string GetCertInfo(string certPem, int infoType, string oid)
        {
            X509Certificate cert = Read(certPem);
            switch (infoType)
            {
                case 3007: return Subject(cert, X509Name.CN);
                case 3005:
                case 2007: return Subject(cert, X509Name.O);
                case 3006: return Subject(cert, X509Name.OU);
                case 3031: return Subject(cert, X509Name.SerialNumber);
                case 3041: return cert.NotBefore.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                case 3042:
                case 3043: return cert.NotAfter.ToLocalTime().ToString("yyyy-MM-dd HH:mm:ss");
                default: return string.Empty;
            }
        }

        /// <summary>The text encrypted (SM2) to the certificate's public key, Base64.</summary>
        public static string EncryptSM2ByCert(string plain, string certPem)
        {
            var engine = new SM2Engine();
            engine.Init(true, new ParametersWithRandom(Read(certPem).GetPublicKey(), new SecureRandom()));
            byte[] data = Encoding.UTF8.GetBytes(plain);
            return Convert.ToBase64String(engine.ProcessBlock(data, 0, data.Length));
        }

        /// <summary>The text decrypted by the key, logged in with the PIN; "" when that fails.</summary>
        public static string ECCDecryptByKey(string cipher, string pin)
        {
            if (!EccSignInit(pin))
                return string.Empty;
            try
            {
                return Encoding.UTF8.GetString(_key.Decrypt(Convert.FromBase64String(cipher)));
            }
            catch (Exception ex) when (ex is InvalidCipherTextException || ex is FormatException)
            {
                _lastError = "解密失败！";
                return string.Empty;
            }
        }

        /// <summary>The last failure's text (null when the last call succeeded).</summary>
        public static string GetLastErrorInfo() => _lastError;

        private static X509Certificate Read(string certPem) => new X509CertificateParser().ReadCertificate(Encoding.ASCII.GetBytes(certPem));

        private static string Subject(X509Certificate cert, DerObjectIdentifier field)
        {
            var values = cert.SubjectDN.GetValueList(field);
            return values.Count > 0 ? values[0] : string.Empty;
        }
    }
}
