using System.IO;
using System.Xml;
using System.Xml.Serialization;

namespace System.Xml.Linq
{
    public static class GenericXmlSerializer
    {
        /// <summary>
        /// Generic xml string deserializer
        /// </summary>
        /// <typeparam name="T">Model type</typeparam>
        /// <param name="text">File text (xml)</param>
        /// <returns>Model</returns>
        public static T Deserialize<T>(string text) where T : class
        {
            // Null text gives null. Text is encoded as UTF-8 bytes before the serializer reads it.
            if (text == null)
                return default(T);
            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (MemoryStream reader = new MemoryStream(System.Text.Encoding.UTF8.GetBytes(text)))
            {
                // 'as' gives null instead of throwing if the result is not a T.
                return ser.Deserialize(reader) as T;
            }
        }

        /// <summary>
        /// Generic xml string serializer
        /// </summary>
        /// <typeparam name="T">Model type</typeparam>
        /// <param name="data">Model to convert to text</param>
        /// <returns>text (xml)</returns>
        public static string Serialize<T>(T data) where T : class
        {
            if (data == null)
                return null;

            XmlSerializer ser = new XmlSerializer(typeof(T));
            using (MemoryStream ms = new MemoryStream())
            {
                // The reader is created up front but reads only after serialization. Disposing it
                // also disposes ms.
                using (var reader = new StreamReader(ms))
                {
                    ser.Serialize(ms, data);
                    // Rewind is required, since after Serialize the stream sits at its end and
                    // ReadToEnd would return an empty string.
                    ms.Position = 0;
                    return reader.ReadToEnd();
                }
            }
        }
    }
}
