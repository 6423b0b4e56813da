/*
 * A dictionary that implements IXmlSerializable so XmlSerializer can read and write its entries.
 * Each entry is an Item element holding a Key element and a Value element, whose contents come
 * from nested XmlSerializers for TKey and TValue. The constructors only forward to Dictionary's.
 * WriteXml and ReadXml must keep this Item/Key/Value layout in step, and the enclosing element is
 * written by the outer serializer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Runtime.Serialization;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace SybeZa.XMLTool
{
    [Obsolete("不在使用该命名空间中的类,请使用XMLSerializerFactory")]
    [Serializable]
    [XmlRoot("XmlDictionary")]
    public class XmlDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDictionary()
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDictionary(IDictionary<TKey, TValue> dictionary)
            : base(dictionary)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDictionary(IEqualityComparer<TKey> comparer) : base(comparer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDictionary(int capacity) : base(capacity)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlDictionary(int capacity, IEqualityComparer<TKey> comparer) : base(capacity, comparer)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        protected XmlDictionary(SerializationInfo info, StreamingContext context) : base(info, context)
        {
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public XmlSchema GetSchema()
        {
            // Returning null is what the IXmlSerializable contract expects when no schema is
            // provided.
            return null;
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void ReadXml(XmlReader xr)
        {
            XmlSerializer xsKey = new XmlSerializer(typeof(TKey));
            XmlSerializer xsValue = new XmlSerializer(typeof(TValue));

            // Checked before Read, because an empty wrapper element has no end tag, and reading
            // further would consume the next sibling.
            bool wasEmpty = xr.IsEmptyElement;
            xr.Read();
            if (wasEmpty)
            {
                return;
            }

            // Loops until the wrapper's end tag. The reader must stand on an Item start tag at
            // each pass, which MoveToContent ensures by skipping whitespace.
            while (xr.NodeType != XmlNodeType.EndElement)
            {
                xr.ReadStartElement("Item");
                xr.ReadStartElement("Key");
                TKey constKey = (TKey)xsKey.Deserialize(xr);

                xr.ReadEndElement();
                xr.ReadStartElement("Value");
                TValue constValue = (TValue)xsValue.Deserialize(xr);
                xr.ReadEndElement();
                // Add throws on a duplicate key, so repeated keys in the file fail the load.
                // Entries are added to whatever the dictionary already holds.
                this.Add(constKey, constValue);
                xr.ReadEndElement();
                xr.MoveToContent();
            }
            // Consumes the wrapper's end tag so the outer serializer continues after this element.
            xr.ReadEndElement();
        }

        [MethodImpl(MethodImplOptions.NoInlining)]
        public void WriteXml(XmlWriter xw)
        {
            XmlSerializer xsKey = new XmlSerializer(typeof(TKey));
            XmlSerializer xsValue = new XmlSerializer(typeof(TValue));
            // XmlSerializer writes each key and value as its own element (for a string, a string
            // element) inside Key and Value, and ReadXml relies on that inner element when it
            // deserializes.
            foreach (TKey key in Keys)
            {
                xw.WriteStartElement("Item");
                xw.WriteStartElement("Key");
                xsKey.Serialize(xw, key);
                xw.WriteEndElement();
                xw.WriteStartElement("Value");
                xsValue.Serialize(xw, this[key]);
                xw.WriteEndElement();
                xw.WriteEndElement();
            }
        }
    }
}
