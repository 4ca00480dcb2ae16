// The client proxy of the calculator web service, as a WSDL tool generates it for the web-service
// runtime: per operation, a method that waits for the answer and an Async one that returns the
// WSResult to read later; the request is an rpc/encoded SOAP envelope.
using System.IO;
using System.Xml;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.WS;

public class Calculator : WSBase
{
	const string Xsd = "http://www.w3.org/2001/XMLSchema";

	public Calculator(string iniFile) : base(iniFile)
	{
		SetServiceName("CalculatorService");
		_serviceNamespace = "urn:calculator";
	}

	QABinaryMessage Request(string operation, string[] names, object[] values, string[] types)
	{
		var text = new StringWriter();
		XmlWriter x = XmlWriter.Create(text, new XmlWriterSettings { OmitXmlDeclaration = true });
		WriteSOAPHeader(x, operation, _serviceNamespace);
		for (int i = 0; i < names.Length; i++)
			WSBaseTypeSerializer.Serialize(x, names[i], values[i], types[i], Xsd, false, false);
		WriteSOAPFooter(x, operation);
		return CreateQAMessage(text.ToString(), _serviceNamespace + "#" + operation, operation + "Response", _serviceNamespace);
	}

	QABinaryMessage AddRequest(int a, int b) => Request("Add", new[] { "a", "b" }, new object[] { a, b }, new[] { "int", "int" });

	public int Add(int a, int b) => InvokeWait(AddRequest(a, b)).GetIntValue("AddResult");

	public WSResult AsyncAdd(int a, int b) => Invoke(AddRequest(a, b));

	public string Greet(string name) => InvokeWait(Request("Greet", new[] { "name" }, new object[] { name }, new[] { "string" })).GetStringValue("GreetResult");

	public int[] Range(int start, int count) => InvokeWait(Request("Range", new[] { "start", "count" }, new object[] { start, count }, new[] { "int", "int" })).GetIntArrayValue("RangeResult");

	public int Divide(int a, int b) => InvokeWait(Request("Divide", new[] { "a", "b" }, new object[] { a, b }, new[] { "int", "int" })).GetIntValue("DivideResult");

	public int Multiply(int a, int b) => InvokeWait(Request("Multiply", new[] { "a", "b" }, new object[] { a, b }, new[] { "int", "int" })).GetIntValue("MultiplyResult");
}
