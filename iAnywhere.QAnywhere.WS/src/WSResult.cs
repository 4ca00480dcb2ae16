using System;
using System.Collections;
using System.Text;

using iAnywhere.QAnywhere;
using iAnywhere.QAnywhere.Client;
using System.Xml;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// Encapsulates a QAnywhere message received from the server with the web service result.
	/// The web service result is retrieved from this message either as a mini-Soap document,
	/// as XML or as simple values/objects.
	/// </summary>
	public class WSResult
	{
		private WSLogger _wsLogger;
		private string _errorMsg;
		private WSStatus _status;

		private int _httpStatusCode;
		private string _httpErrorMessage;
		private string _requestID;
		private WSSoapParser _soapParser;
		private QABinaryMessage _qaMessage;
		private string _queueName;
		private QAManagerBase _mgr;
		private string _responseMessageName;
		private string _responseMessageNamespace;

		private string _completeSoapResponse;
		XmlNode _xmlResponse;
		private XmlNode _responseMessageFragmentSoap;

		/**
		 * Construct a web service response object.
		 */
		internal WSResult( QAManagerBase mgr, WSTypeMap typeMap, string nameSpace )
		{
			_soapParser = new WSSoapParser();
			_soapParser.SetTypeMap( typeMap );
			_soapParser.SetNameSpace( nameSpace );
			_status = WSStatus.STATUS_ERROR;
			_mgr = mgr;
			_errorMsg = null;
			_requestID = null;
			_qaMessage = null;
			_queueName = null;
			_responseMessageName = null;
			_responseMessageNamespace = null;
			_completeSoapResponse = null;
			_xmlResponse = null;
			_responseMessageFragmentSoap = null;
		}

		/**
		 * Assign a logger to this response (useful when the web service method returns a WSResult).
		 * @param wsLogger A web service logger.
		 */
		public void SetLogger( WSLogger wsLogger )
		{
			_wsLogger = wsLogger;
			_soapParser.SetLogger( wsLogger );
		}

		/**
		 * Set the status of the WSResult.
		 * @param status The status of the result.
		 */
		internal void SetStatus( WSStatus status )
		{
			_status = status;
		}

		/**
		 * Returns the current status of the web service response.
		 * <p>The method browses the QAnywhere message store for the response message
		 * to determine the status of the request.
		 * @return The status of the web service response.
		 */
		public WSStatus GetStatus()
		{
			// The status is ready, no need to invoke the QAnywhere API
			if ( _status == WSStatus.STATUS_RESULT_AVAILABLE || _status == WSStatus.STATUS_SUCCESS )
			{
				return _status;
			}
			
			// First check we have all the data we need to query the queue
			if ( _queueName == null )
			{
				_errorMsg = "No queue name set";
				_status = WSStatus.STATUS_ERROR;
				return _status;
			}
			if ( _requestID == null )
			{
				_errorMsg = "No request ID set";
				_status = WSStatus.STATUS_ERROR;
				return _status;
			}


			// The address corresponds to the incoming queue of the calling device
			string queueAddress =	_mgr.GetStringStoreProperty( "ias_StoreID" ) + "\\" + _queueName;
		
			// Each value is wrapped in single quotes with embedded quotes doubled, so a request ID
			// or store ID containing an apostrophe cannot end the literal early and change the
			// selector. The last clause keeps only messages whose status is below the final state,
			// so replies already consumed are not reported as ready.
			string selector = WSProperty.REQUEST_ID + " = '" + EscapeSelectorValue( _requestID ) + "' AND " + 
				"ias_address" + " = '" + EscapeSelectorValue( queueAddress ) + "' AND " + 
				"ias_status" + " < " + "ias_FinalState";

			// Query the queue
			IEnumerator result = _mgr.BrowseMessagesBySelector( selector );
			// BrowseMessagesBySelector only looks at the store and removes nothing, so only the
			// first match is examined and the status is not changed when nothing matches.
			bool notDone = result.MoveNext();
			if ( notDone )
			{
				QAMessage qaMessage = (QAMessage) result.Current;
				
				// Set the status from the ias_Status property...
				if ( qaMessage.PropertyExists( "ias_Status" )
					&& qaMessage.GetIntProperty( "ias_Status" ) < 20 )
				{
					SetStatus( WSStatus.STATUS_RESULT_AVAILABLE );
				}
			}
			return _status;
		}

		/**
		 * Escapes a value that is placed inside a quoted selector literal.
		 * @param value The value to escape.
		 * @return The escaped value.
		 */
		private static string EscapeSelectorValue( string value )
		{
			// Doubling a single quote is how a quote is written inside a quoted selector literal;
			// for example O'Brien becomes O''Brien. A null value stays null, and the concatenation
			// then yields an empty literal.
			return value == null ? null : value.Replace( "'", "''" );
		}

		/**
		 * Aknowledges the receipt of this response.
		 * <p>This method will mark the incoming web service response message as being read.
		 * @throws WSException If there is a connection exception talking to the message store queue
		 * or if the method is called on a response that is not available yet.
		 */
		public void Acknowledge()
		{
			// GetMessage sets _status through SetQAMessage, so the status check that follows only
			// passes when the message was fetched and parsed without an exception.
			if ( _qaMessage == null )
			{
				// Get the message; this will also throw up a WSException
				// if the message is still not available
				GetMessage();
			}
			if ( _status != WSStatus.STATUS_RESULT_AVAILABLE )
			{
				throw new WSException( "Cannot acknowledge a message that is not available" );
			}
			// In any other acknowledgement mode the call returns without acknowledging, and the
			// status stays at STATUS_RESULT_AVAILABLE rather than STATUS_SUCCESS. The cast assumes
			// that an explicit-acknowledgement manager is a QAManager.
			if ( _mgr.Mode == AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT )
			{
				( (QAManager) _mgr ).Acknowledge( _qaMessage );
				SetStatus( WSStatus.STATUS_SUCCESS );
			}
		}

		/**
		 * Retrieve the message from the message store underlying caching
		 * queue.
		 */
		private void GetMessage()
		{
			// This caches the first message fetched. Every typed getter calls this method, so
			// after the first fetch they all read the same parsed reply without touching the queue
			// again.
			if ( _qaMessage != null )
			{
				return;
			}
			
			QAMessage msg = null;
			// Unlike the selector in GetStatus, this one filters only on the request ID, because
			// the queue name is passed to the call separately.
			string selector = WSProperty.REQUEST_ID + " = '" + EscapeSelectorValue( _requestID ) + "'";
			// The NoWait call returns null instead of blocking when no reply has arrived yet. That
			// null becomes the "currently unavailable" exception.
			msg = _mgr.GetMessageBySelectorNoWait( _queueName, selector );
			if ( msg == null )
				throw new WSException( "The message is currently unavailable" );
			// The cast assumes replies are always sent as binary messages; any other message type
			// causes an InvalidCastException here.
			SetQAMessage( (QABinaryMessage) msg );
		}

        /**
         * Set the error message sent by the web service method in case of an error.
         * @param errorMsg
         */
		internal void SetErrorMessage( string errorMsg )
		{
			_errorMsg = errorMsg;
		}

		/**
		 * Retrieve the possible error message resulting in a failed web service request.
		 * @return An error message or null if there is no message.
		 */
		public string GetErrorMessage()
		{
			return _errorMsg;
		}

		/**
		 * Set the unique request ID.
		 * <p>This is assigned when the web service method is invoked.
		 * @param requestID The unique ID for a web service request.
		 */
		internal void SetRequestID( string requestID )
		{
			_requestID = requestID;
		}

		/**
		 * Returns the unique web service request ID for the queried web service method.
		 * @return The unique identifier for a web service request.
		 */
		public string GetRequestID()
		{
			return _requestID;
		}

		/**
		 * Reads the binary message and returns a String.
		 * @param msg
		 * @return The message string.
		 */
		private string ReadMessageText( QABinaryMessage msg )
		{
			StringBuilder buffer = new StringBuilder();
			int charsRead;
			string txt = null;
			int read = 10240;
			byte[] readBuf = new byte[read];

			// Get the UTF encoding
			System.Text.UTF8Encoding utf = new System.Text.UTF8Encoding();
			System.Text.Decoder decoder = utf.GetDecoder();
			char[] charBuf = new char[utf.GetMaxCharCount( read )];

			// We read binary from the messages since we know that it's an SOAP message...
			while ( true )
			{
				// A negative count marks the end of the message body. A full 10240-byte buffer is
				// appended and the loop simply goes round again.
				charsRead = msg.ReadBinary( readBuf, read );
				if ( charsRead < 0 )
				{
					// Break from the loop, no more bytes to read
					break;
				}
				// The decoder keeps state between chunks, so a multibyte UTF-8 character that is
				// split across two 10240-byte reads is decoded as one character.
				int charCount = decoder.GetChars( readBuf, 0, charsRead, charBuf, 0 );
				buffer.Append( charBuf, 0, charCount );
			}
			txt = buffer.ToString();

			return txt;
		}

        /**
         * Initialize this web service response object with a QAMessage
         * containing a Soap document.
         * @param msg The SOAP message.
         * @throws WSException Thrown if the status code indicates a failure, or if the message cannot be parsed.
         */
		internal void SetQAMessage( QABinaryMessage msg )
		{
			// The message is stored before any checks run, so a reply that later throws below
			// still counts as fetched. GetMessage will not fetch it again, and its status stays
			// unchanged.
			_qaMessage = msg;
			_responseMessageName = _qaMessage.GetStringProperty( WSProperty.RESPONSE_MESSAGE_NAME );
			_responseMessageNamespace = _qaMessage.GetStringProperty( WSProperty.RESPONSE_MESSAGE_NAMESPACE );
			// The request ID read from the message replaces whatever ID was set when the request
			// was made.
			_requestID = _qaMessage.GetStringProperty( WSProperty.REQUEST_ID );
			
			_wsLogger.Log ( 4, "WSResult.SetQAMessage() received requestID: ", _requestID );
			
			// The name is needed to locate the result element in the SOAP body and to prefix keys
			// in GetValue and GetArrayValue, so a reply without it is rejected.
			if ( _responseMessageName == null )
			{
				throw new WSException( "Malformed QAMessage - missing RESPONSE_MESSAGE_NAME" );
			}

			_httpStatusCode = _qaMessage.GetIntProperty( WSProperty.STATUS_CODE );
			_wsLogger.Log ( 4, "WSResult.setQAMessage() http status code: ", _httpStatusCode );
			// The HTTP error text is captured here, before the body is parsed, so that both the
			// fault branch and the HTTP error branch can include it.
			if ( _httpStatusCode != WSException.WS_STATUS_HTTP_OK )
			{
				_httpErrorMessage = _qaMessage.GetStringProperty( WSProperty.STATUS_MESSAGE );
			}

			// Fetch the bytes and convert to Text
			_completeSoapResponse = ReadMessageText( msg );

			// Create an SOAP DOM document from the textual representation of the SOAP document
			XmlDocument doc = new XmlDocument();
			// A null resolver stops LoadXml from fetching any external DTDs or entities named in
			// the reply.
			doc.XmlResolver = null;
			doc.LoadXml( _completeSoapResponse );
			_xmlResponse = doc.DocumentElement;

			_wsLogger.Log( 5, "WSResult.setQAMessage() RAW SOAP RESPONSE: \n", _completeSoapResponse );				
			
			// If we get a SOAP fault from the underlying web service, we create an exception
			XmlNode soapFaultNode = null;

			// The fault is looked for under the SOAP 1.1 envelope namespace only. If the Body
			// element is missing, the first indexer returns null and the chained indexer throws a
			// NullReferenceException.
			if ( _xmlResponse != null )
				soapFaultNode = 
					_xmlResponse["Body", "http://schemas.xmlsoap.org/soap/envelope/" ]
						["Fault", "http://schemas.xmlsoap.org/soap/envelope/" ];

			// Faults are checked before the HTTP status, because a SOAP fault usually arrives
			// together with a non-OK status code. This way the caller gets a WSFaultException
			// carrying the fault XML instead of a plain HTTP error.
			if ( soapFaultNode != null )
			{
				_wsLogger.Log( 5, "WSResult.setQAMessage() Soap fault: ", soapFaultNode );

				// The HTTP message is added in front of the fault XML only when both a non-OK
				// status and a message are present.
				if ( _httpStatusCode != WSException.WS_STATUS_HTTP_OK && _httpErrorMessage != null)
					
					throw new WSFaultException( _httpErrorMessage + "\n" + soapFaultNode.OuterXml );

				throw new WSFaultException( soapFaultNode.OuterXml );
			}

			// If the server has signaled a communication error to the QAnywhere application we throw
			// an exception
			if ( _httpStatusCode != WSException.WS_STATUS_HTTP_OK )
			{
				if ( _httpErrorMessage == null )
					throw new WSException( "HTTP error occured - no error message available", _httpStatusCode );
				
				throw new WSException( _httpErrorMessage, _httpStatusCode );
			}

			_wsLogger.Log( 6, "WSResult.SetQAMessage() responseMessageName: ", _responseMessageName );
			_wsLogger.Log ( 6, "WSResult.SetQAMessage() responseMessageNamespace: ", _responseMessageNamespace );
			_wsLogger.Log( 6, "WSResult.SetQAMessage() xml: ", _xmlResponse );
			
			// Get the first body element which is in the SOAP body, since we have verified that the SOAP Body
			// element does not contain a SOAP fault
			_responseMessageFragmentSoap = _xmlResponse["Body", "http://schemas.xmlsoap.org/soap/envelope/" ]
				[ _responseMessageName, _responseMessageNamespace ];

			_wsLogger.Log( 5, "WSResult.setQAMessage() _responseMessageFragment: \n", _responseMessageFragmentSoap );

			_soapParser.Init( _responseMessageFragmentSoap );
			// Everything worked, set the status of the message to available...
			SetStatus( WSStatus.STATUS_RESULT_AVAILABLE );
		}

		/**
		 * The queue name where the response message will be delivered to.
		 * @param queue The queue name.
		 */
		internal void SetQueueName( string queue )
		{
			_queueName = queue;
		}

		//------------- XML tag escape protocol WSResult API -------------

		/**
		 * Returns the value stored for a given mapped element. 
		 * @param childName The name of the mapped element.
		 * @return The value of the mapped element.
		 */
		public object GetValue( string childName )
		{
			GetMessage();
			// Only GetValue and GetArrayValue prefix the key with "<response name>:". The typed
			// getters pass the name through unchanged, so the two groups take differently formed
			// names.
			return _soapParser.GetValue( _responseMessageName + ":" + childName );
		}

		/**
		 * Returns the WSSerializable value stored for a given mapped element. 
		 * @param parentName The name of the mapped element.
		 * @return The WSSerializable array value of the mapped element, or null if the value
		 * is not set.
		 */
		public WSSerializable[] GetArrayValue( string parentName )
		{
			GetMessage();
			return _soapParser.GetArrayValue( _responseMessageName + ":" + parentName );
		}

		/**
		 * Returns the sbyte that the corresponds to the element of the given name. 
		 * <p>If the value is not set, returns the default sbyte value (0).
		 * @param childName The name of the element.
		 * @return The sbyte value of the element.
		 */
		public sbyte GetSByteValue( string childName )
		{
			GetMessage();
			// Every typed getter first calls GetMessage. It throws WSException when the reply is
			// not yet in the queue, or when it carries a fault or an HTTP error.
			return _soapParser.GetSByteValue( childName );
		}

		/**
		 * Returns the byte that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default byte value (0).
		 * @param childName The name of the element.
		 * @return The byte value of the element.
		 */
		public byte GetByteValue( string childName )
		{
			GetMessage();
			return _soapParser.GetByteValue( childName );
		}

		/**
		 * Returns the Nullable sbyte that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<sbyte>( null).
		 * @param childName The name of the element.
		 * @return The Nullable sbyte value of the element.
		 */
		public NullableSByte GetNullableSByteValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableSByteValue( childName );
		}

		/**
		 * Returns the short that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default short value (0).
		 * @param childName The name of the element.
		 * @return The short value of the element.
		 */
		public short GetShortValue( string childName )
		{
			GetMessage();
			return _soapParser.GetShortValue( childName );
		}

		/**
		 * Returns the Nullable short that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<short>( null).
		 * @param childName The name of the element.
		 * @return The Nullable short value of the element.
		 */
		public NullableShort GetNullableShortValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableShortValue( childName );
		}

		/**
		 * Returns the ushort that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default ushort (0).
		 * @param childName The name of the element.
		 * @return The ushort value of the element.
		 */
		public ushort GetUShortValue( string childName )
		{
			GetMessage();
			return _soapParser.GetUShortValue( childName );
		}

		/**
		 * Returns the int that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default int value (0).
		 * @param childName The name of the element.
		 * @return The int value of the element.
		 */
		public int GetIntValue( string childName )
		{
			GetMessage();
			return _soapParser.GetIntValue( childName );
		}

		/**
		 * Returns the Nullable int that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<int>( null).
		 * @param childName The name of the element.
		 * @return The Nullable int value of the element.
		 */
		public NullableInt GetNullableIntValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableIntValue( childName );
		}

		/**
		 * Returns the uint that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default uint (0).
		 * @param childName The name of the element.
		 * @return The uint value of the element.
		 */
		public uint GetUIntValue( string childName )
		{
			GetMessage();
			return _soapParser.GetUIntValue( childName );
		}

		/**
		 * Returns the long that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default long value (0).
		 * @param childName The name of the element.
		 * @return The long value of the element.
		 */
		public long GetLongValue( string childName )
		{
			GetMessage();
			return _soapParser.GetLongValue( childName );
		}

		/**
		 * Returns the Nullable long that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<long>( null).
		 * @param childName The name of the element.
		 * @return The Nullable long value of the element.
		 */
		public NullableLong GetNullableLongValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableLongValue( childName );
		}

		/**
		 * Returns the ulong that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default ulong (0).
		 * @param childName The name of the element.
		 * @return The ulong value of the element.
		 */
		public ulong GetULongValue( string childName )
		{
			GetMessage();
			return _soapParser.GetULongValue( childName );
		}

		/**
		 * Returns the char that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default char value.
		 * @param childName The name of the element.
		 * @return The char value of the element.
		 */
		public char GetCharValue( string childName )
		{
			GetMessage();
			return _soapParser.GetCharValue( childName );
		}

		/**
		 * Returns the float value of the elament of the given name.
		 * <p>If the value is not set, returns the default float value (0.0f).
		 * @param childName The name of the element.
		 * @return The float value of this element.
		 */
		public float GetFloatValue( string childName )
		{
			GetMessage();
			return _soapParser.GetFloatValue( childName );
		}

		/**
		 * Returns the Nullable float that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<float>( null).
		 * @param childName The name of the element.
		 * @return The Nullable float value of the element.
		 */
		public NullableFloat GetNullableFloatValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableFloatValue( childName );
		}

		/**
		 * Returns the double value of the element of the given name.
		 * <p>If the value is not set, returns the default double value (0.0).
		 * @param childName The name of the element.
		 * @return The double value of this element.
		 */
		public double GetDoubleValue( string childName )
		{
			GetMessage();
			return _soapParser.GetDoubleValue( childName );
		}

		/**
		 * Returns the Nullable double that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<double>( null).
		 * @param childName The name of the element.
		 * @return The Nullable double value of the element.
		 */
		public NullableDouble GetNullableDoubleValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableDoubleValue( childName );
		}

		/**
		 * Returns the bool that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default bool value.
		 * @param childName The name of the element.
		 * @return The bool value of the element.
		 */
		public bool GetBoolValue( string childName )
		{
			GetMessage();
			return _soapParser.GetBoolValue( childName );
		}

		/**
		 * Returns the Nullable bool that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<bool>( null).
		 * @param childName The name of the element.
		 * @return The Nullable bool value of the element.
		 */
		public NullableBool GetNullableBoolValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableBoolValue( childName );
		}

		/**
		 * Returns the String that corresponds to the element of the given name.
		 * <p>If the value is not set, returns null.
		 * @param childName The name of the element.
		 * @return The string value of the element.
		 */
		public string GetStringValue( string childName )
		{
			GetMessage();
			return _soapParser.GetStringValue( childName );
		}

		/**
		 * Returns the decimal value that corresponds to the element of the given name.
		 * <p>If the value is not set, returns the default decimal value.
		 * @param childName The name of the element.
		 * @return The decimal value of the element.
		 */
		public decimal GetDecimalValue( string childName )
		{
			GetMessage();
			return _soapParser.GetDecimalValue( childName );
		}

		/**
		 * Returns the Nullable decimal that corresponds to the element of the given name.
		 * <p>If the value is not set, returns Nullable<decimal>( null).
		 * @param childName The name of the element.
		 * @return The Nullable decimal value of the element.
		 */
		public NullableDecimal GetNullableDecimalValue( string childName )
		{
			GetMessage();
			return _soapParser.GetNullableDecimalValue( childName );
		}

		/**
		 * Returns the object that corresponds to the element of the given name.
		 * <p>If the value is not set, returns null.
		 * @param childName The name of the element.
		 * @return The mapped object.
		 */
		public object GetObjectValue( string childName )
		{
			GetMessage();
			return _soapParser.GetObjectValue( childName );
		}

		/**
		 * Mirrors the GetBoolValue() API.
		 */
		public bool GetBooleanValue( string childName )
		{
			// The aliases below delegate to the matching getter, so they share its message fetch
			// and its default value when the element is not set.
			return GetBoolValue( childName );
		}

		/**
		 * Mirrors the GetShortValue() API.
		 */
		public short GetInt16Value( string childName )
		{
			return GetShortValue( childName );
		}

		/**
		 * Mirrors the GetIntValue() API.
		 */
		public int GetInt32Value( string childName )
		{
			return GetIntValue( childName );
		}

		/**
		 * Mirrors the GetLongValue API.
		 */
		public long GetInt64Value( string childName )
		{
			return GetLongValue( childName );
		}

		/**
		 * Mirrors the GetFloatValue API.
		 */
		public float GetSingleValue( string childName )
		{
			return GetFloatValue( childName );
		}
	
		/**
		 * Returns the array of sbyte values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of sbyte values.
		 */
		public sbyte[] GetSByteArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetSByteArrayValue( elementName );
		}

		/**
		 * Returns the array of byte values for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of byte values.
		 */
		public byte[] GetByteArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetByteArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable sbytes for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable sbytes.
		 */
		public NullableSByte[] GetNullableSByteArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableSByteArrayValue( elementName );
		}

		/**
		 * Returns the array of short values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of shorts.
		 */
		public short[] GetShortArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetShortArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable shorts for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable shorts.
		 */
		public NullableShort[] GetNullableShortArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableShortArrayValue( elementName );
		}

		/**
		 * Returns the array of unsigned short values for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of unsigned shorts.
		 */
		public ushort[] GetUShortArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetUShortArrayValue( elementName );
		}

		/**
		 * Returns the array of int values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of ints.
		 */
		public int[] GetIntArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetIntArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable ints for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable ints.
		 */
		public NullableInt[] GetNullableIntArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableIntArrayValue( elementName );
		}

		/**
		 * Returns the array of unsigned int values for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of unsigned ints.
		 */
		public uint[] GetUIntArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetUIntArrayValue( elementName );
		}

		/**
		 * Returns the array of long values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of longs.
		 */
		public long[] GetLongArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetLongArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable longs for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable longs.
		 */
		public NullableLong[] GetNullableLongArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableLongArrayValue( elementName );
		}

		/**
		 * Returns the array of unsigned long values for a given array element or null if the
		 * value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of unsigned longs.
		 */
		public ulong[] GetULongArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetULongArrayValue( elementName );
		}

		/**
		 * Returns the array of char values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of chars.
		 */
		public char[] GetCharArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetCharArrayValue( elementName );
		}

		/**
		 * Returns the array of float values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of floats.
		 */
		public float[] GetFloatArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetFloatArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable floats for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable floats.
		 */
		public NullableFloat[] GetNullableFloatArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableFloatArrayValue( elementName );
		}

		/**
		 * Returns the array of double values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of doubles.
		 */
		public double[] GetDoubleArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetDoubleArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable doubles for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable doubles.
		 */
		public NullableDouble[] GetNullableDoubleArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableDoubleArrayValue( elementName );
		}

		/**
		 * Returns the array of bool values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of bools.
		 */
		public bool[] GetBoolArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetBoolArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable bools for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable bools.
		 */
		public NullableBool[] GetNullableBoolArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableBoolArrayValue( elementName );
		}

		/**
		 * Returns the array of decimal values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of decimals.
		 */
		public decimal[] GetDecimalArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetDecimalArrayValue( elementName );
		}

		/**
		 * Returns the array of Nullable decimals for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of Nullable decimals.
		 */
		public NullableDecimal[] GetNullableDecimalArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetNullableDecimalArrayValue( elementName );
		}

		/**
		 * Returns the array of string values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of strings.
		 */
		public string[] GetStringArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetStringArrayValue( elementName );
		}

		/**
		 * Returns the array of object values for a given array element.
		 * <p>If the value is not set, returns null.
		 * @param elementName The name of the array element.
		 * @return The array of objects.
		 */
		public object[] GetObjectArrayValue( string elementName )
		{
			GetMessage();
			return _soapParser.GetObjectArrayValue( elementName );
		}

		/**
		 * Returns the array of shorts for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of shorts.
		 */
		public short[] GetInt16ArrayValue( string elementName )
		{
			return GetShortArrayValue( elementName );
		}

		/**
		 * Returns the array of ints for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of ints.
		 */
		public int[] GetInt32ArrayValue( string elementName )
		{
			return GetIntArrayValue( elementName );
		}

		/**
		 * Returns the array of longs for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of longs.
		 */
		public long[] GetInt64ArrayValue( string elementName )
		{
			return GetLongArrayValue( elementName );
		}

		/**
		 * Returns the array of floats for a given array element or null if the value is not set.
		 * @param elementName The name of the array element.
		 * @return The array of floats.
		 */
		public float[] GetSingleArrayValue( string elementName )
		{
			return GetFloatArrayValue( elementName );
		}

		/**
		 * Returns the array of bool values for a given array element or null if the
		 * value is not set. 
		 * @param elementName The name of the array element.
		 * @return The array of bools.
		 */
		public bool[] GetBooleanArrayValue( string elementName )
		{
			return GetBoolArrayValue( elementName );
		}
	}
}
