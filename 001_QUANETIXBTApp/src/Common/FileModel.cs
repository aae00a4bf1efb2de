/*
 * Holds the encrypted bid file's description: the constructor fills the file name and the signing
 * and encryption values, and the caller sets the remaining properties before the model is written
 * out.
 */
using System.IO;

namespace QUANETIX.BT.Common
{
    /// <summary>The encrypted bid file's description: each property is written to TbFile.xml under its name.</summary>
    public class FileModel
    {
        public FileModel(string file, string encryptKey, string signCert, int pieceCount, string signValue, string serviceIdentifier, string uuid)
        {
            // Only the name part of file is kept, e.g. C:\temp\a.JMTBWJ gives a.JMTBWJ.
            FileName = Path.GetFileName(file);
            EncryptKey = encryptKey;
            SignCert = signCert;
            PieceCount = pieceCount;
            SignValue = signValue;
            ServiceIdentifier = serviceIdentifier;
            Uuid = uuid;
        }

        public string FileName { get; set; }
        /// <summary>The bid's key, protected by the CA key or the phone.</summary>
        public string EncryptKey { get; set; }
        public string SignCert { get; set; }
        public int PieceCount { get; set; }
        public string SignValue { get; set; }
        public string ServiceIdentifier { get; set; }
        public string Uuid { get; set; }
        /// <summary>
        /// The constructor leaves this and every property below unset: the strings stay null and
        /// IsJmf stays 0 until the caller assigns them.
        /// </summary>
        public string authType { get; set; }
        public string BidSectionNo { get; set; }
        public string OrgCode { get; set; }
        public string OrgName { get; set; }
        public string ZbFileVersion { get; set; }
        public string CostDogNum { get; set; }
        public string BidFileCreateCode { get; set; }
        public string InternetIp { get; set; }
        public string LocalTp { get; set; }
        public string FileAuthor { get; set; }
        public int IsJmf { get; set; }
        public string JmfDecrypt { get; set; }
    }
}
