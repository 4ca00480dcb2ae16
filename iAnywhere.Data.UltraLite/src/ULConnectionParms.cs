/*
 * Holds the parts of an UltraLite connection string as optional string properties and turns them
 * into one string with ToString. Each setter trims its input and rejects values that would break
 * the string apart. A blank result is stored as null, so ToString leaves that keyword out.
 * AdditionalParms is checked as a whole against a regular expression that is built the first time
 * that setter needs it. The other properties go through Check, which rejects any semicolon.
 */
using System;
using System.ComponentModel;
using System.Text;
using System.Text.RegularExpressions;

namespace iAnywhere.Data.UltraLite
{
	public class ULConnectionParms : System.ComponentModel.Component
	{
		/// <summary>
		/// Every field starts null, so a new instance renders as an empty string from ToString.
		/// </summary>
		public ULConnectionParms()
		{
			_additionalParms = null;
			_cacheSize = null;
			_connectionName = null;
			_databaseOnDesktop = null;
			_databaseOnDevice = null;
			_encryptionKey = null;
			_password = null;
			_userID = null;
		}

		private string _additionalParms;
		private string _cacheSize;
		private string _connectionName;
		private string _databaseOnDesktop;
		private string _databaseOnDevice;
		private string _encryptionKey;
		private string _password;
		private string _userID;

		/// <summary>
		/// Matches one pair: a name that does not start with ';', '=' or whitespace, then '=', then
		/// an optional value with no semicolon, e.g. "abc=123" or "abc=".
		/// </summary>
		const string		keyvalExpr = @"[^;=\s][^;=]*=\s*([^;][^;]*)?\s*";
		// eg: "abc=123; xyz =789" 
		const string		conStrExpr = @"\A[\s;]*(" + keyvalExpr + "(;\\s*(" + keyvalExpr + ")?)*)?\\z";
		/// <summary>
		/// Shared by all instances and created on the first AdditionalParms assignment. The full
		/// pattern allows leading whitespace or semicolons, then pairs separated by semicolons.
		/// Because the whole group is optional, an empty string also matches.
		/// </summary>
		static Regex		conRegEx;

		[
		DefaultValue(null),
		Description("Specifies additional parameters as a semicolon-separated list of name=value pairs."),
		]
		public string AdditionalParms {
			// Trimmed input must match conStrExpr, so " abc=123; xyz =789 " is accepted and "abc"
			// with no '=' throws ArgumentException naming AdditionalParms. An empty string passes
			// the check and is stored below as null.
			set {
				if(value != null) {
					value = value.Trim();
					if(conRegEx == null) {
						conRegEx = new Regex(conStrExpr);
					}
					if(!conRegEx.IsMatch(value)) {
						throw new ArgumentException(ULRes.GetString(ULResID.IDS_UL_INVALID_CONN_VAL
														, value, "AdditionalParms")
												  , "AdditionalParms");
					}

				}
				// Blank input becomes null, the same state as never set, so ToString emits nothing
				// for it.
				if(value == null || value.Length == 0)
					_additionalParms = null;
				else
					_additionalParms = value;
			}
			get {
				return _additionalParms;
			}
		}

		[
		DefaultValue(null),
		Description("Specifies the size of the cache."),
		]
		public string CacheSize {
			set {
				if(value != null) {
					// Check throws on any ';', because ToString writes the value unquoted and a
					// semicolon would split it into an extra pair.
					value = Check(value.Trim(), "CacheSize");
				}
				if(value == null || value.Length == 0)
					_cacheSize = null;
				else
					_cacheSize = value;
			}
			get {
				return _cacheSize;
			}
		}

		[
		DefaultValue(null),
		Description("Specifies a name for the connection."),
		]
		public string ConnectionName {
			set {
				if(value != null) {
					value = Check(value.Trim(), "ConnectionName");
				}
				if(value == null || value.Length == 0)
					_connectionName = null;
				else
					_connectionName = value;
			}
			get {
				return _connectionName;
			}
		}

		[
		Category("Identifying the database"),
		DefaultValue(null),
		Description("Specifies the path and filename of the UltraLite database on Windows desktop platforms."),
		]
		public string DatabaseOnDesktop {
			set {
				if(value != null) {
					value = Check(value.Trim(), "DatabaseOnDesktop");
				}
				if(value == null || value.Length == 0)
					_databaseOnDesktop = null;
				else
					_databaseOnDesktop = value;
			}
			get {
				return _databaseOnDesktop;
			}
		}

		[
		Category("Identifies the database"),
		DefaultValue(null),
		Description("Specifies the path and filename of the UltraLite database on the device."),
		]
		public string DatabaseOnDevice {
			set {
				if(value != null) {
					value = Check(value.Trim(), "DatabaseOnDevice");
				}
				if(value == null || value.Length == 0)
					_databaseOnDevice = null;
				else
					_databaseOnDevice = value;
			}
			get {
				return _databaseOnDevice;
			}
		}

		[
		DefaultValue(null),
		Description("Specifies a key for encrypting the database."),
		]
		public string EncryptionKey {
			set {
				if(value != null) {
					value = Check(value.Trim(), "EncryptionKey");
				}
				if(value == null || value.Length == 0)
					_encryptionKey = null;
				else
					_encryptionKey = value;
			}
			get {
				return _encryptionKey;
			}
		}


		[
		DefaultValue(null),
		Description("Specifies the password for the authenticated user."),
		]
		public string Password {
			set {
				if(value != null) {
					value = Check(value.Trim(), "Password");
				}
				if(value == null || value.Length == 0)
					_password = null;
				else
					_password = value;
			}
			get {
				return _password;
			}
		}

		[
		DefaultValue(null),
		Description("Specifies an authenticated user for the database."),
		]
		public string UserID {
			set {
				if(value != null) {
					value = Check(value.Trim(), "UserID");
				}
				if(value == null || value.Length == 0)
					_userID = null;
				else
					_userID = value;
			}
			get {
				return _userID;
			}
		}

		/// <summary>
		/// Writes the set values in a fixed order: ce_file, nt_file, con, uid, pwd, dbkey,
		/// cache_size, then the raw AdditionalParms. Each piece starts with ';', e.g. UserID "dba"
		/// and CacheSize "1m" give ";uid=dba;cache_size=1m". With nothing set the result is "".
		/// </summary>
		public override string ToString()
		{
			StringBuilder	b = new StringBuilder(128);

			if(_databaseOnDevice != null) {
				b.Append(";ce_file=").Append(_databaseOnDevice);
			}

			if(_databaseOnDesktop != null) {
				b.Append(";nt_file=").Append(_databaseOnDesktop);
			}

			if(_connectionName != null) {
				b.Append(";con=").Append(_connectionName);
			}

			if(_userID != null) {
				b.Append(";uid=").Append(_userID);
			}

			if(_password != null) {
				b.Append(";pwd=").Append(_password);
			}

			if(_encryptionKey != null) {
				b.Append(";dbkey=").Append(_encryptionKey);
			}

			if(_cacheSize != null) {
				b.Append(";cache_size=").Append(_cacheSize);
			}

			// AdditionalParms is appended as-is after one separator. Its pairs are not compared
			// against the keywords written above.
			if(_additionalParms != null) {
				b.Append(";").Append(_additionalParms);
			}

			return b.ToString();
		}


		/// <summary>
		/// Returns v unchanged unless it holds a ';', in which case it throws ArgumentException
		/// naming parmName. Null and empty strings pass through so the setters can turn them into
		/// null.
		/// </summary>
		internal static string Check(string v, string parmName)
		{
			if (v != null && v.Length > 0 && v.IndexOf(';') >= 0)
            {
                throw new ArgumentException(ULRes.GetString(ULResID.IDS_UL_INVALID_CONN_VAL,v, parmName), parmName);
                }
			return v;
		}

		public delegate void UnusedEventHandler(object sender, EventArgs args);
		UnusedEventHandler h;
        public event UnusedEventHandler UnusedEvent
        {
           [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            add
            {
                h += value;
            }
                [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
                remove
                {
                    h -= value;
            }
    }
        private void myMethods()
        {
            // Send
            h(this, new EventArgs());
        }
    }
}
