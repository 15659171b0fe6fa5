using System;
using System.IO;
using System.Xml.Serialization;

namespace nSpaces.Utilities
{
    /// <summary>
    /// Turns objects into XML text and back with XmlSerializer; the object passed to toObject only
    /// gives the type to read.
    /// </summary>
    public class XMLUtilities
    {
        private XMLUtilities()
        {
        }

        public static string toXMLString(object obj)
        {
            XmlSerializer serializer = new XmlSerializer(obj.GetType());
            using (StringWriter sw = new StringWriter())
            {
                serializer.Serialize(sw, obj);
                return sw.ToString();
            }
        }

        public static object toObject(string xml, object obj)
        {
            using (StringReader sr = new StringReader(xml))
            {
                return new XmlSerializer(obj.GetType()).Deserialize(sr);
            }
        }

        /// <summary>
        /// The reader is closed after reading.
        /// </summary>
        public static object toObject(StreamReader reader, object obj)
        {
            using (reader)
            {
                return new XmlSerializer(obj.GetType()).Deserialize(reader);
            }
        }
    }
}
