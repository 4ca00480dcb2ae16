/*
 * Exception for web-service calls that can carry an integer error code, which is 0 unless given,
 * and exposes public status-code fields to compare against.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSException:System.Exception
	{
		private int _errorCode;
		
		public WSException(System.String msg):base(msg)
		{
		}
		public WSException(System.String msg, int errorCode):base(msg)
		{
			_errorCode = errorCode;
		}
		/// <summary>
		/// Keeps the given exception as InnerException under the fixed message "WSException".
		/// </summary>
		public WSException(System.Exception ex):base("WSException", ex)
		{
		}
		public int ErrorCode
		{
			set
			{
				_errorCode = value;
			}
			
			get
			{
				return _errorCode;
			}
		}

		
		/*
		* HTTP status codes
		*/
		public static int WS_STATUS_HTTP_OK = 200;
		public static int WS_STATUS_HTTP_ERROR = 502;
		public static int WS_STATUS_HTTP_RETRIES_EXCEEDED = 503;
		
		public static int WS_STATUS_SOAP_PARSE_ERROR = 601;
	}
}
