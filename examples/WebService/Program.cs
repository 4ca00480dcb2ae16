// Calls the calculator web service through the messaging client, as an application would: the
// requests go to the connector's address in the store, the connector stand-in posts them to the
// service stand-in and puts the answers back. Usage: WebServiceExample.exe
using System;
using System.Threading;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.WS;
using WebServiceConnector;

static class Program
{
	/// <summary>
	/// OnResult and OnException both set Done, so the wait in Main ends whether the call succeeds
	/// or fails.
	/// </summary>
	class Listener : WSListener
	{
		public readonly ManualResetEvent Done = new ManualResetEvent(false);

		public void OnResult(WSResult result)
		{
			Console.WriteLine("listener: AsyncAdd(7, 8) = {0}", result.GetIntValue("AddResult"));
			result.Acknowledge();
			Done.Set();
		}

		public void OnException(WSException e, WSResult result)
		{
			Console.WriteLine("listener: {0}", e.Message);
			Done.Set();
		}
	}

	/// <summary>
	/// Both managers open in explicit acknowledgement mode, which is why each result taken here has
	/// Acknowledge called on it.
	/// </summary>
	static QAManager Open(string ini)
	{
		QAManager mgr = QAManagerFactory.Instance.CreateQAManager(ini);
		mgr.Open(AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT);
		return mgr;
	}

	static void Main()
	{
		// Both ini files are found two folders above the application's base directory.
		string dir = AppDomain.CurrentDomain.BaseDirectory + "../../";
		using (var service = new CalculatorService())
		{
			// Two managers on the same ini: mgr serves the calculator client, and connectorMgr
			// belongs to the connector that forwards requests to service.Url.
			QAManager mgr = Open(dir + "qa.ini"), connectorMgr = Open(dir + "qa.ini");
			var connector = new Connector(connectorMgr, "ianywhere.connector.webservices\\", service.Url);
			connector.Start();
			var calc = new Calculator(dir + "ws.ini");
			calc.SetQAManager(mgr);

			Console.WriteLine("Add(2, 3) = {0}", calc.Add(2, 3));
			Console.WriteLine("Greet(\"Ada\") = {0}", calc.Greet("Ada"));
			Console.WriteLine("Range(5, 3) = {0}", string.Join(", ", calc.Range(5, 3)));

			// The status is polled every 100 ms until a result is available, and the result is
			// then fetched by the call's request ID.
			WSResult pending = calc.AsyncAdd(40, 2);
			Console.WriteLine("AsyncAdd(40, 2) is {0}", pending.GetStatus());
			while (pending.GetStatus() != WSStatus.STATUS_RESULT_AVAILABLE)
				Thread.Sleep(100);
			WSResult result = calc.GetResult(pending.GetRequestID());
			Console.WriteLine("then {0}: AsyncAdd(40, 2) = {1}", pending.GetStatus(), result.GetIntValue("AddResult"));
			result.Acknowledge();

			var listener = new Listener();
			WSResult call = calc.AsyncAdd(7, 8);
			// The listener is attached by request ID before mgr.Start, and the wait gives up after
			// 10 seconds if Done is never set.
			calc.SetListener(call.GetRequestID(), listener);
			mgr.Start();
			listener.Done.WaitOne(10000);
			mgr.Stop();

			// A SOAP fault arrives as WSFaultException, while the Multiply failure is caught as
			// WSException and its ErrorCode is printed as an HTTP status.
			try { calc.Divide(1, 0); }
			catch (WSFaultException e) { Console.WriteLine("Divide(1, 0): SOAP fault {0}", e.Message); }
			try { calc.Multiply(2, 3); }
			catch (WSException e) { Console.WriteLine("Multiply(2, 3): HTTP {0} {1}", e.ErrorCode, e.Message); }

			// The connector stops before the managers it uses are closed.
			connector.Stop();
			mgr.Close();
			connectorMgr.Close();
		}
	}
}
