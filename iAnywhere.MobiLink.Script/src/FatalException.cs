using System;
using System.Runtime.Serialization;

namespace iAnywhere.MobiLink.Script
{
	/// <summary>
	/// Fatal Exceptions
	/// </summary>
	[Serializable]
	public class FatalException : ApplicationException
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public FatalException() : base()
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		public FatalException(string message) : base(message)
		{
		}


		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Streaming Context</param>
		protected FatalException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		/// <param name="ie">Inner Exception</param>
		public FatalException(string message, Exception ie) : base(message, ie)
		{
		}


	}
}
