using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUANETIX.BT.Common
{
    /// <summary>
    /// A seal control's account of a PDF's signatures, in either of its shapes: the iWebPDF add-in's
    /// XML (Items, each with its SealType, "2" the official seal) and TrustReader's JSON (ResCode 0,
    /// and a listVerify entry with the signing certificate for each signature). One type holds both:
    /// the two signing forms that read them see the same namespaces, where two types of this name
    /// would clash.
    /// </summary>
    public class SignatureInfo
    {
        public SignatureItems Items { get; set; }
        public int ResCode { get; set; }
        public List<VerifyInfo> listVerify { get; set; }
    }

    public class SignatureItems
    {
        [XmlArrayItem("Item")]
        public List<SignatureItem> ItemList { get; set; }
    }

    public class SignatureItem
    {
        public string SealName { get; set; }
        public string SealType { get; set; }
    }

    public class VerifyInfo
    {
        public CertInfo CertInfo { get; set; }
    }

    /// <summary>A certificate: RawData its PEM.</summary>
    public class CertInfo
    {
        public string RawData { get; set; }
    }
}
