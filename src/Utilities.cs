/*
 * Turns an XML string into an object of type T with XmlSerializer, which throws
 * InvalidOperationException when the XML does not fit T.
 */
using System.IO;
using System.Xml.Serialization;

namespace Caldelor.Terminology
{
    internal static class Utilities
    {
        public static T DeserializeObject<T>(string xml)
        {
            var serializer = new XmlSerializer(typeof(T));
            using (var reader = new StringReader(xml))
            {
                return (T)serializer.Deserialize(reader);
            }
        }
    }
}
