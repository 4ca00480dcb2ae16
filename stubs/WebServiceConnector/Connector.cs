// Stand-in for the server-side web-services connector of the messaging system, which can't be had
// here. It receives the requests that 011 puts to the connector's address, on the same store
// (there is no sync server to carry them), posts each SOAP envelope to the web service's URL, and
// puts the response back to the request's reply queue in the store it came from, with the
// request's ias_ws_* properties, the HTTP status in ias_ws_StatusCode (and its text in
// ias_ws_StatusMessage when it isn't 200) and the SOAP response as the body; a response that is
// no SOAP envelope comes back as an empty one.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using iAnywhere.QAnywhere.Client;

namespace WebServiceConnector
{
	public class Connector
	{
		const string EmptyEnvelope = "<SOAP-ENV:Envelope xmlns:SOAP-ENV=\"http://schemas.xmlsoap.org/soap/envelope/\"><SOAP-ENV:Body/></SOAP-ENV:Envelope>";
		static readonly string[] copied = { "ias_ws_RequestID", "ias_ws_ResponseName", "ias_ws_ResponseNamespace" };

		readonly QAManager mgr;
		readonly string address;
		readonly string serviceUrl;
		Thread thread;
		volatile bool running;

		// mgr: a manager open in explicit acknowledgement mode on the clients' store; address: the
		// connector's (WS_CONNECTOR_ADDRESS); serviceUrl: where the web service listens.
		public Connector(QAManager mgr, string address, string serviceUrl)
		{
			this.mgr = mgr;
			this.address = address;
			this.serviceUrl = serviceUrl;
		}

		public void Start()
		{
			running = true;
			thread = new Thread(Run) { IsBackground = true };
			thread.Start();
		}

		public void Stop()
		{
			running = false;
			thread.Join();
		}

		void Run()
		{
			while (running)
			{
				var request = (QABinaryMessage)mgr.GetMessageTimeout(address, 200);
				if (request == null) continue;
				QABinaryMessage response = mgr.CreateBinaryMessage();
				foreach (string name in copied)
					response.SetStringProperty(name, request.GetStringProperty(name));
				string body = Post(request, out int status, out string statusText);
				response.SetIntProperty("ias_ws_StatusCode", status);
				if (status != 200)
					response.SetStringProperty("ias_ws_StatusMessage", statusText);
				byte[] bytes = Encoding.UTF8.GetBytes(body.TrimStart().StartsWith("<") ? body : EmptyEnvelope);
				response.WriteBinary(bytes, 0, bytes.Length);
				string replyTo = request.ReplyToAddress.Contains("\\") ? request.ReplyToAddress : request.GetStringProperty("ias_Originator") + "\\" + request.ReplyToAddress;
				mgr.PutMessage(replyTo, response);
				mgr.Acknowledge(request);
			}
		}

		string Post(QABinaryMessage request, out int status, out string statusText)
		{
			byte[] envelope = new byte[request.BodyLength];
			request.Reset();
			request.ReadBinary(envelope, envelope.Length);
			var post = (HttpWebRequest)WebRequest.Create(serviceUrl);
			post.Method = "POST";
			post.ContentType = "text/xml; charset=utf-8";
			post.Headers["SOAPAction"] = "\"" + request.GetStringProperty("ias_ws_SoapAction") + "\"";
			using (Stream s = post.GetRequestStream())
				s.Write(envelope, 0, envelope.Length);
			HttpWebResponse answer;
			try
			{
				answer = (HttpWebResponse)post.GetResponse();
			}
			catch (WebException e) when (e.Response != null)
			{
				answer = (HttpWebResponse)e.Response;
			}
			using (answer)
			using (var reader = new StreamReader(answer.GetResponseStream(), Encoding.UTF8))
			{
				status = (int)answer.StatusCode;
				statusText = answer.StatusDescription;
				return reader.ReadToEnd();
			}
		}
	}
}
