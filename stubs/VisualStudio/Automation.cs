// Part of the IDE stand-in: an automation object of the IDE (a window, the window list) as a
// transparent proxy whose calls, by member name, go to one handler, which may set out arguments in
// the array it is given. It also answers as the further interfaces it is made with.
using System;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Messaging;
using System.Runtime.Remoting.Proxies;

namespace VisualStudio
{
	public class Automation : RealProxy, IRemotingTypeInfo
	{
		readonly Func<string, object[], object> handler;
		readonly Type[] also;

		public Automation(Type type, Func<string, object[], object> handler, params Type[] also) : base(type)
		{
			this.handler = handler;
			this.also = also;
		}

		public string TypeName { get; set; }

		public bool CanCastTo(Type type, object o) => type.IsAssignableFrom(GetProxiedType()) || Array.Exists(also, t => type.IsAssignableFrom(t));

		public static object Unknown(string member) => throw new NotSupportedException(member + " is not part of the IDE stand-in");

		public override IMessage Invoke(IMessage msg)
		{
			var call = (IMethodCallMessage)msg;
			try
			{
				object[] args = call.Args;
				object result = handler(call.MethodName, args);
				return new ReturnMessage(result, args, args.Length, call.LogicalCallContext, call);
			}
			catch (Exception ex)
			{
				return new ReturnMessage(ex, call);
			}
		}
	}
}
