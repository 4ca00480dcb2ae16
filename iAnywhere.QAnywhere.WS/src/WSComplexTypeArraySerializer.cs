/*
 * Writes an array of WSSerializable objects. The encoded form wraps them in a paramName element
 * typed soapenc:Array with an arrayType like "AddressNS:Address[2]", and each element writes
 * itself through SerializeRE. The collection form has no wrapper, and each element writes itself
 * through SerializeDL under paramName. The SerializeRE and SerializeDL wrappers forward all
 * arguments unchanged, so isCollection alone picks the form.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSComplexTypeArraySerializer
	{
		public static void  Serialize(System.Xml.XmlWriter x, System.String paramName, System.Object[] value, System.String paramType, System.String nameSpace, bool omittable, bool isCollection)
		{
			// A null array is skipped when omittable. Otherwise the encoded form writes the
			// wrapper with size "[]" and xsi:nil, and the collection form writes nothing.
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
					// A null entry becomes an empty element named after paramType, not paramName,
					// marked xsi:nil.
					if (valueElement == null)
					{
						x.WriteStartElement(paramType);
						x.WriteAttributeString("nil", xsi, "true");
						x.WriteEndElement();
					}
					else if (!isCollection)
					{
						((WSSerializable) valueElement).SerializeRE(x, paramName);
					}
					else
					{
						((WSSerializable) valueElement).SerializeDL(x, paramName);
					}
				}
			}
			if (!isCollection)
				x.WriteEndElement();
		}
		
		public static void  SerializeRE(System.Xml.XmlWriter x, System.String paramName, System.Object[] value, System.String paramType, System.String nameSpace, bool omittable, bool isCollection)
		{
			WSComplexTypeArraySerializer.Serialize(x, paramName, value, paramType, nameSpace, omittable, isCollection);
		}
		
		public static void  SerializeDL(System.Xml.XmlWriter x, System.String paramName, System.Object[] value, System.String paramType, System.String nameSpace, bool omittable, bool isCollection)
		{
			WSComplexTypeArraySerializer.Serialize(x, paramName, value, paramType, nameSpace, omittable, isCollection);
		}
		private static System.String xsi = "http://www.w3.org/2001/XMLSchema-instance";
		private static System.String soapenc = "http://schemas.xmlsoap.org/soap/encoding/";
	}
}
