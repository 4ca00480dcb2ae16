using System;
using System.Collections;
using System.Xml;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This class parses a soap fragment containing an array and returns the ArrayList.
	/// </summary>
	public class WSParserArray
	{
		/// <summary>
		/// Must be set before either Get method is called; both call Equals on it with no null
		/// check.
		/// </summary>
		private string parentName;
		private ArrayList arrayList;
		private WSLogger _wsLogger;

		/// <summary>
		/// Constructor
		/// </summary>
		public WSParserArray(WSLogger wsLogger) 
		{
			parentName = null;

			arrayList = null;
			_wsLogger = wsLogger;
		}

		/// <summary>
		/// Set the name of the xml element that holds the array
		/// </summary>
		public void SetParentName(string parentName)
		{
			this.parentName = parentName;
		}

		/// <summary>
		/// Creates an array of XML fragments corresponding to complex array
		/// instances.
		/// 
		/// All of the XML fragments returned will correspond to the root element
		/// of complex array instances. That is, each XML  fragment can be parsed
		/// by code targeting complex types because each will be rooted at the 
		/// complex type 
		/// </summary>
		public ArrayList GetComplexArray(string soapFragment)
		{
			// Parsing as an Element fragment lets the reply hold several top-level nodes without a
			// single document root.
			XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// With namespaces off, Name keeps any prefix, so matches below test both the full name
			// and its local name.
			reader.Namespaces = false;

			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserArray.GetComplexArray called: " + soapFragment,6);
			reader.Read();
			string name = reader.Name;
			// Returns null when the first node is not an element, but an empty list when the root
			// is not the parent; callers must handle both.
			if (reader.NodeType != XmlNodeType.Element)
			{
				_wsLogger.Log("WSParserArray.GetComplexArray node type not an element",6);
				return null;
			}
			
			arrayList = new ArrayList();

			if (parentName.Equals(name) || parentName.Equals(QName.GetLocalName(name)))
			{
				_wsLogger.Log("WSParserArray.GetComplexArray found element: " + name,6);
				// ReadOuterXml already moves to the node after the item, so the loop reads only
				// when no element was consumed; an extra Read would skip the next sibling.
				if (reader.Read())
				{
					for (;;) 
					{
						// The first end element seen is the parent's own closing tag, because
						// every child element is consumed whole.
						if (reader.NodeType == XmlNodeType.EndElement) {
							break;
						}

						if (reader.NodeType == XmlNodeType.Element)
						{
							_wsLogger.Log("WSParserArray.GetComplexArray adding element: " + reader.Name,6);
							arrayList.Add(reader.ReadOuterXml());
						}
						else if (!reader.Read())
						{
							break;
						}
					}
				}
			}

			_wsLogger.Log("WSParserArray.GetComplexArray done, length: " + arrayList.Count,6);
			reader.Close();

			return arrayList;
		}

		/// <summary>
		/// Creates an array of strings corresponding to the instance data.
		/// This is used for base arrays such as string[] and int[]
		/// </summary>
		public ArrayList GetBaseArray(string soapFragment)
		{
			XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.Namespaces = false;

			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserArray.GetBaseArray called: " + soapFragment,6);
			reader.Read();
			string name = reader.Name;
			if (reader.NodeType != XmlNodeType.Element)
			{
				_wsLogger.Log("WSParserArray.GetBaseArray node type not an element",6);
				return null;
			}
			
			arrayList = new ArrayList();

			if (parentName.Equals(name) || parentName.Equals(QName.GetLocalName(name)))
			{
				_wsLogger.Log("WSParserArray.GetBaseArray found element: " + name,6);

				// ReadString leaves the reader on the item's end tag, so Read here steps over it;
				// an item like <a>1</a><b>2</b> yields "1" and "2".
				while (reader.Read())
				{
					// Only reached at the parent's end tag or at an empty parent, since item end
					// tags are stepped over by Read.
					if (reader.NodeType == XmlNodeType.EndElement) {
						break;
					}

					if (reader.NodeType == XmlNodeType.Element)
					{
						_wsLogger.Log("WSParserArray.GetBaseArray adding inner  for element: " + reader.Name,6);
						// Only text is kept; an item with child elements gives whatever text
						// ReadString returns before its first child.
						arrayList.Add(reader.ReadString());
					}
				}
			}

			_wsLogger.Log("WSParserArray.GetBaseArray done, length: " + arrayList.Count,6);
			reader.Close();

			return arrayList;
		}
	}
}
