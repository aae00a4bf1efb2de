// Stand-in for the USB key device (and its driver) that 004's SafUtil and CertificateUtil talk to;
// the device can't be had here. The key is a folder, one sub-folder a container, each holding the
// container's certificate (cert.cer, DER), its named seal files (files/<name>) and its numbered
// seal slots (slots/<number>); the key's PIN is the text of its pin file (the default key's is
// 123456). The key answers with whatever that folder holds.
using System;
using System.IO;
using System.Linq;

namespace UKey
{
    public sealed class UKeyDevice : IDisposable
    {
        /// <summary>Where the inserted key is: UKEY_PATH, else ukey/ beside the program.</summary>
        public static string KeyPath = Environment.GetEnvironmentVariable("UKEY_PATH")
            ?? Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "ukey");

        private string root;

        private UKeyDevice(string root)
        {
            this.root = root;
        }

        /// <summary>Opens the inserted key; IOException when there is none.</summary>
        public static UKeyDevice Open()
        {
            if (!Directory.Exists(KeyPath))
                throw new IOException("no USB key inserted");
            return new UKeyDevice(KeyPath);
        }

        /// <summary>Opens the inserted key with the PIN; UnauthorizedAccessException when it is not the key's.</summary>
        public static UKeyDevice Open(string pin)
        {
            UKeyDevice key = Open();
            string file = Path.Combine(KeyPath, "pin");
            if (!File.Exists(file) || File.ReadAllText(file).Trim() != pin)
                throw new UnauthorizedAccessException("wrong PIN");
            return key;
        }

        public string[] GetContainers()
        {
            return Directory.GetDirectories(Root).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        /// <summary>The container's certificate; null when it has none.</summary>
        public byte[] ExportCertificate(string container)
        {
            string file = Path.Combine(Container(container), "cert.cer");
            return File.Exists(file) ? File.ReadAllBytes(file) : null;
        }

        public string[] GetFileNames(string container)
        {
            string dir = Path.Combine(Container(container), "files");
            if (!Directory.Exists(dir))
                return new string[0];
            return Directory.GetFiles(dir).Select(Path.GetFileName).OrderBy(n => n, StringComparer.Ordinal).ToArray();
        }

        public int GetFileSize(string container, string fileName)
        {
            return (int)new FileInfo(SealFile(container, fileName)).Length;
        }

        public byte[] ReadFile(string container, string fileName, int offset, int length)
        {
            return Slice(File.ReadAllBytes(SealFile(container, fileName)), offset, length);
        }

        /// <summary>Up to length bytes of a numbered slot; null when the slot is empty.</summary>
        public byte[] ReadSpace(string container, int slot, int length)
        {
            string file = Path.Combine(Container(container), "slots", slot.ToString());
            return File.Exists(file) ? Slice(File.ReadAllBytes(file), 0, length) : null;
        }

        public void Dispose()
        {
            root = null;
        }

        private string Root
        {
            get
            {
                if (root == null || !Directory.Exists(root))
                    throw new IOException("the USB key is closed or was removed");
                return root;
            }
        }

        private string Container(string container)
        {
            string dir = Path.Combine(Root, container ?? "");
            if (string.IsNullOrEmpty(container) || !Directory.Exists(dir))
                throw new IOException("no container " + container + " on the key");
            return dir;
        }

        private string SealFile(string container, string fileName)
        {
            string file = Path.Combine(Container(container), "files", fileName);
            if (!File.Exists(file))
                throw new FileNotFoundException("no file " + fileName + " on the key");
            return file;
        }

        private static byte[] Slice(byte[] data, int offset, int length)
        {
            return data.Skip(offset).Take(length).ToArray();
        }
    }
}
