// Part of the IDE stand-in: an automation object of the IDE (a window, the window list) as a
// transparent proxy whose calls, by member name, go to one handler.
using System;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
	public class Automation : RealProxy
	{
		readonly Func<string, object[], object> handler;

		public Automation(Type type, Func<string, object[], object> handler) : base(type)
		{
			this.handler = handler;
		}

		public static object Unknown(string member) => throw new NotSupportedException(member + " is not part of the IDE stand-in");

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			try
			{
				return new ReturnMessage(handler(call.MethodName, call.Args), null, 0, call.LogicalCallContext, call);
			}
			catch (Exception ex)
			{
				return new ReturnMessage(ex, call);
			}
		}
	}
}
