using System;
using System.Runtime.Serialization;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Server Exceptions
	/// </summary>
	[Serializable]
	public class ServerException : ScriptExecutionException
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public ServerException() : base() {

		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		public ServerException(string message) : base(message) {

		}


		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Streaming Context</param>
		protected ServerException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		/// <param name="ie">Inner Exception</param>
		public ServerException(string message, Exception ie) : base(message, ie) {

		}
	}
}
