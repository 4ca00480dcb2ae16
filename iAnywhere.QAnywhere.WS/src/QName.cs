/*
 * Strips the namespace prefix from a qualified XML name: "xsd:string" gives "string", and a name
 * with no colon comes back unchanged.
 */
using System;
namespace iAnywhere.QAnywhere.WS
{
	public class QName
	{
		public static System.String GetLocalName(System.String fullName)
		{
			int index = 0;
			index = fullName.IndexOf(":");
			if (index < 0)
				return fullName;
			return fullName.Substring(index + 1);
		}
		
		public static System.String GetPrefixName(System.String fullName)
		{
			return null;
		}
		
		public QName()
		{
		}
	}
}
