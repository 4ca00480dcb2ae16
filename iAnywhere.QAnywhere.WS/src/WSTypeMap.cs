using System;
using System.Collections;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This is a collection providing mapping between xsd element names
	/// and System type for implemented web service call classes. This is
	/// necessary because the object model of C# does not provide a support
	/// for XSD-Schemas, which are simulated by WS client.
	/// </summary>
	public class WSTypeMap
	{
		private Hashtable _typeTable;
    
		public WSTypeMap()
		{
			_typeTable = new Hashtable();
		}

		/// <summary>
		/// Registering an existing key again replaces the earlier type.
		/// </summary>
		public void RegisterType(String key, Type value)
		{
			_typeTable[key] = value;
		}
    
		public Type GetType(String key)
		{
			// An unregistered key gives null instead of throwing. Keys are matched exactly, so a
			// prefixed name and its local form are separate entries.
			return (Type)_typeTable[key];
		}
	}
}
