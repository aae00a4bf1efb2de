using System;
using System.Drawing;
using System.Security.Cryptography.X509Certificates;

namespace EStamper.Token
{
    /// <summary>
    /// A seal as the decoders read it (from the key, a seal file or the cloud service): its picture,
    /// size in millimetres, validity and, for GM/GB seals, the certificates and header fields.
    /// </summary>
    public class OBVAVANStamp
    {
        public OBVAVANStamp(string id, DateTime startTime, DateTime endTime, Image image, byte[] imageBinary,
            float width, float height, string name, string imageType, string keyType, byte[] rawData)
        {
            ID = id;
            StartTime = startTime;
            EndTime = endTime;
            Image = image;
            ImageBinary = imageBinary;
            Width = width;
            Height = height;
            Name = name;
            ImageType = imageType;
            KeyType = keyType;
            RawData = rawData;
        }

        public string ID { get; private set; }
        public string Name { get; private set; }
        public Image Image { get; private set; }
        /// <summary>The picture's bytes as stored in the seal.</summary>
        public byte[] ImageBinary { get; private set; }
        /// <summary>Width and height in millimetres.</summary>
        public float Width { get; private set; }
        public float Height { get; private set; }
        /// <summary>The two type strings the decoder passes (picture type, then the seal layout).</summary>
        public string ImageType { get; private set; }
        public string KeyType { get; private set; }
        /// <summary>The seal's data as read, what ExportData writes.</summary>
        public byte[] RawData { get; private set; }
        public DateTime StartTime { get; set; }
        public DateTime EndTime { get; set; }
        public DateTime MakeSealTime { get; set; }
        public X509Certificate2 MakeSealCert { get; set; }
        public X509Certificate2 UserCert { get; set; }
        public int sealType { get; set; }
        public int sealVersion { get; set; }
        public string companyID { get; set; }
        /// <summary>Where the seal came from (a DataDefine source name once StampUtil has it).</summary>
        public string Source { get; set; }
        public string UkeyFileName { get; set; }
        /// <summary>The key slot the seal was read from (0: not from a slot).</summary>
        public int MuType { get; set; }
        public string VersionType { get; set; }
    }
}
