/*
 * Writes an array of simple values as XML. The encoded form writes a paramName wrapper typed
 * soapenc:Array with an arrayType such as "intNS:int[3]", declaring each prefix only if the writer
 * lacks one, then one "item" element per value. The collection form writes each value as a
 * repeated paramName element with no wrapper.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSBaseTypeArraySerializer
	{
		public static void  Serialize(System.Xml.XmlWriter x, System.String paramName, System.Array value, System.String paramType, System.String nameSpace, bool omittable, bool isCollection)
		{
			// A null array is skipped when omittable. Otherwise the encoded form writes arrayType
			// with an empty size, like "intNS:int[]", plus xsi:nil, and the collection form writes
			// nothing.
			if (value == null)
			{
				if (omittable)
				{
					return ;
				}
			}
			System.String prefix = null;
			System.String soapencPrefix = null;
			if (!isCollection)
			{
				x.WriteStartElement(paramName);
				
				prefix = x.LookupPrefix(nameSpace);
				soapencPrefix = x.LookupPrefix(soapenc);
				
				if (prefix == null)
				{
					x.WriteAttributeString("xmlns", paramType + "NS", null, nameSpace);
					prefix = paramType + "NS";
				}
				if (soapencPrefix == null)
				{
					x.WriteAttributeString("xmlns", "soapenc", null, soapenc);
					soapencPrefix = "soapenc";
				}
				
				x.WriteAttributeString("type", xsi, soapencPrefix + ":Array");
				System.String arraySize = "";
				if (value != null)
				{
					int size = value.Length;
					arraySize = System.Convert.ToString(size);
				}
				x.WriteAttributeString("arrayType", soapenc, prefix + ":" + paramType + "[" + arraySize + "]");
				if (value == null)
					x.WriteAttributeString("nil", xsi, "true");
			}
			if (value != null)
			{
				for (int i = 0; i < value.Length; i++)
				{
					System.Object valueElement = value.GetValue(i);
					if (!isCollection)
						x.WriteStartElement("item");
					else
						x.WriteStartElement(paramName);
					
					// Null entries become nil elements, byte arrays become Base64 text, and every
					// other value is written as its ToString text.
					if (valueElement == null)
					{
						x.WriteAttributeString("nil", xsi, "true");
					}
					else if (valueElement is byte[])
					{
						x.WriteString(System.Convert.ToBase64String((byte[]) valueElement, 0, ((byte[]) valueElement).Length));
					}
					else if (valueElement.GetType().Namespace == "System")
					{
						x.WriteString(valueElement.ToString());
					}
					else
					{
						x.WriteString(valueElement.ToString());
					}
					x.WriteEndElement();
				}
			}
			if (!isCollection)
				x.WriteEndElement();
		}
		private static System.String xsi = "http://www.w3.org/2001/XMLSchema-instance";
		private static System.String soapenc = "http://schemas.xmlsoap.org/soap/encoding/";
	}
}
