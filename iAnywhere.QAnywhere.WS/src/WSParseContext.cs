/*
 * Holds one XmlTextReader that parses a SOAP fragment as element content; every GetReader call
 * returns that same reader and its position.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSParseContext
	{
		public WSParseContext(System.String soapFragment)
		{
			_reader = new System.Xml.XmlTextReader(soapFragment, System.Xml.XmlNodeType.Element, null);
		}
		
		public System.Xml.XmlTextReader GetReader()
		{
			return _reader;
		}
		private System.Xml.XmlTextReader _reader;
	}
}
