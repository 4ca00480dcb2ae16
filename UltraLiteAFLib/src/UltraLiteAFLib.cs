/*
 * Declares managed COM interop types for an UltraLite library. The coclasses hold only extern
 * members, which the COM runtime dispatches to the registered object named by each Guid. The enums
 * carry numeric codes across those calls. The dispinterfaces, with their matching delegates,
 * receive events. No member here has a managed body, so the signatures, MarshalAs attributes and
 * DispIds must match the type library exactly. Sync progress arrives as ULSyncState pairs through
 * OnStateChange and as byte and row counts through OnSend and OnReceive, while file transfers
 * report through OnTransferProgressChanged.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// The CoClass _ULConnectionParms_ingotClass.
	/// </summary>
	[ClassInterface(ClassInterfaceType.None)]
	[Guid("7AF2897F-B229-4D63-BD14-EC4ECB387E67")]
	[TypeLibType(TypeLibTypeFlags.FCanCreate | TypeLibTypeFlags.FControl)]
	[ComImport]
	public class _ULConnectionParms_ingotClass : IULConnectionParms, UltraLiteAFLib._ULConnectionParms_ingot, IIngot, IPersistable
	{
		/// <summary>
		/// The window is marshalled as a COM interface pointer, and GetWindow below hands back an
		/// interface of the same IWindow type.
		/// </summary>
		public virtual extern void InitWindow([In] [MarshalAs(UnmanagedType.Interface)] IWindow ingotWindow);
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern IWindow GetWindow();
		public virtual extern void OnHostDeviceChanged([In] IngotHostTypeConstants hostDevice);
		public virtual extern void OnModeChanged([In] bool designMode);
		/// <summary>
		/// Load and Save take the same ITypedStream parameter type, so one stream interface serves
		/// both persistence directions of IPersistable.
		/// </summary>
		public virtual extern void Load([In] [MarshalAs(UnmanagedType.Interface)] ITypedStream Stream);
		public virtual extern void Save([In] [MarshalAs(UnmanagedType.Interface)] ITypedStream Stream);
		/// <summary>
		/// Getter and setter share one DispId, so a late-bound caller reaches the property by that
		/// number. Ids 1 through 12 on this class must stay unique and unchanged.
		/// </summary>
		public virtual extern string AdditionalParms { [DispId(1)] get; [DispId(1)] set; }
		public virtual extern string DatabaseOnDesktop { [DispId(2)] get; [DispId(2)] set; }
		public virtual extern string DatabaseOnCE { [DispId(3)] get; [DispId(3)] set; }
		public virtual extern string DatabaseOnPalm { [DispId(4)] get; [DispId(4)] set; }
		public virtual extern string PalmCreatorID { [DispId(5)] get; [DispId(5)] set; }
		public virtual extern string CacheSize { [DispId(6)] get; [DispId(6)] set; }
		public virtual extern string ConnectionName { [DispId(7)] get; [DispId(7)] set; }
		public virtual extern string EncryptionKey { [DispId(8)] get; [DispId(8)] set; }
		public virtual extern string Password { [DispId(9)] get; [DispId(9)] set; }
		public virtual extern string UserID { [DispId(10)] get; [DispId(10)] set; }
		/// <summary>
		/// Declared with new so a read-only string property on DispId 11 hides the inherited
		/// Object.ToString method; it has no setter, unlike its neighbours.
		/// </summary>
		public virtual extern new string ToString { [DispId(11)] get; }
		public virtual extern string DatabaseOnSymbian { [DispId(12)] get; [DispId(12)] set; }
	}
	/// <summary>
	/// The Enum UnderlineStyleConstants.
	/// </summary>
	public enum UnderlineStyleConstants
	{
		/// <summary>
		/// These values cross COM as plain integers, so they must keep these exact numbers.
		/// </summary>
		AF_UNDERLINE_STYLE_NONE = 0,
		AF_UNDERLINE_STYLE_DOT = 1,
		AF_UNDERLINE_STYLE_SOLID = 2,
	}
	/// <summary>
	/// The Enum VerticalJustificationConstants.
	/// </summary>
	public enum VerticalJustificationConstants
	{
		AF_VJUST_TOP = 0,
		AF_VJUST_BOTTOM = 1,
		AF_VJUST_CENTER = 2,
		AF_VJUST_JUSTIFIED = 3,
	}
	/// <summary>
	/// The Enum WindowDepthConstants.
	/// </summary>
	public enum WindowDepthConstants
	{
		/// <summary>
		/// 0x7fff is 32767 and -32768 is its negative counterpart minus one, the largest and
		/// smallest values a 16-bit signed short can hold.
		/// </summary>
		AF_WINDOWDEPTH_TOP = 0x7fff,
		AF_WINDOWDEPTH_BOTTOM = -32768,
	}
	/// <summary>
	/// The Enum ULStreamErrorID.
	/// </summary>
	public enum ULStreamErrorID
	{
	   /// <summary>
	   /// Decimal and hex are mixed, but the values run without gaps from 0 to 0x1a, which is 26.
	   /// For example, 0x10 is 16 and follows 15 directly.
	   /// </summary>
	   ulStreamErrorIDTcpip = 0,
	   ulStreamErrorIDSerial = 1,
	   ulStreamErrorIDFake = 2,
	   ulStreamErrorIDPalmConduit = 3,
	   ulStreamErrorIDPalmSs = 4,
	   ulStreamErrorIDNettech = 5,
	   ulStreamErrorIDRimbb = 6,
	   ulStreamErrorIDHttp = 7,
	   ulStreamErrorIDHttps = 8,
	   ulStreamErrorIDDhCast = 9,
	   ulStreamErrorIDSecure = 10,
	   ulStreamErrorIDCerticom = 11,
	   ulStreamErrorIDJavaCerticom = 12,
	   ulStreamErrorIDCerticomSsl = 13,
	   ulStreamErrorIDCerticomTls = 14,
	   ulStreamErrorIDWirestrm = 15,
	   ulStreamErrorIDWireless = 0x10,
	   ulStreamErrorIDReplay = 0x11,
	   ulStreamErrorIDStrm = 0x12,
	   ulStreamErrorIDUdp = 0x13,
	   ulStreamErrorIDEmail = 20,
	   ulStreamErrorIDFile = 0x15,
	   ulStreamErrorIDActivesync = 0x16,
	   ulStreamErrorIDRsaTls = 0x17,
	   ulStreamErrorIDJavaRsa = 0x18,
	   ulStreamErrorIDOpenSslRsa = 0x19,
	   ulStreamErrorIDPalmSsl = 0x1a,
	}
	/// <summary>
	/// The Enum ULStreamType.
	/// </summary>
	public enum ULStreamType
	{
	   /// <summary>
	   /// Zero is also the value of an uninitialised field of this enum type.
	   /// </summary>
	   ulUnknown = 0,
	   ulTCPIP = 1,
	   ulHTTP = 2,
	   ulHTTPS = 3,
	   ulPalmConduit = 4,
	   ulTLS = 5,
	}
	/// <summary>
	/// The Enum ULSyncState.
	/// </summary>
	public enum ULSyncState
	{
	   /// <summary>
	   /// Numeric order does not follow a sync's progress. Done is 12, but Error at 13 and
	   /// RollingBackDownload at 14 come after it, and Cancelled jumps to 99. A range test such as
	   /// newState &lt;= ulSyncStateDone therefore excludes those three states.
	   /// </summary>
	   ulSyncStateStarting = 0,
	   ulSyncStateConnecting = 1,
	   ulSyncStateSendingHeader = 2,
	   ulSyncStateSendingTable = 3,
	   ulSyncStateSendingData = 4,
	   ulSyncStateFinishingUpload = 5,
	   ulSyncStateReceivingUploadAck = 6,
	   ulSyncStateReceivingTable = 7,
	   ulSyncStateReceivingData = 8,
	   ulSyncStateCommittingDownload = 9,
	   ulSyncStateSendingDownloadAck = 10,
	   ulSyncStateDisconnecting = 11,
	   ulSyncStateDone = 12,
	   ulSyncStateError = 13,
	   ulSyncStateRollingBackDownload = 14,
	   ulSyncStateCancelled = 99,
	}
	/// <summary>
	/// The CoClass ULSyncParmsClass.
	/// </summary>
	[Guid("842A6282-F980-4443-A23F-5B3003FCC3E5")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	public class ULSyncParmsClass : IULSyncParms, UltraLiteAFLib.ULSyncParms
	{
		/// <summary>
		/// The string is marshalled as a BSTR; this method and the one below sit on DispIds 14 and
		/// 15.
		/// </summary>
		[DispId(14)]
		public virtual extern void AddAuthenticationParm([In] [MarshalAs(UnmanagedType.BStr)] string newParm);
		[DispId(15)]
		public virtual extern void ClearAuthenticationParms();
	}
	/// <summary>
	/// The CoClass ULTableClass.
	/// </summary>
	[Guid("33661A5D-2603-490E-B7D8-97DA5DF3402B")]
	[ClassInterface(ClassInterfaceType.None)]
	[ComImport]
	public class ULTableClass : IULTable, UltraLiteAFLib.ULTable, IULTableSchema
	{
		/// <summary>
		/// Both names default to empty strings. C# bakes optional values into the call site, so
		/// callers that omit them pass "" across COM.
		/// </summary>
		[DispId(6)]
		public virtual extern void Open([In] [MarshalAs(UnmanagedType.BStr)] string index_name = "", [In] [MarshalAs(UnmanagedType.BStr)] string persistent_name = "");
		[DispId(7)]
		public virtual extern void Close();
		[DispId(8)]
		public virtual extern void MoveBeforeFirst();
		/// <summary>
		/// The Move methods that return bool report the native result, while MoveBeforeFirst and
		/// MoveAfterLast return nothing.
		/// </summary>
		[DispId(9)]
		public virtual extern bool MoveFirst();
		[DispId(10)]
		public virtual extern bool MoveLast();
		[DispId(11)]
		public virtual extern void MoveAfterLast();
		[DispId(12)]
		public virtual extern bool MoveNext();
		[DispId(13)]
		public virtual extern bool MovePrevious();
		/// <summary>
		/// The offset is a 32-bit int, while the schema lookups further down use short ids.
		/// </summary>
		[DispId(14)]
		public virtual extern bool MoveRelative([In] int index);
		/// <summary>
		/// DispIds run on from 6 without gaps, written partly in hex, so 0x10 is 16 and 20 follows
		/// 0x13 (19).
		/// </summary>
		[DispId(15)]
		public virtual extern void InsertBegin();
		[DispId(0x10)]
		public virtual extern void Insert();
		[DispId(0x11)]
		public virtual extern void UpdateBegin();
		[DispId(0x12)]
		public virtual extern void Update();
		[DispId(0x13)]
		public virtual extern void Delete();
		[DispId(20)]
		public virtual extern void LookupBegin();
		/// <summary>
		/// When num_cols is omitted, the caller sends 0x7fff, which is 32767, the largest short
		/// value. The Find methods below use the same default.
		/// </summary>
		[DispId(0x15)]
		public virtual extern bool LookupForward([In] int num_cols = 0x7fff);
		[DispId(0x16)]
		public virtual extern bool LookupBackward([In] int num_cols = 0x7fff);
		[DispId(0x17)]
		public virtual extern void FindBegin();
		[DispId(0x18)]
		public virtual extern bool FindFirst([In] int num_cols = 0x7fff);
		[DispId(0x19)]
		public virtual extern bool FindLast([In] int num_cols = 0x7fff);
		[DispId(0x1a)]
		public virtual extern bool FindNext([In] int num_cols = 0x7fff);
		[DispId(0x1b)]
		public virtual extern bool FindPrevious([In] int num_cols = 0x7fff);
		[DispId(0x1c)]
		public virtual extern void Truncate();
		[DispId(0x1d)]
		public virtual extern void DeleteAllRows();
		/// <summary>
		/// The column is looked up by a name sent as a BSTR, and the result comes back as a
		/// ULColumn interface pointer.
		/// </summary>
		[DispId(30)]
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern ULColumn Column([In] [MarshalAs(UnmanagedType.BStr)] string name);
		/// <summary>
		/// This and the following schema members carry no DispId attribute, unlike the cursor
		/// methods above.
		/// </summary>
		[return: MarshalAs(UnmanagedType.Interface)]
		public virtual extern ULIndexSchema GetIndex([In] [MarshalAs(UnmanagedType.BStr)] string name);
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetIndexName([In] short id);
		/// <summary>
		/// GetColumnID at the end of the class returns a short, the same type this method accepts,
		/// so an id can be passed from one to the other.
		/// </summary>
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetColumnName([In] short id);
		public virtual extern bool InPublication([In] [MarshalAs(UnmanagedType.BStr)] string name);
		[return: MarshalAs(UnmanagedType.BStr)]
		public virtual extern string GetPublicationPredicate([In] [MarshalAs(UnmanagedType.BStr)] string pub_name);
		public virtual extern short GetColumnID([In] [MarshalAs(UnmanagedType.BStr)] string name);
	}
	/// <summary>
	/// Dispinterface _IULSyncEvent_dispatch
	/// </summary>
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[Guid("D53BABAE-0FED-4E33-87CB-DFBB5D16DFF9")]
	[ComImport]
	public interface _IULSyncEvent_dispatch
	{
		/// <summary>
		/// With InternalCall and MethodCodeType.Runtime, the runtime provides the body. PreserveSig
		/// keeps the signature as declared instead of rewriting it around an HRESULT.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		[DispId(1)]
		void OnStateChange([In] ULSyncState newState, [In] ULSyncState oldState);
		/// <summary>
		/// The two ints give the index of the table now being processed and the total table count.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		[DispId(2)]
		void OnTableChange([In] int newTableIndex, [In] int numTables);
		/// <summary>
		/// OnReceive and OnSend share the same four counters: bytes, then inserts, updates and
		/// deletes.
		/// </summary>
		[DispId(3)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnReceive([In] int nBytes, [In] int nInserts, [In] int nUpdates, [In] int nDeletes);
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		[DispId(4)]
		void OnSend([In] int nBytes, [In] int nInserts, [In] int nUpdates, [In] int nDeletes);
		/// <summary>
		/// This has no arguments and carries only the notice that the synchronization is about to
		/// wait.
		/// </summary>
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		[DispId(5)]
		void OnWaiting();
	}
	/// <summary>
	/// The synchronization state changed. A client can use this event to monitor a synchronization.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULSyncEvent_dispatch_OnStateChangeEventHandler([In] ULSyncState newState, [In] ULSyncState oldState);
	/// <summary>
	/// Sending and receiving of the publication network data has started on a new internal table.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULSyncEvent_dispatch_OnTableChangeEventHandler([In] int newTableIndex, [In] int numTables);
	/// <summary>
	/// Trigger event for receiving data.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULSyncEvent_dispatch_OnReceiveEventHandler([In] int nBytes, [In] int nInserts, [In] int nUpdates, [In] int nDeletes);
	/// <summary>
	/// Trigger event for sending data.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULSyncEvent_dispatch_OnSendEventHandler([In] int nBytes, [In] int nInserts, [In] int nUpdates, [In] int nDeletes);
	/// <summary>
	/// This event is called when the synchronization requests that the client wait on a blocking io object, such as a socket or HotSync notification.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULSyncEvent_dispatch_OnWaitingEventHandler();
	#region Double Hop Imports

	/// <summary>
	/// Dispinterface _IULFileTransferEvent_dispatch
	/// </summary>
	[ComImport]
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	[TypeLibType(TypeLibTypeFlags.FDispatchable)]
	[Guid("55B62668-8B71-494F-8C6E-DD462F05BF14")]
	public interface _IULFileTransferEvent_dispatch
	{
		/// <summary>
		/// The sizes are 32-bit ints, so they hold byte counts no larger than int.MaxValue.
		/// resumed_at_size comes as a separate argument from bytes_received.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.PreserveSig | MethodImplOptions.InternalCall, MethodCodeType=MethodCodeType.Runtime)]
		void OnTransferProgressChanged([In] int file_size, [In] int bytes_received, [In] int resumed_at_size);
	}

	/// <summary>
	/// The transfer progress has changed.
	/// </summary>
	[ComVisible(false)]
	public delegate void _IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler([In] int file_size, [In] int bytes_received, [In] int resumed_at_size);

	#endregion
}
