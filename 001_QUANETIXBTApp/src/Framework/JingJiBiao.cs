using System.Collections.Generic;
using System.Xml.Serialization;

namespace QUANETIX.BT.Framework
{
    /// <summary>
    /// A priced bill (经济标, a .18atb file, XML): the project, the bidder, the bid's total price and
    /// the priced items of its bill of quantities.
    /// </summary>
    public class JingJiBiao
    {
        /// <summary>项目名称</summary>
        [XmlAttribute]
        public string Xmmc { get; set; }
        /// <summary>投标人</summary>
        [XmlAttribute]
        public string Tbr { get; set; }
        /// <summary>投标总价（元）</summary>
        [XmlAttribute]
        public string Zj { get; set; }
        [XmlElement("Qdxm")]
        public List<Qdxm> QdxmList { get; set; } = new List<Qdxm>();
    }

    /// <summary>One priced item (清单项目).</summary>
    public class Qdxm
    {
        /// <summary>项目编码</summary>
        [XmlAttribute]
        public string Xmbm { get; set; }
        /// <summary>项目名称</summary>
        [XmlAttribute]
        public string Xmmc { get; set; }
        /// <summary>计量单位</summary>
        [XmlAttribute]
        public string Dw { get; set; }
        /// <summary>工程量</summary>
        [XmlAttribute]
        public string Gcl { get; set; }
        /// <summary>综合单价（元）</summary>
        [XmlAttribute]
        public string Zhdj { get; set; }
        /// <summary>合价（元）</summary>
        [XmlAttribute]
        public string Hj { get; set; }
    }
}
