using System;
using System.ComponentModel;
using System.Runtime.InteropServices;
using iAnywhere.UltraLite.Rowset;


namespace iAnywhere.UltraLite
{
	/// <summary>
	/// Get or Set the Information in the DatabaseNameParms structure.
	/// </summary>
	/// <remarks>
	/// The <see cref="DatabaseNameParms" /> structure holds information related to formulating the database file string.
	/// </remarks>	
	public class DatabaseNameParms : Component
	{
    /// <summary>
    /// Event occurring when the DatabaseNameParms object is first used by a
    /// ULConnection or ULCreateDatabase command.
    /// </summary>
    public event UnusedEventHandler UnusedEvent = null;

    /// <summary>A method delegate that defines the event when the DatabaseNameParms object is
    /// first used by a ULConnection or ULCreateDatabase command.</summary>
    public delegate void UnusedEventHandler(Object sender, System.EventArgs args);

		/// <summary>
		/// Kind of native structure to build; the public constructor uses DATABASE_NAME_PARMS,
		/// ConnectionParms uses CONNECTION_PARMS and CreateParms uses CREATE_PARMS, so each
		/// subclass gets a native object with its extra fields.
		/// </summary>
		internal const int DATABASE_NAME_PARMS = 0;
		internal const int CONNECTION_PARMS = 1;
		internal const int CREATE_PARMS = 2;

		/// <summary>
		/// Native unique key to the PDataNameParms object held by this <see cref="DatabaseNameParms" /> object.
		/// </summary>
		/// <remarks>
		/// An application does not need to use this value.
		/// </remarks>
		internal int _natKey;
		
		/// <summary>
		/// Keyword codes passed to the native get and set calls; each value must match the one the
		/// native library expects for that field.
		/// </summary>
		private const int DATABASE_ON_CE = 10;
		private const int DATABASE_ON_DESKTOP = 11;
		private const int ADDITIONAL = 13;
		private const int PARMS_USED = 12;
		private const int CE_DEFAULT = 14;
		private const int DESKTOP_DEFAULT = 15;
		private const int TO_STRING = 16;
		
        /// <summary>
        /// See <see cref="DatabaseOnCE" />.
        /// </summary>
		private string			_databaseOnCE;

		/// <summary>
		/// See <see cref="DatabaseOnDesktop" />.
		/// </summary>
		private string			_databaseOnDesktop;
		
		/// <summary>
		/// See <see cref="AdditionalParms" />.
		/// </summary>
		private string			_additionalParms;

		/// <summary>
		/// See <see cref="GetDefaults" />.
		/// </summary>
		static private string	_ceDefault;

		/// <summary>
		/// See <see cref="GetDefaults" />.
		/// </summary>
		static private string	_desktopDefault;

		/// <summary>
		/// Each native entry point exists in two libraries; DatabaseManager._nonClient chooses
		/// which one every call in this class goes to, so one object must keep using the same
		/// library from construction to destruction.
		/// </summary>
		[DllImport("ulnet9.dll")]
		static private extern int ULNET_DNP_Constructor(
  		int				structType );

		[DllImport("ulnetclient9.dll")]
		static private extern int ULNETC_DNP_Constructor(
  		int				structType );

		[DllImport("ulnet9.dll")]
		static private extern unsafe char * ULNET_DNP_GetString(
  		int				key,
  		int            	keyword );

		[DllImport("ulnetclient9.dll")]
		static private extern unsafe char * ULNETC_DNP_GetString(
 		int				key,
  		int            	keyword );

		[DllImport("ulnet9.dll")]
		static private extern unsafe void ULNET_DNP_SetString(
  		int				key,
  		int            	keyword,
		char * value );

		[DllImport("ulnetclient9.dll")]
		static private extern unsafe void ULNETC_DNP_SetString(
  		int				key,
  		int            	keyword,
		char* value);

		[DllImport("ulnet9.dll")]
		static private extern void ULNET_DNP_Destruct(
  		int				key );

		[DllImport("ulnetclient9.dll")]
		static private extern void ULNETC_DNP_Destruct(
  		int				key);

		/// <summary>
		/// Construct a new <see cref="DatabaseNameParms" /> object.
		/// </summary>
		public DatabaseNameParms()
		{
			// A zero key means the native object was not created, and every later call needs a
			// valid key, so construction fails at once.
			if (DatabaseManager._nonClient)
				_natKey = ULNET_DNP_Constructor(DATABASE_NAME_PARMS);
			else
				_natKey = ULNETC_DNP_Constructor(DATABASE_NAME_PARMS);
			if (_natKey == 0)
				throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseNameParms", null, null);
			// Only the public constructor loads defaults here; subclasses call their own
			// GetDefaults after their native parts exist.
			GetDefaults();
		}

		/// <summary>
		/// Construct a new <see cref="DatabaseNameParms" /> object.
		/// </summary>
		/// <param name="structType">The kind of native structure to create.</param>
		internal DatabaseNameParms(int structType)
		{
			// Defaults are not read here, because a derived class must first finish building its
			// own state before its GetDefaults runs.
			if (DatabaseManager._nonClient)
				_natKey = ULNET_DNP_Constructor(structType);
			else
				_natKey = ULNETC_DNP_Constructor(structType);

			if (_natKey == 0)
				throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "DatabaseNameParms", null, null);
		}

		/// <summary>
		/// Sets and Gets the string that describes which database to
		/// use when the term database_on_CE is used
		/// </summary>
		/// <remarks>
		/// In the database name parms string a user needs to be able to specify
		/// different database names for desktop and CE.
		/// </remarks>
		public string DatabaseOnCE
		{
			set
			{
				// A null or empty value clears the setting both in the managed field and in the
				// native structure by passing a null pointer.
				if (value != null && value.Length > 0)
				{
					// Setting the same value again skips the native call.
					if (!value.Equals(_databaseOnCE))
					{
						_databaseOnCE = value;
						unsafe
						{
							// The array is pinned only for the duration of the native call.
							fixed (char * v = ValueSupport.ToNullArray(value))
							{
								if (DatabaseManager._nonClient)
									ULNET_DNP_SetString(_natKey, DATABASE_ON_CE, v);
								else
									ULNETC_DNP_SetString(_natKey, DATABASE_ON_CE, v);
							}
						}
					}
				}
				else
				{
					// The managed copy becomes null, not the default, so the getter returns null
					// after clearing.
					_databaseOnCE = null;
					unsafe 
					{ 
						if (DatabaseManager._nonClient)
							ULNET_DNP_SetString(_natKey, DATABASE_ON_CE, null);
						else
							ULNETC_DNP_SetString(_natKey, DATABASE_ON_CE, null);
					}
				}
			}
			get
			{
				return _databaseOnCE;
			}

		}

		/// <summary>
		/// Sets and Gets the string which describes which database to
		/// use when the term database_on_Desktop is used
		/// </summary>
		/// <remarks>
		/// In the database name parms string a user needs to be able to specify
		/// different database names for desktop and CE. This sets the name of
		/// the database that will be used when on Desktop.
		/// </remarks>
		public string DatabaseOnDesktop
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_databaseOnDesktop))
					{
						_databaseOnDesktop = value;
						unsafe
						{
							fixed (char * v = ValueSupport.ToNullArray(value))
							{
								if (DatabaseManager._nonClient)
									ULNET_DNP_SetString(_natKey, DATABASE_ON_DESKTOP, v);
								else
									ULNETC_DNP_SetString(_natKey, DATABASE_ON_DESKTOP, v);
							}
						}
					}
				}
				else
				{
					_databaseOnDesktop = null;
					unsafe 
					{ 
						if (DatabaseManager._nonClient)
							ULNET_DNP_SetString(_natKey, DATABASE_ON_DESKTOP, null);
						else
							ULNETC_DNP_SetString(_natKey, DATABASE_ON_DESKTOP, null);
					}
				}
			}
			get
			{
				return _databaseOnDesktop;
			}
		}


		/// <summary>
		/// Gets and Sets the additional parameters to be used for connecting
		/// to the database.
		/// </summary>
		public string AdditionalParms
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_additionalParms))
					{
						_additionalParms = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						   if (DatabaseManager._nonClient)
								ULNET_DNP_SetString(_natKey, ADDITIONAL, v);
						   else
								ULNETC_DNP_SetString(_natKey, ADDITIONAL, v);
						  }
						}
					}
				}
				else
				{
					_additionalParms = null;
					unsafe { if (DatabaseManager._nonClient)
							ULNET_DNP_SetString(_natKey, ADDITIONAL, null);
							else
							ULNETC_DNP_SetString(_natKey, ADDITIONAL, null);
					}
				}
			}
			get
			{
				return _additionalParms;
			}
		}

		/// <summary>
		/// Returns the parms which describe what database will be used.
		/// </summary>
		public string ParmsUsed
		{
			get
			{
				unsafe
				{
					char * parmsUsed;
					if (DatabaseManager._nonClient)
						parmsUsed = ULNET_DNP_GetString(_natKey, PARMS_USED);
					else
						parmsUsed = ULNETC_DNP_GetString(_natKey, PARMS_USED);
					// The returned native pointer is read up to its terminating null character.
					return new string(parmsUsed);
				}
			}
		}

		/// <summary>
		/// Return a string describing the <see cref="DatabaseNameParms" /> object.
		/// </summary>
		/// <returns>A string describing the DatabaseNameParms object.</returns>
		public override string ToString()
		{
			unsafe
			{
				char * str;
				if (DatabaseManager._nonClient)
					str = ULNET_DNP_GetString(_natKey, TO_STRING);
				else
					str = ULNETC_DNP_GetString(_natKey, TO_STRING);

				return ValueSupport.CharPtrToString(str);
			}
		}

		/// <summary>
		/// Get the default Database Name Parms from the native
		/// <see cref="DatabaseNameParms" /> structure.
		/// </summary>
		internal void GetDefaults()
		{
			unsafe
			{
				char * v;
				// Defaults are cached in static fields and read from native code only on the first
				// construction; later objects copy the cached strings.
				if (_ceDefault == null)
				{
					if (DatabaseManager._nonClient)
						v = ULNET_DNP_GetString(_natKey, CE_DEFAULT);
					else
						v = ULNETC_DNP_GetString(_natKey, CE_DEFAULT);
					_ceDefault = new string(v);
					
				}
				// Only the managed fields are filled; nothing is written back to the native
				// structure, so the getters report the defaults without a native set.
				_databaseOnCE = _ceDefault;

				if (_desktopDefault == null)
				{
					if (DatabaseManager._nonClient)
						v = ULNET_DNP_GetString(_natKey, DESKTOP_DEFAULT);
					else
						v = ULNETC_DNP_GetString(_natKey, DESKTOP_DEFAULT);
					_desktopDefault = new string(v);
				}
				_databaseOnDesktop = _desktopDefault;
			}
		}

		/// <summary>
		/// Dispose of the native header.
		/// </summary>
		/// <param name="disposing">Indicates whether managed objects should be disposed.</param> 
		protected override void Dispose(bool disposing)
		{
			// Guarded by the key so that a repeated Dispose does not destroy the native object
			// twice; zeroing the key marks it as released.
			if (_natKey != 0)
			{
				if (DatabaseManager._nonClient)
					ULNET_DNP_Destruct(_natKey);
				else
					ULNETC_DNP_Destruct(_natKey);
				_natKey = 0;
				GC.SuppressFinalize(this);
			}
		}
	}
}
