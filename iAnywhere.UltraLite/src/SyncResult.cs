/*
 * Wraps a native synchronization-result object that is known only by the integer key its native
 * constructor returns. Every property sends that key to one of two native libraries, chosen by
 * DatabaseManager._nonClient at the time of the call. The key therefore reaches the library that
 * created it only while that flag keeps its value. The native object is created in the constructor
 * and is released only by the finalizer, so it lives until garbage collection.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;


namespace iAnywhere.UltraLite
{
	public class SyncResult
	{
		/// <summary>
		/// Key of the native object; the constructor throws if the native call returns 0, so any
		/// object that is built has a nonzero key.
		/// </summary>
		internal int _jniKey;
		/// <summary>
		/// Used only by Timestamp, which needs the connection's own native key as well as this one.
		/// </summary>
		private Connection _connection;
		
		/// <summary>
		/// Each native entry point is declared twice, once per library, and the two forms differ
		/// only by the ULNET_ or ULNETC_ prefix; a new property needs both.
		/// </summary>
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_Constructor")]
		private static extern int ULNET_SR_Constructor();

		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_Constructor")]
		private static extern int ULNETC_SR_Constructor();

		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetAuthStatus")]
		internal static extern AuthStatusCode ULNET_SR_GetAuthStatus(int key);	
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetAuthStatus")]
		internal static extern AuthStatusCode ULNETC_SR_GetAuthStatus(int key);	
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetAuthValue")]
		internal static extern unsafe void ULNET_SR_GetAuthValue(int key, Int64 *pValue);
		
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetAuthValue")]
		internal static extern unsafe void ULNETC_SR_GetAuthValue(int key, Int64 *pValue);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetIgnoredRows")]
		internal static extern bool ULNET_SR_GetIgnoredRows(int key);
		
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetIgnoredRows")]
		internal static extern bool ULNETC_SR_GetIgnoredRows(int key);

		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetPartialDownloadRetained")]
		internal static extern bool ULNET_SR_GetPartialDownloadRetained(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetPartialDownloadRetained")]
		internal static extern bool ULNETC_SR_GetPartialDownloadRetained(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetStreamErrorCode")]
		internal static extern StreamErrorCode ULNET_SR_GetStreamErrorCode(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetStreamErrorCode")]
		internal static extern StreamErrorCode ULNETC_SR_GetStreamErrorCode(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetStreamErrorContext")]
		internal static extern StreamErrorContext ULNET_SR_GetStreamErrorContext(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetStreamErrorContext")]
		internal static extern StreamErrorContext ULNETC_SR_GetStreamErrorContext(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetStreamErrorID")]
		internal static extern StreamErrorID ULNET_SR_GetStreamErrorID(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetStreamErrorID")]
		internal static extern StreamErrorID ULNETC_SR_GetStreamErrorID(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetStreamErrorSystem")]
		internal static extern int ULNET_SR_GetStreamErrorSystem(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetStreamErrorSystem")]
		internal static extern int ULNETC_SR_GetStreamErrorSystem(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_Get_Timestamp")]
		internal static extern unsafe void ULNET_SR_Get_Timestamp(Int32 jniResultKey, Int32 jniConnKey, Int64* pTime);

		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_Get_Timestamp")]
		internal static extern unsafe void ULNETC_SR_Get_Timestamp(Int32 jniResultKey, Int32 jniConnKey, Int64* pTime);

		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_GetUploadOK")]
		internal static extern bool ULNET_SR_GetUploadOK(int key);
	
		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_GetUploadOK")]
		internal static extern bool ULNETC_SR_GetUploadOK(int key);
	
		[DllImport("ulnet9.dll", EntryPoint="ULNET_SR_Destructor")]
		private static extern void ULNET_SR_Destructor(int key);

		[DllImport("ulnetclient9.dll", EntryPoint="ULNETC_SR_Destructor")]
		private static extern void ULNETC_SR_Destructor(int key);

		internal SyncResult(Connection conn)
		{
			_connection = conn;

			// The same _nonClient check picks the library in every member, including the
			// finalizer.
			if (DatabaseManager._nonClient) 
			{
				_jniKey = ULNET_SR_Constructor();
			}
			else 
			{
				_jniKey = ULNETC_SR_Constructor();
			}
			// A zero key is treated as an allocation failure and reported as
			// SQLE_DYNAMIC_MEMORY_EXHAUSTED.
			if (_jniKey == 0) 
			{
				throw new SQLException(SQLCode.SQLE_DYNAMIC_MEMORY_EXHAUSTED,null,null,null);
			}

		} // SyncResult constructor

		public virtual AuthStatusCode AuthStatus 
		{ 
			get 
			{
				AuthStatusCode retVal;
				if (DatabaseManager._nonClient) 
				{
					retVal = ULNET_SR_GetAuthStatus(_jniKey);
				}
				else 
				{
					retVal = ULNETC_SR_GetAuthStatus(_jniKey);
				}
				return retVal;
			}
		}

		[CLSCompliant(false)]
		public virtual unsafe Int64 AuthValue
		{ 
			get 
			{
				// The native call writes the value through the pointer to this local, which is
				// then returned.
				Int64 tmp;
				if (DatabaseManager._nonClient) 
				{
					ULNET_SR_GetAuthValue(_jniKey, &tmp);
				}
				else 
				{
					ULNETC_SR_GetAuthValue(_jniKey, &tmp);
				}
				return tmp;
			}
		}

		public virtual bool IgnoredRows
		{ 
			get 
			{
				bool retVal;
				if (DatabaseManager._nonClient) 
				{
					retVal = ULNET_SR_GetIgnoredRows(_jniKey);
				}
				else 
				{
					retVal = ULNETC_SR_GetIgnoredRows(_jniKey);
				}
				return retVal;
			}
		}

		public virtual bool PartialDownloadRetained
		{ 
			get 
			{
				bool retVal;
				if (DatabaseManager._nonClient) 
				{
					retVal = ULNET_SR_GetPartialDownloadRetained(_jniKey);
				}
				else 
				{
					retVal = ULNETC_SR_GetPartialDownloadRetained(_jniKey);
				}
				return retVal;
			}
		}

		[CLSCompliant(false)]
		public virtual StreamErrorCode StreamErrorCode
		{ 
			get 
			{
				StreamErrorCode retCode;
				if (DatabaseManager._nonClient) 
				{
					retCode = ULNET_SR_GetStreamErrorCode(_jniKey);
				}
				else 
				{
					retCode = ULNETC_SR_GetStreamErrorCode(_jniKey);
				}
				return retCode;
			}
		}

		public virtual StreamErrorContext StreamErrorContext
		{ 
			get 
			{
				StreamErrorContext retCode;
				if (DatabaseManager._nonClient) 
				{
					retCode = ULNET_SR_GetStreamErrorContext(_jniKey);
				}
				else 
				{
					retCode = ULNETC_SR_GetStreamErrorContext(_jniKey);
				}
				return retCode;
			}
		}

		public virtual StreamErrorID StreamErrorID
		{ 
			get 
			{
				StreamErrorID retCode;
				if (DatabaseManager._nonClient) 
				{
					retCode = ULNET_SR_GetStreamErrorID(_jniKey);
				}
				else 
				{
					retCode = ULNETC_SR_GetStreamErrorID(_jniKey);
				}
				return retCode;
			}
		}

		public virtual Int32 StreamErrorSystem
		{ 
			get 
			{
				int retCode;
				if (DatabaseManager._nonClient) 
				{
					retCode = ULNET_SR_GetStreamErrorSystem(_jniKey);
				}
				else 
				{
					retCode = ULNETC_SR_GetStreamErrorSystem(_jniKey);
				}
				return retCode;
			}
		}

		[CLSCompliant(false)]
		public unsafe virtual DateTime Timestamp
		{ 
			get 
			{
				// A connection key of 0 is treated as a closed connection, and the native call is
				// skipped.
				if (_connection._jniKey == 0)
				{
					throw new SQLException(SQLCode.SQLE_ULTRALITE_OBJ_CLOSED,"Connection",null,null);
				}
				Int64 retVal;
				if (DatabaseManager._nonClient) 
				{
					ULNET_SR_Get_Timestamp(_jniKey, _connection._jniKey, &retVal);
				}
				else 
				{
					ULNETC_SR_Get_Timestamp(_jniKey, _connection._jniKey, &retVal);
				}
				// Negative results are clamped to 0, which maps to the Unix epoch, 1970-01-01
				// 00:00:00.
				if(retVal < 0)
					retVal = 0;
				// Multiplying by 10000 turns milliseconds into 100-nanosecond DateTime ticks, and
				// 621355968000000000 is the tick count of the Unix epoch; for example, retVal 1500
				// gives 15,000,000 ticks past the epoch, which is 1.5 seconds after midnight on
				// 1970-01-01.
				return new DateTime(retVal * 10000L + 621355968000000000L);
			}
		}

		public virtual bool UploadOK
		{ 
			get 
			{
				bool retVal;
				if (DatabaseManager._nonClient) 
				{
					retVal = ULNET_SR_GetUploadOK(_jniKey);
				}
				else 
				{
					retVal = ULNETC_SR_GetUploadOK(_jniKey);
				}
				return retVal;
			}
		}

		/// <summary>
		/// Frees the native object through the library that _nonClient selects when the finalizer
		/// runs; no other member frees it.
		/// </summary>
		~SyncResult()
		{
			if (DatabaseManager._nonClient) 
			{
				ULNET_SR_Destructor(_jniKey);
			}
			else 
			{
				ULNETC_SR_Destructor(_jniKey);
			}
		}//destroy jni(SyncResult)

	} // Class SyncResult
} // Namespace UltraLite
