/*
 * Binds the exports of a native client library, ulnetclient16.dll, to managed code. Each static
 * extern maps one export, and each public instance method passes its arguments unchanged to the
 * extern of the same name without the ULNative prefix, then returns that extern's result. An
 * ULClientIface object can therefore stand wherever ULNativeIface is expected. Connections,
 * prepared statements, result sets, schemas, connection-string objects and callback objects cross
 * the boundary as untyped IntPtr handles, which the DLL returns directly or writes through IntPtr*
 * arguments. Exports named Close or Destroy take those handles back. Most exports return a 4-byte
 * BOOL and deliver values through caller-supplied pointers or StringBuilder buffers, and the class
 * itself holds no state.
 */
namespace iAnywhere.Data.UltraLite
{
	using System;
    using System.Runtime.InteropServices;
    using System.Text;

	/// <summary>
	/// Internal class deriving from ULNativeIface. Its externs are public static, so code in the
	/// assembly can call the DLL either directly or through an instance. The instance methods add
	/// no argument checks, no conversions and no error translation. A false return, a zero handle
	/// or an unfilled buffer reaches the caller exactly as the DLL produced it. No import sets
	/// SetLastError, so Marshal.GetLastWin32Error carries nothing from these calls.
	/// </summary>
	internal class ULClientIface : ULNativeIface
	{
		/// <summary>
		/// DllImport needs a compile-time constant, so the library name is a const shared by every
		/// import, and changing it retargets all of them at once. The runtime loads the file on the
		/// first call to any import. A missing file then raises DllNotFoundException at that call,
		/// and a missing export raises EntryPointNotFoundException at the first call to that
		/// import, not when the class loads.
		/// </summary>
		private const string _dllName = "ulnetclient16.dll";

		/// <summary>
		/// Takes connection parameters as a string rather than a handle, so nothing here can be
		/// queried afterwards: the DLL receives code as an address for a ULSQLCode and parms as a
		/// writable UTF-16 buffer. Unlike most StringBuilder parameters in this class, parms has no
		/// capacity argument beside it. The native buffer therefore has whatever size
		/// parms.Capacity had at the call. The bool result is marshaled from a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDBMgrDropDatabase")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDBMgrDropDatabase (String connParms, ULSQLCode* code, StringBuilder parms);

		/// <summary>
		/// Follows the same pattern as the drop import, with connParms and createParms each sent as
		/// a separate UTF-16 string. The DLL writes a code through code and text into parms, whose
		/// size again comes only from parms.Capacity. code must point at memory that stays valid
		/// and fixed for the whole call, such as a local variable's address or a pinned field.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDBMgrCreateDatabase")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDBMgrCreateDatabase (String connParms, String createParms, ULSQLCode* code, StringBuilder parms);

		/// <summary>
		/// how is an Int32 here, while the connection-level ConnValidateDatabase takes its how as
		/// an Int16. A caller that shares one value between the two must narrow it for the
		/// connection form. For example, 1 passes both ways unchanged, but anything above 32767
		/// cannot reach the connection export.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDBMgrValidateDatabase")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDBMgrValidateDatabase (String connParms, Int32 how, ULSQLCode* code, StringBuilder parms);

        /// <summary>
        /// The only import in the class with neither arguments nor a result. No CharSet is given
        /// because nothing is marshaled, and no handle is involved, so the call does not depend on
        /// an open connection.
        /// </summary>
        [DllImport(_dllName, EntryPoint="ULNativeDBMgrSignalSyncIsComplete")]
        public static extern void ULNativeDBMgrSignalSyncIsComplete();

		/// <summary>
		/// Returns the new connection handle directly as an IntPtr rather than through an out
		/// pointer. connOpts is itself an opaque IntPtr, not a string. Because the result is a bare
		/// IntPtr, a zero handle has to be told apart by the caller. The codes and text written
		/// through code and parms are what the caller can inspect.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnOpen")]
		public static extern unsafe IntPtr ULNativeConnOpen (IntPtr connOpts, ULSQLCode* code, StringBuilder parms);

		/// <summary>
		/// Has no return value, so code and parms are the only things the DLL reports back. Nothing
		/// in this class clears or tracks the caller's copy of natConn after the call.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnClose")]
		public static extern unsafe void ULNativeConnClose (IntPtr natConn, ULSQLCode* code, StringBuilder parms);

		/// <summary>
		/// Writes a handle through ret and returns a BOOL. indexName is sent as a separate UTF-16
		/// string next to tableName. The Table exports further down name their handle parameter
		/// natRS, so the IntPtr type does not distinguish a table handle from a result-set handle,
		/// and the compiler will accept either in either place.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnOpenTable")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnOpenTable (IntPtr natConn, String tableName, String indexName, IntPtr* ret);

		/// <summary>
		/// No CharSet appears because no string is marshaled. The DLL writes a schema handle
		/// through ret, and ret must point at an IntPtr that stays addressable for the duration of
		/// the call.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetSchema (IntPtr natConn, IntPtr* ret);

		/// <summary>
		/// Takes only the connection handle and returns the 4-byte BOOL. Any detail about a false
		/// result is not returned here. The connection-level error exports below take the same
		/// natConn.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnCommit")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnCommit (IntPtr natConn);

		/// <summary>
		/// Has the same shape as commit: the handle goes in and a BOOL comes out, with no other
		/// argument.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnRollback")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnRollback (IntPtr natConn);

		/// <summary>
		/// The DLL writes an Int16 through val. The managed side reserves exactly two bytes, so the
		/// native side must write a 16-bit value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGlobalAutoIncrementUsage")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGlobalAutoIncrementUsage (IntPtr natConn, Int16* val);

		/// <summary>
		/// The DLL writes an unsigned 64-bit value through val. Its type differs from the signed
		/// Int64 used by most length and offset outputs in this class.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetLastIdentity")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetLastIdentity (IntPtr natConn, UInt64* val);

		/// <summary>
		/// newKey is marshaled as an ordinary UTF-16 string in one direction only. The DLL sends
		/// nothing back except the BOOL.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnChangeEncryptionKey")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnChangeEncryptionKey (IntPtr natConn, String newKey);

		/// <summary>
		/// threshold and the written count are both UInt32. This differs from ResultSetGetRowCount,
		/// which uses signed Int32 for both. pubs is a single string, so any list of several
		/// publications has to be encoded inside that one string by the caller.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnCountUploadRows")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnCountUploadRows (IntPtr natConn, String pubs, UInt32 threshold, UInt32* count);

		/// <summary>
		/// The DLL writes a ULDateTime through ret by address. Since it is a raw pointer, no
		/// marshaling copy takes place, and the managed ULDateTime layout must match byte for byte
		/// what the DLL writes.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetLastDownloadTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetLastDownloadTime (IntPtr natConn, String pubList, ULDateTime* ret);

		/// <summary>
		/// The DLL writes a UUID into the caller's byte buffer. No length travels with the pointer,
		/// so the buffer must be large enough for everything the DLL writes.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetNewUUID")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetNewUUID (IntPtr natConn, Byte* uuid);

		/// <summary>
		/// uid and pwd are both sent as plain UTF-16 strings. Only the BOOL comes back.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGrantConnectTo")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnGrantConnectTo (IntPtr natConn, String uid, String pwd);

		/// <summary>
		/// Has the same string-in, BOOL-out shape as the other publication-list calls, with pubList
		/// passed as one string.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnResetLastDownloadTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnResetLastDownloadTime (IntPtr natConn, String pubList);

		/// <summary>
		/// Takes only a user id string alongside the handle. It mirrors the grant import but has no
		/// password argument.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnRevokeConnectFrom")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnRevokeConnectFrom (IntPtr natConn, String uid);

		/// <summary>
		/// Takes only the connection handle and returns a BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnRollbackPartialDownload")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnRollbackPartialDownload (IntPtr natConn);

		/// <summary>
		/// This export and the stop import that follows take only the handle. Any pairing between
		/// the two rests in native state on natConn, not in this class.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnStartSynchronizationDelete")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnStartSynchronizationDelete (IntPtr natConn);

		/// <summary>
		/// Has the same shape as the start import: the handle goes in and a BOOL comes out.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnStopSynchronizationDelete")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnStopSynchronizationDelete (IntPtr natConn);

		/// <summary>
		/// how is an Int16 here, unlike the Int32 of the database-manager form. tableName goes as a
		/// UTF-16 string.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnValidateDatabase")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnValidateDatabase (IntPtr natConn, Int16 how, String tableName);

		/// <summary>
		/// The DLL fills value up to capacity and separately writes a one-byte flag through isNull.
		/// A null property can therefore be reported apart from the text. The marshaler sizes the
		/// native buffer from value.Capacity, so capacity should not exceed that figure. The flag
		/// is a raw byte, not a marshaled bool, and the caller reads it as a byte.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetDatabaseProperty")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetDatabaseProperty (IntPtr natConn, String propName, StringBuilder value, Int32 capacity, Byte* isNull);

		/// <summary>
		/// optName and value are both in-only UTF-16 strings.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnSetDatabaseOption")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnSetDatabaseOption (IntPtr natConn, String optName, String value);

        /// <summary>
        /// syncParms is marshaled as a string. data is an opaque IntPtr that passes through
        /// untouched, so whatever it points at must stay valid for as long as the DLL uses it.
        /// </summary>
        [DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnSynchronize")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnSynchronize (IntPtr natConn, String syncParms, IntPtr data);

		/// <summary>
		/// Fills nine separate outputs in one call. Every pointer must be valid and fixed for the
		/// duration, and streamErrorParameters is a StringBuilder with no capacity argument. The
		/// flag outputs arrive as single bytes rather than bools. For example, the caller passes
		/// the address of a Byte local for uploadOK and reads that byte afterwards.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetSyncResult")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnGetSyncResult (IntPtr natConn, ULAuthStatusCode* authStatus, Int64* authValue, Byte* ignoredRows, Byte* partialDownloadRetained, ULStreamErrorCode* streamErrorCode, StringBuilder streamErrorParameters, int* streamErrorSystem, ULDateTime* timestamp, Byte* uploadOK);

		/// <summary>
		/// callback is a raw IntPtr, so the DLL keeps no managed reference. isNull is a Boolean
		/// without a MarshalAs attribute and is therefore marshaled as a 4-byte Win32 BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnSetSyncListener")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnSetSyncListener (IntPtr natConn, IntPtr callback, Boolean isNull);

		/// <summary>
		/// Has no return value. It takes the connection and the same kind of callback IntPtr that
		/// the set-listener import takes.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnTerminateSyncListener")]
		public static extern void ULNativeConnTerminateSyncListener (IntPtr natConn, IntPtr callback);

		/// <summary>
		/// The DLL writes an int through ret in addition to the BOOL result. queueName selects the
		/// queue by its name string.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnCancelGetNotification")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnCancelGetNotification (IntPtr natConn, String queueName, int* ret);

		/// <summary>
		/// queueName and parameters are both in-only UTF-16 strings.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnCreateNotificationQueue")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnCreateNotificationQueue (IntPtr natConn, String queueName, String parameters);

		/// <summary>
		/// eventName is the only argument besides the connection handle.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnDeclareEvent")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnDeclareEvent (IntPtr natConn, String eventName);

		/// <summary>
		/// Names the queue to destroy by its string, the same way the create call names it.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnDestroyNotificationQueue")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnDestroyNotificationQueue (IntPtr natConn, String queueName);

		/// <summary>
		/// wait_ms is passed through as a plain int. The DLL fills sb up to capacity, which should
		/// not exceed sb.Capacity because the marshaler builds the native buffer from the
		/// StringBuilder.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetNotification")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnGetNotification (IntPtr natConn, String queueName, int wait_ms, StringBuilder sb, int capacity);

		/// <summary>
		/// Addresses a parameter by queue name and parameter name. It writes the text into sb with
		/// the same capacity rule as the notification read.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetNotificationParameter")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnGetNotificationParameter (IntPtr natConn, String queueName, String parameterName, StringBuilder sb, int capacity);

        /// <summary>
        /// One export serves both directions, selected by regNotUnreg. That flag is a plain bool
        /// and is marshaled as a 4-byte BOOL. eventName, objectName and queueName are three
        /// independent UTF-16 strings.
        /// </summary>
        [DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnRegisterForEvent")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnRegisterForEvent (IntPtr natConn, String eventName, String objectName, String queueName, bool regNotUnreg);

		/// <summary>
		/// The DLL writes an Int32 through ret alongside the BOOL. The caller passes the address of
		/// a local or pinned Int32.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnSendNotification")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnSendNotification (IntPtr natConn, String queueName, String eventName, String parameters, Int32* ret);

		/// <summary>
		/// Has the same out-Int32 pattern as send-notification, but with no queue name.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnTriggerEvent")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeConnTriggerEvent (IntPtr natConn, String eventName, String parameters, Int32* ret);

		/// <summary>
		/// Returns a new connection-string handle directly. The DLL writes an int through ecode,
		/// which must point at valid memory even when the call succeeds.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnStringCreate")]
		public static extern unsafe IntPtr ULNativeConnStringCreate (String connString, int* ecode);

		/// <summary>
		/// Releases a handle from the create import. Nothing in this class prevents a second
		/// destroy of the same IntPtr, or further use of it afterwards.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnStringDestroy")]
		public static extern void ULNativeConnStringDestroy (IntPtr natObj);

		/// <summary>
		/// Returns an Int32 rather than a BOOL. The DLL writes the text into sb, whose native size
		/// comes from sb.Capacity, and capacity should match that figure.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnStringGetFullString")]
		public static extern Int32 ULNativeConnStringGetFullString (IntPtr natObj, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Looks an item up by name and writes its value into value, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnStringGetItem")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnStringGetItem (IntPtr natObj, String name, StringBuilder value, Int32 capacity);

		/// <summary>
		/// name and value are sent as two in-only strings. Only the BOOL comes back.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnStringAppendItem")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeConnStringAppendItem (IntPtr natObj, String name, String value);

		/// <summary>
		/// Returns a ULSQLCode by value, so that type must be an unmanaged value type whose size
		/// matches what the export returns. The handle it reads from is the same natConn that the
		/// failing call received.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetErrorCode")]
		public static extern ULSQLCode ULNativeConnGetErrorCode (IntPtr natConn);

		/// <summary>
		/// Returns an Int32 count directly with no BOOL. The error-parameter getter below is
		/// addressed by an Int32 index.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetErrorParameterCount")]
		public static extern Int32 ULNativeConnGetErrorParameterCount (IntPtr natConn);

		/// <summary>
		/// Returns nothing. The text goes into sb, limited by capacity, so the caller can only tell
		/// a failure from the buffer's contents.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeConnGetErrorParameter")]
		public static extern void ULNativeConnGetErrorParameter (IntPtr natConn, Int32 index, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Returns an Int32 taken straight from the handle, with no BOOL and no out pointer.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeConnGetSQLCount")]
		public static extern Int32 ULNativeConnGetSQLCount (IntPtr natConn);

		/// <summary>
		/// Takes no arguments and returns a fresh native handle. That handle is what the callback,
		/// done and destroy exports take as natObj.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeCallbackCreate")]
		public static extern IntPtr ULNativeCallbackCreate ();

		/// <summary>
		/// Releases a handle made by the create import. The class tracks no ownership, so releasing
		/// a handle exactly once is up to the caller.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeCallbackDestroy")]
		public static extern void ULNativeCallbackDestroy (IntPtr natObj);

		/// <summary>
		/// The DLL writes a ULSyncStatus by address and puts a table name into tableName, limited
		/// by capacity. The status pointer must refer to a fixed managed or native struct whose
		/// layout matches the DLL's.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSyncCallback")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeSyncCallback (IntPtr natObj, ULSyncStatus* status, StringBuilder tableName, Int32 capacity);

		/// <summary>
		/// cancel is a Boolean without a MarshalAs attribute, so it crosses the boundary as a
		/// 4-byte BOOL. No result is returned.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeSyncCallbackDone")]
		public static extern void ULNativeSyncCallbackDone (IntPtr natObj, Boolean cancel);

		/// <summary>
		/// No CharSet is given because only a handle and a struct pointer are passed. The DLL
		/// writes a ULFileTransferStatus through status.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeFileTransferCallback")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeFileTransferCallback (IntPtr natObj, ULFileTransferStatus* status);

		/// <summary>
		/// Has the same shape as the sync-callback done import: a handle and a 4-byte cancel flag,
		/// with no result.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeFileTransferCallbackDone")]
		public static extern void ULNativeFileTransferCallbackDone (IntPtr natObj, Boolean cancel);

		/// <summary>
		/// Compiles sql against the connection and writes the statement handle through ret. The
		/// handle from ret is what the PrepStmt exports take as natPrepStmt.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativePrepStmtPrepare")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtPrepare (IntPtr natConn, String sql, IntPtr* ret);

		/// <summary>
		/// Has no return value. As with every Close import here, the caller's IntPtr is left
		/// unchanged, and nothing in this class stops it from being used again.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtClose")]
		public static extern void ULNativePrepStmtClose (IntPtr natPrepStmt);

		/// <summary>
		/// Writes a schema handle through ret. That handle is of the same IntPtr kind as the
		/// result-set schema handles named natRSS.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtGetSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtGetSchema (IntPtr natPrepStmt, IntPtr* ret);

		/// <summary>
		/// Takes only the statement handle. Unlike the query export that follows, it writes no
		/// result-set handle.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtExecuteStatement")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtExecuteStatement (IntPtr natPrepStmt);

		/// <summary>
		/// Writes a result-set handle through ret, which is what the ResultSet exports take as
		/// natRS.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtExecuteQuery")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtExecuteQuery (IntPtr natPrepStmt, IntPtr* ret);

		/// <summary>
		/// Reports through a single byte written to ret, not through the BOOL return. The caller
		/// reads that byte after checking the BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtHasResultSet")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtHasResultSet (IntPtr natPrepStmt, Byte* ret);

		/// <summary>
		/// The DLL writes plan text into plan, limited by capacity. The size export that follows
		/// writes an Int32 the caller can use to choose that capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativePrepStmtGetPlan")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtGetPlan (IntPtr natPrepStmt, StringBuilder plan, Int32 capacity);

		/// <summary>
		/// The DLL writes an Int32 through size and returns only a BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtGetPlanSize")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtGetPlanSize (IntPtr natPrepStmt, Int32* size);

		/// <summary>
		/// The DLL writes an Int32 count through ret. It is signed, so the count is bounded by
		/// Int32.MaxValue, 2,147,483,647.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtGetRowsAffectedCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtGetRowsAffectedCount (IntPtr natPrepStmt, Int32* ret);

		/// <summary>
		/// Parameter ids are UInt16 throughout the PrepStmt setters, giving a range of 0 to 65535.
		/// The ResultSet column ids are signed Int16 instead, so a loop shared by both needs a
		/// cast.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterNull")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterNull (IntPtr natPrepStmt, UInt16 pid);

		/// <summary>
		/// value is a Boolean without a MarshalAs attribute and is marshaled as a 4-byte Win32
		/// BOOL, not a single byte.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterBool")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterBool (IntPtr natPrepStmt, UInt16 pid, Boolean value);

		/// <summary>
		/// Passes one Byte by value with no conversion.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterByte")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterByte (IntPtr natPrepStmt, UInt16 pid, Byte value);

		/// <summary>
		/// Passes a pointer and an Int32 length. The DLL sees only those two values, so the memory
		/// must stay fixed during the call and length must not exceed the bytes actually available
		/// at value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterBytes")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtSetParameterBytes (IntPtr natPrepStmt, UInt16 pid, Byte* value, Int32 length);

		/// <summary>
		/// Passes the ULDateTime by address rather than by value. The struct must stay in place
		/// during the call.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterDateTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtSetParameterDateTime (IntPtr natPrepStmt, UInt16 pid, ULDateTime* value);

		/// <summary>
		/// The setters from Int16 through Double each pass a primitive by value, and the blittable
		/// types need no conversion.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterInt16 (IntPtr natPrepStmt, UInt16 pid, Int16 value);

		/// <summary>
		/// UInt16 value mirrors the UInt16 pid, so the two can be confused at a call site without
		/// any compile-time error.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterUInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterUInt16 (IntPtr natPrepStmt, UInt16 pid, UInt16 value);

		/// <summary>
		/// Carries a signed 32-bit value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterInt32 (IntPtr natPrepStmt, UInt16 pid, Int32 value);

		/// <summary>
		/// Carries an unsigned 32-bit value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterUInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterUInt32 (IntPtr natPrepStmt, UInt16 pid, UInt32 value);

		/// <summary>
		/// Carries a signed 64-bit value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterInt64 (IntPtr natPrepStmt, UInt16 pid, Int64 value);

		/// <summary>
		/// Carries an unsigned 64-bit value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterUInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterUInt64 (IntPtr natPrepStmt, UInt16 pid, UInt64 value);

		/// <summary>
		/// Passes a GUID as a byte pointer with no length. The DLL reads however many bytes it
		/// expects from value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterGuid")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtSetParameterGuid (IntPtr natPrepStmt, UInt16 pid, Byte* value);

		/// <summary>
		/// Single is sent as a 4-byte float.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterFloat")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterFloat (IntPtr natPrepStmt, UInt16 pid, Single value);

		/// <summary>
		/// Double is sent as an 8-byte float.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtSetParameterDouble")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterDouble (IntPtr natPrepStmt, UInt16 pid, Double value);

		/// <summary>
		/// Sends the whole string at once. The append-chunk imports that follow send a value in
		/// pieces under the same pid.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativePrepStmtSetParameterString")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtSetParameterString (IntPtr natPrepStmt, UInt16 pid, String value);

		/// <summary>
		/// Each call sends one UTF-16 string piece for pid. Joining the pieces is left to the DLL,
		/// and the order of calls is the order in which the pieces arrive.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativePrepStmtAppendParameterStringChunk")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativePrepStmtAppendParameterStringChunk (IntPtr natPrepStmt, UInt16 pid, String value);

		/// <summary>
		/// Takes a pointer and length per piece, like the whole-value bytes setter, but as an
		/// append.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativePrepStmtAppendParameterByteChunk")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativePrepStmtAppendParameterByteChunk (IntPtr natPrepStmt, UInt16 pid, Byte* value, Int32 length);

		/// <summary>
		/// Has no return value. The natRS handle is not cleared on the managed side.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetClose")]
		public static extern void ULNativeResultSetClose (IntPtr natRS);

		/// <summary>
		/// Writes a schema handle through ret. The ResultSetSchema exports take such a handle as
		/// natRSS.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetSchema (IntPtr natRS, IntPtr* ret);

		/// <summary>
		/// The update-begin, update and delete imports each take only the handle and return a BOOL.
		/// Any row being changed is native state tied to natRS.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetUpdateBegin")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetUpdateBegin (IntPtr natRS);

		/// <summary>
		/// Takes only the handle and returns a BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetUpdate")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetUpdate (IntPtr natRS);

		/// <summary>
		/// Takes only the handle and returns a BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetDelete")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetDelete (IntPtr natRS);

		/// <summary>
		/// Reports through a byte at ret, separate from the BOOL status.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetHasRows")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetHasRows (IntPtr natRS, Byte* ret);

		/// <summary>
		/// threshold and the written count are both signed Int32. This differs from the UInt32 pair
		/// in ConnCountUploadRows.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetRowCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetRowCount (IntPtr natRS, Int32 threshold, Int32* count);

		/// <summary>
		/// This import and the is-after-last import each write a one-byte flag through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetIsBeforeFirst")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetIsBeforeFirst (IntPtr natRS, Byte* ret);

		[DllImport(_dllName, EntryPoint = "ULNativeResultSetIsAfterLast")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetIsAfterLast (IntPtr natRS, Byte* ret);

		/// <summary>
		/// This import and the after-last import that follows move the cursor without reporting
		/// anything but the BOOL. The First, Last, Next, Previous and Relative imports also write a
		/// byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetBeforeFirst")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetBeforeFirst (IntPtr natRS);

		[DllImport(_dllName, EntryPoint = "ULNativeResultSetAfterLast")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetAfterLast (IntPtr natRS);

		/// <summary>
		/// Movement exports return the BOOL and write a byte through ret, which gives the caller
		/// two values to check.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetFirst")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetFirst (IntPtr natRS, Byte* ret);

		/// <summary>
		/// Has the same signature as the first-row import: a handle and a byte output.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetLast")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetLast (IntPtr natRS, Byte* ret);

		/// <summary>
		/// Has the same byte-output shape as first and last.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetNext")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetNext (IntPtr natRS, Byte* ret);

		/// <summary>
		/// Has the same byte-output shape as next.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetPrevious")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetPrevious (IntPtr natRS, Byte* ret);

		/// <summary>
		/// offset is a signed Int32, so moves in both directions fit in one call. For example, -1
		/// and 1 can both be passed directly.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetRelative")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetRelative (IntPtr natRS, Int32 offset, Byte* ret);

		/// <summary>
		/// Reads a bool column as one raw byte through value, not as a marshaled bool.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetBool")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetBool (IntPtr natRS, Int16 colID, Byte* value);

		/// <summary>
		/// Column getters take colID as a signed Int16, so the highest id expressible is 32767.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetByte")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetByte (IntPtr natRS, Int16 colID, Byte* value);

		/// <summary>
		/// The DLL writes into dst starting dstOffset bytes in and writes a byte count through ret.
		/// No managed bounds check happens here, so dstOffset plus count must fit inside the pinned
		/// buffer. count is Int32 while srcOffset and the length from the binary-length import are
		/// Int64, so a value longer than 2,147,483,647 bytes needs several calls.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetBytes")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetBytes (IntPtr natRS, Int16 colID, Int64 srcOffset, Byte* dst, Int32 dstOffset, Int32 count, Int64* ret);

		/// <summary>
		/// Writes an Int64 length through ret. It is the natural companion for sizing the buffer
		/// given to the bytes reader.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetBinaryLength")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetBinaryLength (IntPtr natRS, Int16 colID, Int64* ret);

		/// <summary>
		/// dst is a raw Char* pointer, so CharSet does not convert it and the DLL writes 2-byte
		/// character units directly. The offset, count and Int64 return rules are the same as the
		/// bytes reader's.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetGetChars")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetChars (IntPtr natRS, Int16 colID, Int64 srcOffset, Char* dst, Int32 dstOffset, Int32 count, Int64* ret);

		/// <summary>
		/// The DLL writes a ULDateTime by address. That struct's layout has to match what the DLL
		/// writes.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetDateTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetDateTime (IntPtr natRS, Int16 colID, ULDateTime* value);

		/// <summary>
		/// Numeric getters write through a typed pointer whose width fixes the value's size. For
		/// example, Double* receives 8 bytes and Single* receives 4.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetDouble")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetDouble (IntPtr natRS, Int16 colID, Double* value);

		/// <summary>
		/// Writes 4 bytes for a Single.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetFloat")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetFloat (IntPtr natRS, Int16 colID, Single* value);

		/// <summary>
		/// Writes 2 bytes for an Int16.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetInt16 (IntPtr natRS, Int16 colID, Int16* value);

		/// <summary>
		/// Writes 4 bytes for an Int32.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetInt32 (IntPtr natRS, Int16 colID, Int32* value);

		/// <summary>
		/// Writes 8 bytes for an Int64.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetInt64 (IntPtr natRS, Int16 colID, Int64* value);

		/// <summary>
		/// The size argument is named length here rather than capacity, and it is an Int32. The
		/// string-length import that follows writes an Int64, so lengths above Int32.MaxValue
		/// cannot be requested in one call. The native buffer size comes from value.Capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetGetString")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetGetString (IntPtr natRS, Int16 colID, StringBuilder value, Int32 length);

		/// <summary>
		/// Writes an Int64 through ret, with no CharSet because no string is marshaled.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetStringLength")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetStringLength (IntPtr natRS, Int16 colID, Int64* ret);

		/// <summary>
		/// Writes 2 bytes for a UInt16.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetUInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetUInt16 (IntPtr natRS, Int16 colID, UInt16* value);

		/// <summary>
		/// Writes 4 bytes for a UInt32.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetUInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetUInt32 (IntPtr natRS, Int16 colID, UInt32* value);

		/// <summary>
		/// Writes 8 bytes for a UInt64.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetUInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetUInt64 (IntPtr natRS, Int16 colID, UInt64* value);

		/// <summary>
		/// Writes a GUID into a caller buffer with no length argument, as ConnGetNewUUID does.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetGetGuid")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetGetGuid (IntPtr natRS, Int16 colID, Byte* value);

		/// <summary>
		/// The DLL writes a one-byte flag through value. The BOOL return is a separate status.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetIsNull")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetIsNull (IntPtr natRS, Int16 colID, Byte* value);

		/// <summary>
		/// value is a Boolean without a MarshalAs attribute and crosses as a 4-byte BOOL. The
		/// matching getter returns a single byte instead.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetBool")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetBool (IntPtr natRS, Int16 colID, Boolean value);

		/// <summary>
		/// Setters pass the value by value, except where a pointer is needed for bytes, dates and
		/// GUIDs.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetByte")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetByte (IntPtr natRS, Int16 colID, Byte value);

		/// <summary>
		/// Passes a pointer and an Int32 length, with no offset. The append-bytes import takes an
		/// offset as a separate argument.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetBytes")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSetBytes (IntPtr natRS, Int16 colID, Byte* value, Int32 length);

		/// <summary>
		/// Passes the date struct by address. It must remain fixed during the call.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetDateTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSetDateTime (IntPtr natRS, Int16 colID, ULDateTime* value);

		/// <summary>
		/// Sends an 8-byte double.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetDouble")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetDouble (IntPtr natRS, Int16 colID, Double value);

		/// <summary>
		/// Sends a 4-byte float.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetFloat")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetFloat (IntPtr natRS, Int16 colID, Single value);

		/// <summary>
		/// Sends a 2-byte signed value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetInt16 (IntPtr natRS, Int16 colID, Int16 value);

		/// <summary>
		/// Sends a 4-byte signed value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetInt32 (IntPtr natRS, Int16 colID, Int32 value);

		/// <summary>
		/// Sends an 8-byte signed value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetInt64 (IntPtr natRS, Int16 colID, Int64 value);

		/// <summary>
		/// Sends the value as a UTF-16 string in one piece. The append-chars import sends a value
		/// from a raw pointer instead.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetSetString")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetString (IntPtr natRS, Int16 colID, String value);

		/// <summary>
		/// Sends a 2-byte unsigned value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetUInt16")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetUInt16 (IntPtr natRS, Int16 colID, UInt16 value);

		/// <summary>
		/// Sends a 4-byte unsigned value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetUInt32")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetUInt32 (IntPtr natRS, Int16 colID, UInt32 value);

		/// <summary>
		/// Sends an 8-byte unsigned value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetUInt64")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetUInt64 (IntPtr natRS, Int16 colID, UInt64 value);

		/// <summary>
		/// Sends a GUID through a byte pointer with no length.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetGuid")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSetGuid (IntPtr natRS, Int16 colID, Byte* value);

		/// <summary>
		/// Takes no value. Only the column id identifies what changes.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetDefault")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetDefault (IntPtr natRS, Int16 colID);

		/// <summary>
		/// Takes no value, the same way the set-default import does.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSetNull")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSetNull (IntPtr natRS, Int16 colID);

		/// <summary>
		/// offset and size are both Int32 and are passed as given. Unlike the set-bytes import, the
		/// base pointer and an offset travel separately, so the caller can pin a whole array once
		/// and pass different offsets into it.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetAppendBytes")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetAppendBytes (IntPtr natRS, Int16 colID, Byte* value, Int32 offset, Int32 size);

		/// <summary>
		/// Char* is passed unconverted. offset and size count characters at that pointer, and the
		/// buffer must stay pinned for the call.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetAppendChars")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetAppendChars (IntPtr natRS, Int16 colID, Char* value, Int32 offset, Int32 size);

		/// <summary>
		/// The Table exports take their handle as natRS, the same IntPtr type as result-set
		/// handles, and nothing here checks which kind of handle is passed.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableDeleteAllRows")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableDeleteAllRows (IntPtr natRS);

		/// <summary>
		/// Takes only the handle. The Find exports that follow add a column count and a byte
		/// result.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableFindBegin")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableFindBegin (IntPtr natRS);

		/// <summary>
		/// numColumns is an Int16, the same width as column ids. The DLL writes a byte through ret
		/// in addition to the BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableFindFirst")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableFindFirst (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Has the same shape as find-first.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableFindLast")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableFindLast (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Has the same shape as find-first.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableFindNext")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableFindNext (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Has the same shape as find-first.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableFindPrevious")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableFindPrevious (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Writes a table-schema handle through ret. The TableSchema exports take that kind of
		/// handle as natSchema.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableGetTableSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableGetTableSchema (IntPtr natRS, IntPtr* ret);

		/// <summary>
		/// Takes only the handle. The insert import that follows also takes only the handle, so any
		/// values in between reach the native object through other exports.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableInsertBegin")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableInsertBegin (IntPtr natRS);

		/// <summary>
		/// Takes only the handle and returns a BOOL.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableInsert")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableInsert (IntPtr natRS);

		/// <summary>
		/// Takes only the handle. The lookup-forward and lookup-backward imports add the Int16
		/// column count and the byte result.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableLookupBegin")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableLookupBegin (IntPtr natRS);

		/// <summary>
		/// Takes a column count and writes a byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableLookupForward")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableLookupForward (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Has the same shape as lookup-forward.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableLookupBackward")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableLookupBackward (IntPtr natRS, Int16 numColumns, Byte* ret);

		/// <summary>
		/// Takes only the handle, the same way the delete-all-rows import does.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableTruncateTable")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableTruncateTable (IntPtr natRS);

		/// <summary>
		/// Schema column counts come back as Int16, matching the Int16 column ids used by the
		/// getters.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaGetColumnCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnCount (IntPtr natRSS, Int16* count);

		/// <summary>
		/// Maps a column name string to an Int16 id written through id.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetSchemaGetColumnID")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnID (IntPtr natRSS, String name, Int16* id);

		/// <summary>
		/// type is a ULColumnNameType passed by value, so it must be an unmanaged type whose size
		/// matches the native parameter. The name text goes into name, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeResultSetSchemaGetColumnName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeResultSetSchemaGetColumnName (IntPtr natRSS, Int16 colID, StringBuilder name, Int32 capacity, ULColumnNameType type);

		/// <summary>
		/// Writes an Int32 through size.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaGetColumnSize")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnSize (IntPtr natRSS, Int16 colID, Int32* size);

		/// <summary>
		/// Writes an Int32 through scale.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaGetColumnScale")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnScale (IntPtr natRSS, Int16 colID, Int32* scale);

		/// <summary>
		/// Writes an Int32 through precision.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaGetColumnPrecision")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnPrecision (IntPtr natRSS, Int16 colID, Int32* precision);

		/// <summary>
		/// The value written through the out pointer is an Int16 column type code.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaGetColumnType")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaGetColumnType (IntPtr natRSS, Int16 colID, Int16* scale);

		/// <summary>
		/// Writes a one-byte flag through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeResultSetSchemaIsAliased")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeResultSetSchemaIsAliased (IntPtr natRSS, Int16 colID, Byte* ret);

		/// <summary>
		/// Has no return value. It takes the kind of handle produced by the table-schema getters.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaClose")]
		public static extern void ULNativeTableSchemaClose (IntPtr natSchema);

		/// <summary>
		/// Writes the default into value as text, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaGetColumnDefault")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableSchemaGetColumnDefault (IntPtr natSchema, Int16 colID, StringBuilder value, Int32 capacity);

		/// <summary>
		/// Writes a UInt64 through value.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaGetColumnPartitionSize")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaGetColumnPartitionSize (IntPtr natSchema, Int16 colID, UInt64* value);

		/// <summary>
		/// Writes an Int16 count. The index-name import takes an Int16 index id of the same width.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaGetIndexCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaGetIndexCount (IntPtr natSchema, Int16* count);

		/// <summary>
		/// Writes the index name into name, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaGetIndexName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableSchemaGetIndexName (IntPtr natSchema, Int16 indexID, StringBuilder name, Int32 capacity);

		/// <summary>
		/// Looks up an index by its name string and writes an index-schema handle through ret. The
		/// IndexSchema exports take that kind of handle.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaGetIndexSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaGetIndexSchema (IntPtr natSchema, String name, IntPtr* ret);

		/// <summary>
		/// Takes a column id and writes an index name into value, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaGetOptimalIndex")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableSchemaGetOptimalIndex (IntPtr natSchema, Int16 colID, StringBuilder value, Int32 capacity);

		/// <summary>
		/// Writes an index-schema handle through ret, with no name lookup.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaGetPrimaryKey")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaGetPrimaryKey (IntPtr natSchema, IntPtr* ret);

		/// <summary>
		/// pubName goes in as a string and the predicate text comes out in pred.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaGetPublicationPredicate")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeTableSchemaGetPublicationPredicate (IntPtr natSchema, String pubName, StringBuilder pred, Int32 capacity);

		/// <summary>
		/// The column-flag queries from auto-increment to nullable share one shape: a column id
		/// goes in and a byte comes out through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnAutoIncrement")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnAutoIncrement (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnCurrentDate")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnCurrentDate (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnCurrentTime")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnCurrentTime (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnCurrentTimestamp")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnCurrentTimestamp (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnCurrentUTCTimestamp")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnCurrentUTCTimestamp (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnGlobalAutoIncrement")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnGlobalAutoIncrement (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnNewUUID")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnNewUUID (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the column.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsColumnNullable")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsColumnNullable (IntPtr natSchema, Int16 colID, Byte* ret);

		/// <summary>
		/// Takes a publication name rather than a column id and writes a byte flag.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeTableSchemaIsInPublication")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsInPublication (IntPtr natSchema, String pubName, Byte* ret);

		/// <summary>
		/// This import and the upload-unchanged-rows import take only the schema handle and a byte
		/// output.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaIsNeverSynchronized")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaIsNeverSynchronized (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes a byte flag for the table as a whole.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeTableSchemaUploadUnchangedRows")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeTableSchemaUploadUnchangedRows (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Has no return value and takes an index-schema handle.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaClose")]
		public static extern void ULNativeIndexSchemaClose (IntPtr natSchema);

		/// <summary>
		/// Writes an Int16 count. The column-name import addresses columns by an Int16 ordinal
		/// within the index.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaGetColumnCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaGetColumnCount (IntPtr natSchema, Int16* count);

		/// <summary>
		/// colOrdinalInIndex is a position inside the index, not a table column id. The name is
		/// written into sb, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeIndexSchemaGetColumnName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeIndexSchemaGetColumnName (IntPtr natSchema, Int16 colOrdinalInIndex, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// The name-returning index imports each write only into sb, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeIndexSchemaGetName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeIndexSchemaGetName (IntPtr natSchema, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Writes a name into sb, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeIndexSchemaGetReferencedIndexName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeIndexSchemaGetReferencedIndexName (IntPtr natSchema, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Writes a name into sb, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeIndexSchemaGetReferencedTableName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeIndexSchemaGetReferencedTableName (IntPtr natSchema, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Takes a column name string rather than an ordinal, unlike the column-name getter, and
		/// writes a byte flag.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeIndexSchemaIsColumnDescending")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsColumnDescending (IntPtr natSchema, String name, Byte* ret);

		/// <summary>
		/// The index-flag imports from foreign-key to unique-key all take only the handle and write
		/// one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsForeignKey")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsForeignKey (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsForeignKeyCheckOnCommit")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsForeignKeyCheckOnCommit (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsForeignKeyNullable")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsForeignKeyNullable (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsPrimaryKey")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsPrimaryKey (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsUniqueIndex")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsUniqueIndex (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Writes one byte through ret.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeIndexSchemaIsUniqueKey")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeIndexSchemaIsUniqueKey (IntPtr natSchema, Byte* ret);

		/// <summary>
		/// Has no return value and takes a database-schema handle.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeDatabaseSchemaClose")]
		public static extern void ULNativeDatabaseSchemaClose (IntPtr natSchema);

		/// <summary>
		/// Writes the publication count as an Int32.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeDatabaseSchemaGetPublicationCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDatabaseSchemaGetPublicationCount (IntPtr natSchema, Int32* ret);

		/// <summary>
		/// Writes an Int16 id, while the name import below takes its id as an Int32. The caller
		/// widens the value between the two calls.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDatabaseSchemaGetPublicationID")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDatabaseSchemaGetPublicationID (IntPtr natSchema, String name, Int16* ret);

		/// <summary>
		/// Addressed by an Int32 pubID. The name goes into sb, limited by capacity.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDatabaseSchemaGetPublicationName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeDatabaseSchemaGetPublicationName (IntPtr natSchema, Int32 pubID, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Writes the table count as an Int32, which is the same width as the tableID taken by the
		/// name import.
		/// </summary>
		[DllImport(_dllName, EntryPoint = "ULNativeDatabaseSchemaGetTableCount")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDatabaseSchemaGetTableCount (IntPtr natSchema, Int32* ret);

		/// <summary>
		/// Writes a table name into sb for an Int32 tableID.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDatabaseSchemaGetTableName")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern bool ULNativeDatabaseSchemaGetTableName (IntPtr natSchema, Int32 tableID, StringBuilder sb, Int32 capacity);

		/// <summary>
		/// Looks up a table by name and writes a table-schema handle through ret.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeDatabaseSchemaGetTableSchema")]
		[return: MarshalAs(UnmanagedType.Bool)]
		public static extern unsafe bool ULNativeDatabaseSchemaGetTableSchema (IntPtr natSchema, String tableName, IntPtr* ret);

        /// <summary>
        /// Needs no connection handle: every setting goes as a separate argument. authParms is a
        /// string array marshaled as an array of UTF-16 pointers. The DLL sees only its address, so
        /// authParmCount carries the length and must not exceed authParms.Length. password goes as
        /// a plain string. isDownload and enableResume cross as 4-byte BOOLs, and the result struct
        /// is written through result.
        /// </summary>
        [DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeFileTransfer")]
        [return: MarshalAs(UnmanagedType.Bool)]
        public static extern unsafe bool ULNativeFileTransfer (Boolean isDownload, String fileName, String localPath, String localFileName, ULStreamType streamType, String streamParms, String userName, String remoteKey, String password, String version, Boolean enableResume, String [] authParms, int authParmCount, ULFileTransferResult* result, IntPtr callback);


		/// <summary>
		/// The SSW imports return plain ints with no BOOL. CharSet.Unicode affects only the string
		/// arguments.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSSWAdd")]
		public static extern int ULNativeSSWAdd(String messageName);

		/// <summary>
		/// className is sent as UTF-16, and an int is returned.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSSWCreateWindow")]
		public static extern int ULNativeSSWCreateWindow(String className);

		/// <summary>
		/// key is an int passed by value, and an int is returned.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSSWCheckForMsg")]
		public static extern int ULNativeSSWCheckForMsg(int key);

		/// <summary>
		/// Takes both key and className and returns an int.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSSWDestroyWindow")]
		public static extern int ULNativeSSWDestroyWindow(int key,String className);

		/// <summary>
		/// The only SSW import with no result.
		/// </summary>
		[DllImport(_dllName, CharSet = CharSet.Unicode, EntryPoint = "ULNativeSSWPostDone")]
		public static extern void ULNativeSSWPostDone(int key);
		/// <summary>
		/// The instance wrappers start here, one per import, each with the ULNative prefix removed.
		/// Pointer, buffer and handle rules are exactly those of the matching extern, since nothing
		/// is added in between.
		/// </summary>
		public unsafe bool DBMgrDropDatabase (String connParms, ULSQLCode* code, StringBuilder parms) {
			return ULNativeDBMgrDropDatabase (connParms, code, parms);
		}

		/// <summary>
		/// Passes both parameter strings and the two output locations through unchanged.
		/// </summary>
		public unsafe bool DBMgrCreateDatabase (String connParms, String createParms, ULSQLCode* code, StringBuilder parms) {
			return ULNativeDBMgrCreateDatabase (connParms, createParms, code, parms);
		}

		/// <summary>
		/// Forwards the Int32 how unchanged, without narrowing it.
		/// </summary>
		public unsafe bool DBMgrValidateDatabase (String connParms, Int32 how, ULSQLCode* code, StringBuilder parms) {
			return ULNativeDBMgrValidateDatabase (connParms, how, code, parms);
		}

        /// <summary>
        /// Has no arguments and no result, so nothing can fail visibly on the managed side.
        /// </summary>
        public void DBMgrSignalSyncIsComplete() {
            ULNativeDBMgrSignalSyncIsComplete();
        }

		/// <summary>
		/// Returns the handle untouched. Any check for a zero handle belongs to the caller.
		/// </summary>
		public unsafe IntPtr ConnOpen (IntPtr connOpts, ULSQLCode* code, StringBuilder parms) {
			return ULNativeConnOpen (connOpts, code, parms);
		}

		/// <summary>
		/// Forwards the handle and outputs, and neither clears nor tracks natConn afterwards.
		/// </summary>
		public unsafe void ConnClose (IntPtr natConn, ULSQLCode* code, StringBuilder parms) {
			ULNativeConnClose (natConn, code, parms);
		}

		/// <summary>
		/// ret is passed straight through, so it must point at writable memory when this is called.
		/// </summary>
		public unsafe bool ConnOpenTable (IntPtr natConn, String tableName, String indexName, IntPtr* ret) {
			return ULNativeConnOpenTable (natConn, tableName, indexName, ret);
		}

		public unsafe bool ConnGetSchema (IntPtr natConn, IntPtr* ret) {
			return ULNativeConnGetSchema (natConn, ret);
		}

		/// <summary>
		/// Returns the DLL's BOOL as a bool.
		/// </summary>
		public bool ConnCommit (IntPtr natConn) {
			return ULNativeConnCommit (natConn);
		}

		public bool ConnRollback (IntPtr natConn) {
			return ULNativeConnRollback (natConn);
		}

		public unsafe bool ConnGlobalAutoIncrementUsage (IntPtr natConn, Int16* val) {
			return ULNativeConnGlobalAutoIncrementUsage (natConn, val);
		}

		public unsafe bool ConnGetLastIdentity (IntPtr natConn, UInt64* val) {
			return ULNativeConnGetLastIdentity (natConn, val);
		}

		/// <summary>
		/// newKey is passed through without any length or content check.
		/// </summary>
		public bool ConnChangeEncryptionKey (IntPtr natConn, String newKey) {
			return ULNativeConnChangeEncryptionKey (natConn, newKey);
		}

		/// <summary>
		/// Forwards threshold and the count pointer unchanged.
		/// </summary>
		public unsafe bool ConnCountUploadRows (IntPtr natConn, String pubs, UInt32 threshold, UInt32* count) {
			return ULNativeConnCountUploadRows (natConn, pubs, threshold, count);
		}

		public unsafe bool ConnGetLastDownloadTime (IntPtr natConn, String pubList, ULDateTime* ret) {
			return ULNativeConnGetLastDownloadTime (natConn, pubList, ret);
		}

		public unsafe bool ConnGetNewUUID (IntPtr natConn, Byte* uuid) {
			return ULNativeConnGetNewUUID (natConn, uuid);
		}

		public bool ConnGrantConnectTo (IntPtr natConn, String uid, String pwd) {
			return ULNativeConnGrantConnectTo (natConn, uid, pwd);
		}

		public bool ConnResetLastDownloadTime (IntPtr natConn, String pubList) {
			return ULNativeConnResetLastDownloadTime (natConn, pubList);
		}

		public bool ConnRevokeConnectFrom (IntPtr natConn, String uid) {
			return ULNativeConnRevokeConnectFrom (natConn, uid);
		}

		public bool ConnRollbackPartialDownload (IntPtr natConn) {
			return ULNativeConnRollbackPartialDownload (natConn);
		}

		public bool ConnStartSynchronizationDelete (IntPtr natConn) {
			return ULNativeConnStartSynchronizationDelete (natConn);
		}

		public bool ConnStopSynchronizationDelete (IntPtr natConn) {
			return ULNativeConnStopSynchronizationDelete (natConn);
		}

		public bool ConnValidateDatabase (IntPtr natConn, Int16 how, String tableName) {
			return ULNativeConnValidateDatabase (natConn, how, tableName);
		}

		/// <summary>
		/// capacity is forwarded as given. It is not compared with value.Capacity here.
		/// </summary>
		public unsafe bool ConnGetDatabaseProperty (IntPtr natConn, String propName, StringBuilder value, Int32 capacity, Byte* isNull) {
			return ULNativeConnGetDatabaseProperty (natConn, propName, value, capacity, isNull);
		}

		public bool ConnSetDatabaseOption (IntPtr natConn, String optName, String value) {
			return ULNativeConnSetDatabaseOption (natConn, optName, value);
		}

		/// <summary>
		/// data goes through untouched. Its lifetime must cover however long the DLL uses it.
		/// </summary>
		public bool ConnSynchronize (IntPtr natConn, String syncParms, IntPtr data) {
			return ULNativeConnSynchronize (natConn, syncParms, data);
		}

		/// <summary>
		/// Forwards all nine outputs in the same order as the extern declares them.
		/// </summary>
		public unsafe bool ConnGetSyncResult (IntPtr natConn, ULAuthStatusCode* authStatus, Int64* authValue, Byte* ignoredRows, Byte* partialDownloadRetained, ULStreamErrorCode* streamErrorCode, StringBuilder streamErrorParameters, int* streamErrorSystem, ULDateTime* timestamp, Byte* uploadOK) {
			return ULNativeConnGetSyncResult (natConn, authStatus, authValue, ignoredRows, partialDownloadRetained, streamErrorCode, streamErrorParameters, streamErrorSystem, timestamp, uploadOK);
		}

		/// <summary>
		/// callback is an IntPtr, so this class holds no delegate that would keep a managed target
		/// alive.
		/// </summary>
		public bool ConnSetSyncListener (IntPtr natConn, IntPtr callback, Boolean isNull) {
			return ULNativeConnSetSyncListener (natConn, callback, isNull);
		}

		public void ConnTerminateSyncListener (IntPtr natConn, IntPtr callback) {
			ULNativeConnTerminateSyncListener (natConn, callback);
		}

		public unsafe bool ConnCancelGetNotification (IntPtr natConn, String queueName, int* ret) {
			return ULNativeConnCancelGetNotification (natConn, queueName, ret);
		}

		public bool ConnCreateNotificationQueue (IntPtr natConn, String queueName, String parameters) {
			return ULNativeConnCreateNotificationQueue (natConn, queueName, parameters);
		}

		public bool ConnDeclareEvent (IntPtr natConn, String eventName) {
			return ULNativeConnDeclareEvent (natConn, eventName);
		}

		public bool ConnDestroyNotificationQueue (IntPtr natConn, String queueName) {
			return ULNativeConnDestroyNotificationQueue (natConn, queueName);
		}

		/// <summary>
		/// wait_ms is forwarded unchanged. Any meaning of special values lies with the DLL.
		/// </summary>
		public bool ConnGetNotification (IntPtr natConn, String queueName, int wait_ms, StringBuilder sb, int capacity) {
			return ULNativeConnGetNotification (natConn, queueName, wait_ms, sb, capacity);
		}

		public bool ConnGetNotificationParameter (IntPtr natConn, String queueName, String parameterName, StringBuilder sb, int capacity) {
			return ULNativeConnGetNotificationParameter (natConn, queueName, parameterName, sb, capacity);
		}

        /// <summary>
        /// Forwards the direction flag and all three names in their declared order.
        /// </summary>
        public bool  ConnRegisterForEvent (IntPtr natConn, String eventName, String objectName, String queueName, bool regNotUnreg)
        {
            return ULNativeConnRegisterForEvent (natConn, eventName, objectName, queueName, regNotUnreg);

         }

		public unsafe bool ConnSendNotification (IntPtr natConn, String queueName, String eventName, String parameters, Int32* ret) {
			return ULNativeConnSendNotification (natConn, queueName, eventName, parameters, ret);
		}

		public unsafe bool ConnTriggerEvent (IntPtr natConn, String eventName, String parameters, Int32* ret) {
			return ULNativeConnTriggerEvent (natConn, eventName, parameters, ret);
		}

		/// <summary>
		/// Returns the handle as created. Pairing it with ConnStringDestroy is up to the caller.
		/// </summary>
		public unsafe IntPtr ConnStringCreate (String connString, int* ecode) {
			return ULNativeConnStringCreate (connString, ecode);
		}

		public void ConnStringDestroy (IntPtr natObj) {
			ULNativeConnStringDestroy (natObj);
		}

		/// <summary>
		/// Returns the DLL's Int32 unchanged, with no BOOL mapping.
		/// </summary>
		public Int32 ConnStringGetFullString (IntPtr natObj, StringBuilder sb, Int32 capacity) {
			return ULNativeConnStringGetFullString (natObj, sb, capacity);
		}

		public bool ConnStringGetItem (IntPtr natObj, String name, StringBuilder value, Int32 capacity) {
			return ULNativeConnStringGetItem (natObj, name, value, capacity);
		}

		public bool ConnStringAppendItem (IntPtr natObj, String name, String value) {
			return ULNativeConnStringAppendItem (natObj, name, value);
		}

		/// <summary>
		/// Returns the ULSQLCode by value.
		/// </summary>
		public ULSQLCode ConnGetErrorCode (IntPtr natConn) {
			return ULNativeConnGetErrorCode (natConn);
		}

		public Int32 ConnGetErrorParameterCount (IntPtr natConn) {
			return ULNativeConnGetErrorParameterCount (natConn);
		}

		/// <summary>
		/// Returns nothing. The caller inspects sb afterwards.
		/// </summary>
		public void ConnGetErrorParameter (IntPtr natConn, Int32 index, StringBuilder sb, Int32 capacity) {
			ULNativeConnGetErrorParameter (natConn, index, sb, capacity);
		}

		public Int32 ConnGetSQLCount (IntPtr natConn) {
			return ULNativeConnGetSQLCount (natConn);
		}

		/// <summary>
		/// Returns the handle as created. CallbackDestroy is the export that takes it back.
		/// </summary>
		public IntPtr CallbackCreate () {
			return ULNativeCallbackCreate ();
		}

		public void CallbackDestroy (IntPtr natObj) {
			ULNativeCallbackDestroy (natObj);
		}

		/// <summary>
		/// Forwards the status pointer, the buffer and the capacity unchanged.
		/// </summary>
		public unsafe bool SyncCallback (IntPtr natObj, ULSyncStatus* status, StringBuilder tableName, Int32 capacity) {
			return ULNativeSyncCallback (natObj, status, tableName, capacity);
		}

		public void SyncCallbackDone (IntPtr natObj, Boolean cancel) {
			ULNativeSyncCallbackDone (natObj, cancel);
		}

		public unsafe bool FileTransferCallback (IntPtr natObj, ULFileTransferStatus* status) {
			return ULNativeFileTransferCallback (natObj, status);
		}

		public void FileTransferCallbackDone (IntPtr natObj, Boolean cancel) {
			ULNativeFileTransferCallbackDone (natObj, cancel);
		}

		/// <summary>
		/// ret receives the statement handle. Nothing is recorded here for later cleanup.
		/// </summary>
		public unsafe bool PrepStmtPrepare (IntPtr natConn, String sql, IntPtr* ret) {
			return ULNativePrepStmtPrepare (natConn, sql, ret);
		}

		public void PrepStmtClose (IntPtr natPrepStmt) {
			ULNativePrepStmtClose (natPrepStmt);
		}

		public unsafe bool PrepStmtGetSchema (IntPtr natPrepStmt, IntPtr* ret) {
			return ULNativePrepStmtGetSchema (natPrepStmt, ret);
		}

		public bool PrepStmtExecuteStatement (IntPtr natPrepStmt) {
			return ULNativePrepStmtExecuteStatement (natPrepStmt);
		}

		/// <summary>
		/// ret receives a result-set handle separate from natPrepStmt.
		/// </summary>
		public unsafe bool PrepStmtExecuteQuery (IntPtr natPrepStmt, IntPtr* ret) {
			return ULNativePrepStmtExecuteQuery (natPrepStmt, ret);
		}

		public unsafe bool PrepStmtHasResultSet (IntPtr natPrepStmt, Byte* ret) {
			return ULNativePrepStmtHasResultSet (natPrepStmt, ret);
		}

		public bool PrepStmtGetPlan (IntPtr natPrepStmt, StringBuilder plan, Int32 capacity) {
			return ULNativePrepStmtGetPlan (natPrepStmt, plan, capacity);
		}

		public unsafe bool PrepStmtGetPlanSize (IntPtr natPrepStmt, Int32* size) {
			return ULNativePrepStmtGetPlanSize (natPrepStmt, size);
		}

		public unsafe bool PrepStmtGetRowsAffectedCount (IntPtr natPrepStmt, Int32* ret) {
			return ULNativePrepStmtGetRowsAffectedCount (natPrepStmt, ret);
		}

		/// <summary>
		/// Every PrepStmt setter forwards pid as a UInt16, from 0 to 65535, with no range check
		/// against the statement.
		/// </summary>
		public bool PrepStmtSetParameterNull (IntPtr natPrepStmt, UInt16 pid) {
			return ULNativePrepStmtSetParameterNull (natPrepStmt, pid);
		}

		public bool PrepStmtSetParameterBool (IntPtr natPrepStmt, UInt16 pid, Boolean value) {
			return ULNativePrepStmtSetParameterBool (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterByte (IntPtr natPrepStmt, UInt16 pid, Byte value) {
			return ULNativePrepStmtSetParameterByte (natPrepStmt, pid, value);
		}

		/// <summary>
		/// length is passed as given. No managed array is involved, so no bounds check happens
		/// here.
		/// </summary>
		public unsafe bool PrepStmtSetParameterBytes (IntPtr natPrepStmt, UInt16 pid, Byte* value, Int32 length) {
			return ULNativePrepStmtSetParameterBytes (natPrepStmt, pid, value, length);
		}

		public unsafe bool PrepStmtSetParameterDateTime (IntPtr natPrepStmt, UInt16 pid, ULDateTime* value) {
			return ULNativePrepStmtSetParameterDateTime (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterInt16 (IntPtr natPrepStmt, UInt16 pid, Int16 value) {
			return ULNativePrepStmtSetParameterInt16 (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterUInt16 (IntPtr natPrepStmt, UInt16 pid, UInt16 value) {
			return ULNativePrepStmtSetParameterUInt16 (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterInt32 (IntPtr natPrepStmt, UInt16 pid, Int32 value) {
			return ULNativePrepStmtSetParameterInt32 (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterUInt32 (IntPtr natPrepStmt, UInt16 pid, UInt32 value) {
			return ULNativePrepStmtSetParameterUInt32 (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterInt64 (IntPtr natPrepStmt, UInt16 pid, Int64 value) {
			return ULNativePrepStmtSetParameterInt64 (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterUInt64 (IntPtr natPrepStmt, UInt16 pid, UInt64 value) {
			return ULNativePrepStmtSetParameterUInt64 (natPrepStmt, pid, value);
		}

		public unsafe bool PrepStmtSetParameterGuid (IntPtr natPrepStmt, UInt16 pid, Byte* value) {
			return ULNativePrepStmtSetParameterGuid (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterFloat (IntPtr natPrepStmt, UInt16 pid, Single value) {
			return ULNativePrepStmtSetParameterFloat (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterDouble (IntPtr natPrepStmt, UInt16 pid, Double value) {
			return ULNativePrepStmtSetParameterDouble (natPrepStmt, pid, value);
		}

		public bool PrepStmtSetParameterString (IntPtr natPrepStmt, UInt16 pid, String value) {
			return ULNativePrepStmtSetParameterString (natPrepStmt, pid, value);
		}

		/// <summary>
		/// Chunks reach the DLL in exactly the order in which this is called.
		/// </summary>
		public bool PrepStmtAppendParameterStringChunk (IntPtr natPrepStmt, UInt16 pid, String value) {
			return ULNativePrepStmtAppendParameterStringChunk (natPrepStmt, pid, value);
		}

		public unsafe bool PrepStmtAppendParameterByteChunk (IntPtr natPrepStmt, UInt16 pid, Byte* value, Int32 length) {
			return ULNativePrepStmtAppendParameterByteChunk (natPrepStmt, pid, value, length);
		}

		/// <summary>
		/// Leaves the caller's natRS value unchanged after closing.
		/// </summary>
		public void ResultSetClose (IntPtr natRS) {
			ULNativeResultSetClose (natRS);
		}

		public unsafe bool ResultSetGetSchema (IntPtr natRS, IntPtr* ret) {
			return ULNativeResultSetGetSchema (natRS, ret);
		}

		public bool ResultSetUpdateBegin (IntPtr natRS) {
			return ULNativeResultSetUpdateBegin (natRS);
		}

		public bool ResultSetUpdate (IntPtr natRS) {
			return ULNativeResultSetUpdate (natRS);
		}

		public bool ResultSetDelete (IntPtr natRS) {
			return ULNativeResultSetDelete (natRS);
		}

		public unsafe bool ResultSetHasRows (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetHasRows (natRS, ret);
		}

		/// <summary>
		/// Forwards the Int32 threshold and count pointer unchanged.
		/// </summary>
		public unsafe bool ResultSetGetRowCount (IntPtr natRS, Int32 threshold, Int32* count) {
			return ULNativeResultSetGetRowCount (natRS, threshold, count);
		}

		public unsafe bool ResultSetIsBeforeFirst (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetIsBeforeFirst (natRS, ret);
		}

		public unsafe bool ResultSetIsAfterLast (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetIsAfterLast (natRS, ret);
		}

		public bool ResultSetBeforeFirst (IntPtr natRS) {
			return ULNativeResultSetBeforeFirst (natRS);
		}

		public bool ResultSetAfterLast (IntPtr natRS) {
			return ULNativeResultSetAfterLast (natRS);
		}

		public unsafe bool ResultSetFirst (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetFirst (natRS, ret);
		}

		public unsafe bool ResultSetLast (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetLast (natRS, ret);
		}

		public unsafe bool ResultSetNext (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetNext (natRS, ret);
		}

		public unsafe bool ResultSetPrevious (IntPtr natRS, Byte* ret) {
			return ULNativeResultSetPrevious (natRS, ret);
		}

		/// <summary>
		/// offset is forwarded signed, so negative moves pass straight through.
		/// </summary>
		public unsafe bool ResultSetRelative (IntPtr natRS, Int32 offset, Byte* ret) {
			return ULNativeResultSetRelative (natRS, offset, ret);
		}

		public unsafe bool ResultSetGetBool (IntPtr natRS, Int16 colID, Byte* value) {
			return ULNativeResultSetGetBool (natRS, colID, value);
		}

		public unsafe bool ResultSetGetByte (IntPtr natRS, Int16 colID, Byte* value) {
			return ULNativeResultSetGetByte (natRS, colID, value);
		}

		/// <summary>
		/// srcOffset, dstOffset and count are forwarded unchanged, and no check is made against the
		/// size of dst.
		/// </summary>
		public unsafe bool ResultSetGetBytes (IntPtr natRS, Int16 colID, Int64 srcOffset, Byte* dst, Int32 dstOffset, Int32 count, Int64* ret) {
			return ULNativeResultSetGetBytes (natRS, colID, srcOffset, dst, dstOffset, count, ret);
		}

		public unsafe bool ResultSetGetBinaryLength (IntPtr natRS, Int16 colID, Int64* ret) {
			return ULNativeResultSetGetBinaryLength (natRS, colID, ret);
		}

		/// <summary>
		/// Has the same forwarding as the bytes reader, with character units in place of bytes.
		/// </summary>
		public unsafe bool ResultSetGetChars (IntPtr natRS, Int16 colID, Int64 srcOffset, Char* dst, Int32 dstOffset, Int32 count, Int64* ret) {
			return ULNativeResultSetGetChars (natRS, colID, srcOffset, dst, dstOffset, count, ret);
		}

		public unsafe bool ResultSetGetDateTime (IntPtr natRS, Int16 colID, ULDateTime* value) {
			return ULNativeResultSetGetDateTime (natRS, colID, value);
		}

		public unsafe bool ResultSetGetDouble (IntPtr natRS, Int16 colID, Double* value) {
			return ULNativeResultSetGetDouble (natRS, colID, value);
		}

		public unsafe bool ResultSetGetFloat (IntPtr natRS, Int16 colID, Single* value) {
			return ULNativeResultSetGetFloat (natRS, colID, value);
		}

		public unsafe bool ResultSetGetInt16 (IntPtr natRS, Int16 colID, Int16* value) {
			return ULNativeResultSetGetInt16 (natRS, colID, value);
		}

		public unsafe bool ResultSetGetInt32 (IntPtr natRS, Int16 colID, Int32* value) {
			return ULNativeResultSetGetInt32 (natRS, colID, value);
		}

		public unsafe bool ResultSetGetInt64 (IntPtr natRS, Int16 colID, Int64* value) {
			return ULNativeResultSetGetInt64 (natRS, colID, value);
		}

		/// <summary>
		/// length is forwarded as given. It is not compared with value.Capacity.
		/// </summary>
		public bool ResultSetGetString (IntPtr natRS, Int16 colID, StringBuilder value, Int32 length) {
			return ULNativeResultSetGetString (natRS, colID, value, length);
		}

		public unsafe bool ResultSetGetStringLength (IntPtr natRS, Int16 colID, Int64* ret) {
			return ULNativeResultSetGetStringLength (natRS, colID, ret);
		}

		public unsafe bool ResultSetGetUInt16 (IntPtr natRS, Int16 colID, UInt16* value) {
			return ULNativeResultSetGetUInt16 (natRS, colID, value);
		}

		public unsafe bool ResultSetGetUInt32 (IntPtr natRS, Int16 colID, UInt32* value) {
			return ULNativeResultSetGetUInt32 (natRS, colID, value);
		}

		public unsafe bool ResultSetGetUInt64 (IntPtr natRS, Int16 colID, UInt64* value) {
			return ULNativeResultSetGetUInt64 (natRS, colID, value);
		}

		public unsafe bool ResultSetGetGuid (IntPtr natRS, Int16 colID, Byte* value) {
			return ULNativeResultSetGetGuid (natRS, colID, value);
		}

		public unsafe bool ResultSetIsNull (IntPtr natRS, Int16 colID, Byte* value) {
			return ULNativeResultSetIsNull (natRS, colID, value);
		}

		/// <summary>
		/// value arrives as a bool and crosses as a 4-byte BOOL.
		/// </summary>
		public bool ResultSetSetBool (IntPtr natRS, Int16 colID, Boolean value) {
			return ULNativeResultSetSetBool (natRS, colID, value);
		}

		public bool ResultSetSetByte (IntPtr natRS, Int16 colID, Byte value) {
			return ULNativeResultSetSetByte (natRS, colID, value);
		}

		public unsafe bool ResultSetSetBytes (IntPtr natRS, Int16 colID, Byte* value, Int32 length) {
			return ULNativeResultSetSetBytes (natRS, colID, value, length);
		}

		public unsafe bool ResultSetSetDateTime (IntPtr natRS, Int16 colID, ULDateTime* value) {
			return ULNativeResultSetSetDateTime (natRS, colID, value);
		}

		public bool ResultSetSetDouble (IntPtr natRS, Int16 colID, Double value) {
			return ULNativeResultSetSetDouble (natRS, colID, value);
		}

		public bool ResultSetSetFloat (IntPtr natRS, Int16 colID, Single value) {
			return ULNativeResultSetSetFloat (natRS, colID, value);
		}

		public bool ResultSetSetInt16 (IntPtr natRS, Int16 colID, Int16 value) {
			return ULNativeResultSetSetInt16 (natRS, colID, value);
		}

		public bool ResultSetSetInt32 (IntPtr natRS, Int16 colID, Int32 value) {
			return ULNativeResultSetSetInt32 (natRS, colID, value);
		}

		public bool ResultSetSetInt64 (IntPtr natRS, Int16 colID, Int64 value) {
			return ULNativeResultSetSetInt64 (natRS, colID, value);
		}

		public bool ResultSetSetString (IntPtr natRS, Int16 colID, String value) {
			return ULNativeResultSetSetString (natRS, colID, value);
		}

		public bool ResultSetSetUInt16 (IntPtr natRS, Int16 colID, UInt16 value) {
			return ULNativeResultSetSetUInt16 (natRS, colID, value);
		}

		public bool ResultSetSetUInt32 (IntPtr natRS, Int16 colID, UInt32 value) {
			return ULNativeResultSetSetUInt32 (natRS, colID, value);
		}

		public bool ResultSetSetUInt64 (IntPtr natRS, Int16 colID, UInt64 value) {
			return ULNativeResultSetSetUInt64 (natRS, colID, value);
		}

		public unsafe bool ResultSetSetGuid (IntPtr natRS, Int16 colID, Byte* value) {
			return ULNativeResultSetSetGuid (natRS, colID, value);
		}

		public bool ResultSetSetDefault (IntPtr natRS, Int16 colID) {
			return ULNativeResultSetSetDefault (natRS, colID);
		}

		public bool ResultSetSetNull (IntPtr natRS, Int16 colID) {
			return ULNativeResultSetSetNull (natRS, colID);
		}

		/// <summary>
		/// offset and size are forwarded unchanged with the base pointer.
		/// </summary>
		public unsafe bool ResultSetAppendBytes (IntPtr natRS, Int16 colID, Byte* value, Int32 offset, Int32 size) {
			return ULNativeResultSetAppendBytes (natRS, colID, value, offset, size);
		}

		public unsafe bool ResultSetAppendChars (IntPtr natRS, Int16 colID, Char* value, Int32 offset, Int32 size) {
			return ULNativeResultSetAppendChars (natRS, colID, value, offset, size);
		}

		/// <summary>
		/// Table wrappers accept any IntPtr as natRS, so the compiler cannot catch a result-set
		/// handle passed where a table handle belongs.
		/// </summary>
		public bool TableDeleteAllRows (IntPtr natRS) {
			return ULNativeTableDeleteAllRows (natRS);
		}

		public bool TableFindBegin (IntPtr natRS) {
			return ULNativeTableFindBegin (natRS);
		}

		/// <summary>
		/// numColumns is forwarded as an Int16 unchanged.
		/// </summary>
		public unsafe bool TableFindFirst (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableFindFirst (natRS, numColumns, ret);
		}

		public unsafe bool TableFindLast (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableFindLast (natRS, numColumns, ret);
		}

		public unsafe bool TableFindNext (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableFindNext (natRS, numColumns, ret);
		}

		public unsafe bool TableFindPrevious (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableFindPrevious (natRS, numColumns, ret);
		}

		public unsafe bool TableGetTableSchema (IntPtr natRS, IntPtr* ret) {
			return ULNativeTableGetTableSchema (natRS, ret);
		}

		public bool TableInsertBegin (IntPtr natRS) {
			return ULNativeTableInsertBegin (natRS);
		}

		public bool TableInsert (IntPtr natRS) {
			return ULNativeTableInsert (natRS);
		}

		public bool TableLookupBegin (IntPtr natRS) {
			return ULNativeTableLookupBegin (natRS);
		}

		public unsafe bool TableLookupForward (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableLookupForward (natRS, numColumns, ret);
		}

		public unsafe bool TableLookupBackward (IntPtr natRS, Int16 numColumns, Byte* ret) {
			return ULNativeTableLookupBackward (natRS, numColumns, ret);
		}

		public bool TableTruncateTable (IntPtr natRS) {
			return ULNativeTableTruncateTable (natRS);
		}

		/// <summary>
		/// Schema wrappers forward the natRSS handle and the output pointers unchanged.
		/// </summary>
		public unsafe bool ResultSetSchemaGetColumnCount (IntPtr natRSS, Int16* count) {
			return ULNativeResultSetSchemaGetColumnCount (natRSS, count);
		}

		public unsafe bool ResultSetSchemaGetColumnID (IntPtr natRSS, String name, Int16* id) {
			return ULNativeResultSetSchemaGetColumnID (natRSS, name, id);
		}

		public bool ResultSetSchemaGetColumnName (IntPtr natRSS, Int16 colID, StringBuilder name, Int32 capacity, ULColumnNameType type) {
			return ULNativeResultSetSchemaGetColumnName (natRSS, colID, name, capacity, type);
		}

		public unsafe bool ResultSetSchemaGetColumnSize (IntPtr natRSS, Int16 colID, Int32* size) {
			return ULNativeResultSetSchemaGetColumnSize (natRSS, colID, size);
		}

		public unsafe bool ResultSetSchemaGetColumnScale (IntPtr natRSS, Int16 colID, Int32* scale) {
			return ULNativeResultSetSchemaGetColumnScale (natRSS, colID, scale);
		}

		public unsafe bool ResultSetSchemaGetColumnPrecision (IntPtr natRSS, Int16 colID, Int32* precision) {
			return ULNativeResultSetSchemaGetColumnPrecision (natRSS, colID, precision);
		}

		/// <summary>
		/// Forwards the type-code pointer exactly as received.
		/// </summary>
		public unsafe bool ResultSetSchemaGetColumnType (IntPtr natRSS, Int16 colID, Int16* scale) {
			return ULNativeResultSetSchemaGetColumnType (natRSS, colID, scale);
		}

		public unsafe bool ResultSetSchemaIsAliased (IntPtr natRSS, Int16 colID, Byte* ret) {
			return ULNativeResultSetSchemaIsAliased (natRSS, colID, ret);
		}

		/// <summary>
		/// Returns nothing and leaves natSchema unchanged.
		/// </summary>
		public void TableSchemaClose (IntPtr natSchema) {
			ULNativeTableSchemaClose (natSchema);
		}

		public bool TableSchemaGetColumnDefault (IntPtr natSchema, Int16 colID, StringBuilder value, Int32 capacity) {
			return ULNativeTableSchemaGetColumnDefault (natSchema, colID, value, capacity);
		}

		public unsafe bool TableSchemaGetColumnPartitionSize (IntPtr natSchema, Int16 colID, UInt64* value) {
			return ULNativeTableSchemaGetColumnPartitionSize (natSchema, colID, value);
		}

		public unsafe bool TableSchemaGetIndexCount (IntPtr natSchema, Int16* count) {
			return ULNativeTableSchemaGetIndexCount (natSchema, count);
		}

		public bool TableSchemaGetIndexName (IntPtr natSchema, Int16 indexID, StringBuilder name, Int32 capacity) {
			return ULNativeTableSchemaGetIndexName (natSchema, indexID, name, capacity);
		}

		/// <summary>
		/// ret receives an index-schema handle from a name lookup.
		/// </summary>
		public unsafe bool TableSchemaGetIndexSchema (IntPtr natSchema, String name, IntPtr* ret) {
			return ULNativeTableSchemaGetIndexSchema (natSchema, name, ret);
		}

		public bool TableSchemaGetOptimalIndex (IntPtr natSchema, Int16 colID, StringBuilder value, Int32 capacity) {
			return ULNativeTableSchemaGetOptimalIndex (natSchema, colID, value, capacity);
		}

		public unsafe bool TableSchemaGetPrimaryKey (IntPtr natSchema, IntPtr* ret) {
			return ULNativeTableSchemaGetPrimaryKey (natSchema, ret);
		}

		public bool TableSchemaGetPublicationPredicate (IntPtr natSchema, String pubName, StringBuilder pred, Int32 capacity) {
			return ULNativeTableSchemaGetPublicationPredicate (natSchema, pubName, pred, capacity);
		}

		public unsafe bool TableSchemaIsColumnAutoIncrement (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnAutoIncrement (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnCurrentDate (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnCurrentDate (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnCurrentTime (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnCurrentTime (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnCurrentTimestamp (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnCurrentTimestamp (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnCurrentUTCTimestamp (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnCurrentUTCTimestamp (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnGlobalAutoIncrement (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnGlobalAutoIncrement (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnNewUUID (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnNewUUID (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsColumnNullable (IntPtr natSchema, Int16 colID, Byte* ret) {
			return ULNativeTableSchemaIsColumnNullable (natSchema, colID, ret);
		}

		public unsafe bool TableSchemaIsInPublication (IntPtr natSchema, String pubName, Byte* ret) {
			return ULNativeTableSchemaIsInPublication (natSchema, pubName, ret);
		}

		public unsafe bool TableSchemaIsNeverSynchronized (IntPtr natSchema, Byte* ret) {
			return ULNativeTableSchemaIsNeverSynchronized (natSchema, ret);
		}

		public unsafe bool TableSchemaUploadUnchangedRows (IntPtr natSchema, Byte* ret) {
			return ULNativeTableSchemaUploadUnchangedRows (natSchema, ret);
		}

		/// <summary>
		/// Takes the index-schema handle back and returns nothing.
		/// </summary>
		public void IndexSchemaClose (IntPtr natSchema) {
			ULNativeIndexSchemaClose (natSchema);
		}

		public unsafe bool IndexSchemaGetColumnCount (IntPtr natSchema, Int16* count) {
			return ULNativeIndexSchemaGetColumnCount (natSchema, count);
		}

		public bool IndexSchemaGetColumnName (IntPtr natSchema, Int16 colOrdinalInIndex, StringBuilder sb, Int32 capacity) {
			return ULNativeIndexSchemaGetColumnName (natSchema, colOrdinalInIndex, sb, capacity);
		}

		public bool IndexSchemaGetName (IntPtr natSchema, StringBuilder sb, Int32 capacity) {
			return ULNativeIndexSchemaGetName (natSchema, sb, capacity);
		}

		public bool IndexSchemaGetReferencedIndexName (IntPtr natSchema, StringBuilder sb, Int32 capacity) {
			return ULNativeIndexSchemaGetReferencedIndexName (natSchema, sb, capacity);
		}

		public bool IndexSchemaGetReferencedTableName (IntPtr natSchema, StringBuilder sb, Int32 capacity) {
			return ULNativeIndexSchemaGetReferencedTableName (natSchema, sb, capacity);
		}

		/// <summary>
		/// Forwards the column name string, not an ordinal.
		/// </summary>
		public unsafe bool IndexSchemaIsColumnDescending (IntPtr natSchema, String name, Byte* ret) {
			return ULNativeIndexSchemaIsColumnDescending (natSchema, name, ret);
		}

		public unsafe bool IndexSchemaIsForeignKey (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsForeignKey (natSchema, ret);
		}

		public unsafe bool IndexSchemaIsForeignKeyCheckOnCommit (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsForeignKeyCheckOnCommit (natSchema, ret);
		}

		public unsafe bool IndexSchemaIsForeignKeyNullable (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsForeignKeyNullable (natSchema, ret);
		}

		public unsafe bool IndexSchemaIsPrimaryKey (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsPrimaryKey (natSchema, ret);
		}

		public unsafe bool IndexSchemaIsUniqueIndex (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsUniqueIndex (natSchema, ret);
		}

		public unsafe bool IndexSchemaIsUniqueKey (IntPtr natSchema, Byte* ret) {
			return ULNativeIndexSchemaIsUniqueKey (natSchema, ret);
		}

		/// <summary>
		/// Takes the database-schema handle back and returns nothing.
		/// </summary>
		public void DatabaseSchemaClose (IntPtr natSchema) {
			ULNativeDatabaseSchemaClose (natSchema);
		}

		public unsafe bool DatabaseSchemaGetPublicationCount (IntPtr natSchema, Int32* ret) {
			return ULNativeDatabaseSchemaGetPublicationCount (natSchema, ret);
		}

		/// <summary>
		/// Returns the id through an Int16 pointer. The name lookup takes an Int32, so the caller
		/// converts between the two.
		/// </summary>
		public unsafe bool DatabaseSchemaGetPublicationID (IntPtr natSchema, String name, Int16* ret) {
			return ULNativeDatabaseSchemaGetPublicationID (natSchema, name, ret);
		}

		public bool DatabaseSchemaGetPublicationName (IntPtr natSchema, Int32 pubID, StringBuilder sb, Int32 capacity) {
			return ULNativeDatabaseSchemaGetPublicationName (natSchema, pubID, sb, capacity);
		}

		public unsafe bool DatabaseSchemaGetTableCount (IntPtr natSchema, Int32* ret) {
			return ULNativeDatabaseSchemaGetTableCount (natSchema, ret);
		}

		public bool DatabaseSchemaGetTableName (IntPtr natSchema, Int32 tableID, StringBuilder sb, Int32 capacity) {
			return ULNativeDatabaseSchemaGetTableName (natSchema, tableID, sb, capacity);
		}

        /// <summary>
        /// ret receives a table-schema handle for the named table.
        /// </summary>
        public unsafe bool DatabaseSchemaGetTableSchema (IntPtr natSchema, String tableName, IntPtr* ret) {
			return ULNativeDatabaseSchemaGetTableSchema (natSchema, tableName, ret);
		}

        /// <summary>
        /// Forwards every file-transfer argument in declared order. authParmCount is not checked
        /// against authParms.Length.
        /// </summary>
        public unsafe bool FileTransfer (Boolean isDownload, String fileName, String localPath, String localFileName, ULStreamType streamType, String streamParms, String userName, String remoteKey, String password, String version, Boolean enableResume, String [] authParms, int authParmCount, ULFileTransferResult* result, IntPtr callback) {
            return ULNativeFileTransfer (isDownload, fileName, localPath, localFileName, streamType, streamParms, userName, remoteKey, password, version, enableResume, authParms, authParmCount, result, callback);
        }

		/// <summary>
		/// Returns the extern's int as Int32, the same type under a different name.
		/// </summary>
		public Int32 SSWAdd (String messageName) {
            return ULNativeSSWAdd (messageName);
		}

		/// <summary>
		/// Forwards className and returns the int result.
		/// </summary>
		public Int32 SSWCreateWindow (String className) {
			return ULNativeSSWCreateWindow (className);
		}

		/// <summary>
		/// Forwards key and returns the int result.
		/// </summary>
		public Int32 SSWCheckForMsg (int key) {
			return ULNativeSSWCheckForMsg (key);
		}

		/// <summary>
		/// Forwards key and className in that order.
		/// </summary>
		public Int32 SSWDestroyWindow (int key, String className) {
			return ULNativeSSWDestroyWindow (key, className);
		}

		/// <summary>
		/// Forwards key and returns nothing.
		/// </summary>
		public void SSWPostDone (int key) {
			ULNativeSSWPostDone (key);
		}
	}
}
