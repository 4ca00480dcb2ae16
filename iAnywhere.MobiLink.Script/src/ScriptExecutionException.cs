using System;
using System.Runtime.Serialization;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Exception indicating a problem with the execution of the script.
	/// </summary>
    [Serializable()]
	public class ScriptExecutionException : ApplicationException
	{

		/// <summary>
		/// Constructor
		/// </summary>
		public ScriptExecutionException() : base() {

		}

		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message string.</param>
		public ScriptExecutionException(string message) : base(message) {

		}


		/// <summary>
		/// Serialization constructor
		/// </summary>
		/// <param name="info">Serialization Info</param>
		/// <param name="context">Streaming Context</param>
		protected ScriptExecutionException(SerializationInfo info, StreamingContext context) : base(info, context)
		{
		}


		/// <summary>
		/// Constructor
		/// </summary>
		/// <param name="message">Message string.</param>
		/// <param name="ie">Inner Exception.</param>
		public ScriptExecutionException(string message, Exception ie) : base(message, ie) {

		}
	}
}
