/*
 * Checks the SOAP helpers one by one and then a full remote call. WSSoapParser reads values, nils
 * and arrays from hand-written fragments. The serializers write into a wrapper element whose text
 * is inspected. The end-to-end test sends messages from a Calculator proxy through one QAManager,
 * and a Connector on a second manager forwards them to CalculatorService's URL. Results, SOAP
 * faults and HTTP errors all come back to the proxy.
 */
using System;
using System.IO;
using System.Text;
using System.Xml;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.WS;
using WebServiceConnector;
using Xunit;

namespace Backend.Tests
{
	// 011's SOAP rules, and a call through the example's proxy, the store, the connector stand-in
	// and the service stand-in.
	public class WebServiceTests
	{
		/// <summary>
		/// The logger is set before Init, which takes the fragment's root element.
		/// </summary>
		static WSSoapParser Parse(string fragment)
		{
			var doc = new XmlDocument();
			doc.LoadXml(fragment);
			var parser = new WSSoapParser();
			parser.SetLogger(new WSLogger());
			parser.Init(doc.DocumentElement);
			return parser;
		}

		/// <summary>
		/// Output is written as a fragment without an XML declaration, inside an &lt;r&gt; that
		/// declares the xsd prefix. This keeps the result comparable as exact text.
		/// </summary>
		static string Write(Action<XmlWriter> write)
		{
			var text = new StringWriter();
			using (XmlWriter x = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment }))
			{
				x.WriteStartElement("r");
				x.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
				write(x);
				x.WriteEndElement();
			}
			return text.ToString();
		}

		[Fact]
		public void SoapParserReadsValuesNilsAndArrays()
		{
			const string xsi = "xmlns:xsi='http://www.w3.org/2001/XMLSchema-instance' xmlns:enc='http://schemas.xmlsoap.org/soap/encoding/'";
			// The fragment covers an encoded array of 3 items, a repeated element read as an
			// array, and "bad", which declares 3 items but holds only 1.
			WSSoapParser parser = Parse("<R " + xsi + "><n>42</n><s>Ada</s><none xsi:nil='true'/>" +
				"<a enc:arrayType='xsd:int[3]'><item>1</item><item>2</item><item>3</item></a>" +
				"<c>7</c><c>8</c><bad enc:arrayType='xsd:int[3]'><item>1</item></bad></R>");
			Assert.Equal(42, parser.GetIntValue("n"));
			Assert.Equal("Ada", parser.GetStringValue("s"));
			Assert.Null(parser.GetStringValue("none"));
			Assert.Null(parser.GetNullableIntValue("none"));
			// A nil value reads as null for strings and nullable ints but throws for a plain int.
			Assert.Throws<WSException>(() => parser.GetIntValue("none"));
			Assert.Equal(new[] { 1, 2, 3 }, parser.GetIntArrayValue("a"));
			Assert.Equal(new[] { 7, 8 }, parser.GetIntArrayValue("c"));
			Assert.Throws<WSException>(() => parser.GetIntArrayValue("bad"));
			Assert.Throws<WSException>(() => new WSSoapParser().Init(null));
		}

		[Fact]
		public void SerializersWriteEncodedValuesAndArrays()
		{
			// With both flags false the value carries an xsd:int type attribute. With the last
			// flag true it is written bare. A null with both flags true writes nothing, while a
			// null string with both false is marked nil.
			string rpc = Write(x => WSBaseTypeSerializer.Serialize(x, "n", 5, "int", "http://www.w3.org/2001/XMLSchema", false, false));
			Assert.Contains("type=\"xsd:int\"", rpc);
			Assert.Contains(">5</n>", rpc);
			Assert.Contains("<n>5</n>", Write(x => WSBaseTypeSerializer.Serialize(x, "n", 5, "int", "http://www.w3.org/2001/XMLSchema", false, true)));
			Assert.Equal("<r xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" />", Write(x => WSBaseTypeSerializer.Serialize(x, "n", null, "int", "", true, true)));
			Assert.Contains("nil=\"true\"", Write(x => WSBaseTypeSerializer.Serialize(x, "n", null, "string", "http://www.w3.org/2001/XMLSchema", false, false)));

			// The encoded form records the length in arrayType, here xsd:int[2], and uses item
			// children. The bare form repeats the element name once per value, and byte arrays are
			// written the same way.
			string array = Write(x => WSBaseTypeArraySerializer.Serialize(x, "a", new[] { 1, 2 }, "int", "http://www.w3.org/2001/XMLSchema", false, false));
			Assert.Contains("arrayType=\"xsd:int[2]\"", array);
			Assert.Contains("<item>1</item><item>2</item></a>", array);
			Assert.Contains("<a>1</a><a>2</a>", Write(x => WSBaseTypeArraySerializer.Serialize(x, "a", new[] { 1, 2 }, "int", "http://www.w3.org/2001/XMLSchema", false, true)));
			Assert.Contains("<a>1</a><a>2</a>", Write(x => WSBaseTypeArraySerializer.Serialize(x, "a", new byte[] { 1, 2 }, "unsignedByte", "http://www.w3.org/2001/XMLSchema", false, true)));
		}

		[Fact]
		public void CallsGoThroughTheConnectorAndFaultsAndHttpErrorsAreRaised()
		{
			string dir = TestEnvironment.NewFolder();
			// The ini file names the connector address that the proxy sends to. It matches the
			// address the Connector below is given.
			File.WriteAllText(Path.Combine(dir, "ws.ini"), "WS_CONNECTOR_ADDRESS=ianywhere.connector.webservices\n");
			var props = new System.Collections.Hashtable { { "CONNECT_PARAMS", TestEnvironment.ConnectionString } };
			// Two managers on the same database keep the proxy's side and the connector's side
			// apart.
			QAManager mgr = QAManagerFactory.Instance.CreateQAManager(props), connectorMgr = QAManagerFactory.Instance.CreateQAManager(props);
			mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
			connectorMgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
			using (var service = new CalculatorService())
			{
				var connector = new Connector(connectorMgr, "ianywhere.connector.webservices\\", service.Url);
				connector.Start();
				var calc = new Calculator(Path.Combine(dir, "ws.ini"));
				calc.SetQAManager(mgr);
				try
				{
					Assert.Equal(5, calc.Add(2, 3));
					// A division by zero comes back as a SOAP fault. Multiply comes back as an
					// HTTP error whose status, 404, is the ErrorCode.
					Assert.Contains("division by zero", Assert.Throws<WSFaultException>(() => calc.Divide(1, 0)).Message);
					Assert.Equal(404, Assert.Throws<WSException>(() => calc.Multiply(2, 3)).ErrorCode);
				}
				finally
				{
					// Stopping the connector and closing both managers happens even when an
					// assertion fails, before the service is disposed.
					connector.Stop();
					mgr.Close();
					connectorMgr.Close();
				}
			}
		}
	}
}
