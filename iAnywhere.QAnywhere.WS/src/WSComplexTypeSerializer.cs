/*
 * Writes one WSSerializable parameter: a non-null value writes its own element through SerializeRE
 * in RPC style or SerializeDL in document style. isDocStyle picks between them, and the
 * SerializeRE and SerializeDL wrappers fix it to false and true.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSComplexTypeSerializer
	{
		public static void  Serialize(System.Xml.XmlWriter x, System.String paramName, System.Object value, System.String paramType, System.String nameSpace, bool omittable, bool isDocStyle)
		{
			if (value == null)
			{
				if (omittable)
				{
					return ;
				}
			}
			if (value != null)
			{
				if (!isDocStyle)
					((WSSerializable) value).SerializeRE(x, paramName);
				else
					((WSSerializable) value).SerializeDL(x, paramName);
				return ;
			}
			// Only a null, non-omittable value gets here. RPC style writes an empty element with
			// xsi:type, declaring a paramType + "NS" prefix if needed, and xsi:nil; document style
			// writes a bare empty element.
			x.WriteStartElement(paramName);
			
			System.String literalPrefix = null;
			if (!isDocStyle)
			{
				literalPrefix = x.LookupPrefix(nameSpace);
				if (literalPrefix == null)
				{
					x.WriteAttributeString("xmlns", paramType + "NS", null, nameSpace);
					literalPrefix = paramType + "NS";
				}
				x.WriteAttributeString("type", xsi, literalPrefix + ":" + paramType);
				
				x.WriteAttributeString("nil", xsi, "true");
			}
			x.WriteEndElement();
		}
		
		public static void  SerializeRE(System.Xml.XmlWriter x, System.String paramName, System.Object value, System.String paramType, System.String nameSpace, bool omittable)
		{
			WSComplexTypeSerializer.Serialize(x, paramName, value, paramType, nameSpace, omittable, false);
		}
		
		public static void  SerializeDL(System.Xml.XmlWriter x, System.String paramName, System.Object value, System.String paramType, System.String nameSpace, bool omittable)
		{
			WSComplexTypeSerializer.Serialize(x, paramName, value, paramType, nameSpace, omittable, true);
		}
		private static System.String xsi = "http://www.w3.org/2001/XMLSchema-instance";
	}
}
