using System.IO;
using System.Xml.Serialization;

namespace QUANETIX.BT.Common
{
    /// <summary>Reads and writes objects as XML files (XmlSerializer).</summary>
    public static class XmlHelper
    {
        /// <summary>The object in the file, or null when it is missing or cannot be read.</summary>
        public static T DeserializeByPath<T>(string path) where T : class
        {
            try
            {
                using (var stream = File.OpenRead(path))
                    return (T)new XmlSerializer(typeof(T)).Deserialize(stream);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>The object in the XML text (XmlSerializer); text that is not one throws.</summary>
        public static T Deserialize<T>(string xml)
        {
            using (var reader = new StringReader(xml))
                return (T)new XmlSerializer(typeof(T)).Deserialize(reader);
        }

        /// <summary>The object as XML text (XmlSerializer).</summary>
        public static string Serializer<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        /// <summary>Writes the object to the file, replacing it; false when that fails.</summary>
        public static bool SerializerFile<T>(this T obj, string path)
        {
            try
            {
                using (var stream = File.Create(path))
                    new XmlSerializer(typeof(T)).Serialize(stream, obj);
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
