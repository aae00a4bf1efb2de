// Stand-in for the CAShare client (CA互认) that 001's forms/cashare code starts through its URL handler
// and talks to on ws://127.0.0.1:12345; the client can't be had here. Each start registers this
// program as the handler of CAShareDetectInstallTool:// (HKEY_CLASSES_ROOT\CAShareDetectInstallTool\
// shell\open\command, where Services.Start reads it; Mono keeps that registry in its own store,
// /etc/mono/registry for this root), then listens on 127.0.0.1:12345 for WebSocket text messages.
// A message of the scene "00" (seal) names documents: each awaiting file gets the seal of the CA key
// stand-in's holder (AhcaDevice: its certificate's CN) stamped on its first page and is written into
// its save path under its signature file name. It calls nobody: no callback, no CAShare service.
// Started by the URL handler (with an argument) it serves one message and ends; started bare it
// serves until stopped. A start while another instance listens ends at once.
using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using AhcaDevice;
using iTextSharp.text.pdf;
using Microsoft.Win32;
using Newtonsoft.Json.Linq;
using Org.BouncyCastle.Asn1.X509;
using Org.BouncyCastle.X509;

namespace CAShareClient
{
    public static class CAShareClient
    {
        public const int Port = 12345;

        private static void Main(string[] args)
        {
            Register();
            var listener = new TcpListener(IPAddress.Loopback, Port);
            try { listener.Start(); }
            catch (SocketException) { return; }
            do
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    try { Seal(JObject.Parse(Receive(client.GetStream()))); }
                    catch (Exception e) { Console.Error.WriteLine(e.Message); }
                }
            } while (args.Length == 0);
            listener.Stop();
        }

        /// <summary>Makes this program the handler of CAShareDetectInstallTool:// URLs.</summary>
        public static void Register()
        {
            using (RegistryKey key = Registry.ClassesRoot.CreateSubKey(@"CAShareDetectInstallTool\shell\open\command"))
                key.SetValue("", typeof(CAShareClient).Assembly.Location + " \"%1\"");
        }

        /// <summary>Answers the WebSocket handshake and reads one text message (its frames unmasked and joined).</summary>
        private static string Receive(Stream stream)
        {
            var head = new StringBuilder();
            while (!head.ToString().EndsWith("\r\n\r\n"))
                head.Append((char)stream.ReadByte());
            string key = Regex.Match(head.ToString(), @"Sec-WebSocket-Key:\s*(\S+)", RegexOptions.IgnoreCase).Groups[1].Value;
            string accept;
            using (var sha = SHA1.Create())
                accept = Convert.ToBase64String(sha.ComputeHash(Encoding.ASCII.GetBytes(key + "258EAFA5-E914-47DA-95CA-C5AB0DC85B11")));
            byte[] answer = Encoding.ASCII.GetBytes("HTTP/1.1 101 Switching Protocols\r\nUpgrade: websocket\r\nConnection: Upgrade\r\nSec-WebSocket-Accept: " + accept + "\r\n\r\n");
            stream.Write(answer, 0, answer.Length);
            var message = new MemoryStream();
            bool last;
            do
            {
                byte[] frame = Read(stream, 2);
                last = (frame[0] & 0x80) != 0;
                long length = frame[1] & 0x7F;
                if (length >= 126)
                {
                    byte[] size = Read(stream, length == 126 ? 2 : 8);
                    length = 0;
                    foreach (byte b in size)
                        length = length << 8 | b;
                }
                byte[] mask = (frame[1] & 0x80) != 0 ? Read(stream, 4) : new byte[4];
                byte[] payload = Read(stream, (int)length);
                for (int i = 0; i < payload.Length; i++)
                    payload[i] ^= mask[i % 4];
                message.Write(payload, 0, payload.Length);
            } while (!last);
            return Encoding.UTF8.GetString(message.ToArray());
        }

        private static byte[] Read(Stream stream, int count)
        {
            var data = new byte[count];
            for (int read = 0, n; read < count; read += n)
                if ((n = stream.Read(data, read, count - read)) == 0)
                    throw new EndOfStreamException();
            return data;
        }

        /// <summary>Seals the documents of a seal message ("00") into their save paths.</summary>
        private static void Seal(JObject message)
        {
            if ((string)message["CAShareUseScene"] != "00")
                return;
            var certificate = new X509CertificateParser().ReadCertificate(Encoding.ASCII.GetBytes(AhcaKey.Open().CertificatePem));
            byte[] seal = Stubs.SealImage.Draw((string)certificate.SubjectDN.GetValueList(X509Name.CN)[0]);
            foreach (JToken document in message["keyParameter"]["document"])
            {
                string target = Path.Combine((string)document["signatureFileSavePath"], (string)document["signatureFileName"]), made = target + ".part";
                var reader = new PdfReader((string)document["awaitingSignatureFilePath"]);
                using (var stream = new FileStream(made, FileMode.Create))
                {
                    var stamper = new PdfStamper(reader, stream);
                    var image = iTextSharp.text.Image.GetInstance(seal);
                    iTextSharp.text.Rectangle page = reader.GetPageSize(1);
                    image.ScaleAbsolute(120, 120);
                    image.SetAbsolutePosition(page.Right - 180, page.Bottom + 60);
                    stamper.GetOverContent(1).AddImage(image);
                    stamper.Close();
                }
                reader.Close();
                File.Delete(target);
                File.Move(made, target);
            }
        }
    }
}
