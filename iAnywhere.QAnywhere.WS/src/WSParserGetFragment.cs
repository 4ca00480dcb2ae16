using System;
using System.Collections;
using System.Xml;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This class parses a soap fragment looking for one particular element.
	/// It contains two methods GetXmlFragment and GetCollectionFragment.
	/// 
	/// GetXmlFragment looks for the first occurrence of the xml element and returns 
	/// it as a string.
	/// 
	/// GetCollectionFragment buffers an ArrayList of elements, all of which have the 
	/// same name.
	/// </summary>
	public class WSParserGetFragment
	{
		private string childName;
		private bool outerXml;
		private ArrayList arrayList;
		private WSLogger _wsLogger;

		/// <summary>
		/// Constructor
		/// </summary>
		public WSParserGetFragment(WSLogger wsLogger) 
		{
			childName = null;
			outerXml = true;
			arrayList = null;
			_wsLogger = wsLogger;
		}

		/// <summary>
		/// Set the name of the xml element we are searching for
		/// </summary>
		public void SetChildName(string childName)
		{
			// Must be set before either Get method; a null name throws on the first element.
			this.childName = childName;
		}
		
		/// <summary>
		/// Normally this is true; it means when we find the element we should call
		/// ReadOuterXml. Set to false if you want to call ReadString.
		/// </summary>
		public void SetOuterXml(bool outerXml)
		{
			this.outerXml = outerXml;
		}

		/// <summary>
		/// Returns the OUTER xml of the first instance of an element that matches the 
		/// value of childName (or its text content when outerXml is false).
		/// 
		/// For example, suppose childName is foo and the XML is as follows:
		/// 
		/// <G>
		///   <F>
		///     <foo>
		///       <bar></bar>
		///     </foo>
		///     <foo></foo>
		///   </F>
		/// </G>
		/// 
		/// GetXmlFragment will return the XML fragment:
		/// 
		/// <foo>
		///   <bar></bar>
		/// </foo>
		/// 
		/// </summary>
		public string GetXmlFragment(string soapFragment)
		{
			// Matches the first element with this name at any depth; no parent is checked.
			XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			string name;
			string ret = null;

			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.Namespaces = false;
			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserGetFragment.GetXmlFragment called",6);

			while (reader.Read())
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					name = reader.Name;
					// Names are compared with and without prefix, so a:foo and foo both match
					// childName foo.
					if (childName.Equals(name) || childName.Equals(QName.GetLocalName(name)))
					{
						_wsLogger.Log("WSParserGetFragment.GetXmlFragment found child: " + name,6);
						if (outerXml)
						{
							ret = reader.ReadOuterXml();
							break;
						}
						else
						{
							// The Read after ReadString steps past the end tag before leaving; the
							// reader is closed right after, so only the string matters.
							ret = reader.ReadString();
							reader.Read();
							break;
						}
					}
				}
			}
			
			_wsLogger.Log("WSParserGetFragment.GetXmlFragment done",6);
			reader.Close();

			return ret;
		}

		/// <summary>
		/// Returns an array of all of the instances whose element name matches childName. 
		/// All xml returned is the OUTER xml of each instance found. 
		/// 
		/// For example, suppose childName is foo and the XML is as follows:
		/// 
		/// <G>
		///   <foo>
		///     <bar></bar>
		///   </foo>
		///   <foo></foo>
		/// </G>
		/// 
		/// GetCollectionFragment will return an ArrayList with 2 entries:
		/// 
		/// <foo>
		///   <bar></bar>
		/// </foo>
		/// 
		/// <foo></foo>
		/// 
		/// This method is typically used to look for instances of the array elements.
		/// 
		/// </summary>
		public ArrayList GetCollectionFragment(string soapFragment)
		{
			XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			reader.WhitespaceHandling = WhitespaceHandling.None;
			reader.Namespaces = false;
			
			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserGetFragment.GetCollectionFragment called",6);
			// A fresh list on each call; the list from an earlier call is not cleared.
			arrayList = new ArrayList();

			// EOF, not Read's result, drives the loop because ReadOuterXml already advances, and a
			// second Read would skip the following sibling.
			reader.Read();
			while (!reader.EOF) 
			{
				if (reader.NodeType == XmlNodeType.Element)
				{
					string name = reader.Name;
					if (childName.Equals(name) || childName.Equals(QName.GetLocalName(name))) 
					{
						string contents;
						if (outerXml)
						{
							// ReadOuterXml lands on the next node, so continue skips the Read at
							// the bottom of the loop.
							contents = reader.ReadOuterXml();
						}
						else
						{
							// ReadString stops at the end tag; Read steps past it so the next
							// sibling is examined.
							contents = reader.ReadString();
							reader.Read();
						}

						_wsLogger.Log("WSParserGetFragment.GetCollectionFragment adding element: " + contents,6);
						arrayList.Add(contents);
						continue;
					}
					else
					{
						// Once some array items have been collected, an element with
						// another name ends the sequence. This way we just return
						// rather than parsing the entire outer element.
						if (arrayList.Count > 0)
						{
							break;
						}
					}
				}

				// Only nodes not consumed above are read past here, including end tags and
				// non-matching elements before the first item.
				if (!reader.Read())
				{
					break;
				}
			}

			_wsLogger.Log("WSParserGetFragment.GetCollectionFragment done",6);
			reader.Close();

			return arrayList;
		}
	}
}
