/*
 * Wraps message handles from an unmanaged messaging library in managed classes. NativeMessage
 * keeps a native message handle and its manager and passes each header and property access to a
 * P/Invoke function. When a typed getter's native call returns false, it calls the manager's
 * ThrowError. NativeBinaryMessage adds a second handle for reading and writing the body as a
 * sequence of typed values. Strings come back either as pointers to UTF-16 text or through
 * StringBuilder buffers that are read in chunks or grown. Disposal runs through the Component base
 * classes, and NativeMessage's Dispose hands its message handle back to the manager for deletion.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using System.Text;

namespace iAnywhere.QAnywhere.Client
{
	/// <summary>
	/// Component base for NativeMessage, so that Dispose on a message reaches the override that
	/// releases the native handle.
	/// </summary>
	internal class MessageSupport : System.ComponentModel.Component {
		/// <summary>
		/// Designer container, created in InitializeComponent and disposed only when Dispose is
		/// called with disposing true.
		/// </summary>
		private System.ComponentModel.Container components = null;

		internal MessageSupport() {
			InitializeComponent();
		}

		protected override void Dispose( bool disposing ) {
			// The owned container is released only on explicit disposal, not from a finalizer
			// path, because other managed objects may already be gone then.
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}

		#endregion
	}

	#region class ManagerSupport

	/// <summary>
	/// Component base with the same designer container and disposal pattern as MessageSupport.
	/// </summary>
	internal class ManagerSupport : System.ComponentModel.Component {
		private System.ComponentModel.Container components = null;

		internal ManagerSupport() {
			InitializeComponent();
		}

		/// <summary>
		/// Disposes the owned container only on explicit disposal, then lets Component finish its
		/// own cleanup.
		/// </summary>
		protected override void Dispose( bool disposing ) {
			if(disposing) {
				if(components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		#region Component Designer generated code

		private void InitializeComponent() {
			this.components = new System.ComponentModel.Container();
		}
		#endregion
	}
	#endregion

	#region class NativeMessage

	/// <summary>
	/// Abstract managed view of one native message. Every header and property member forwards the
	/// stored handle to a native function. Subclasses supply ClearBody for their body format.
	/// </summary>
	internal abstract class NativeMessage
		: MessageSupport, QAMessage {
		/// <summary>
		/// Owning manager, used to raise errors after failed native reads and to delete the native
		/// message on disposal.
		/// </summary>
		internal NativeManagerBase mgr;
		/// <summary>
		/// Native message handle, passed as the first argument to every _QAMessage_ call.
		/// </summary>
		private IntPtr msg;

		//---------------- externs

		//--- message externs
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_getMessageID( IntPtr msg );		

		/// <summary>
		/// The native side writes the timestamp into the referenced long, which the Timestamp
		/// property reads as a Windows file time.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_getTimestamp(
			IntPtr msg,
			[In, Out]ref long ts );

		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_getInReplyToID( IntPtr msg );		

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setInReplyToID(
			IntPtr msg,
			string id );

		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_getReplyToAddress( IntPtr msg );		

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setReplyToAddress(
			IntPtr msg,
			string id );

		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_getAddress( IntPtr msg );		

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setAddress(
			IntPtr msg,
			string id );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getRedelivered( IntPtr msg );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_getExpiration(
			IntPtr msg,
			[In, Out]ref long expiration );

		[DllImport("qany10.dll")]
		internal static extern int _QAMessage_getPriority( IntPtr msg );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setPriority(
			IntPtr msg,
			int priority );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_clearProperties( IntPtr msg );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_propertyExists(
			IntPtr msg,
			string propName );

		[DllImport("qany10.dll")]
		internal static extern int _QAMessage_getPropertyType(
			IntPtr msg,
			string propName );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getBooleanProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref bool val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getByteProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref sbyte val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getShortProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref short val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getIntProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref int val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getLongProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref long val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getFloatProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref float val );

		[DllImport("qany10.dll")]
		internal static extern bool _QAMessage_getDoubleProperty(
			IntPtr msg,
			string propName,
			[In, Out]ref double val );

		/// <summary>
		/// Copies up to maxLen characters of the property, starting at offset, into buf and returns
		/// a count. The return value drives the chunked loop in GetStringProperty.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern int _QAMessage_getStringProperty(
			IntPtr msg,
			string propName,
			int offset,
			StringBuilder buf,
			int maxLen );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setBooleanProperty(
			IntPtr msg,
			string propName,
			bool val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setByteProperty(
			IntPtr msg,
			string propName,
			sbyte val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setShortProperty(
			IntPtr msg,
			string propName,
			short val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setIntProperty(
			IntPtr msg,
			string propName,
			int val );

		/// <summary>
		/// The 64-bit and floating-point setters take their value by reference, so the native
		/// function receives the value's address, not the value itself.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setLongProperty(
			IntPtr msg,
			string propName,
			ref long val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setFloatProperty(
			IntPtr msg,
			string propName,
			ref float val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setDoubleProperty(
			IntPtr msg,
			string propName,
			ref double val );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_setStringProperty(
			IntPtr msg,
			string propName,
			string val );

		/// <summary>
		/// The begin, next and end enumeration functions must be used together: begin returns a
		/// handle, next fills names until it returns a negative value, and end releases the handle.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_beginEnumPropertyNames(
			IntPtr msg );

		[DllImport("qany10.dll")]
		internal static extern int _QAMessage_nextPropertyName(
			IntPtr msg,
			IntPtr handle,
			StringBuilder name,
			int maxlen );

		[DllImport("qany10.dll")]
		internal static extern void _QAMessage_endEnumPropertyNames(
			IntPtr msg,
			IntPtr handle );

		//---------------- constructor, destructor

		internal NativeMessage(
			NativeManagerBase mgr,
			IntPtr msg )
		{
			// The handle is stored as given. The constructor does not check it for zero.
			this.msg = msg;
			this.mgr = mgr;
		}

		public abstract void ClearBody();

		//---------------- implementation of QAMessage interface

		public String MessageID {
			get {
				// The native getter returns a pointer to UTF-16 text. PtrToStringUni copies it
				// into a managed string, and a zero pointer becomes null.
				IntPtr p = _QAMessage_getMessageID( msg );
				if ( p == IntPtr.Zero ) {
					return null;
				}
                return Marshal.PtrToStringUni(p);
            }
		}
		
		public System.DateTime Timestamp {
			get {
				long ts = 0;
				_QAMessage_getTimestamp( msg,
							 ref ts );
				// The native value is a Windows file time, 100-nanosecond ticks since 1601, turned
				// into a UTC DateTime. Expiration below uses local-time conversion instead.
				return System.DateTime.FromFileTimeUtc( ts );
			}
		}
		
		public String InReplyToID {
			get {
				// A zero pointer means no reply ID is set and yields null. Otherwise the UTF-16
				// text is copied into a managed string.
				IntPtr p = _QAMessage_getInReplyToID( msg );
				if ( p == IntPtr.Zero ) {
					return null;
				}
                return Marshal.PtrToStringUni(p);
			}
			set {
				// The managed string is marshalled by the default string marshaller for this
				// P/Invoke.
				_QAMessage_setInReplyToID( msg, value );
			}
		}
		
		public String ReplyToAddress {
			get {
				// A zero pointer yields null, as for the other string headers.
				IntPtr p = _QAMessage_getReplyToAddress( msg );
				if ( p == IntPtr.Zero ) {
					return null;
				}
                return Marshal.PtrToStringUni(p);
			}
			set {
				_QAMessage_setReplyToAddress( msg, value );
			}
		}
		
		public String Address {
			get {
				// A zero pointer yields null. Otherwise the destination address is copied from
				// native UTF-16 text.
				IntPtr p = _QAMessage_getAddress( msg );
				if ( p == IntPtr.Zero ) {
					return null;
				}
                return Marshal.PtrToStringUni(p);
			}

			set {
				_QAMessage_setAddress( msg, value );
			}
		}
		
		public bool Redelivered {
			get {
				// Passes the native flag through unchanged.
				return _QAMessage_getRedelivered( msg );
			}
		}
		
		public System.DateTime Expiration {
			get {
				long expiration = 0;
				_QAMessage_getExpiration( msg, ref expiration );
				// A native value of zero means the message has no expiration and is reported as
				// DateTime.MaxValue. Any other value is a file time converted to local time.
				if ( expiration != 0 ) {
					return System.DateTime.FromFileTime( expiration );
				} else {
					return System.DateTime.MaxValue;
				}
			}
		}
		
		public int Priority {
			get {
				// Priority is read and written as a plain int, with no range check on the managed
				// side.
				return _QAMessage_getPriority( msg );
			}

			set {
				_QAMessage_setPriority( msg, value );
			}
		}
		
		public void ClearProperties() {
			_QAMessage_clearProperties( msg );
		}

		public bool PropertyExists( String propName ) {
			return _QAMessage_propertyExists( msg, propName );
		}
		
		public System.Collections.IEnumerator GetPropertyNames() {
			// Names are collected eagerly into a queue, so the returned enumerator walks a
			// snapshot. Changing properties afterwards does not affect it, and the native handle
			// is already released.
			Queue names = new Queue();
			IntPtr handle = _QAMessage_beginEnumPropertyNames( msg );
			StringBuilder nameBuf = new StringBuilder(256);
			// A zero handle from begin means nothing can be enumerated, and an empty enumerator is
			// returned without calling end.
			if (handle != IntPtr.Zero) {
				while (true) {
					// Each call refills the same 256-character buffer with the next name. A
					// negative result ends the loop.
					int result = _QAMessage_nextPropertyName( msg,
										  handle,
										  nameBuf,
										  256 );
					if ( result < 0 ) {
						break;
					}
					names.Enqueue(nameBuf.ToString());
				}
				// Releases the enumeration handle once the loop finishes.
				_QAMessage_endEnumPropertyNames( msg,
								 handle );
			}

			return names.GetEnumerator();
		}
		
		public PropertyType GetPropertyType( String propName ) {
			// The native type code is cast straight to PropertyType, so the two numbering schemes
			// must match.
			return (PropertyType) _QAMessage_getPropertyType( msg,
								   propName );
		}
		
		public virtual System.Object GetProperty( String propName ) {
		    // Picks the typed getter from the property's stored type and boxes the result. Any
		    // type code not listed here yields null.
		    switch( GetPropertyType( propName ) ) {
				case PropertyType.BOOLEAN: {
		            return GetBooleanProperty( propName );
				}
		        case PropertyType.BYTE: {
		            // BYTE properties are read as sbyte here, while GetByteProperty reads a byte
		            // through the short getter.
		            return GetSbyteProperty( propName );
		        }
		    
		        case PropertyType.SHORT: {
		            return GetShortProperty( propName );
				}
		    
	            case PropertyType.INT: {
		            return GetIntProperty( propName );
				}
		    
		        case PropertyType.LONG: {
					long val = GetLongProperty( propName );
					// Only the STATUS_TIME property is turned back into a DateTime. It is treated
					// as a local file time, matching how SetProperty stores DateTime values with
					// ToFileTime. Other long properties stay long, including DateTime values
					// stored under other names.
					if (propName.Equals(MessageProperties.STATUS_TIME)) {
						System.DateTime dt = System.DateTime.FromFileTime(val);
						return dt;
					} else {
			            return val;
					}
				}
		    
		        case PropertyType.FLOAT: {
		            return GetFloatProperty( propName );
		        }
		    
	            case PropertyType.DOUBLE: {
		            return GetDoubleProperty( propName );
		        }
		    
		        case PropertyType.STRING: {
		            return GetStringProperty( propName );
				}
			}
			return null;
		}
		
		public bool GetBooleanProperty( String propName ) {
			bool val = false;
			// A false return from the native getter is passed to the manager's ThrowError. The
			// default false is returned only if that call comes back.
			if ( ! _QAMessage_getBooleanProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public sbyte GetSbyteProperty( String propName ) {
			sbyte val = 0;
			if  ( ! _QAMessage_getByteProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return val;
		}

		public byte GetByteProperty( String propName ) {
			// Byte properties are stored as shorts, as SetByteProperty and SetProperty's Byte case
			// show. So the value is read with the short getter and narrowed: a stored 200 comes
			// back as byte 200.
			short val = 0;
			if  ( ! _QAMessage_getShortProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return (byte)val;
		}
		
		public short GetShortProperty( String propName ) {
			short val = 0;
			if  ( ! _QAMessage_getShortProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public int GetIntProperty( String propName ) {
			int val = 0;
			if  ( ! _QAMessage_getIntProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public long GetLongProperty( String propName ) {
			long val = 0;
			if  ( ! _QAMessage_getLongProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public float GetFloatProperty( String propName ) {
			float val = 0;
			if  ( ! _QAMessage_getFloatProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public double GetDoubleProperty( String propName ) {
			double val = 0;
			if  ( ! _QAMessage_getDoubleProperty( msg,
							      propName,
							      ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public String GetStringProperty( String propName ) {
			// Stays null if the first native call returns -1, so a property that cannot be read as
			// a string yields null rather than an error.
			String retVal = null;
			
			int offset = 0;
			// Reads the value in chunks through a 255-character buffer, moving offset by each
			// returned count. A count of 254 or more means there may be more text. For example,
			// counts of 254, 254 and 92 read offsets 0, 254 and 508, then stop, joining 600
			// characters.
			while ( true ) {
				StringBuilder buf = new StringBuilder(255);
				int result = _QAMessage_getStringProperty( msg,
									   propName,
									   offset,
									   buf,
									   255 );
				// -1 ends the read and keeps whatever text has been gathered so far.
				if ( result == -1 ) {
					break;
				}
				if ( retVal == null ) {
					retVal = buf.ToString();
				} else {
					retVal += buf.ToString();
				}
				if (result < 254) {
					break;
				}
				offset += result;
			}
			return retVal;
		}

		public void SetProperty(
			String propName,
			System.Object val )
		{
			// A null value has no type to dispatch on, so it is rejected before GetType would
			// fail.
			if ( val == null ) {
				throw new System.ArgumentNullException();
			}

			System.Type cls = val.GetType();

			// Chooses the storage type from the runtime type code. Unsigned types are widened to
			// the next larger signed type: byte goes to short, ushort to int and uint to long.
			// This keeps their full range.
			switch ( System.Type.GetTypeCode( cls ) ) {
				case TypeCode.Boolean: {
					SetBooleanProperty( propName, (bool) val );
					break;
				}
						
				case TypeCode.Byte: {
					SetShortProperty( propName, (byte) val );
					break;
				}
						
				case TypeCode.Char: {
					// A char is stored as a one-character string, so GetProperty returns it as a
					// string, not a char.
					SetStringProperty( propName, new String( ((char)val), 1 ) );
					break;
				}
						
				case TypeCode.Decimal: {
					// Tries the narrowest exact integer first, falling back on overflow. For
					// example, 42m is stored as int, 3000000000m overflows Int32 and is stored as
					// long, and 1e20m overflows both and becomes a double. Fractional parts are
					// truncated by the integer conversions when they succeed.
					decimal byVal = (decimal) val;
					try {
						SetIntProperty( propName, decimal.ToInt32(byVal) );
					} catch(System.OverflowException) {
						try {
							SetLongProperty( propName, decimal.ToInt64(byVal) );
						} catch(System.OverflowException) {
							SetDoubleProperty( propName, decimal.ToDouble(byVal) );
						}
					}
					break;
				}
						
				case TypeCode.Double: {
					SetDoubleProperty( propName, (double) val );
					break;
				}
						
				case TypeCode.Empty: {
					SetStringProperty( propName, null );
					break;
				}
						
				case TypeCode.Int16: {
					SetShortProperty( propName, (short) val );
					break;
				}
						
				case TypeCode.Int32: {
					SetIntProperty( propName, (int) val );
					break;
				}
						
				case TypeCode.Int64: {
					SetLongProperty( propName, (long) val );
					break;
				}
						
				case TypeCode.SByte: {
					SetSbyteProperty( propName, (sbyte) val );
					break;
				}
						
				case TypeCode.Single: {
					SetFloatProperty( propName, (float) val );
					break;
				}
						
				case TypeCode.String: {
					SetStringProperty( propName, (String) val );
					break;
				}
						
				case TypeCode.UInt16: {
					SetIntProperty( propName, (ushort) val );
					break;
				}
						
				case TypeCode.UInt32: {
					SetLongProperty( propName, (uint) val );
					break;
				}
						
				case TypeCode.UInt64: {
					// ulong is cast to long before storing, so the property is read back as a
					// signed long.
					SetLongProperty( propName, (long) (ulong) val );
					break;
				}
						
				case TypeCode.DateTime: {
					System.DateTime dt = (System.DateTime) val;
					// Stored as a local-time file time. GetProperty turns it back into a DateTime
					// only for the STATUS_TIME name.
					SetLongProperty( propName, dt.ToFileTime() );
					break;
				}
						
				default: {
					// Any other type, such as an enum or an object, is stored as its ToString
					// text, so it reads back as a string.
					SetStringProperty( propName, val.ToString() );
					break;
				}
			}
		}
		
		public void SetBooleanProperty(
			String propName,
			bool val )
		{
			_QAMessage_setBooleanProperty( msg,
						       propName,
						       val );
		}
		
		public void SetSbyteProperty(
			String propName,
			sbyte val )
		{
			_QAMessage_setByteProperty( msg,
						       propName,
						       val );
		}
		
		public void SetByteProperty(
			String propName,
			byte val )
		{
			// Byte values are widened and stored through the native short setter. GetByteProperty
			// reads them back the same way.
			_QAMessage_setShortProperty( msg,
						       propName,
						       val );
		}
		
		public void SetShortProperty(
			String propName,
			short val )
		{
			_QAMessage_setShortProperty( msg,
						       propName,
						       val );
		}
		
		public void SetIntProperty(
			String propName,
			int val )
		{
			_QAMessage_setIntProperty( msg,
						       propName,
						       val );
		}
		
		public void SetLongProperty(
			String propName,
			long val )
		{
			// The local copy is passed by reference to the native setter, which takes the value's
			// address.
			_QAMessage_setLongProperty( msg,
						       propName,
						       ref val );
		}
		
		public void SetFloatProperty(
			String propName,
			float val )
		{
			_QAMessage_setFloatProperty( msg,
						       propName,
						       ref val );
		}
		
		public void SetDoubleProperty(
			String propName,
			double val )
		{
			_QAMessage_setDoubleProperty( msg,
						       propName,
						       ref val );
		}
		
		public void SetStringProperty(
			String propName,
			String val )
		{
			_QAMessage_setStringProperty( msg,
						       propName,
						       val );
		}

		/// <summary>
		/// Exposes the raw message handle to other classes in this assembly, for example manager
		/// calls that need the native message.
		/// </summary>
		internal IntPtr Native {
			get {
				return msg;
			}
		}

		protected override void Dispose( bool disposing ) {
            // Asks the manager to delete the native message on every Dispose call, whether
            // disposing is true or false, and then runs Component's disposal.
            mgr.DeleteMsg(msg);
            base.Dispose (disposing);
        }
    }
	#endregion
	
	#region class NativeBinaryMessage

	/// <summary>
	/// Binary message with two native handles: binMsg for the body stream, and the base class's msg
	/// for headers and properties. Reads and writes go through the body handle in sequence.
	/// </summary>
	internal class NativeBinaryMessage
		: NativeMessage, QABinaryMessage {
		/// <summary>
		/// Native body handle, used by every _QABinaryMessage_ call. Only the base message handle
		/// is deleted on Dispose.
		/// </summary>
		private IntPtr binMsg;

		//---------------- externs

		//--- binary message externs

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readBoolean(
			IntPtr msg,
			[In, Out]ref bool val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readByte(
			IntPtr msg,
			[In, Out]ref sbyte val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readChar( 
			IntPtr msg,
			[In, Out]ref char val );
		
		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readShort(
			IntPtr msg,
			[In, Out]ref short val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readInt(
			IntPtr msg,
			[In, Out]ref int val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readLong(
			IntPtr msg,
			[In, Out]ref long val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readFloat(
			IntPtr msg,
			[In, Out]ref float val );

		[DllImport("qany10.dll")]
		internal static extern bool _QABinaryMessage_readDouble(
			IntPtr msg,
			[In, Out]ref double val );

		/// <summary>
		/// Fills val with up to len characters and returns a status. GetString treats -1 as an
		/// error and -2 as a buffer that is too small.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern int _QABinaryMessage_readString(
			IntPtr msg,
			StringBuilder val,
			int len );

		/// <summary>
		/// Copies up to len bytes into the managed array and returns the native count.
		/// </summary>
		[DllImport("qany10.dll")]
		internal static extern int _QABinaryMessage_readBinary(
			IntPtr msg,
			[In, Out]byte[] val,
			int len );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeBoolean(
			IntPtr msg,
			bool val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeByte(
			IntPtr msg,
			sbyte val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeChar( 
			IntPtr msg,
			char val );
		
		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeShort(
			IntPtr msg,
			short val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeInt(
			IntPtr msg,
			int val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeLong(
			IntPtr msg,
			[In, Out]ref long val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeFloat(
			IntPtr msg,
			[In, Out]ref float val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeDouble(
			IntPtr msg,
			[In, Out]ref double val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeString(
			IntPtr msg,
			string val );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_writeBinary(
			IntPtr msg,
			byte[] val,
			int offset,
			int len );

		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_reset(
			IntPtr msg );
		
		[DllImport("qany10.dll")]
		internal static extern void _QABinaryMessage_getBodyLength(
			IntPtr msg,
			[In, Out]ref long len );

		//---------------- constructor, destructor

		internal NativeBinaryMessage(
			NativeManagerBase mgr,
			IntPtr binMsg,
			IntPtr msg )
			: base(mgr, msg) 
		{
			this.binMsg = binMsg;
		}

		/// <summary>
		/// For binary messages, clearing the body goes through the same native reset as Reset.
		/// </summary>
		public override void ClearBody()
		{
			Reset();
		}
		
		public bool ReadBoolean() {
			bool val = false;
			// A false return from the native reader is passed to the manager's ThrowError. The
			// default value is returned only if that call comes back.
			if ( ! _QABinaryMessage_readBoolean( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public sbyte ReadSbyte() {
			sbyte val = 0;
			if ( ! _QABinaryMessage_readByte( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}

		public char ReadChar() {
			char val = '\0';
			if ( ! _QABinaryMessage_readChar( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public short ReadShort() {
			short val = 0;
			if ( ! _QABinaryMessage_readShort( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public int ReadInt() {
			int val = 0;
			if ( ! _QABinaryMessage_readInt( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public long ReadLong() {
			long val = 0;
			if ( ! _QABinaryMessage_readLong( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public float ReadFloat() {
			float val = 0;
			if ( ! _QABinaryMessage_readFloat( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public double ReadDouble() {
			double val = 0;
			if ( ! _QABinaryMessage_readDouble( binMsg, ref val ) ) {
				mgr.ThrowError();
			}
			return  val;
		}
		
		public String ReadString() {
			// Starts with 1024 characters and doubles after each -2 result, repeating the read
			// with the larger buffer. For example, a 3000-character string fails at 1024 and 2048
			// and is read at 4096.
			int bufSize = 1024;
			String retVal = "";
			StringBuilder buf;
			
			while ( true ) {
				buf = new StringBuilder(bufSize);
				int result = _QABinaryMessage_readString( binMsg,
									  buf,
									  bufSize );
				// -1 is passed to the manager as an error. Any result other than -2 ends the loop.
				if ( result == -1 ) {
					mgr.ThrowError();
				}
				if ( result != -2 ) {
					break;
				}
				bufSize *= 2;
			}
			// Takes the text from the last buffer, the one whose call did not report -2.
			retVal = buf.ToString();
			
			return  retVal;
		}
		
		public int ReadBinary(
			byte[] bytes,
			int len )
		{
			// The native count is returned unchanged. This method does not call ThrowError.
			return _QABinaryMessage_readBinary( binMsg,
							    bytes,
							    len );
		}
		
		public void WriteBoolean( bool val ) {
			_QABinaryMessage_writeBoolean( binMsg, val );
		}
		
		public void WriteSbyte( sbyte val ) {
			_QABinaryMessage_writeByte( binMsg, val );
		}

		public void WriteChar( char val ) {
			_QABinaryMessage_writeChar( binMsg, val );
		}
		
		public void WriteShort( short val ) {
			_QABinaryMessage_writeShort( binMsg, val );
		}
		
		public void WriteInt( int val ) {
			_QABinaryMessage_writeInt( binMsg, val );
		}
		
		public void WriteLong( long val ) {
			// The value is passed by reference, so the native writer receives its address, like
			// the long, float and double setters.
			_QABinaryMessage_writeLong( binMsg, ref val );
		}
		
		public void WriteFloat( float val ) {
			_QABinaryMessage_writeFloat( binMsg, ref val );
		}
		
		public void WriteDouble( double val ) {
			_QABinaryMessage_writeDouble( binMsg, ref val );
		}
		
		public void WriteString(String val) {
			_QABinaryMessage_writeString( binMsg, val );
		}
		
		public void WriteBinary(
			byte[] val,
			int offset,
			int len )
		{
			// Writes len bytes of val starting at offset. The array and range are passed to the
			// native writer unchecked.
			_QABinaryMessage_writeBinary( binMsg, val, offset, len );
		}

		public void Reset() {
			// Calls the native reset on the body handle. ClearBody also goes through here.
			_QABinaryMessage_reset( binMsg );
		}

		public long BodyLength {
			get {
				long len = 0;
				// The native side writes the length into the referenced long, which starts at
				// zero.
				_QABinaryMessage_getBodyLength( binMsg, ref len );
				return len;
			}
		}
	}
	#endregion
}
