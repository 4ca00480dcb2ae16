using System;

namespace iAnywhere.MobiLink.Script
{

	/// <summary>
	/// Represents a message to log.
	/// </summary>
    public class LogMessage
	{

		/// <summary>
		/// Indicates the log message type.
		/// </summary>
		public enum MessageType
		{
			/// <summary>
			/// Error message type.
			/// </summary>
			ERROR,
			/// <summary>
			/// Warning message type.
			/// </summary>
			WARNING,
			/// <summary>
			/// Info messge type.
			/// </summary>
			INFO
		}

		/// <summary>
		/// All fields are set only by the constructor, so a message cannot change after it is
		/// built.
		/// </summary>
		private MessageType _type;
		private string _user;
		private string _text;

		/// <summary>
		/// Makes a new LogMessage.
		/// </summary>
		/// <param name="type">The message logging type.</param>
		/// <param name="user">The user name for the message.</param>
		/// <param name="text">The text of the log message.</param>
		public LogMessage( MessageType type, string user, string text ) {
			_type = type;
			_user = user;
			_text = text;
		}

		/// <summary>
		/// Gets the message type.
		/// </summary>
		/// <returns>The message type.</returns>
		public MessageType Type {
			get {
				return _type;
			}
		}

		/// <summary>
		/// Gets the user name.
		/// </summary>
		/// <returns>The user name.</returns>
		public string User {
			get {
				return _user;
			}
		}

		/// <summary>
		/// Gets the message text.
		/// </summary>
		/// <returns>The message text.</returns>
		public string Text {
			get {
				return _text;
			}
		}
	}
}
