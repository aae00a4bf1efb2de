/*
 * Builds seal data for the CalbeDor tests with BouncyCastle. Cert makes a self-signed RSA
 * certificate. GM, GB and WeltaNo encode DER sequences in three layouts, and each embeds the same
 * PNG through Picture. Record writes the text form of a picture record, with that PNG in Base64.
 * GM and GB embed the given certificate's raw bytes twice, once in the property and once as the
 * signer, so tests can compare a decoded certificate with the one passed in. They differ in where
 * the signer part sits: nested in its own sequence for GM, flat after the seal info for GB.
 */
using System;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Asn1;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.Crypto.Generators;
using Org.BouncyCastle.Crypto.Operators;
using Org.BouncyCastle.Math;
using Org.BouncyCastle.Security;
using Org.BouncyCastle.X509;

namespace BTApps.Tests.CalbeDor
{
    /// <summary>Seals made with BouncyCastle: GM (GM/T 0031), GB (GB/T 38540), WeltaNo, picture records.</summary>
    internal static class SealData
    {
        /// <summary>
        /// Built once when the class is first used and shared by every seal. Tests compare exported
        /// image bytes against it byte for byte.
        /// </summary>
        public static readonly byte[] Png = MakePng();

        /// <summary>A self-signed certificate valid 2024-2034.</summary>
        public static X509Certificate2 Cert(string cn)
        {
            var gen = new RsaKeyPairGenerator();
            // Each call makes a new 1024-bit key pair from a fresh random source, so two
            // certificates never share a key.
            gen.Init(new Org.BouncyCastle.Crypto.KeyGenerationParameters(new SecureRandom(), 1024));
            var keys = gen.GenerateKeyPair();
            var cert = new X509V3CertificateGenerator();
            // The serial is a random 64-bit probable prime. StampUtilTests uses its string form as
            // a folder name.
            cert.SetSerialNumber(BigInteger.ProbablePrime(64, new Random()));
            cert.SetIssuerDN(new X509Name("CN=" + cn));
            cert.SetSubjectDN(new X509Name("CN=" + cn));
            cert.SetNotBefore(new DateTime(2024, 1, 1));
            cert.SetNotAfter(new DateTime(2034, 1, 1));
            cert.SetPublicKey(keys.Public);
            // Issuer and subject are the same, and the certificate is signed with its own private
            // key. Only the DER bytes reach X509Certificate2, so the result carries no private
            // key.
            return new X509Certificate2(cert.Generate(new Asn1SignatureFactory("SHA256WithRSA", keys.Private)).GetEncoded());
        }

        public static byte[] GM(string id, string name, X509Certificate2 cert)
        {
            // GM header: "ES", version 2 and a vendor string, which the decoder reports as
            // companyID.
            var header = new DerSequence(new DerIA5String("ES"), new DerInteger(2), new DerIA5String("GMVendor"));
            // The property holds the type, the name, a sequence with the certificate, then three
            // UTCTime values: made, valid from and valid until.
            var property = new DerSequence(new DerInteger(1), new DerUtf8String(name), new DerSequence(new DerOctetString(cert.RawData)),
                new DerUtcTime(new DateTime(2024, 2, 1, 0, 0, 0, DateTimeKind.Utc), 2049), new DerUtcTime(new DateTime(2024, 3, 1, 0, 0, 0, DateTimeKind.Utc), 2049), new DerUtcTime(new DateTime(2030, 3, 1, 0, 0, 0, DateTimeKind.Utc), 2049));
            // The seal info is header, ID, property and a picture of type "PNG", 40 by 30.
            var sealInfo = new DerSequence(header, new DerIA5String(id), property, Picture("PNG", 40, 30));
            // The signer certificate, algorithm identifier and signature bits sit in their own
            // sequence after the seal info.
            var signInfo = new DerSequence(new DerOctetString(cert.RawData), new DerObjectIdentifier("1.2.156.10197.1.501"), new DerBitString(new byte[16]));
            return new DerSequence(sealInfo, signInfo).GetEncoded();
        }

        public static byte[] GB(string id, string name, X509Certificate2 cert)
        {
            // GB header: version 4 in place of GM's 2.
            var header = new DerSequence(new DerIA5String("ES"), new DerInteger(4), new DerIA5String("GBVendor"));
            // Unlike GM, the property has an extra integer after the name, and its times are
            // GeneralizedTime values built without a DateTimeKind.
            var property = new DerSequence(new DerInteger(2), new DerUtf8String(name), new DerInteger(1), new DerSequence(new DerOctetString(cert.RawData)),
                new DerGeneralizedTime(new DateTime(2024, 2, 1)), new DerGeneralizedTime(new DateTime(2024, 3, 1)), new DerGeneralizedTime(new DateTime(2031, 3, 1)));
            var sealInfo = new DerSequence(header, new DerIA5String(id), property, Picture("png", 42, 42));
            return new DerSequence(sealInfo, new DerOctetString(cert.RawData), new DerObjectIdentifier("1.2.156.10197.1.501"), new DerBitString(new byte[16])).GetEncoded();
        }

        /// <summary>The looser layout WeltaNoStampDecoder reads: no header, certificates or times.</summary>
        public static byte[] WeltaNo(string id, string name)
        {
            // Version, ID, a two-item property and a "gif" picture of 38 by 38.
            var sealInfo = new DerSequence(new DerInteger(1), new DerIA5String(id), new DerSequence(new DerInteger(1), new DerUtf8String(name)), Picture("gif", 38, 38));
            // The seal info becomes the only element of the outer sequence.
            return new DerSequence((Asn1Encodable)sealInfo).GetEncoded();
        }

        /// <summary>A picture record of key data: companyId#!#name#!#size#!#?#!#Base64 picture.</summary>
        public static string Record(string id, string name)
        {
            // DecoderTests read width 45 and height 35 from the "mm|45*35" field. The fourth field
            // is a fixed "0".
            return id + "#!#" + name + "#!#mm|45*35#!#0#!#" + Convert.ToBase64String(Png);
        }

        private static DerSequence Picture(string type, int width, int height)
        {
            // Picture entry: type string, PNG bytes, width and height, in that order.
            return new DerSequence(new DerIA5String(type), new DerOctetString(Png), new DerInteger(width), new DerInteger(height));
        }

        private static byte[] MakePng()
        {
            // The 96-pixel width is what DecoderTests expect for the record's decoded image.
            using (var bmp = new Bitmap(96, 48))
            using (var ms = new MemoryStream())
            {
                // The Graphics is disposed before Save, so the ellipse is complete when the bitmap
                // is encoded.
                using (var g = Graphics.FromImage(bmp)) g.DrawEllipse(Pens.Red, 2, 2, 90, 44);
                bmp.Save(ms, ImageFormat.Png);
                return ms.ToArray();
            }
        }
    }
}
