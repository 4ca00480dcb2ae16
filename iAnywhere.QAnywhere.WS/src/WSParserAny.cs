/*
 * Extracts the outer XML of a run of child elements from a parent element in a SOAP fragment,
 * skipping named children that sit around that run. The setters fill shared fields that
 * GetAnyFragment reads, so SetParentName and SetExcludeList must be called first, because both
 * values are dereferenced with no null check. Excluded children met before buffering are counted.
 * That count, together with expectedAnySequence, picks the non-excluded child where buffering
 * starts. Buffering stops at the next excluded child or at the parent's end tag.
 */
using System;
using System.Xml;
using System.Collections;
using System.Text;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This class parses a soap fragment looking for 'any'.
	/// </summary>
	public class WSParserAny
	{
		private string parentName;
		private ArrayList excludeList;
		/// <summary>
		/// Number of excluded children skipped so far before buffering started. It is reset to zero
		/// each time the parent is found.
		/// </summary>
		private int excludeElementSequence;
		/// <summary>
		/// Buffering starts at a non-excluded child only when excludeElementSequence+1 equals this
		/// value. For example, with excludes {a,b}, value 3 and children a,x,b,y: a makes the count
		/// 1, x is skipped (2≠3), b makes it 2, and y (3) is buffered.
		/// </summary>
		private int expectedAnySequence;
		/// <summary>
		/// Once true, each following child element is appended until an excluded element appears.
		/// </summary>
		private bool startBuffering;
		private WSLogger _wsLogger;

		/// <summary>
		/// Constructor
		/// </summary>
		public WSParserAny(WSLogger wsLogger) 
		{
			parentName = null;
			_wsLogger = wsLogger;
		}

		/// <summary>
		/// Sets the name of the outer element
		/// </summary>
		public void SetParentName(string parentName)
		{
			this.parentName = parentName;
		}

		/// <summary>
		/// In some cases we may have multiple instances of any element. This controls
		/// where we want to buffer! 
		/// </summary>
		public void SetExpectedAnySequence(int seq)
		{
			expectedAnySequence = seq;
		}

		/// <summary>
		/// Allows the code to ignore certain child elements of the parent
		/// </summary>
		public void SetExcludeList(string[] excludeArray)
		{
			excludeList = new ArrayList();
			for (int i=0;i<excludeArray.Length;i++)
			{
				this.excludeList.Add(excludeArray[i]);
			}
		}

		/// <summary>
		/// Call this to perform the parsing
		/// </summary>
		public string GetAnyFragment(string soapFragment)
		{
			XmlTextReader reader = new XmlTextReader(soapFragment,XmlNodeType.Element,null);
			string name;
			StringBuilder ret = new StringBuilder();
			
			reader.WhitespaceHandling = WhitespaceHandling.None;
			// With namespaces off, prefixed names stay whole, so every match tries both the full
			// name and the local name.
			reader.Namespaces = false;
			_wsLogger.Log("\n\n\n",6);
			_wsLogger.Log("WSParserAny.GetAnyFragment called",6);

			reader.Read();
			name = reader.Name;
			// Returns null here. A root whose name does not match parentName yields an empty
			// string instead.
			if (reader.NodeType != XmlNodeType.Element)
			{
				_wsLogger.Log("WSParserAny.GetAnyFragment node type not an element",6);
				return null;
			}
			
			if (parentName.Equals(name) || parentName.Equals(QName.GetLocalName(name)))
			{
				_wsLogger.Log("WSParserAny.GetAnyFragment found Parent element: " + name + " expectedAnySequence: " + expectedAnySequence,6);
				excludeElementSequence = 0;
				if (reader.Read())
				{
					for (;;)
					{
						if (reader.NodeType == XmlNodeType.Element) 
						{
							_wsLogger.Log("WSParserAny.GetAnyFragment saw element: " + reader.Name + " startBuffering: " + startBuffering + " excludeElementSequence: " + excludeElementSequence,6);

							if ((startBuffering == false) && 
								(excludeList.Contains(reader.Name) || 
								 excludeList.Contains(QName.GetLocalName(reader.Name))))
							{
								excludeElementSequence++;
								// ReadOuterXml moves past the whole child, so continue re-examines
								// the next node without calling Read.
								reader.ReadOuterXml();
								continue;
							}

							if ((excludeList.Contains(reader.Name) == false) && 
								(excludeList.Contains(QName.GetLocalName(reader.Name)) == false) &&
								(excludeElementSequence+1) == expectedAnySequence)
							{
								startBuffering = true;
							}

							if (startBuffering == false && 
								(excludeList.Contains(reader.Name) == false) && 
								(excludeList.Contains(QName.GetLocalName(reader.Name)) == false))
							{
								reader.ReadOuterXml();
								continue;
							}

							if (startBuffering)
							{
								// once we hit an exclude element we quit
								if (excludeList.Contains(reader.Name) || 
									excludeList.Contains(QName.GetLocalName(reader.Name)))
								{
									_wsLogger.Log("WSParserAny.GetAnyFragment saw an exclude element: " + reader.Name + ", done buffering",6);
									break;
								}
							}
							
							if (startBuffering)
							{
								name = reader.ReadOuterXml();
								_wsLogger.Log("WSParserAny.GetAnyFragment adding element: " + name,6);
								ret = ret.Append(name);
							}
						}
						if (reader.NodeType == XmlNodeType.EndElement) 
						{
							if (parentName.Equals(reader.Name) || parentName.Equals(QName.GetLocalName(reader.Name)))
							{
								_wsLogger.Log("WSParserAny.GetAnyFragment saw parent EndElement, done buffering: " + reader.Name,6);
								break;
							}
						}
						// An element reached after ReadOuterXml is already current, so calling
						// Read here would skip it.
						if (reader.NodeType != XmlNodeType.Element && !reader.Read())
						{
							break;
						}
					}
				}
			}
			
			_wsLogger.Log("WSParserAny.GetAnyFragment done",6);
			reader.Close();

			return ret.ToString();
		}
	}
}
