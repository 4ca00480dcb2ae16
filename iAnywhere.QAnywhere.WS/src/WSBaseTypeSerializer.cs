/*
 * Writes one parameter as an XML element containing the value's text, typed with xsi:type in RPC
 * style; the two-argument overload copies an external XML document into the writer.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSBaseTypeSerializer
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
			x.WriteStartElement(paramName);
			System.String literalPrefix = null;
			// RPC style declares a prefix built from paramType when the namespace has none, e.g.
			// "int" gives xmlns:intNS and xsi:type="intNS:int". Document style writes neither the
			// type nor nil, so a null value leaves an empty element.
			if (!isDocStyle)
			{
				literalPrefix = x.LookupPrefix(nameSpace);
				if (literalPrefix == null)
				{
					x.WriteAttributeString("xmlns", paramType + "NS", null, nameSpace);
					literalPrefix = paramType + "NS";
				}
				x.WriteAttributeString("type", xsi, literalPrefix + ":" + paramType);
				
				if (value == null)
					x.WriteAttributeString("nil", xsi, "true");
			}
			if (value != null)
			{
				if (value is byte[])
				{
					x.WriteString(System.Convert.ToBase64String((byte[]) value, 0, ((byte[]) value).Length));
				}
				else if (value.GetType().Namespace == "System")
				{
					x.WriteString(value.ToString());
				}
				else
				{
					x.WriteString(value.ToString());
				}
			}
			x.WriteEndElement();
		}
		
		/// <summary>
		/// XmlTextReader reads paramName as a URI or file path, and that document is copied node by
		/// node with DTDs ignored; null writes nothing.
		/// </summary>
		public static void  Serialize(System.Xml.XmlWriter x, System.String paramName)
		{
			if (paramName == null)
			{
				return ;
			}
			System.Xml.XmlTextReader reader = new System.Xml.XmlTextReader(paramName);
			reader.DtdProcessing = System.Xml.DtdProcessing.Ignore;
			x.WriteNode(reader, false);
		}
		private static System.String xsi = "http://www.w3.org/2001/XMLSchema-instance";
	}
}
