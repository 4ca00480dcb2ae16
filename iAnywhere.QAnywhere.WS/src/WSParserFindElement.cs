using System;
using System.Xml;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This class parses a soap fragment looking for one particular element, and
	/// returns that element.
	/// </summary>
	public class WSParserFindElement
	{
		/// <summary>
		/// Both names must be set before FindElement runs, since Equals is called on them directly.
		/// </summary>
		private string childName;
		private string parentName;
		private bool outerXml;
		private WSLogger _wsLogger;

		/// <summary>
		/// Constructor
		/// </summary>
		public WSParserFindElement(WSLogger wsLogger) 
		{
			childName = null;
			parentName = null;
			outerXml = true;
			_wsLogger = wsLogger;
		}

		/// <summary>
		/// This is required.
		/// 
		/// Set the name of child xml element to search for
		/// </summary>
		public void SetChildName(string childName)
		{
			this.childName = childName;
		}

		/// <summary>
		/// This is required.
		/// 
		/// Set the name of the parent xml element that contains the child
		/// element we're looking for
		/// </summary>
		public void SetParentName(string parentName)
		{
			this.parentName = parentName;
		}

		/// <summary>
		/// Normally this is true; it means when we find the child element we
		/// should call ReadOuterXml. Set to false if you want to call 
		/// ReadString.
		/// </summary>
		public void SetOuterXml(bool outerXml)
		{
			this.outerXml = outerXml;
		}

		/// <summary>
		/// Call this to perform the parsing.
		/// </summary>
		public string FindElement(string soapFragment)
		{
            XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			string name;
			string ret = null;
			bool visitingParent = false;

			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserFindElement.FindElement called",6);

			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.Namespaces = false;

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					name = reader.Name;

					// The parent may be any ancestor; once seen, visitingParent stays true, so a
					// matching element after the parent closes is still accepted.
					if (parentName.Equals(name) || parentName.Equals(QName.GetLocalName(name)))
					{
						_wsLogger.Log("WSParserFindElement.FindElement parent found",6);
						visitingParent = true;
					}
					else if (visitingParent)
					{
						if (childName.Equals(name) || childName.Equals(QName.GetLocalName(name)))
						{
							_wsLogger.Log("WSParserFindElement.FindElement found child: " + name,6);
							if (outerXml)
							{
								// ReadOuterXml moves past the child, so the loop must stop here
								// rather than continue.
								ret = reader.ReadOuterXml();
								break;
							}
							else
							{
								// Text only; if the child has no text the result is an empty
								// string, not null.
								ret = reader.ReadString();
								reader.Read();
								break;
							}
						}
					}
				}
			}

			_wsLogger.Log("WSParserFindElement.FindElement done",6);
			reader.Close();

			// Null means no matching child came after the parent.
			return ret;
		}
	}
}
