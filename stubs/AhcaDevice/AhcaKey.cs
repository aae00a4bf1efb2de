// Stand-in for the CA USB key (and its driver) that 001's AhcaPkiSignUtils and the key's seal control
// (the AxHWTDPOSTILLib stand-in) talk to; the device can't be had here. The key is a folder holding
// its certificate (cert.pem, issued by the trading platform's CA) and its SM2 private key (key.pem,
// PKCS#8 encrypted with the key's PIN): a login opens the private key with the PIN given, so a
// wrong PIN is refused, and only a logged-in key decrypts and signs. The default key's PIN is 123456.
using System;
using System.IO;
using Org.BouncyCastle.Crypto.Engines;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Signers;
using Org.BouncyCastle.OpenSsl;

namespace AhcaDevice
{
    public sealed class AhcaKey
    {
        /// <summary>Where the inserted key is: AHCA_KEY_PATH, else ahcakey/ beside the program.</summary>
        public static string KeyPath = Environment.GetEnvironmentVariable("AHCA_KEY_PATH")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ahcakey");

        private readonly string root;
        private ECPrivateKeyParameters privateKey;

        private AhcaKey(string root)
        {
            this.root = root;
        }

        /// <summary>Opens the inserted key; IOException when there is none.</summary>
        public static AhcaKey Open()
        {
            if (!File.Exists(Path.Combine(KeyPath, "cert.pem")))
                throw new IOException("no CA key inserted");
            return new AhcaKey(KeyPath);
        }

        /// <summary>The key's certificate (PEM).</summary>
        public string CertificatePem => File.ReadAllText(Path.Combine(root, "cert.pem"));

        /// <summary>Logs in with the PIN; false when the PIN does not open the private key.</summary>
        public bool Login(string pin)
        {
            try
            {
                using (var reader = new StreamReader(Path.Combine(root, "key.pem")))
                    privateKey = new PemReader(reader, new Pin(pin ?? "")).ReadObject() as ECPrivateKeyParameters;
            }
            catch (Exception)
            {
                // a wrong PIN shows as bad padding, a broken key structure or an unreadable PEM
                privateKey = null;
            }
            return privateKey != null;
        }

        /// <summary>Decrypts SM2 cipher text (C1C2C3) with the private key; needs a login.</summary>
        public byte[] Decrypt(byte[] cipher)
        {
            if (privateKey == null)
                throw new InvalidOperationException("the key is not logged in");
            var engine = new SM2Engine();
            engine.Init(false, privateKey);
            return engine.ProcessBlock(cipher, 0, cipher.Length);
        }

        /// <summary>Signs the data (SM2 with SM3); needs a login.</summary>
        public byte[] Sign(byte[] data)
        {
            if (privateKey == null)
                throw new InvalidOperationException("the key is not logged in");
            var signer = new SM2Signer();
            signer.Init(true, privateKey);
            signer.BlockUpdate(data, 0, data.Length);
            return signer.GenerateSignature();
        }

        private sealed class Pin : IPasswordFinder
        {
            private readonly string pin;
            public Pin(string pin) { this.pin = pin; }
            public char[] GetPassword() => pin.ToCharArray();
        }
    }
}
