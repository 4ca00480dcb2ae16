/*
 * Adapts QAnywhere message callbacks to a WSListener. OnMessage wraps each incoming binary message
 * in a WSResult, using the manager, type map, namespace and logger given to Init, then passes it
 * to OnResult, or to OnException on failure. SetWSListener and Init must both run before the
 * manager delivers a message.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSBaseListener
	{
		internal WSBaseListener()
		{
			_listener = null;
			_mgr = null;
			_typeMap = null;
			_nameSpace = null;
		}
		
		/// <summary>
		/// Decodes the body as UTF-8 in 10 KB chunks with one stateful Decoder, so a character
		/// split across two chunks is still joined. The final flush call emits any pending bytes,
		/// and Reset rewinds the message for later readers.
		/// </summary>
		private System.String ReadMessageText(iAnywhere.QAnywhere.Client.QABinaryMessage msg)
		{
			System.Text.StringBuilder builder = new System.Text.StringBuilder();
			int cc;
			System.String msgText = null;
			int bufSize = 1024 * 10;
			byte[] buf = new byte[bufSize];
			System.Text.UTF8Encoding decoder = new System.Text.UTF8Encoding();
			System.Text.Decoder charDecoder = decoder.GetDecoder();
			char[] chars = new char[decoder.GetMaxCharCount(bufSize)];
			int charCount;
			while ((cc = msg.ReadBinary(buf, bufSize)) >= 0)
			{
				charCount = charDecoder.GetChars(buf, 0, cc, chars, 0, false);
				builder.Append(chars, 0, charCount);
			}
			charCount = charDecoder.GetChars(buf, 0, 0, chars, 0, true);
			builder.Append(chars, 0, charCount);
			msgText = builder.ToString();
			msg.Reset();
			return msgText;
		}
		
		public void  OnMessage(iAnywhere.QAnywhere.Client.QAMessage qaMessage)
		{
			WSResult result = null;
			// Only QAException, wrapped first, and WSException go to OnException; result is still
			// null there if the WSResult constructor threw. Other exceptions propagate to the
			// caller.
			try
			{
				result = new WSResult(_mgr, _typeMap, _nameSpace);
				result.SetLogger(_wsLogger);
				result.SetQAMessage((iAnywhere.QAnywhere.Client.QABinaryMessage) qaMessage);
				_wsLogger.Log(3, "WSBaseListener.OnMessage() requestID: ", result.GetRequestID());
				_wsLogger.Log(3, "WSBaseListener.OnMessage() qaMessage.MessageID: ", qaMessage.MessageID);
				_listener.OnResult(result);
			}
			catch (iAnywhere.QAnywhere.Client.QAException e)
			{
				_wsLogger.Log(1, "WSBaseListener.OnMessage() Encountered QAException: ", e);
				_listener.OnException(new WSException(e), result);
			}
			catch (WSException e)
			{
				_wsLogger.Log(1, "WSBaseListener.OnMessage() Encountered WSException: ", e);
				_listener.OnException(e, result);
			}
		}
		
		public void  SetWSListener(WSListener listener)
		{
			_listener = listener;
		}
		
		public void  Init(iAnywhere.QAnywhere.Client.QAManagerBase mgr, WSTypeMap typeMap, System.String nameSpace, WSLogger wsLogger)
		{
			_mgr = mgr;
			_typeMap = typeMap;
			_nameSpace = nameSpace;
			_wsLogger = wsLogger;
		}
		
		private WSListener _listener;
		private iAnywhere.QAnywhere.Client.QAManagerBase _mgr;
		private WSTypeMap _typeMap;
		private System.String _nameSpace;
		private WSLogger _wsLogger;
	}
}
