/*
 * Client-side base for calling a web service through a QAnywhere message manager. A subclass
 * builds the SOAP body with WriteSOAPHeader and WriteSOAPFooter, wraps it with CreateQAMessage,
 * then sends it to the connector address. InvokeWait blocks on the "Sync" reply queue for the
 * reply matching a generated request ID. Invoke instead returns a queued WSResult whose reply
 * arrives on the callback queue watched through SetListener. SetQAManager must run before any of
 * these, and SetProperty only works before the first invocation or GetResult.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSBase
	{
		/// <summary>
		/// Sentinel timeout that makes InvokeWait block with no time limit.
		/// </summary>
		private const int WS_WAIT_FOREVER = -1;
		
		public WSBase(System.String iniFile):this()
		{
			// Runs after the default constructor, so ini values override its defaults; a missing
			// file or a non-numeric LOG_LEVEL throws out of this constructor.
			ParseIniFile(iniFile);
		}
		
		public WSBase()
		{
			_serviceID = "";
			_serviceName = "";
			_typeMap = new WSTypeMap();
			_listenerList = new System.Collections.ArrayList();
			_mgr = null;
			_serviceNamespace = null;
			_connectorAddress = "ianywhere.connector.webservices\\";
			_logLevel = 0;
			_logFile = "";
			_wsLogger = new WSLogger();
			_disableSettingProperties = false;
			_random = new System.Random();
			_requestProps = new System.Collections.Hashtable();
		}
		
		/// <summary>
		/// Only LOG_FILE, LOG_LEVEL and WS_CONNECTOR_ADDRESS are honoured, matched by prefix; lines
		/// without '=' or with nothing after it are skipped. Example: "  LOG_LEVEL = 4 " trims to
		/// prop "LOG_LEVEL" and val "4", setting level 4 on the logger.
		/// </summary>
		private void  ParseIniFile(System.String iniFile)
		{
			System.IO.StreamReader reader = new System.IO.StreamReader(iniFile);
			System.String line;
			while ((line = reader.ReadLine()) != null)
			{
				line = line.Trim();
				if (line.StartsWith("LOG_FILE") || line.StartsWith("LOG_LEVEL") || line.StartsWith("WS_CONNECTOR_ADDRESS"))
				{
					System.String prop;
					System.String val;
					
					int index = line.IndexOf("=");
					if (index >= 0)
					{
						prop = line.Substring(0, (index) - (0)).Trim();
						val = line.Substring(index + 1);
						if (val != null && !val.Equals(""))
						{
							val = val.Trim();
							if (prop.StartsWith("LOG_FILE"))
							{
								_logFile = val;
								_wsLogger.LogFile = _logFile;
							}
							else if (prop.StartsWith("LOG_LEVEL"))
							{
								// Stored as parsed, without the 0 to 6 clamp that SetProperty
								// applies.
								_logLevel = System.Convert.ToInt32(val);
								_wsLogger.LogLevel = _logLevel;
							}
							else if (prop.StartsWith("WS_CONNECTOR_ADDRESS"))
							{
								_connectorAddress = val;
								// Example: "conn" becomes "conn\", the same form as the default
								// address.
								if (!_connectorAddress.EndsWith("\\"))
								{
									_connectorAddress = _connectorAddress + "\\";
								}
							}
						}
					}
				}
			}
			reader.Close();
		}
		
		/// <summary>
		/// Random.Next never returns a negative value but can return 0, so the loop redraws until
		/// the result is positive; the text is its decimal form.
		/// </summary>
		private System.String GenerateRandom(int size)
		{
			System.String random = null;
			int rnd = _random.Next();
			while (rnd <= 0)
			{
				rnd = _random.Next();
			}
			random = System.Convert.ToString(rnd);
			return random;
		}
		
		public void  SetServiceID(System.String serviceID)
		{
			this._serviceID = serviceID;
		}
		
		public System.String GetServiceID()
		{
			return _serviceID;
		}
		
		protected void  SetServiceName(System.String serviceName)
		{
			this._serviceName = serviceName;
		}
		
		public void  SetQAManager(iAnywhere.QAnywhere.Client.QAManagerBase mgr)
		{
			this._mgr = mgr;
		}
		
		/// <summary>
		/// Builds a queued WSResult for an earlier request, bound to the callback queue (service
		/// name plus ID) that Invoke uses; like the invoke methods, it locks SetProperty.
		/// </summary>
		public WSResult GetResult(System.String requestID)
		{
			WSResult result = new WSResult(_mgr, _typeMap, _serviceNamespace);
			_disableSettingProperties = true;
			result.SetLogger(_wsLogger);
			result.SetRequestID(requestID);
			result.SetQueueName(_serviceName + _serviceID);
			result.SetStatus(WSStatus.STATUS_QUEUED);
			return result;
		}
		
		/// <summary>
		/// Registers or clears the listener on the callback queue. With a request ID, only messages
		/// carrying that ID reach it, and quotes are doubled for the selector, e.g. a'b yields
		/// ias_ws_RequestID='a''b'. A null listener removes the listener for the whole queue and
		/// ignores requestID.
		/// </summary>
		public void  SetListener(System.String requestID, WSListener listener)
		{
			
			WSBaseListener baseListener = null;
			System.String queueName = _serviceName + _serviceID;
			if (listener == null)
			{
				_mgr.SetMessageListener(queueName, null);
				return ;
			}
			
			baseListener = new WSBaseListener();
			baseListener.SetWSListener(listener);
			baseListener.Init(_mgr, _typeMap, _serviceNamespace, _wsLogger);
			if (requestID != null)
			{
				System.String selector = WSProperty.REQUEST_ID + "='" + requestID.Replace("'", "''") + "'";
				_mgr.SetMessageListenerBySelector(queueName, selector, new iAnywhere.QAnywhere.Client.MessageListener(baseListener.OnMessage));
			}
			else
			{
				_mgr.SetMessageListener(queueName, new iAnywhere.QAnywhere.Client.MessageListener(baseListener.OnMessage));
			}
		}
		
		public void  SetListener(WSListener listener)
		{
			SetListener(null, listener);
		}
		
		/// <summary>
		/// Writes the SOAP text into the body as UTF-8 bytes and tags the message with the SOAP
		/// action and the expected response element name and namespace.
		/// </summary>
		protected iAnywhere.QAnywhere.Client.QABinaryMessage CreateQAMessage(System.String soapRequest, System.String soapAction, System.String responseMessageName, System.String responseMessageNamespace)
		{
			iAnywhere.QAnywhere.Client.QABinaryMessage msg = CreateQAMessage();
			System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
			byte[] bytes = encoder.GetBytes(soapRequest);
			msg.WriteBinary(bytes, 0, bytes.Length);
			msg.SetStringProperty(WSProperty.SOAP_ACTION, soapAction);
			msg.SetStringProperty(WSProperty.RESPONSE_MESSAGE_NAME, responseMessageName);
			msg.SetStringProperty(WSProperty.RESPONSE_MESSAGE_NAMESPACE, responseMessageNamespace);
			return msg;
		}
		
		/// <summary>
		/// Copies the current request properties onto each new message; Invoke and InvokeWait set
		/// the request-ID and web-service properties afterwards, so those overwrite request
		/// properties of the same name.
		/// </summary>
		protected iAnywhere.QAnywhere.Client.QABinaryMessage CreateQAMessage()
		{
			iAnywhere.QAnywhere.Client.QABinaryMessage msg = _mgr.CreateBinaryMessage();
			System.Collections.IDictionaryEnumerator enu = _requestProps.GetEnumerator();
			while (enu.MoveNext())
			{
				msg.SetProperty((System.String) enu.Key, enu.Value);
			}
			return msg;
		}
		
		/// <summary>
		/// Opens Envelope, Body and the operation element, three elements that WriteSOAPFooter
		/// closes, so the parameters must be written between the two calls.
		/// </summary>
		protected void  WriteSOAPHeader(System.Xml.XmlWriter x, System.String request, System.String url)
		{
			x.WriteStartElement("SOAP-ENV", "Envelope", "http://schemas.xmlsoap.org/soap/envelope/");
			x.WriteAttributeString("xmlns", "xsd", null, "http://www.w3.org/2001/XMLSchema");
			x.WriteAttributeString("xmlns", "xsi", null, "http://www.w3.org/2001/XMLSchema-instance");
			x.WriteStartElement("Body", "http://schemas.xmlsoap.org/soap/envelope/");
			x.WriteStartElement(request, url);
			x.WriteAttributeString("encodingStyle", "http://schemas.xmlsoap.org/soap/envelope/", "http://schemas.xmlsoap.org/soap/encoding/");
		}
		
		/// <summary>
		/// Closes the three elements from WriteSOAPHeader, then flushes and closes x, so the writer
		/// can't be used afterwards.
		/// </summary>
		protected void  WriteSOAPFooter(System.Xml.XmlWriter x, System.String request)
		{
			x.WriteEndElement();
			x.WriteEndElement();
			x.WriteEndElement();
			x.Flush();
			x.Close();
		}
		
		protected WSResult InvokeWait(iAnywhere.QAnywhere.Client.QABinaryMessage msg)
		{
			return InvokeWait(WSBase.WS_WAIT_FOREVER, msg);
		}
		
		/// <summary>
		/// Replies go to "Sync" plus the service name and ID, a different queue from Invoke's
		/// callback queue. The receive selects on a fresh ID such as "REQ1734582", so only this
		/// call's reply is taken. WS_WAIT_FOREVER waits without limit, and any null reply raises
		/// WSException.
		/// </summary>
		protected WSResult InvokeWait(int timeout, iAnywhere.QAnywhere.Client.QABinaryMessage request)
		{
			System.String rqName = "Sync" + _serviceName + _serviceID;
			iAnywhere.QAnywhere.Client.QABinaryMessage response = null;
			WSResult result = new WSResult(_mgr, _typeMap, _serviceNamespace);
			System.String requestID = "REQ" + GenerateRandom(16);
			_disableSettingProperties = true;
			result.SetLogger(_wsLogger);
			request.ReplyToAddress = rqName;
			request.SetStringProperty(WSProperty.REQUEST_ID, requestID);
			request.SetStringProperty(WSProperty.WS_MSG, "true");
			_mgr.PutMessage(_connectorAddress, request);
			
			_wsLogger.Log(3, "WSBase.InvokeWait() requestID: ", requestID);
			_wsLogger.Log(3, "WSBase.InvokeWait() request.MessageID: ", request.MessageID);
			_wsLogger.Log(6, "WSBase.InvokeWait() request: ", request);
			
			System.String selector = WSProperty.REQUEST_ID + "='" + requestID + "'";
			
			if (timeout == WS_WAIT_FOREVER)
			{
				response = (iAnywhere.QAnywhere.Client.QABinaryMessage) _mgr.GetMessageBySelector(rqName, selector);
			}
			else
			{
				response = (iAnywhere.QAnywhere.Client.QABinaryMessage) _mgr.GetMessageBySelectorTimeout(rqName, selector, timeout);
			}
			
			if (null == response)
			{
				throw new WSException("Received null message");
			}
			
			_wsLogger.Log(3, "WSBase.InvokeWait() qaResponse.MessageID: ", response.MessageID);
			
			result.SetQAMessage(response);
			// In explicit-acknowledgement mode the reply is acknowledged after it has been
			// attached to the result.
			if (_mgr.Mode == iAnywhere.QAnywhere.Client.AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT)
				((iAnywhere.QAnywhere.Client.QAManager) _mgr).Acknowledge(response);
			return result;
		}
		
		/// <summary>
		/// Sends without waiting. The reply is addressed to the callback queue, and the returned
		/// result carries the generated request ID and queued status, so the caller can match the
		/// reply, for example by passing that ID to SetListener.
		/// </summary>
		protected WSResult Invoke(iAnywhere.QAnywhere.Client.QABinaryMessage request)
		{
			WSResult result = new WSResult(_mgr, _typeMap, _serviceNamespace);
			System.String requestID = "REQ" + GenerateRandom(16);
			System.String callbackQueueName = _serviceName + _serviceID;
			_disableSettingProperties = true;
			
			result.SetLogger(_wsLogger);
			request.ReplyToAddress = callbackQueueName;
			request.SetStringProperty(WSProperty.REQUEST_ID, requestID);
			request.SetStringProperty(WSProperty.WS_MSG, "true");
			_mgr.PutMessage(_connectorAddress, request);
			
			_wsLogger.Log(3, "WSBase.InvokeWait() requestID: ", requestID);
			_wsLogger.Log(3, "WSBase.InvokeWait() request.MessageID: ", request.MessageID);
			_wsLogger.Log(6, "WSBase.InvokeWait() request: ", request);
			
			result.SetRequestID(requestID);
			result.SetStatus(WSStatus.STATUS_QUEUED);
			result.SetQueueName(callbackQueueName);
			return result;
		}
		
		protected void  RegisterType(System.String key, System.Type val)
		{
			_typeMap.RegisterType(key, val);
		}
		
		/// <summary>
		/// Throws once any invocation or GetResult has run, and for any name other than the three
		/// shown. LOG_LEVEL is clamped to 0 to 6, e.g. "9" becomes 6 and "-2" becomes 0.
		/// </summary>
		public void  SetProperty(System.String property, System.String val)
		{
			if (_disableSettingProperties)
			{
				throw new WSException("Setting properties is not allowed after webservice method invokation");
			}
			if (property.Equals("LOG_FILE"))
			{
				_logFile = val;
				_wsLogger.LogFile = val;
			}
			else if (property.Equals("LOG_LEVEL"))
			{
				try
				{
					_logLevel = System.Convert.ToInt32(val);
				}
				catch (System.Exception e)
				{
					throw new WSException("Error setting property: " + property + " reason: " + e.Message);
				}
				if (_logLevel < 0)
					_logLevel = 0;
				if (_logLevel > 6)
					_logLevel = 6;
				_wsLogger.LogLevel = _logLevel;
			}
			else if (property.Equals("WS_CONNECTOR_ADDRESS"))
			{
				_connectorAddress = val;
				if (!_connectorAddress.EndsWith("\\"))
				{
					_connectorAddress = _connectorAddress + "\\";
				}
			}
			else
			{
				throw new WSException("Invalid property: " + property);
			}
		}
		
		/// <summary>
		/// A null value removes the name and a repeated name replaces the earlier value; unlike
		/// SetProperty, this remains allowed after invocations.
		/// </summary>
		public void  SetRequestProperty(System.String name, System.Object value)
		{
			if (value == null)
			{
				_requestProps.Remove(name);
				return ;
			}
			_requestProps[name] = value;
		}
		
		public void  ClearRequestProperties()
		{
			_requestProps.Clear();
		}
		private WSLogger _wsLogger;
		private iAnywhere.QAnywhere.Client.QAManagerBase _mgr;
		protected System.String _serviceID;
		protected System.String _serviceName;
		private System.Collections.ArrayList _listenerList;
		protected WSTypeMap _typeMap;
		protected System.String _serviceNamespace;
		private System.String _logFile;
		private int _logLevel;
		private System.String _connectorAddress;
		/// <summary>
		/// Set by the first invoke or GetResult and never cleared, so SetProperty stays locked for
		/// the rest of this object's life.
		/// </summary>
		private bool _disableSettingProperties;
		private System.Random _random;
		private System.Collections.Hashtable _requestProps;
	}
}
