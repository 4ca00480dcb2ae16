/*
 * WSException subtype built from a message alone, leaving ErrorCode at 0.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSFaultException:WSException
	{
		public WSFaultException(System.String msg):base(msg)
		{
		}
	}
}
