/*
 * Reads the cloud seal service's map reply into a key-to-value dictionary. ObjectXMLSerializer<T>
 * deserializes a reply string with XmlSerializer, which calls ReadXml for Map.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Xml;
using System.Xml.Linq;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace CalbeDor
{
    /// <summary>A reply of the cloud seal service: &lt;map&gt;&lt;entry key="..."&gt;value&lt;/entry&gt;...&lt;/map&gt;.</summary>
    [XmlRoot("map")]
    public class Map : IXmlSerializable
    {
        public Dictionary<string, string> Entry = new Dictionary<string, string>();

        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // ReadFrom consumes the whole map element, leaving the reader past it as XmlSerializer
            // expects. Each entry's key attribute indexes its text, and a repeated key keeps the
            // last value.
            XElement map = (XElement)XNode.ReadFrom(reader);
            foreach (XElement entry in map.Elements("entry"))
            {
                Entry[(string)entry.Attribute("key")] = entry.Value;
            }
        }

        public void WriteXml(XmlWriter writer)
        {
            throw new NotSupportedException("the map is only read");
        }
    }

    public static class ObjectXMLSerializer<T> where T : class
    {
        public static T LoadString(string xml)
        {
            using (StringReader reader = new StringReader(xml))
            {
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
            }
        }
    }
}
