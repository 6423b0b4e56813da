/*
 * Converts objects of type T to and from XML with XmlSerializer, reading from a file or a string
 * and writing to a string or a file. Each call builds its own serializer, so an instance holds no
 * state between calls.
 */
using System;
using System.Xml.Serialization;
using System.IO;

namespace SybeZa.CommonFunction
{
    /// <summary>
    /// 通用序列化工厂
    /// </summary>
    /// <typeparam name="T"></typeparam>
    [System.Reflection.Obfuscation(Exclude = true, ApplyToMembers = true)]
    public class SerializerFactory<T>
    {
        public T Load(String strFileName)
        {
            // FileMode.Open throws when the file is missing, and the using block closes the stream
            // whether or not deserializing succeeds.
            using (Stream myFileStream = new FileStream(strFileName, FileMode.Open, FileAccess.Read))
            {
                XmlSerializer mySerializer = new XmlSerializer(typeof(T));
                return (T)mySerializer.Deserialize(myFileStream);
            }
        }

        /// <summary>
        /// 从文本反序列化成对象
        /// </summary>
        /// <param name="builder"></param>
        /// <returns></returns>
        public T LoadFromString(string builder)
        {
            var srF = new System.IO.StringReader(builder);
            XmlSerializer mySerializer = new XmlSerializer(typeof(T));
            return (T)mySerializer.Deserialize(srF);
        }

        /// <summary>
        /// Returns the whole XML document as text.
        /// </summary>
        public string Save(T targe)
        {
            StringWriter sw;
            XmlSerializer mySerializer = new XmlSerializer(typeof(T));
            sw = new StringWriter();

            mySerializer.Serialize(sw, targe);
            return sw.ToString();
        }

        public void Save(T targe, String strFileName)
        {
            // FileMode.Create overwrites an existing file of the same name and creates the file
            // otherwise.
            Stream myFileStream = new FileStream(strFileName, FileMode.Create);
            XmlSerializer mySerializer = new XmlSerializer(typeof(T));
            mySerializer.Serialize(myFileStream, targe);
            myFileStream.Close();
        }
    }
}
