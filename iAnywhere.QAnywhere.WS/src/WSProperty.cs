/*
 * Names of the QAnywhere message properties used for web-service requests and replies. WSBase sets
 * the SOAP action, request ID, response name and namespace and the web-service flag, and selects
 * replies by request ID.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class WSProperty
	{
		public static System.String DATA_SIZE = "PROPERTY_DATA_SIZE";
		
		public static System.String SOAP_ACTION = "ias_ws_SoapAction";
		
		public static System.String SERVICE_URL = "PROPERTY_SERVICE_URL";
		
		public static System.String REQUEST_ID = "ias_ws_RequestID";
		
		public static System.String WS_MSG = "ias_WebService";
		
		public static System.String RESPONSE_MESSAGE_NAME = "ias_ws_ResponseName";
		
		public static System.String RESPONSE_MESSAGE_NAMESPACE = "ias_ws_ResponseNamespace";
		
		public static System.String STATUS_CODE = "ias_ws_StatusCode";
		
		public static System.String STATUS_MESSAGE = "ias_ws_StatusMessage";
	}
}
