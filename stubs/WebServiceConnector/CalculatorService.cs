// Stand-in for a web service that the connector posts to: a small SOAP 1.1 service on an
// HttpListener at http://localhost:<a free port>/calculator/, whose operations compute their
// answers from the request: Add(a, b) gives a + b, Greet(name) "Hello, <name>", Range(start, count)
// an encoded int array, Divide(a, b) a / b, or a SOAP fault (HTTP 500) when b is 0. Any other
// operation gets HTTP 404.
using System;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security;
using System.Text;
using System.Threading;
using System.Xml;

namespace WebServiceConnector
{
	public class CalculatorService : IDisposable
	{
		public const string Namespace = "urn:calculator";
		const string Soap = "http://schemas.xmlsoap.org/soap/envelope/";

		readonly HttpListener listener = new HttpListener();

		public string Url { get; }

		public CalculatorService()
		{
			var probe = new TcpListener(IPAddress.Loopback, 0);
			probe.Start();
			int port = ((IPEndPoint)probe.LocalEndpoint).Port;
			probe.Stop();
			Url = "http://localhost:" + port + "/calculator/";
			listener.Prefixes.Add(Url);
			listener.Start();
			new Thread(Serve) { IsBackground = true }.Start();
		}

		public void Dispose() => listener.Close();

		void Serve()
		{
			while (true)
			{
				HttpListenerContext context;
				try { context = listener.GetContext(); }
				catch (Exception e) when (e is HttpListenerException || e is ObjectDisposedException || e is InvalidOperationException) { return; }
				Answer(context);
			}
		}

		void Answer(HttpListenerContext context)
		{
			var request = new XmlDocument();
			request.Load(context.Request.InputStream);
			XmlElement call = request.DocumentElement["Body", Soap].ChildNodes.OfType<XmlElement>().First();
			Func<string, string> arg = name => call.ChildNodes.OfType<XmlElement>().First(e => e.LocalName == name).InnerText;
			string op = call.LocalName, result = null;
			int status = 200;
			switch (op)
			{
				case "Add":
					result = Value("AddResult", "int", (int.Parse(arg("a")) + int.Parse(arg("b"))).ToString());
					break;
				case "Greet":
					result = Value("GreetResult", "string", SecurityElement.Escape("Hello, " + arg("name")));
					break;
				case "Range":
					int start = int.Parse(arg("start")), count = int.Parse(arg("count"));
					result = "<RangeResult xsi:type=\"SOAP-ENC:Array\" SOAP-ENC:arrayType=\"xsd:int[" + count + "]\">" +
						string.Concat(Enumerable.Range(start, count).Select(i => "<item>" + i + "</item>")) + "</RangeResult>";
					break;
				case "Divide":
					int divisor = int.Parse(arg("b"));
					if (divisor != 0)
						result = Value("DivideResult", "int", (int.Parse(arg("a")) / divisor).ToString());
					break;
				default:
					status = 404;
					break;
			}
			string body;
			if (status == 404)
				body = "no such operation: " + op;
			else if (result == null)
			{
				status = 500;
				body = Envelope("<SOAP-ENV:Fault><faultcode>SOAP-ENV:Client</faultcode><faultstring>division by zero</faultstring></SOAP-ENV:Fault>");
			}
			else
				body = Envelope("<ns:" + op + "Response xmlns:ns=\"" + Namespace + "\">" + result + "</ns:" + op + "Response>");
			byte[] bytes = Encoding.UTF8.GetBytes(body);
			context.Response.StatusCode = status;
			context.Response.ContentType = status == 404 ? "text/plain" : "text/xml; charset=utf-8";
			context.Response.OutputStream.Write(bytes, 0, bytes.Length);
			context.Response.Close();
		}

		static string Value(string name, string type, string text) => "<" + name + " xsi:type=\"xsd:" + type + "\">" + text + "</" + name + ">";

		static string Envelope(string content) =>
			"<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"" + Soap + "\" xmlns:SOAP-ENC=\"http://schemas.xmlsoap.org/soap/encoding/\"" +
			" xmlns:xsd=\"http://www.w3.org/2001/XMLSchema\" xmlns:xsi=\"http://www.w3.org/2001/XMLSchema-instance\">" +
			"<SOAP-ENV:Body>" + content + "</SOAP-ENV:Body></SOAP-ENV:Envelope>";
	}
}
