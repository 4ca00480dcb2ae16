using System;
using System.Runtime.InteropServices;
using iAnywhere.UltraLite.Rowset;


namespace iAnywhere.UltraLite
{
	/// <summary>
	/// Get or Set the Information in the ConnectionParms structure 
	/// (See <see cref="DatabaseNameParms" />)
	/// </summary>
	/// <remarks>
	/// The connection parms structure is the same as the database
	/// name parms structure with five more elements: connection name,
	/// user ID, password, encryption key and cache size.
	/// 
	/// The <see cref="CreateParms" /> is derived from the <see cref="ConnectionParms" />.
	/// So we create one of those objects for the NKEY.
	/// </remarks>
  public class ConnectionParms : DatabaseNameParms
  {
 		/// <summary>
 		/// Keyword codes for the connection fields, used only with the CP native calls.
 		/// </summary>
 		private const int CON = 30;
		private const int USERID = 31;
		private const int PASSWORD = 32;
		private const int KEY = 33;
		private const int UID_DEFAULT = 34;
		private const int PWD_DEFAULT = 35;
    private const int CACHE_SIZE = 36;

		private string			_connectionName;
		private string			_userID;
		private string			_password;
		private string			_encryptionKey;
		private string			_cacheSize;

		/// <summary>
		/// Shared by all instances; see GetDefaults.
		/// </summary>
		static private string	_uidDefault;
		static private string	_pwdDefault;

		[DllImport("ulnet9.dll")]
		static private extern unsafe char * ULNET_CP_GetString(
  		int				key,
  		int            	keyword );

		[DllImport("ulnetclient9.dll")]
		static private extern unsafe char * ULNETC_CP_GetString(
  		int				key,
  		int            	keyword );

    [DllImport("ulnet9.dll")]
    static private extern unsafe void ULNET_CP_SetString(
      int				key,
      int            	keyword,
      char * value );

    [DllImport("ulnetclient9.dll")]
    static private extern unsafe void ULNETC_CP_SetString(
      int				key,
      int            	keyword,
      char * value );

		/// <summary>
		/// Creates a new <see cref="ConnectionParms" /> object.
		/// </summary>
		public ConnectionParms() : base( CONNECTION_PARMS )
		{
  		// Calls this class's GetDefaults, which also runs the base version, so both file names and
  		// login defaults are loaded.
  		GetDefaults();
		}

		/// <summary>
		/// Used by CreateParms, which loads defaults itself once its schema object exists.
		/// </summary>
		internal ConnectionParms( int structType ) : base( structType )
		{
		}

		/// <summary>
		/// Set the connection name.
		/// </summary>
		public string ConnectionName
		{
			set
			{
				// Same rule as the base class: null or empty clears the field and the native
				// value; an unchanged value makes no native call.
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_connectionName))
					{
						_connectionName = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						    if (DatabaseManager._nonClient)
									ULNET_CP_SetString(_natKey, CON, v);
						    else
									ULNETC_CP_SetString(_natKey, CON, v);
                  }
                  }
					}
				}
				else
				{
					_connectionName = null;
					unsafe 
					{ 
						if (DatabaseManager._nonClient)
							ULNET_CP_SetString(_natKey, CON, null);
						else
							ULNETC_CP_SetString(_natKey, CON, null);
					}
				}
			}
			get
			{
				return _connectionName;
			}
		}

		/// <summary>
		/// The user ID used to connect with
		/// </summary>
		/// <remarks>
		/// This user ID is used to make the connection. If no
		/// value is specified the default from the native structure is used.
		/// </remarks>
		public string UserID
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_userID))
					{
						_userID = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						    if (DatabaseManager._nonClient)
									ULNET_CP_SetString(_natKey, USERID, v);
						    else
									ULNETC_CP_SetString(_natKey, USERID, v);
                  }
                  }
					}
				}
				else
				{
					_userID = null;
					unsafe 
					{ 
						if (DatabaseManager._nonClient)
							ULNET_CP_SetString(_natKey, USERID, null);
						else
							ULNETC_CP_SetString(_natKey, USERID, null);
					}
				}
			}
			get
			{
				return _userID;
			}
		}

		/// <summary>
		/// The password associated with the specified UserID
		/// </summary>
		/// <remarks>
		/// If no value is specified the default from the native structure is used.
		/// </remarks>
		public string Password
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_password))
					{
						_password = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						    if (DatabaseManager._nonClient)
									ULNET_CP_SetString(_natKey, PASSWORD, v);
						    else
									ULNETC_CP_SetString(_natKey, PASSWORD, v);
                  }
                  }
					}
				}
				else
				{
					_password = null;
					unsafe
					{
						if (DatabaseManager._nonClient)
							ULNET_CP_SetString(_natKey, PASSWORD, null);
						else
							ULNETC_CP_SetString(_natKey, PASSWORD, null);
					}
				}
			}
			get
			{
				return _password;
			}
		}

		/// <summary>
		/// Gets and Sets the encryption key
		/// </summary>
		public string EncryptionKey
		{
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_encryptionKey))
					{
						_encryptionKey = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						    if (DatabaseManager._nonClient)
									ULNET_CP_SetString(_natKey, KEY, v);
						    else
									ULNETC_CP_SetString(_natKey, KEY, v);
                  }
                  }
					}
				}
				else
				{
					_encryptionKey = null;
					unsafe
					{
						if (DatabaseManager._nonClient)
							ULNET_CP_SetString(_natKey, KEY, null);
						else
							ULNETC_CP_SetString(_natKey, KEY, null);
					}
				}
			}
			get
			{
				return _encryptionKey;
			}
		}

    /// <summary>
    /// Gets and sets the cache size limit
    /// </summary>
    /// <remarks>
    /// This sets the maximum cache size.
    /// </remarks>
    public string CacheSize
    {
			set
			{
				if (value != null && value.Length > 0)
				{
					if (!value.Equals(_cacheSize))
					{
						_cacheSize = value;
						unsafe
						{
						  fixed (char * v = ValueSupport.ToNullArray(value))
						  {
						    if (DatabaseManager._nonClient)
									ULNET_CP_SetString(_natKey, CACHE_SIZE, v);
						    else
									ULNETC_CP_SetString(_natKey, CACHE_SIZE, v);
                  }
                  }
					}
				}
				else
				{
					_cacheSize = null;
					unsafe
					{
						if (DatabaseManager._nonClient)
							ULNET_CP_SetString(_natKey, CACHE_SIZE, null);
						else
							ULNETC_CP_SetString(_natKey, CACHE_SIZE, null);
					}
				}
			}
			get
			{
				return _cacheSize;
			}
    }
    
    /// <summary>
    /// Hides the base method instead of overriding it, so which version runs depends on the static
    /// type of the reference making the call.
    /// </summary>
    internal new void GetDefaults()
		{
			base.GetDefaults();
			unsafe
			{
				// Both defaults are read together, so checking _uidDefault alone is enough to tell
				// whether _pwdDefault has been loaded.
				if ( _uidDefault == null ) //Only set the defaults once in a program
				{
					char * v;
					if (DatabaseManager._nonClient)
						v = ULNET_CP_GetString(_natKey, UID_DEFAULT);
					else
						v = ULNETC_CP_GetString(_natKey, UID_DEFAULT);
					_uidDefault = new string(v);
										
					if (DatabaseManager._nonClient)
						v = ULNET_CP_GetString(_natKey, PWD_DEFAULT);
					else
						v = ULNETC_CP_GetString(_natKey, PWD_DEFAULT);
					_pwdDefault = new string(v);
				}
				// As in the base class, only the managed copies are set; the native structure
				// keeps its own defaults.
				_userID = _uidDefault;
				_password = _pwdDefault;
			}
		}
    
    /// <summary>
    /// Builds a new native object and copies each value through its setter, so non-empty values are
    /// pushed to the new native structure. The new object starts from the defaults, and null values
    /// are written as clears.
    /// </summary>
    internal ConnectionParms CloneConnectionParms()
    {
      // This runs its own GetDefaults before the copies are made.
      ConnectionParms cParms = new ConnectionParms();
      cParms.DatabaseOnCE = DatabaseOnCE;
      cParms.DatabaseOnDesktop = DatabaseOnDesktop;
      cParms.AdditionalParms = AdditionalParms;
      cParms.ConnectionName = ConnectionName;
      cParms.UserID = UserID;
      cParms.Password = Password;
      cParms.EncryptionKey = EncryptionKey;
      cParms.CacheSize = CacheSize;
      return cParms;
    }
  }
}
