// Part of the seal stand-ins (the seal controls, the iWebPDF add-in and the phone services compile it
// as a linked file): what a seal goes by. Its image: a round red seal, the holder's name along the
// top of the ring and a star in the middle (PNG, clear background); its signing certificate: an SM2
// key and a self-signed certificate for the holder.
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.GM;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace Stubs
{
    internal static class SealImage
    {
        public static byte[] Draw(string name)
        {
            using (var bitmap = new Bitmap(240, 240))
            using (var g = Graphics.FromImage(bitmap))
            using (var pen = new Pen(Color.Red, 8))
            using (var font = new Font("微软雅黑", 22F, FontStyle.Bold))
            using (var stream = new MemoryStream())
            {
                g.SmoothingMode = SmoothingMode.AntiAlias;
                g.DrawEllipse(pen, 6, 6, 228, 228);
                float sweep = Math.Min(240f, 30f * name.Length);
                for (int i = 0; i < name.Length; i++)
                {
                    g.ResetTransform();
                    g.TranslateTransform(120, 120);
                    g.RotateTransform(-sweep / 2 + sweep * (i + 0.5f) / name.Length);
                    g.DrawString(name[i].ToString(), font, Brushes.Red, -15, -106);
                }
                g.ResetTransform();
                g.FillPolygon(Brushes.Red, Enumerable.Range(0, 10).Select(i => new PointF(
                    120 + (i % 2 == 0 ? 34f : 14f) * (float)Math.Sin(i * Math.PI / 5),
                    120 - (i % 2 == 0 ? 34f : 14f) * (float)Math.Cos(i * Math.PI / 5))).ToArray());
                bitmap.Save(stream, ImageFormat.Png);
                return stream.ToArray();
            }
        }
    }

    internal static class SealCertificate
    {
        /// <summary>An SM2 key and its certificate (a year from now) for the subject ("CN=..."); number, when given, goes into the extension 1.2.86.11.7.3.</summary>
        public static (AsymmetricCipherKeyPair key, X509Certificate certificate) Make(string subject, string number = null)
        {
            var random = new SecureRandom();
            var generator = new ECKeyPairGenerator();
            generator.Init(new ECKeyGenerationParameters(GMObjectIdentifiers.sm2p256v1, random));
            AsymmetricCipherKeyPair key = generator.GenerateKeyPair();
            var name = new X509Name(subject);
            var certificate = new X509V3CertificateGenerator();
            certificate.SetSerialNumber(new BigInteger(64, random));
            certificate.SetIssuerDN(name);
            certificate.SetSubjectDN(name);
            certificate.SetNotBefore(DateTime.UtcNow.AddDays(-1));
            certificate.SetNotAfter(DateTime.UtcNow.AddYears(1));
            certificate.SetPublicKey(key.Public);
            if (number != null)
                certificate.AddExtension("1.2.86.11.7.3", false, new DerPrintableString(number));
            return (key, certificate.Generate(new Asn1SignatureFactory("SM3WITHSM2", key.Private)));
        }
    }
}
