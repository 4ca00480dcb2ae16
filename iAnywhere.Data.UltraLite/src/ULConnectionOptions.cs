/*
 * Wraps a native connection-string object created through ULNativeIface. The constructor parses
 * the given string into a native handle, and the getters ask that handle for the full string or
 * for single items. SetConnectionString destroys any earlier handle before it creates a new one,
 * and the finalizer destroys the current one. While the handle is zero, the getters return null.
 */
using System;
using System.Text;
using System.Windows.Forms;

using A = iAnywhere.Data.UltraLite;
namespace iAnywhere.Data.UltraLite
{
	internal sealed class ULConnectionOptions
	{
		/// <summary>
		/// Native parse error codes 1 to 5 map in order to these messages; for example, code 3
		/// selects IDS_AMP_INVALID_CONN_STR_NOT_FOUND.
		/// </summary>
		static private A.ULResID[] MapOptErrors = new A.ULResID[] {
			A.ULResID.IDS_AMP_INVALID_CONN_STR_MEMORY_ERROR,
			A.ULResID.IDS_AMP_INVALID_CONN_STR_CONVERSION_ERROR,
			A.ULResID.IDS_AMP_INVALID_CONN_STR_NOT_FOUND,
			A.ULResID.IDS_AMP_INVALID_CONN_STR_PARSE_ERROR,
			A.ULResID.IDS_AMP_INVALID_CONN_STR_UN_MATCHED_QUOTE
		};
		private ULNativeIface _iface;
		private IntPtr _natObj = IntPtr.Zero;

		public ULConnectionOptions( string connString, ULNativeIface iface )
		{
			_iface = iface;
			SetConnectionString( connString );
		}

		~ULConnectionOptions()
		{
			Cleanup();
		}

		public IntPtr GetNativeObject()
		{
			return _natObj;
		}

		private void Cleanup()
		{
			if( _natObj != IntPtr.Zero ) {
				_iface.ConnStringDestroy( _natObj );
			}
		}

		public unsafe void SetConnectionString( string connString )
		{
			Cleanup();
			A.ULResID resId;
			int errorCode;
			_natObj = _iface.ConnStringCreate( connString, &errorCode );
			if( _natObj == IntPtr.Zero ) {
				// A failed parse leaves a zero handle and sets errorCode; any code outside
				// 1..MapOptErrors.Length falls back to the generic invalid-string message.
				if( errorCode > 0 && errorCode <= MapOptErrors.Length ) {
					resId = MapOptErrors[errorCode-1];
				} else {
					resId = A.ULResID.IDS_AMP_INVALID_CONN_STR_ERROR;
				}
				throw new ArgumentException(  ULRes.GetString( resId, connString), "connectionString" );
			}
		}

		public string GetConnectionString()
		{
			if( _natObj == IntPtr.Zero ) {
				return null;
			}
			// A first call with no buffer and length 0 returns the needed length; zero means there
			// is nothing to return.
			int bufLen = _iface.ConnStringGetFullString( _natObj, null, 0 );
			if( bufLen == 0 ) {
				return null;
			}
			StringBuilder strB = new StringBuilder( bufLen + 1 );
			_iface.ConnStringGetFullString( _natObj, strB, strB.Capacity );
			return strB.ToString();
		}

		/// <summary>
		/// Key aliases are tried in this order, and the first one found in the string supplies the
		/// value.
		/// </summary>
		static private string[] s_database = new string[] { "dbn", "nt_file", "dbf" };
		static private string[] s_uid = new string[] { "uid", "userid", "user id" };

		public String GetDatabase()
		{
			if( _natObj == IntPtr.Zero ) {
				return null;
			}
			StringBuilder sb = new StringBuilder( 129 );

			foreach( string item in s_database ) {
				if( _iface.ConnStringGetItem( _natObj, item, sb, sb.Capacity ) == true ) {
					return sb.ToString();
				}
			}
			return null;
		}

		internal String GetUser()
		{
			if( _natObj == IntPtr.Zero ) {
				return null;
			}
			StringBuilder sb = new StringBuilder( 129 );

			foreach( string item in s_uid ) {
				if( _iface.ConnStringGetItem( _natObj, item, sb, sb.Capacity ) == true ) {
					return sb.ToString();
				}
			}
			return null;
		}

		/// <summary>
		/// Adds a key/value item to the current native handle.
		/// </summary>
		internal void AppendKey( string key, string value )
		{
			 _iface.ConnStringAppendItem( _natObj, key, value );
		}
	}
}
