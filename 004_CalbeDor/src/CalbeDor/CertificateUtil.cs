using System.Linq;
using System.Security.Cryptography.X509Certificates;

namespace CalbeDor
{
    /// <summary>
    /// Finds the key container holding a certificate (the last match is kept until
    /// ClearCertAndContainer), and gives the ID the cloud seal service knows a certificate by.
    /// </summary>
    internal static class CertificateUtil
    {
        private static X509Certificate2 _cert;
        private static string _container;

        /// <summary>The container whose certificate is cert; null when the key holds none.</summary>
        public static string GetContianerByCert(X509Certificate2 cert)
        {
            if (_cert != null && _cert.Equals(cert))
                return _container;
            foreach (string container in SafUtil.Device.GetContainers())
            {
                byte[] raw = SafUtil.Device.ExportCertificate(container);
                if (raw != null && raw.SequenceEqual(cert.RawData))
                {
                    _cert = cert;
                    _container = container;
                    return container;
                }
            }
            return null;
        }

        /// <summary>The certificate's serial number (hex).</summary>
        public static string GetCertOnlyID(X509Certificate2 cert)
        {
            return cert.GetSerialNumberString();
        }

        public static void ClearCertAndContainer()
        {
            _cert = null;
            _container = null;
        }
    }
}
