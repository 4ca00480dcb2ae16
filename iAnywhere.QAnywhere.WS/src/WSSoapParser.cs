using System;
using System.Text;
using System.Xml;
using System.Collections;

namespace iAnywhere.QAnywhere.WS
{
	/// <summary>
	/// This parser assists parsing soap responses - provides methods to
	/// parse soap document elements.
	/// </summary>
	public class WSSoapParser
	{
		private WSLogger _wsLogger;

		///<summary>
		/// This is the XML web service soap response obtained by calling
		/// init() method.
		///</summary>
		private XmlNode _soap;

		///<summary>
		/// This is the name space to which parsed parameter types belong.
		///</summary>
		private String _nameSpace;

		///<summary>
		/// This is a type map (a collection of types) provided by a
		/// web service serializable class. It enables parsing xsd:element
		/// members of complexType.
		///</summary>
		private WSTypeMap _typeMap;
    
		public WSSoapParser()
		{
		}
  
		public void SetLogger(WSLogger wsLogger)
		{
			_wsLogger = wsLogger;
		}
        /// <summary>
        /// Sets the provided SOAP fragment as a current working fragment of the parser.
        /// All further method calls will be operating with the fragment specified.
        /// </summary>
        /// <param name="soapFragment">The SOAP fragment to parse</param>
        /// <exception cref="WSException">On unexpected empty SOAP fragment</exception>
		public void Init(XmlNode soapFragment)
		{
			_soap = soapFragment;

			if(_soap == null)
			{
				throw new WSException("Unexpected empty soap fragment",
									   WSException.WS_STATUS_SOAP_PARSE_ERROR);
			}
		}


		/// <summary>
		/// This sets the type map of a soap parser. This should be a type
		/// map of a web service call class enabling parsing its xsd:element
		/// members of complexType.
		/// </summary>
		public void SetTypeMap(WSTypeMap typeMap)
		{
			_typeMap = typeMap;
		}

		/// <summary>
		/// This sets the name space to which parsed parameter types belong.
		/// Typically this should be the namespace of the web service call class
		/// enabling parsing of its xsd:element members of complexType.
		/// </summary>
		public void SetNameSpace(String nameSpace)
		{
			_nameSpace = nameSpace;
		}
		/// <summary>
		/// This answers whether the current element is a fault message
		/// </summary>
		public String IsFaultMessage()
		{
			return null;
		}

		/// <summary>
		/// This method retrieves any XML element from a soap document as string (not DOM).
		/// Because XML 'any' element specification does not provide a way to determine its
		/// type identifying 'any' elements is challenging. This method identifies 'any' elements
		/// as children of the parent element that are not inside an exclude list.
		/// @param exclude An Array list of element not to include into 'any' element.
		/// @param parentName A name of a parent element where the 'any' element is to be identified.
		/// @param expectedPosition By default greater than 0. It can also be specified explicitly to
		/// tell the parser to look for the 'any' element starting at provided index. 
		/// @return The any element as a string or empty string if such an element is not found.
        /// <exception cref="WSException">Is thrown when the parent name does not match the current element</exception>
		/// </summary>
		public String GetAnyValue(String[] exclude, String parentName, int expectedPosition)
		{
            _wsLogger.Log(5, "WSSoapParser.GetAnyValue() called");
			_wsLogger.Log(6, "WSSoapParser.GetAnyValue() parentName: ", parentName);
			_wsLogger.Log(6, "WSSoapParser.GetAnyValue() _soap.Name: ", _soap.Name);
			_wsLogger.Log(6, "WSSoapParser.GetAnyValue() expectedPosition: ", expectedPosition);

			// Both the prefixed and the unprefixed name are accepted, so "ns:Body" and "Body"
			// match a current element named "ns:Body". The check runs before any child is read,
			// and a mismatch throws.
			if(!parentName.Equals(_soap.Name) && !parentName.Equals(_soap.LocalName))
			{
				throw new WSException("WSSoapParser.GetAnyValue node type not an element");
			}

            StringBuilder any = new StringBuilder();
            // Positions count from 1 and rise by one at each excluded child. Non-excluded children
            // that sit between the same pair of excluded elements all share a position. For
            // example, with exclude {"a","b"} and children x a y z b w, position 1 is x, position
            // 2 is "yz" and position 3 is w.
            int iter = 1;
            ArrayList excludeList = new ArrayList(exclude);
            foreach(XmlNode node in _soap.ChildNodes)
            {
                // Exclude entries may be given with or without a namespace prefix; a child matches
                // on either form of its name.
                if(excludeList.Contains(node.Name) || excludeList.Contains(QName.GetLocalName(node.Name)))
                {
                    iter++;
                    // Reaching an excluded element past the wanted position stops the scan. Later
                    // children can never match, since the position only goes up.
                    if(iter > expectedPosition) {
                        break;
                    }
                    continue;
                }
                if(iter == expectedPosition)
                {
                    // Every non-excluded child in the wanted position is added, so adjacent 'any'
                    // elements come back concatenated as a single string. If none is found, the
                    // result is empty rather than null.
                    any.Append(node.OuterXml);
                } 
            }

            _wsLogger.Log(5, "WSSoapParser.GetAnyValue() return: ", any.ToString());
            return any.ToString();
		}


		/// <summary>
		/// This method returns an XmlNode with a given name. This method
		/// is useful for retrieving values in complexType when the position
		/// of the element in the parent element is not important.
		/// </summary>
		public XmlNode GetByLocalName(String name)
		{
			XmlNode ret = null;

			// Only the first matching child is returned. Duplicate child names after it are
			// ignored, and null is returned when no child matches.
			foreach(XmlNode childNode in _soap.ChildNodes)
			{
				if(name.Equals(childNode.Name) || name.Equals(QName.GetLocalName(childNode.Name)))
				{
					ret = childNode;
					break;
				}
			}

			return ret;
		}

		/// <summary>
		/// This method returns a soap fragment with a given name.
		/// This method is useful for retrieving elements of SOAP Body.
		/// </summary>
		public XmlNode GetSOAPFragment(String name)
		{
            _wsLogger.Log(5, "WSSoapParser.GetSOAPFragment() called");
            _wsLogger.Log(6, "WSSoapParser.GetSOAPFragment() name: ", name);
            _wsLogger.Log(6, "WSSoapParser.GetSOAPFragment() soap: ", _soap);
			XmlNode soapFragment = GetByLocalName(name);
			
			// Only element nodes are accepted. A missing child still yields null, and callers
			// treat that the same as an xsi:nil element.
			if (soapFragment!=null && soapFragment.NodeType != XmlNodeType.Element)
			{
				throw new WSException("WSSoapParser.GetSOAPFragment: Invalid node type '" + 
					soapFragment.NodeType + "' found.");
			}

            _wsLogger.Log(5, "WSSoapParser.GetSOAPFragment() done");
			return soapFragment;
		}

		/// <summary>
		/// This method returns all XmlNodes with the specified child name.
		/// This method should be used when array of type ANY is returned.
		/// </summary>
		public ArrayList GetCollectionArrayList(String name)
		{
			ArrayList list = new ArrayList();
            _wsLogger.Log(5, "WSSoapParser.GetCollectionArrayList() called");
            // Only one contiguous run of matching elements is collected. The first non-matching
            // element after a match ends the run, so matches that come later are dropped.
            // Non-element nodes such as whitespace do not break the run.
            foreach(XmlNode childNode in _soap.ChildNodes) {
				if(childNode.NodeType == XmlNodeType.Element)
				{
					// The same prefixed-or-local name rule used by GetByLocalName applies here.
					if(name.Equals(childNode.Name) || name.Equals(QName.GetLocalName(childNode.Name))) {
                        _wsLogger.Log(6, "WSSoapParser.GetCollectionArrayList adding element: ", childNode);
                        list.Add(childNode);
                    }
					else if(list.Count > 0)
					{
						break;
					}
				}
			}
            _wsLogger.Log(5, "WSSoapParser.GetCollectionArrayList() done");
			return list;
		}

		/// <summary>
		/// This method returns an object of a certain type (i.e. of complexType).
		/// It should be used only for element of complexType that have other
		/// element members that could also be of complexType.
		/// Primitive types should be processed using other methods of this class.
		/// </summary>
		public Object GetValue(String childName)
		{
            Type type = null;
			String message = null;
			WSSerializable serializable = null;

            _wsLogger.Log(5, "WSSoapParser.GetValue() called");
			_wsLogger.Log(6, "WSSoapParser.GetValue() childName: ", childName);
			_wsLogger.Log(6, "WSSoapParser.GetValue() soap: ", _soap);

			// SetTypeMap must be called before complex values are read; without it no type can be
			// resolved.
			if(_typeMap == null)
			{
				throw new WSException("Soap parser's TypeMap is not set");
			}

			// The type is looked up by the name exactly as passed, prefix included, while the
			// element itself is looked up by its local name.
			type = _typeMap.GetType(childName);

			if(type == null)
			{
				message = "Unable to resolve type for parameter: " + childName;
				throw new WSException(message);
			}

			//look for element name without namespace prefix
			string cnameNoNSPrefix = childName;
			int colonIndex = childName.IndexOf(':');
			if (colonIndex >= 0) 
			{
				//remove namespace prefix - if exists
				cnameNoNSPrefix = childName.Substring(colonIndex + 1);
			}

			XmlNode child = GetSOAPFragment(cnameNoNSPrefix);

			if(IsNull(child))
			{
				return null;
			}

			_wsLogger.Log(6, "WSSoapParser.GetValue() type: ", type);
			_wsLogger.Log(6, "WSSoapParser.GetValue() soapFragment: ", child);

			// The mapped type must have a public parameterless constructor and implement
			// WSSerializable, otherwise this line throws. The logger is set before Deserialize so
			// that deserialization can log.
			serializable = (WSSerializable)Activator.CreateInstance(type);
			serializable.SetLogger(_wsLogger);
            serializable.Deserialize(child);

            _wsLogger.Log(5, "WSSoapParser.GetValue() done");
			return serializable;
		}


		/// <summary>
		/// Method to get an array results of standard elements
		/// a non standard element should have been excluded from
		/// this method given that the SOAP engine have not called
		/// the parser's 'getArray' method of appropriate class!
		/// </summary>
		public ArrayList GetStandardArrayList(String elementName)
		{
            _wsLogger.Log(5, "WSSoapParser.GetStandardArrayList() called");
            //remove namespace prefix - if exists
			String localName; 
			int colonIndex = elementName.IndexOf(':');
			localName = elementName;
			if (colonIndex >= 0) 
			{
				localName = elementName.Substring(colonIndex + 1);
			}

            // A missing element or one marked nil gives null rather than an empty list, so callers
            // can tell the two cases apart.
            XmlNode arrayNode = GetSOAPFragment(elementName);
            if (IsNull(arrayNode))
            {
                _wsLogger.Log(6, "WSSoapParser.getStandardArrayList() array is null");
                return null;
            }
            int arraySize = GetArraySize(arrayNode);
            // A size of -1 means there was no arrayType attribute. The array is then read as a run
            // of repeated sibling elements named after the local name, not as children of one
            // wrapper.
            if (arraySize == -1)
            {
				return GetCollectionArrayList(localName);
            }
            if (arraySize < 0)
            {
                throw new WSException("WSoapParser: failed to retrieve array size for element: " + elementName +
                        " array size: " + arraySize);
            }
            XmlNode element = GetByLocalName(elementName);
            // Every child node counts, including whitespace and comments, so a pretty-printed
            // array whose declared size is 3 can still fail this check.
            if (arraySize != element.ChildNodes.Count)
            {
                throw new WSException("WSoapParser: array size mismatch, expected: " + arraySize +
                        ", were as seen: " + element.ChildNodes.Count);
            }
            ArrayList array = new ArrayList(arraySize);
            if (arraySize == 0)
            {
                _wsLogger.Log(6, "WSSoapParser.getStandardArrayList() array is empty");
                _wsLogger.Log(5, "WSSoapParser.GetStandardArrayList() done");
                return array;
            }
            // All items must share the first item's full name, prefix included. Mixed element
            // names are rejected rather than skipped.
            String nodeName = element.FirstChild.Name;
            foreach(XmlNode node in element.ChildNodes) {
                if (!nodeName.Equals(node.Name))
                {
                    throw new WSException("WSParserArray.GetComplexArray found element: " + node
                            + " in array of elements called " + nodeName, 6);
                }
                array.Add(node);
            }
            _wsLogger.Log(5, "WSSoapParser.GetStandardArrayList() done");
            return array;
		}


		/// <summary>
		/// This method checks whether an element is null(by verifying that it has explicit attribute 
		/// 'xsi:nil').
		/// </summary>
		public bool IsNull(XmlNode xml)
		{
            _wsLogger.Log(5, "WSSoapParser.IsNull() called");
			bool ret = false;
			// A missing node counts as null, which lets every getter treat "absent" and "nil" the
			// same way.
			if(xml == null)
			{
                _wsLogger.Log(6, "WSSoapParser.IsNull() xml is null");
				return true;
			}

            _wsLogger.Log(6, "WSSoapParser.IsNull() xml: ", xml);

			// Any attribute whose name contains "nil" decides the result, whatever its prefix. Its
			// value must be a valid xsd:boolean ("true", "false", "1" or "0"), otherwise
			// XmlConvert throws.
			foreach(XmlAttribute att in xml.Attributes)
			{
				if(att.Name.IndexOf("nil") >= 0)
				{
					ret = XmlConvert.ToBoolean(att.Value);
					break;
				}
			}

            _wsLogger.Log(6, "WSSoapParser.IsNull() ret: ", ret);
			_wsLogger.Log(5, "WSSoapParser.IsNull() done");
			return ret;
		}


		/// <summary>
		/// This method returns array size of an element retrieved
		/// from a Soap response message.
		/// </summary>
		public int GetArraySize(XmlNode xml)
		{
            _wsLogger.Log(5, "WSSoapParser.GetArraySize() called");
            _wsLogger.Log(6, "WSSoapParser.GetArraySize() xml: ", xml);
            int ret = -1;

			// Any attribute whose name contains "arrayType" is used, whatever its prefix. If there
			// is no such attribute, -1 is returned.
			foreach(XmlAttribute att in xml.Attributes)
			{
				if(att.Name.IndexOf("arrayType")>=0)
				{
					String arraySize = att.Value;
					// The size is the text between the first '[' and the first ']'. For example,
					// "xsd:int[3]" gives 3. A '[' at index 0 is rejected, because a type name is
					// required before it.
					int aStart = arraySize.IndexOf("[");
					int aEnd = arraySize.IndexOf("]");
					if(aStart <= 0 || aEnd <=0)
					{
						throw new WSException("Failed to retrieve array size: Error in array size format: " + arraySize);
					}

					arraySize= arraySize.Substring(aStart+1, aEnd - aStart - 1);
					// Text such as "2,3" for a multi-dimensional array fails in ToInt32, which
					// throws.
					ret = XmlConvert.ToInt32(arraySize);

					if(ret >= 0)
					{
						break;
					}
					else
					{
						throw new WSException("Array size conversion error: " + ret);
					}
				}
			}

            _wsLogger.Log(6, "WSSoapParser.GetArraySize() ret: ", ret);
            _wsLogger.Log(5, "WSSoapParser.GetArraySize() done");
			return ret;
		}

		/// <summary>
		/// This methods returns outer xml of an element which is an element of an array.
		/// It cannot be used for other purposes.
		/// @param childName a child name returned from a reader's getName() method.
		/// @param context a wrapper of XMLTextReader
		/// </summary>
		public String GetArrayOuterXml(String childName, WSParseContext context)
		{
			String ret = null;

			XmlTextReader reader = context.GetReader();
			
			// The reader must already be positioned on the element, and the name comparison is
			// exact, prefix included. ReadOuterXml moves the reader past the element.
			if(reader.Name == childName)
			{
				ret = reader.ReadOuterXml();
				return ret;
			}
			else
			{
				throw new WSException("Found unexpected element: " + reader.Name 
					+ " while expecting: " + childName);
			}
		}


		/// <summary>
		/// This methods returns inner xml of an element which is an element of an array.
		/// It cannot be used for other purposes.
		/// @param childName a child name returned from a reader's getName() method.
		/// @param context a wrapper of XMLTextReader
		/// </summary>
		public String GetArrayInnerXml(String childName, WSParseContext context)
		{
			String ret = null;

			XmlTextReader reader = context.GetReader();

			if(reader.Name == childName)
			{
				// ReadInnerXml moves the reader past the element, in the same way as ReadOuterXml
				// in GetArrayOuterXml.
				ret = reader.ReadInnerXml();
				return ret;
			}
			else
			{
				throw new WSException("Found unexpected element: " + reader.Name 
					+ " while expecting: " + childName);
			}
		}

		/*
		* These methods get a value of a corresponding datatype from a
		* soap response message.
		*/

		public int GetIntValue(String elementName)
		{
			int ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			// Value types cannot hold nil, so a missing or nil element throws instead of returning
			// a default. The typed getters that follow do the same, while their Nullable
			// counterparts return null.
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'int' because it is a value type.");
			}

			ret = XmlConvert.ToInt32(soapFragment.InnerText);

			return ret;
		}

		public uint GetUIntValue(String elementName)
		{
			uint ret=0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'uint' because it is a value type.");
			}

			ret = XmlConvert.ToUInt32(soapFragment.InnerText);
            
			return ret;
		}


		public short GetShortValue(String elementName)
		{
			short ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'short' because it is a value type.");
			}

			ret = XmlConvert.ToInt16(soapFragment.InnerText);

			return ret;
		}  

		public ushort GetUShortValue(String elementName)
		{
			ushort ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'ushort' because it is a value type.");
			}

			ret = XmlConvert.ToUInt16(soapFragment.InnerText);

			return ret;
		}

		public long GetLongValue(String elementName)
		{
			long ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'long' because it is a value type.");
			}

			ret = XmlConvert.ToInt64(soapFragment.InnerText);

			return ret;
		}

		public ulong GetULongValue(String elementName)
		{
			ulong ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'ulong' because it is a value type.");
			}

			ret = XmlConvert.ToUInt64(soapFragment.InnerText);

			return ret;
		}

		public char GetCharValue(String elementName)
		{
			char ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'char' because it is a value type.");
			}

			ret = XmlConvert.ToChar(soapFragment.InnerText);

			return ret;			
		}

		public byte GetByteValue(String elementName)
		{
			byte ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'byte' because it is a value type.");
			}

			ret = XmlConvert.ToByte(soapFragment.InnerText);

			return ret;
		}

		public sbyte GetSByteValue(String elementName)
		{
			sbyte ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'sbyte' because it is a value type.");
			}

			ret = XmlConvert.ToSByte(soapFragment.InnerText);

			return ret; 
		}

		public sbyte GetSbyteValue(String elementName)
		{
			return GetSByteValue(elementName);
		}

		public NullableSByte GetNullableSByteValue(String elementName)
		{
			NullableSByte ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableSByte)XmlConvert.ToSByte(soapFragment.InnerText);
			}

			return ret; 
		}

		public short GetInt16Value(String elementName)
		{
			return GetShortValue(elementName);
		}

		public NullableShort GetNullableShortValue(String elementName)
		{
			NullableShort ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableShort)XmlConvert.ToInt16(soapFragment.InnerText);
			}

			return ret;      
		}

		public int GetInt32Value(String elementName)
		{
			return GetIntValue(elementName);
		}

		public NullableInt GetNullableIntValue(String elementName)
		{
			NullableInt ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableInt)XmlConvert.ToInt32(soapFragment.InnerText);
			}

			return ret;      
		}

		public long GetInt64Value(String elementName)
		{
			return GetLongValue(elementName);
		}

		public NullableLong GetNullableLongValue(String elementName)
		{
			NullableLong ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableLong)XmlConvert.ToInt64(soapFragment.InnerText);
			}

			return ret;      
		}

		public float GetSingleValue(String elementName)
		{
			return GetFloatValue(elementName);
		}

		public NullableFloat GetNullableFloatValue(String elementName)
		{
			NullableFloat ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);

			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableFloat)XmlConvert.ToSingle(soapFragment.InnerText);
			}

			return ret;
		}

		public bool GetBooleanValue(String elementName)
		{
			return GetBoolValue(elementName);
		}

		public NullableBool GetNullableBoolValue(String elementName)
		{
			NullableBool ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableBool)XmlConvert.ToBoolean(soapFragment.InnerText);
			}
			
			return ret;
		}

		public String GetStringValue(String elementName)
		{
			String ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				return null;
			}

			ret = soapFragment.InnerText;
			
			return ret;
		}

		public float GetFloatValue(String elementName)
		{
			float ret = (float)0.0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'float' because it is a value type.");
			}

			ret = XmlConvert.ToSingle(soapFragment.InnerText);

			return ret;
		}

		public double GetDoubleValue(String elementName)
		{
			double ret = 0.0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'double' because it is a value type.");
			}

			ret = XmlConvert.ToDouble(soapFragment.InnerText);

			return ret;
		}

		public NullableDouble GetNullableDoubleValue(String elementName)
		{
			NullableDouble ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableDouble)XmlConvert.ToDouble(soapFragment.InnerText);
			}

			return ret;
		}

		public decimal GetDecimalValue(String elementName)
		{
			decimal ret = 0;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'decimal' because it is a value type.");
			}

			ret = XmlConvert.ToDecimal(soapFragment.InnerText);

			return ret;
		}

		public NullableDecimal GetNullableDecimalValue(String elementName)
		{
			NullableDecimal ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				ret = null;
			}
			else
			{
				ret = (NullableDecimal)XmlConvert.ToDecimal(soapFragment.InnerText);
			}

			return ret;			
		}

		public Object GetObjectValue(String elementName)
		{
			Object ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				return null;
			}

			ret = (Object)soapFragment.InnerText;
			
			return ret;
		}

		public DateTime GetDateTimeValue(String elementName)
		{
			DateTime ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'DateTime' because it is a value type.");
			}

			// Unlike the other getters, this uses DateTime.Parse with the current culture rather
			// than XmlConvert, and any offset in the text is converted to local time.
			ret = DateTime.Parse(soapFragment.InnerText);
			
			return ret;
		}

		public bool GetBoolValue(String elementName)
		{
			bool ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				throw new WSException("Cannot convert null to 'bool' because it is a value type.");
			}

			ret = XmlConvert.ToBoolean(soapFragment.InnerText);

			return ret;
		}

		public WSSerializable[] GetArrayValue(String parentName)
		{
			String message = null;
			Type type;
			ArrayList complexArrayList = null;
			WSSerializable[] array = null;
			WSSerializable serializable = null;

			if(_typeMap == null)
			{
				throw new WSException("Soap parser's TypeMap is not set");
			}

			type = _typeMap.GetType(parentName);

			if(type == null)
			{
				message = "Unable to resolve type for parameter: " + parentName;
				throw new WSException(message);
			}

			//remove namespace prefix - if exists
			string cnameNoNSPrefix = parentName;
			int colonIndex = parentName.IndexOf(':');
			if (colonIndex >= 0) 
			{
				cnameNoNSPrefix = parentName.Substring(colonIndex + 1);
			}

			complexArrayList = GetStandardArrayList(cnameNoNSPrefix);
			if(complexArrayList == null)
			{
				_wsLogger.Log(6, "WSSoapParser.getArrayValue() complexArrayList is null for element: ", cnameNoNSPrefix);
				return null;
			}

			_wsLogger.Log(6, "WSSoapParser.getArrayValue() complexArrayList size: ", complexArrayList.Count);
			_wsLogger.Log(6, "WSSoapParser.getArrayValue() instantiating class: ", type);
			serializable = (WSSerializable)Activator.CreateInstance(type);
			serializable.SetLogger(_wsLogger);
			// The array comes from InstantiateArray, and each non-nil slot is deserialized in
			// place. This depends on InstantiateArray filling every slot with an instance, because
			// the slot is dereferenced directly.
			array = serializable.InstantiateArray(complexArrayList.Count);

			for(int i=0; i<complexArrayList.Count; i++)
			{
				// Nil items become null entries, so the result has the same length as the item
				// list and keeps item positions.
				if (IsNull((XmlNode)complexArrayList[i])) 
				{
					//If it has attribute 'xsi:nil' set we have a null value
					array[i] = null;
				}
				else
				{	
					array[i].SetLogger(_wsLogger);
					array[i].Deserialize((XmlNode)complexArrayList[i]);
				}
			}

			return array;
		}

		/// <summary>
		/// This method returns a byteArray from a Soap Element.
		/// </summary>
		public byte[] GetByteArrayValue(String elementName)
		{
			XmlNode soapFragment = GetSOAPFragment(elementName);

			if(IsNull(soapFragment))
			{
				return null;
			}
            
			// The element text is base64, not an array of items. An empty element gives an empty
			// array.
			return Convert.FromBase64String(soapFragment.InnerText);
		}

    
		public sbyte[] GetSByteArrayValue(String elementName)
		{
			sbyte[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new sbyte[size];

			for(int i=0; i<size; i++)
			{
				// Non-nullable arrays do not check for nil items. A nil item is converted from its
				// text, and empty text makes the conversion throw.
				arrayResults[i] = XmlConvert.ToSByte(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableSByte[] GetNullableSByteArrayValue(String elementName)
		{
			NullableSByte[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableSByte[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableSByte)XmlConvert.ToSByte(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public short[] GetShortArrayValue(String elementName)
		{
			short[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new short[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToInt16(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableShort[] GetNullableShortArrayValue(String elementName)
		{
			NullableShort[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableShort[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableShort)XmlConvert.ToInt16(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public ushort[] GetUShortArrayValue(String elementName)
		{
			ushort[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new ushort[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToUInt16(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}

		public int[] GetIntArrayValue(String elementName)
		{
			int[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new int[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToInt32(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableInt[] GetNullableIntArrayValue(String elementName)
		{
			NullableInt[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableInt[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableInt)XmlConvert.ToInt32(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public uint[] GetUIntArrayValue(String elementName)
		{
			uint[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new uint[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToUInt32(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}

		public long[] GetLongArrayValue(String elementName)
		{
			long[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new long[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToInt64(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableLong[] GetNullableLongArrayValue(String elementName)
		{
			NullableLong[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableLong[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableLong)XmlConvert.ToInt64(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public ulong[] GetULongArrayValue(String elementName)
		{
			ulong[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new ulong[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToUInt64(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public char[] GetCharArrayValue(String elementName)
		{
			char[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new char[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToChar(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}

		public float[] GetFloatArrayValue(String elementName)
		{
			float[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new float[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToSingle(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableFloat[] GetNullableFloatArrayValue(String elementName)
		{
			NullableFloat[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableFloat[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableFloat)XmlConvert.ToSingle(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}
		public double[] GetDoubleArrayValue(String elementName)
		{
			double[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new double[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToDouble(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableDouble[] GetNullableDoubleArrayValue(String elementName)
		{
			NullableDouble[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableDouble[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableDouble)XmlConvert.ToDouble(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public bool[] GetBoolArrayValue(String elementName)
		{
			bool[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new bool[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToBoolean(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}
		public NullableBool[] GetNullableBoolArrayValue(String elementName)
		{
			NullableBool[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableBool[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableBool)XmlConvert.ToBoolean(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public NullableDecimal[] GetNullableDecimalArrayValue(String elementName)
		{
			NullableDecimal[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new NullableDecimal[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = (NullableDecimal)XmlConvert.ToDecimal(((XmlNode) array[i]).InnerText);
				}
			}

			return arrayResults;
		}

		public decimal[] GetDecimalArrayValue(String elementName)
		{
			decimal[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new decimal[size];

			for(int i=0; i<size; i++)
			{
				arrayResults[i] = XmlConvert.ToDecimal(((XmlNode) array[i]).InnerText);
			}

			return arrayResults;
		}

		public String[] GetStringArrayValue(String elementName)
		{
			String[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new String[size];

			for(int i=0; i<size; i++)
			{
				if(IsNull((XmlNode) array[i]))
				{
					arrayResults[i] = null;
				}
				else
				{
					arrayResults[i] = ((XmlNode) array[i]).InnerText;
				}
			}

			return arrayResults;
		}

		public Object[] GetObjectArrayValue(String elementName)
		{
			Object[] arrayResults;
			ArrayList array = GetStandardArrayList(elementName);
			if(array == null)
			{
				return null;
			}
			int size = array.Count;

			arrayResults = new Object[size];

			for(int i=0; i<size; i++)
			{
				// Items are returned as their raw text, and nil items become empty strings rather
				// than null.
				arrayResults[i] = ((XmlNode) array[i]).InnerText;
			}

			return arrayResults;
		}

		public PositiveInteger GetPositiveIntegerValue(String elementName)
		{
			PositiveInteger ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				return null;
			}

			// The text is parsed with Convert.ToDecimal, which uses the current culture, and the
			// sign is not checked here.
			ret = new PositiveInteger(soapFragment.InnerText);
			
			return ret;
		}

		public NonNegativeInteger GetNonNegativeIntegerValue(String elementName)
		{
			NonNegativeInteger ret;
			XmlNode soapFragment = GetSOAPFragment(elementName);
			
			if(IsNull(soapFragment))
			{
				return null;
			}

			ret = new NonNegativeInteger(soapFragment.InnerText);
			
			return ret;
		}

	}
}
