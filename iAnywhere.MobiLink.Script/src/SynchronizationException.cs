using System;
using System.Runtime.Serialization;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Synchronization Exceptions
	/// </summary>
	[Serializable]
	public class SynchronizationException : ScriptExecutionException
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public SynchronizationException() : base()
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		public SynchronizationException(string message) : base(message)
		{
		}


		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Streaming Context</param>
		protected SynchronizationException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Exception Message</param>
		/// <param name="ie">Inner Exception</param>
		public SynchronizationException(string message, Exception ie) : base(message, ie)
		{
		}


	}
}
