using System;
using System.Xml;

namespace iAnywhere.QAnywhere.WS
{
    /// <summary>
    /// Implemented by types that can be written to and read from XML fragments.
    /// </summary>
    public interface WSSerializable
    {
        // Serialize a fragment of an XML document to the given XML writer.
        void SerializeRE(XmlWriter x, String paramName);
        void SerializeDL(XmlWriter x, String paramName);
        // Deserialize a fragment of an XML document.
        void Deserialize(XmlNode xmlFragemnt);
        /// <summary>
        /// Creates a typed array of the given size, so deserialization can build arrays without
        /// knowing the concrete element type.
        /// </summary>
        WSSerializable[] InstantiateArray(int size);

        void SetLogger(WSLogger wsLogger);
    }
}
