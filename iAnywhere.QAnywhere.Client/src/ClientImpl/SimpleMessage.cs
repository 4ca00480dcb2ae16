/*
 * Implements a QAnywhere message that keeps typed properties in a hashtable and moves its body to
 * and from a message repository in fixed-size chunks. Each property read goes through
 * CheckSpecialMessageProperty, directly or via GetPropertyType. That call validates the name and
 * reloads a few status properties from the repository before the stored value's runtime type
 * decides how it converts. Setters store one boxed value per name, and SetProperty maps other .NET
 * types onto the supported ones. WriteContent copies a message's parts into numbered content
 * chunks, decompressing first when ias_Compressed is true. ReadContent reads those chunks back
 * from readIndex, and both derive the chunk size from MAX_IN_MEMORY_MESSAGE_SIZE, so the two must
 * agree for offsets to line up.
 */
using System;
using System.Data;
using System.IO;
using System.Collections;
using iAnywhere.QAnywhere.Client;

namespace iAnywhere.QAnywhere.ClientImpl
{
    class SimpleMessage : QAMessage
    {
		/// <summary>
		/// Property values keyed by name. A name can map to null, which SetProperty stores for a
		/// null value, so a key can exist while its type reads as UNKNOWN.
		/// </summary>
		protected Hashtable props = new Hashtable();
		/// <summary>
		/// Byte position in the body where the next ReadContent call resumes. ReadContent advances
		/// it and Reset sets it back to 0, so successive reads stream through the content.
		/// </summary>
		protected long readIndex = 0;
        protected RepositoryManagerBase mgrBase;
        private string msgid;
        private DateTime timestamp;
        private string replyToID;
        private string replyToAddress;
        /// <summary>
        /// MaxValue stands for no expiration; InternalExpiration also falls back to it when given
        /// null.
        /// </summary>
        private DateTime expiration = DateTime.MaxValue;
        private string address;
        private int priority = 4;
        private string agentId;
        private bool redelivered;
        private bool isBrowse = false;
        private bool inMemory = true;
        private long contentSize = 0;
        /// <summary>
        /// WRITING after construction and ClearBody, READING after Reset; CheckIsReadable and
        /// CheckIsWriteable test it.
        /// </summary>
        private ContentModeType contentMode;
        /// <summary>
        /// Created only by the compressed path of WriteContent, where the same instance is fed
        /// every part of the message in turn.
        /// </summary>
        private CompressHelper uncompressor = null;

        /// <summary>
        /// New messages start in writing mode with their timestamp set to the local creation time;
        /// agentId is kept for qualifying reply-to addresses.
        /// </summary>
        internal SimpleMessage(string agentId, RepositoryManagerBase mgrBase)
        {
            this.mgrBase = mgrBase;
            this.agentId = agentId;
			contentMode = ContentModeType.WRITING;
			priority = 4;
			timestamp = DateTime.Now;
        }

        /// <summary>
        /// Read-only to callers; the value comes from InternalMessageID and is the key used to look
        /// up status columns and body chunks for this message.
        /// </summary>
        public string MessageID
        {
            get { return msgid; }
        }

        public DateTime Timestamp
        {
            get { return timestamp; }
        }

        public string InReplyToID
        {
            get { return replyToID; }
            set { replyToID = value; }
        }

        public string ReplyToAddress
        {
            get {
                return replyToAddress;
            }
            // A bare queue name is qualified with this client's agent id, e.g. agent "a1" and
            // value "q1" give "a1\q1". Null, empty or already qualified values (any backslash) are
            // stored as given.
            set {
                if (value != null && !(value.Equals("")) && value.IndexOf('\\') == -1)
                    replyToAddress = agentId + "\\" + value;
                else
                    replyToAddress = value;
            }
        }

        public string Address
        {
            get { return address; }
            set { address = value; }
        }

        public bool Redelivered
        {
            get { return redelivered; }
        }

        public DateTime Expiration
        {
            get { return expiration; }
        }

        public int Priority
        {
            get { return priority; }
            set { priority = value; }
        }

        /// <summary>
        /// Replaces the table rather than clearing entries, which also drops ias_Compressed, so
        /// later reads see the body as uncompressed.
        /// </summary>
        public void ClearProperties()
        {
            props = new Hashtable();
        }

		/// <summary>
		/// Returns the body to writing mode and forgets the compression flag, so
		/// GetBooleanProperty("ias_Compressed") falls back to false until it is set again.
		/// </summary>
		public virtual void ClearBody()
        {
			ContentMode = ContentModeType.WRITING;
            props.Remove("ias_Compressed");
            InternalInMemory = true;
        }

		/// <summary>
		/// Switches to reading and rewinds readIndex, so the next ReadContent starts at chunk 1,
		/// offset 0.
		/// </summary>
		public virtual void Reset()
		{
			ContentMode = ContentModeType.READING;
			readIndex = 0;
		}

		/// <summary>
		/// Because CheckSpecialMessageProperty runs first, ias_DeliveryCount and ias_MessageType
		/// are given 0 when absent and so report as existing. A name set to null also reports true,
		/// since its key is present.
		/// </summary>
		public bool PropertyExists(string propName)
		{
            ValidatePropertyName(propName, ErrorCodes.GET_PROP);
            CheckSpecialMessageProperty(propName);
			return props.ContainsKey(propName);
		}

		/// <summary>
		/// Enumerates the table's keys, including names whose value is null and special properties
		/// filled in by earlier reads.
		/// </summary>
		public IEnumerator GetPropertyNames()
		{
			return props.Keys.GetEnumerator();
		}

		/// <summary>
		/// Maps the stored value's runtime type to a PropertyType; Byte and SByte both report BYTE.
		/// A missing name, a null value or a type with no case here gives UNKNOWN, and status
		/// properties are refreshed before their type is taken.
		/// </summary>
		public PropertyType GetPropertyType(string propName)
		{
			CheckSpecialMessageProperty(propName);
			object value = props[propName];
            if (value == null) return PropertyType.UNKNOWN;

			Type t = value.GetType();
            switch (Type.GetTypeCode(t)) {
            case TypeCode.Boolean :
				return PropertyType.BOOLEAN;
            case TypeCode.Byte:
                return PropertyType.BYTE;
            case TypeCode.Double:
                return PropertyType.DOUBLE;
            case TypeCode.Int16:
                return PropertyType.SHORT;
            case TypeCode.Int32:
                return PropertyType.INT;
            case TypeCode.Int64:
                return PropertyType.LONG;
            case TypeCode.SByte:
                return PropertyType.BYTE;
            case TypeCode.Single:
                return PropertyType.FLOAT;
            case TypeCode.String:
                return PropertyType.STRING;
			}
			return PropertyType.UNKNOWN;
		}
		
		/// <summary>
		/// Returns the value boxed in its stored type, with BYTE returned as sbyte; unknown or
		/// missing names give null.
		/// </summary>
		public object GetProperty(string propName)
		{
			PropertyType t = GetPropertyType(propName);
            switch (t) {
			case PropertyType.BOOLEAN:
				return GetBooleanProperty(propName);
			case PropertyType.BYTE:
				return GetSbyteProperty(propName);
			case PropertyType.SHORT:
				return GetShortProperty(propName);
			case PropertyType.INT:
				return GetIntProperty(propName);
			case PropertyType.LONG:
                long longProp = GetLongProperty(propName);
                // SetProperty stores a DateTime as its file-time long, so ias_StatusTime is turned
                // back into a DateTime here; other long properties come back as long.
                if (propName.Equals("ias_StatusTime"))
                {
                    return DateTime.FromFileTime(longProp);
                }
				return longProp;
			case PropertyType.FLOAT:
				return GetFloatProperty(propName);
			case PropertyType.DOUBLE:
				return GetDoubleProperty(propName);
			case PropertyType.STRING:
				return GetStringProperty(propName);
			case PropertyType.UNKNOWN:
				break;
			}
			return null;
		}

		/// <summary>
		/// Accepts a stored bool or a string equal to "true" or "false" in any letter case, e.g.
		/// "TRUE" gives true. Other strings and types go to ThrowError with a type-mismatch
		/// message.
		/// </summary>
		public bool GetBooleanProperty(string propName)
		{
            switch (GetPropertyType(propName)) {
            case PropertyType.UNKNOWN :
                // An unset compression flag counts as false, which is how WriteContent treats a
                // body with no ias_Compressed property as uncompressed.
                if (propName.Equals("ias_Compressed"))
                    return false;
                break;
            case PropertyType.BOOLEAN :
                return (bool)props[propName];
            case PropertyType.STRING :
                string s = ((string)props[propName]).ToLower();
                if ("true".Equals(s))
                    return true;
                if ("false".Equals(s))
                    return false;
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                return false;
            }
            // Reached for unset names other than ias_Compressed and for every numeric type, none
            // of which convert to bool.
            mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
            return false;
		}

		/// <summary>
		/// Only BYTE values and numeric strings convert; wider integer types are not narrowed. Only
		/// FormatException from Parse is mapped to ThrowError; other parse failures, such as an
		/// out-of-range value, are not caught here.
		/// </summary>
		public sbyte GetSbyteProperty(string propName)
		{
            sbyte result;
			switch (GetPropertyType(propName)) {
            case PropertyType.BYTE :
                result = (sbyte)props[propName];
                break;
            case PropertyType.STRING :
                try {
                    result = SByte.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    result = 0;
                }
                break;
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                result = 0;
                break;
            }
            return result;
		}

		/// <summary>
		/// Strings must parse into 0 to 255, while stored BYTE values come back as their unsigned
		/// bit pattern.
		/// </summary>
		public byte GetByteProperty(string propName)
		{
            byte result;
			switch (GetPropertyType(propName)) {
            case PropertyType.BYTE :
                // BYTE values are stored as sbyte; the unchecked cast gives back the byte's bit
                // pattern, so -56 reads as 200.
                result = unchecked((byte)(sbyte)props[propName]);
                break;
            case PropertyType.STRING :
                try {
                    result = Byte.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    result = 0;
                }
                break;
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                result = 0;
                break;
            }
            return result;
		}

		/// <summary>
		/// Widens a stored sbyte and accepts shorts or parsable strings; INT and LONG values are
		/// not narrowed and go to ThrowError.
		/// </summary>
		public short GetShortProperty(string propName)
		{
            short result;
			switch (GetPropertyType(propName)) {
            case PropertyType.BYTE :
                result = (sbyte)props[propName];
                break;
            case PropertyType.SHORT :
                result = (short)props[propName];
                break;
            case PropertyType.STRING :
                try {
                    result = Int16.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    result = 0;
                }
                break;
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                result = 0;
                break;
            }
            return result;
		}

		/// <summary>
		/// Widens BYTE and SHORT values to int; LONG values are not narrowed. The return of 0 after
		/// each ThrowError call is the value used if that call returns.
		/// </summary>
		public int GetIntProperty(string propName)
		{
			switch (GetPropertyType(propName)) {
            case PropertyType.BYTE :
                return (sbyte)props[propName];
            case PropertyType.SHORT :
                return (short)props[propName];
            case PropertyType.INT :
                return (int)props[propName];
            case PropertyType.STRING :
                try {
                    return Int32.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    return 0;
                }
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                return 0;
			}
		}

		/// <summary>
		/// Accepts every integer type by widening, plus strings parsed as Int64; floating-point
		/// values are a type mismatch.
		/// </summary>
		public long GetLongProperty(string propName)
		{
			switch (GetPropertyType(propName)) {
            case PropertyType.BYTE :
                return (sbyte)props[propName];
            case PropertyType.SHORT :
                return (short)props[propName];
            case PropertyType.INT :
                return (int)props[propName];
            case PropertyType.LONG :
                return (long)props[propName];
            case PropertyType.STRING :
                try {
                    return Int64.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    return 0;
                }
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                return 0;
			}
		}

		/// <summary>
		/// Only FLOAT values and strings convert; a stored double is not narrowed to float.
		/// </summary>
		public float GetFloatProperty(string propName)
		{
            float result;
			switch (GetPropertyType(propName)) {
            case PropertyType.FLOAT :
                result = (float)props[propName];
                break;
            case PropertyType.STRING :
                try {
                    result = Single.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    result = 0;
                }
                break;
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                result = 0;
                break;
            }
            return result;
		}

		/// <summary>
		/// Widens a stored float to double; integer types are not converted and go to ThrowError.
		/// </summary>
		public double GetDoubleProperty(string propName)
		{
            double result;
			switch (GetPropertyType(propName)) {
            case PropertyType.FLOAT :
                result = (float)props[propName];
                break;
            case PropertyType.DOUBLE :
                result = (double)props[propName];
                break;
            case PropertyType.STRING :
                try {
                    result = Double.Parse((string)props[propName]);
                } catch (FormatException) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                    result = 0;
                }
                break;
            default :
                mgrBase.ThrowError(ResMan.GetString(ResID.ERR_CLIENT), 
                    ResMan.GetString(ResID.PROP_TYPE_MISMATCH, propName),
                    ErrorCodes.GET_PROP);
                result = 0;
                break;
            }
            return result;
		}

		/// <summary>
		/// Unlike the typed getters, this converts any stored value with ToString and has no type
		/// check, so it reports no mismatch; a missing name gives null.
		/// </summary>
		public string GetStringProperty(string propName)
		{
            CheckSpecialMessageProperty(propName);
            object value = props[propName];
            return value == null ? null : value.ToString();
		}
        
        /// <summary>
        /// Refreshes the property values "ias_Status", "ias_StatusTime" and
        /// "ias_TransmissionStatus" from the message repository when any of
        /// them is read. "ias_DeliveryCount" and "ias_MessageType" are set
        /// to 0 if they have no value yet. This does nothing for all other
        /// property values.
        /// </summary>
        /// <param name="propName"> property name to check </param>
        private void CheckSpecialMessageProperty(string propName) 
        {
            ValidatePropertyName(propName, ErrorCodes.GET_PROP);
            
            string colName;
            if ("ias_Status".Equals(propName)) {
                colName = "Status";
            } else if ("ias_DeliveryCount".Equals(propName)) {
                // Defaults to 0 only when unset, so a count already stored is kept and no
                // repository read is made.
                if (props[propName] == null) 
                    SetIntProperty(propName, 0);
				return;
            } else if ("ias_StatusTime".Equals(propName)) {
                colName = "StatusTime";
            } else if ("ias_MessageType".Equals(propName)) {
                if (props[propName] == null) {
                    //
                    // On server-side must set ias_MessageType=0. Otherwise
                    // client cannot set a filter on this property. So we 
                    // need to do this server-side as well.
                    //
                    SetIntProperty(propName, 0);
                }
				return;
            } else if ("ias_TransmissionStatus".Equals(propName)) {
                colName = "SyncStatus";  
            } else {
				return;
			}

			// The single placeholder is bound to msgid below, so the scalar comes from this
			// message's row.
			Filter filter = new FilterByCondition("dr.MsgId = ?", 1, null);
			try 
			{
				// The read runs in its own sub-transaction; EndSubTransaction is reached only on
				// success, and the finally block calls CleanUpSubTransaction either way. If no row
				// is found, the value already in the table is left as it was.
				BeanRepositoryTransaction trans = mgrBase.StartSubTransaction();
				object obj = mgrBase.msgRepos.GetScalar(colName,
					filter, new object[] {msgid}, trans);
				mgrBase.EndSubTransaction();
				// Stored through SetProperty so the scalar's runtime type picks the property type;
				// a DateTime, for example, would become a file-time long that GetProperty turns
				// back into a DateTime for ias_StatusTime.
				SetProperty(propName, obj);
			}
			catch (NotFoundException) {
				// do nothing
			}
			catch (BeanRepositoryException ex)
			{
				mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_READ_MSG_REPOS), 
					ex.Message, ErrorCodes.GET_PROP, ex.ErrorCode);
			}
			finally
			{
				mgrBase.CleanUpSubTransaction();
			}
        }
        

        /// <summary>
        /// A null value is stored as a null entry rather than removing the name. Other values are
        /// dispatched on their TypeCode to the typed setters, and types with no property type of
        /// their own are mapped onto the nearest one.
        /// </summary>
        public void SetProperty(string propName, object val)
        {
            ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            if (val == null) {
                props[propName] = null;
                return;
            }

            Type valueType = val.GetType();
            switch (Type.GetTypeCode(valueType)) {
            case TypeCode.Boolean :
                SetBooleanProperty(propName, (bool)val);
                break;
            case TypeCode.Byte :
                // A byte is kept as the sbyte with the same bits, e.g. 200 is stored as -56;
                // GetByteProperty reverses this.
                SetSbyteProperty(propName, unchecked((sbyte)(byte)val));
                break;
            case TypeCode.Char :
                // A char becomes a one-character string.
                SetStringProperty(propName, new String((char)val, 1));
                break;
            case TypeCode.Decimal :
                // Tries the narrowest integer that holds the value: 42m becomes int 42,
                // 3000000000m overflows Int32 and becomes a long, and 1e20m overflows both and
                // becomes a double. Decimal.ToInt32 truncates fractions, so 2.5m is stored as int
                // 2.
                decimal d = (decimal)val;
                try {
                    SetIntProperty(propName, Decimal.ToInt32(d));
                } catch (OverflowException) {
                    try {
                        SetLongProperty(propName, Decimal.ToInt64(d));
                    } catch (OverflowException) {
                        SetDoubleProperty(propName, Decimal.ToDouble(d));
                    }
                }
                break;
            case TypeCode.Double :
                SetDoubleProperty(propName, (double)val);
                break;
            case TypeCode.Empty :
                SetStringProperty(propName, null);
                break;
            case TypeCode.Int16 :
                SetShortProperty(propName, (short)val);
                break;
            case TypeCode.Int32 :
                SetIntProperty(propName, (int)val);
                break;
            case TypeCode.Int64 :
                SetLongProperty(propName, (long)val);
                break;
            case TypeCode.SByte :
                SetSbyteProperty(propName, (sbyte)val);
                break;
            case TypeCode.Single :
                SetFloatProperty(propName, (float)val);
                break;
            case TypeCode.String :
                SetStringProperty(propName, (string)val);
                break;
            case TypeCode.UInt16 :
                // Unsigned types are widened to a signed type that holds them: UInt16 to int and
                // UInt32 to long, while UInt64 is cast straight to long.
                SetIntProperty(propName, (UInt16)val);
                break;
            case TypeCode.UInt32 :
                SetLongProperty(propName, (UInt32)val);
                break;
            case TypeCode.UInt64 :
                SetLongProperty(propName, (long)(UInt64)val);
                break;
            case TypeCode.DateTime :
                // A DateTime is stored as its Windows file time, which GetProperty converts back
                // for ias_StatusTime.
                SetLongProperty(propName, ((DateTime)val).ToFileTime());
                break;
            default:
                // Any other type, such as DBNull or an arbitrary object, is stored as its ToString
                // text.
                SetStringProperty(propName, val.ToString());
                break;
            }
        }

		/// <summary>
		/// Like each typed setter, this replaces whatever value and type the name held before.
		/// </summary>
		public void SetBooleanProperty(string propName, bool val)
		{
			ValidatePropertyName(propName, ErrorCodes.SET_PROP);
			props[propName] = val;
		}

		public void SetSbyteProperty(string propName, sbyte val)
		{
		    ValidatePropertyName(propName, ErrorCodes.SET_PROP);
			props[propName] = val;
		}

		public void SetByteProperty(string propName, byte val)
		{
		    ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            // Stored as an sbyte with the same bits, as SetProperty stores a byte.
            props[propName] = unchecked((sbyte)val);
		}

		public void SetShortProperty(string propName, short val)
		{
		    ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

		public void SetIntProperty(string propName, int val)
		{
		    ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

		public void SetLongProperty(string propName, long val)
		{
			ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

		public void SetFloatProperty(string propName, float val)
		{
			ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

		public void SetDoubleProperty(string propName, double val)
		{
			ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

		public void SetStringProperty(string propName, string val)
		{
			ValidatePropertyName(propName, ErrorCodes.SET_PROP);
            props[propName] = val;
		}

        /// <summary>
        /// A null or empty name goes to ThrowError; GET_PROP picks the generic client error title
        /// and any other code picks the set-property title.
        /// </summary>
        private void ValidatePropertyName(string propName, ErrorCodes code)
        {
            if (propName == null || propName.Length == 0) {
                string s;
                if (code == ErrorCodes.GET_PROP)
                    s = ResMan.GetString(ResID.ERR_CLIENT);
                else 
                    s = ResMan.GetString(ResID.ERR_SET_PROP);
                mgrBase.ThrowError(s, ResMan.GetString(ResID.PROP_NAME_NOT_VALID, propName), code);
            }
        }
 
    #region Internal accessors

        /// <summary>
        /// True if this message was obtained by a receive with browse.
        /// </summary>
        internal bool InternalIsBrowsedMsg
        {
            get { return isBrowse; }
            set { isBrowse = value; }
        }
 
        internal long InternalContentSize
        {
            get { return contentSize; }
            set { contentSize = value; }
        }

        internal bool InternalInMemory
        {
			get { return inMemory; }
			set { inMemory = value; }
        }

	    internal string InternalMessageID
	    {
            set { msgid = value; }
	    }

		internal DateTime InternalTimestamp
		{
			set { timestamp = value; }
		}
        
		internal bool InternalRedelivered
		{
			set { redelivered = value; }
		}
        
		/// <summary>
		/// Typed as object so that null can mean no expiration, stored as DateTime.MaxValue; a
		/// non-null value must be a boxed DateTime.
		/// </summary>
		internal object InternalExpiration
		{
			set {
                if (value == null)
                    expiration = DateTime.MaxValue;
                else
				    expiration = (DateTime)value;
			}
		}

		internal ContentModeType ContentMode
		{
			get { return contentMode; }
			set { contentMode = value; }
		}
		/// <summary>
		/// Guard for body reads: it passes only after Reset has put the message in READING mode.
		/// </summary>
		protected void CheckIsReadable()
		{
			if (contentMode != ContentModeType.READING)
			{
				mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NOT_READABLE), ErrorCodes.MSG_READONLY);
			}
		}
		/// <summary>
		/// Guard for body writes: it passes only in WRITING mode, that is after construction or
		/// ClearBody.
		/// </summary>
		protected void CheckIsWriteable()
		{
            if (contentMode != ContentModeType.WRITING)
            {
                mgrBase.ThrowError(ResMan.GetString(ResID.MSG_NOT_WRITEABLE), ErrorCodes.MSG_READONLY);
            }
		}
        /// <summary>
        /// Copies the body held in the unacked message's parts into this message's content chunks,
        /// numbered from 1 by SeqNo, inside the caller's transaction. Every chunk except the last
        /// holds exactly split bytes, which ReadContent relies on when it maps a byte position to a
        /// chunk number and offset.
        /// </summary>
        internal void WriteContent(BeanRepositoryTransaction trans, UnackedMsg unackedMsg) {
            int  len      = 0;
            int  split    = 1048576; //default 1M
            int  grpCount = 0;
            byte[] srcPerSplit;
            byte[] transfer;
            bool  filled;

            String  msgId     = unackedMsg.MsgObject.MsgId;
            String[] partIds  = unackedMsg.MsgPartIds;

            // Content already exists; nothing to write.
            try {
                // Probes for one byte at chunk 1, offset 0. Finding it means the content was
                // already written, so the method returns without writing again; NotFoundException
                // is the expected path onward.
                mgrBase.msgRepos.GetContentBytesByChunk(msgId, 1, 0, new byte[1], 1, trans);
                return;
            } catch(NotFoundException){
                // we expect that nothing should be found.
            } catch (BeanRepositoryException ex) {
                mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_WRITING_MSG_REPOS),
                        ex.Message, ErrorCodes.GET_MSG, ex.ErrorCode);
            }
                
            // The chunk size comes from MAX_IN_MEMORY_MESSAGE_SIZE when set, rounded up to an even
            // number, e.g. 1001 becomes 1002 while 1000 stays; ReadContent derives split the same
            // way.
            if (mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE")!=null) {
                split = int.Parse((string)mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE"));
                split += split%2;
            }

            // Compressed path: raw part bytes are read into src and fed to the uncompressor, and
            // the output collects in groupBuf until split bytes are ready for one chunk. groupIdx
            // is not reset between parts, so a chunk can hold output from more than one part.
            if (GetBooleanProperty("ias_Compressed")) {
                byte[] groupBuf = new byte[split];
                int groupIdx    = 0;
                byte[] src      = new byte[split];
                bool needNewSrc = true;
                uncompressor    = new CompressHelper();

                // needNewSrc is still true when a part ends, so each following part starts with a
                // fresh read from its offset 0.
                for (int filePartCount=0 ; filePartCount<partIds.Length ; filePartCount++) {
                    int  srcReadIdx = 0;
                    filled = false;
                    while (true) {
                        if (needNewSrc) {
                            try {
                                len = (int)mgrBase.msgRepos.GetContentBytes(
                                     partIds[filePartCount], srcReadIdx, src, trans);
                            } catch (BeanRepositoryException ex) {
                                mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_WRITING_MSG_REPOS),
                                        ex.Message,ErrorCodes.GET_MSG, ex.ErrorCode);  
                            }
                            // if nothing read, this implies we're at the end of the input.
                            if (len <= 0) {
                                filled = true;
                                len    = 0;
                            }

                            // A short read also means the part has no more bytes, so only the
                            // bytes read are passed on and the part is marked filled. A part whose
                            // size is an exact multiple of split ends instead with the empty read
                            // above.
                            if (len < src.Length) {
                                byte[] shortSrc = new byte[len];
                                Array.Copy(src, 0, shortSrc, 0, len);
                                filled = true;
                                uncompressor.SetSource(shortSrc);
                            } else {
                                uncompressor.SetSource(src);
                            }

                            srcReadIdx+=len;
                            needNewSrc = false;
                        }
                        try {
                            // Uncompress writes into groupBuf starting at groupIdx and returns how
                            // many bytes it produced.
                            len = uncompressor.Uncompress(groupBuf, groupIdx);
                            groupIdx += len;
                        } catch (DllNotFoundException) {
                            mgrBase.ThrowError(ResMan.GetString(ResID.COMPRESS_DLL_NOT_FOUND), ErrorCodes.GET_MSG);
                        }

                        // Another read from the part happens only once the current source is used
                        // up.
                        if (!uncompressor.HasMoreSource())
                            needNewSrc = true;

                        // A chunk is written when groupBuf is full, or when the last part is
                        // exhausted and its source used up with output still pending; the latter
                        // gives the short final chunk.
                        if (groupIdx == split || 
                            ((filled && needNewSrc && filePartCount==partIds.Length-1) && groupIdx>0)) {
                            grpCount++;
                            MessageObject po = new MessageObject();
                            po.MsgId = msgId;
                            po.SeqNo = grpCount;
                            // The final chunk is trimmed to its real length, e.g. 300 pending
                            // bytes with split 1000 give a 300-byte chunk.
                            if (groupIdx < split) {
                                byte[] tmp = new byte[groupIdx];
                                Array.Copy(groupBuf, 0, tmp, 0, groupIdx);
                                po.Content = tmp;
                            } else {
                                po.Content = groupBuf;
                            }
                            groupIdx = 0;
                            try {
                                mgrBase.msgRepos.AddContentBytes(po, trans);
                            } catch (BeanRepositoryException ex) {
                                mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_WRITING_MSG_REPOS),
                                    ex.Message,ErrorCodes.GET_MSG, ex.ErrorCode);
                            }
                        }
                        
                        // Leaves the loop for this part only when the part is exhausted and its
                        // last source is fully uncompressed.
                        if (filled && needNewSrc )
                            break;
                    }
                }
            } else {
                // Uncompressed path: each part is read in pieces of up to split bytes and appended
                // to a memory stream. The stream gathers bytes across part boundaries until a full
                // chunk is ready.
                srcPerSplit = new byte[split];
                MemoryStream stream = new MemoryStream();

                for (int j=0; j<partIds.Length; j++) {
                    int readIdx = 0;
                    filled = true;
                    while (filled) {
                        try {
                            len = (int)mgrBase.msgRepos.GetContentBytes(
                                partIds[j], readIdx, srcPerSplit, trans);
                        } catch (BeanRepositoryException ex) {
                            mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_WRITING_MSG_REPOS),
                                ex.Message,ErrorCodes.GET_MSG, ex.ErrorCode);
                        }
                        // An empty read ends this part; a non-empty one is appended and advances
                        // the part offset.
                        if (len <= 0)
                            filled = false;
                        else {
                            stream.Write(srcPerSplit, 0, len);
                            readIdx += len;
                        }
                        // Flushes when at least split bytes are buffered, or when the last part
                        // has ended and bytes remain.
                        if (stream.Length >= split || 
                            ((!filled && j == partIds.Length - 1) && stream.Length>0)) {
                            grpCount++;
                            byte[] content = stream.ToArray();
                            stream.Position = 0;
                            stream.SetLength(0);
                            // The stream held less than split before a read of at most split
                            // bytes, so only a surplus under one chunk can remain, and it is
                            // written back for the next chunk. E.g. split 1000 with 600 buffered
                            // and a 1000-byte read gives 1600: 1000 go out and 600 stay.
                            if (content.Length > split) {
                                Array.Copy(content, 0, srcPerSplit, 0, split);
                                transfer = srcPerSplit;
                                stream.Write(content, split, content.Length - split);
                            } else {
                                transfer = content;
                            }
                            MessageObject po = new MessageObject();
                            po.MsgId = msgId;
                            po.SeqNo = grpCount;
                            po.Content = transfer;
                            try {
                                mgrBase.msgRepos.AddContentBytes(po, trans);
                            } catch(BeanRepositoryException ex) {
                                mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_WRITING_MSG_REPOS),
                                    ex.Message,ErrorCodes.GET_MSG, ex.ErrorCode);
                            }
                        }
                    }
                }
            } // endif
        }

        /// <summary>
        /// Fills dest from the stored chunks starting at readIndex and returns the number of bytes
        /// copied, or -1 for a null or empty dest. readIndex advances by that count, so repeated
        /// calls read on through the body until Reset rewinds it.
        /// </summary>
        internal long ReadContent(byte[] dest)  {
            int toread = dest == null ? 0 : dest.Length;
            long len = 0;
            long realLen = 0;
            long split = 1048576;
            // Must match the split WriteContent used, since every chunk but the last is taken to
            // be exactly split bytes long.
            if (mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE")!=null) {
                split = long.Parse((string)mgrBase.GetProperty("MAX_IN_MEMORY_MESSAGE_SIZE"));
                split += split%2;
            }

            if (dest==null || dest.Length == 0) {
                return -1;
            }
            int chunkSize;
            // The loop goes on while dest has room and the last read filled its whole request; a
            // short read means the body ended inside that chunk.
            do {
                // Maps the byte position to a 1-based chunk and an offset within it, then reads no
                // further than that chunk's end. E.g. with split 1000, readIndex 2500 and an
                // 800-byte dest: chunk 3 gives 500 bytes from offset 500, then chunk 4 gives the
                // other 300 from offset 0, and 800 is returned.
                int _offset      = (int)(readIndex % split);
                int _partNumber  = (int)(readIndex / split) + 1;
                chunkSize = (toread < ((int)split - _offset)) ? toread : ((int)split - _offset);
                byte[] temp = new byte[chunkSize];

                try {
                    BeanRepositoryTransaction trans = mgrBase.StartSubTransaction();
                    len = mgrBase.msgRepos.GetContentBytesByChunk(msgid,
                        _partNumber, _offset, temp, chunkSize, trans);
                    mgrBase.EndSubTransaction();
                } catch (NotFoundException) {
                    // No chunk at this position means the read ran past the end, so the bytes
                    // gathered so far are returned, 0 if none.
                    return realLen;
                } catch (BeanRepositoryException ex) {
                    mgrBase.ThrowError(ResMan.GetString(ResID.TROUBLE_READ_MSG_REPOS),
                        ex.Message, ErrorCodes.GET_MSG, ex.ErrorCode);
                } finally {
                    mgrBase.CleanUpSubTransaction();
                }
                // Copies the chunk's bytes to the next free position in dest, which is realLen.
                for (int i=0 ; i<len ; i++) {
                    dest[(int)realLen+i] = temp[i];
                }
                if (len > 0) {
                    readIndex += len;
                    realLen += len;
                    toread -= (int)len;
                }
            } while (toread > 0 && len == chunkSize);

            return realLen;
        }

    #endregion
    }
}
