// Stand-in for the shared XML library's dictionary that XmlSerializer can save and load
// (SerializableDictionary). Written from PlutoManager's calls. Each pair is written as
// <Item><Key>…</Key><Value>…</Value></Item>, key and value by XmlSerializer.
using System.Collections.Generic;
using System.Xml;
using System.Xml.Schema;
using System.Xml.Serialization;

namespace Nova.Xml.Serialization
{
    /// <summary>A dictionary that XmlSerializer saves and loads as a list of key/value items.</summary>
    public class SerializableDictionary<TKey, TValue> : Dictionary<TKey, TValue>, IXmlSerializable
    {
        private static readonly XmlSerializerNamespaces NoNamespaces = new XmlSerializerNamespaces(new[] { XmlQualifiedName.Empty });

        /// <summary>No schema.</summary>
        public XmlSchema GetSchema()
        {
            return null;
        }

        /// <summary>Reads the items written by <see cref="WriteXml"/>, replacing the content.</summary>
        public void ReadXml(XmlReader reader)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            Clear();
            bool isEmpty = reader.IsEmptyElement;
            reader.ReadStartElement();
            if (isEmpty)
            {
                return;
            }
            while (reader.MoveToContent() == XmlNodeType.Element)
            {
                reader.ReadStartElement("Item");
                reader.ReadStartElement("Key");
                TKey key = (TKey)keySerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadStartElement("Value");
                TValue value = (TValue)valueSerializer.Deserialize(reader);
                reader.ReadEndElement();
                reader.ReadEndElement();
                this[key] = value;
            }
            reader.ReadEndElement();
        }

        /// <summary>Writes one Item element with a Key and a Value per pair.</summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlSerializer keySerializer = new XmlSerializer(typeof(TKey));
            XmlSerializer valueSerializer = new XmlSerializer(typeof(TValue));
            foreach (KeyValuePair<TKey, TValue> pair in this)
            {
                writer.WriteStartElement("Item");
                writer.WriteStartElement("Key");
                keySerializer.Serialize(writer, pair.Key, NoNamespaces);
                writer.WriteEndElement();
                writer.WriteStartElement("Value");
                valueSerializer.Serialize(writer, pair.Value, NoNamespaces);
                writer.WriteEndElement();
                writer.WriteEndElement();
            }
        }
    }
}
