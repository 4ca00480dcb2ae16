namespace UltraLiteAFLib
{
	using System.Runtime.InteropServices;

	/// <summary>
	/// The coclasses' own interfaces, each its default interface's IID, as the type library gives
	/// a coclass; and the interfaces 017's coclasses name that its other files don't hold.
	/// </summary>
	[ComImport]
	[Guid("492B180D-B988-4E4F-97BF-FD7D4360AF01")]
	[CoClass(typeof(ULTableClass))]
	public interface ULTable : IULTable
	{
	}

	[ComImport]
	[Guid("838D16A2-7396-4717-8BA3-72AFFDB8A351")]
	[CoClass(typeof(ULColumnClass))]
	public interface ULColumn : IULColumn
	{
	}

	[ComImport]
	[Guid("8DF90194-B949-41A7-88E0-C38BC16E3080")]
	[CoClass(typeof(ULResultSetClass))]
	public interface ULResultSet : IULResultSet
	{
	}

	[ComImport]
	[Guid("20FABB93-486D-4381-82AB-265F2844265C")]
	public interface ULPreparedStatement : IULPreparedStatement
	{
	}

	[ComImport]
	[Guid("D9584F7A-6E25-45B2-AE25-D7AB536A805F")]
	public interface ULPublicationSchema : IULPublicationSchema
	{
	}

	[ComImport]
	[Guid("77F0001B-2477-4E45-B322-C7EF7B7D9A7F")]
	[CoClass(typeof(ULFileTransferClass))]
	public interface ULFileTransfer : IULFileTransfer
	{
	}

	[ComImport]
	[Guid("0287E379-B8CD-40D9-A172-038167D5FFB8")]
	[CoClass(typeof(ULSyncParmsClass))]
	public interface ULSyncParms : IULSyncParms
	{
	}

	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface ULIndexSchema
	{
	}

	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IULColumnSchema
	{
	}

	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface _ULConnectionParms_ingot
	{
	}

	/// <summary>
	/// The connection-parameters control's properties, which its AxHost wrapper reads and writes.
	/// </summary>
	[InterfaceType(ComInterfaceType.InterfaceIsIDispatch)]
	public interface IULConnectionParms
	{
		[DispId(1)] string AdditionalParms { get; set; }
		[DispId(2)] string DatabaseOnDesktop { get; set; }
		[DispId(3)] string DatabaseOnCE { get; set; }
		[DispId(4)] string DatabaseOnPalm { get; set; }
		[DispId(5)] string PalmCreatorID { get; set; }
		[DispId(6)] string CacheSize { get; set; }
		[DispId(7)] string ConnectionName { get; set; }
		[DispId(8)] string EncryptionKey { get; set; }
		[DispId(9)] string Password { get; set; }
		[DispId(10)] string UserID { get; set; }
		[DispId(11)] string ToString { get; }
		[DispId(12)] string DatabaseOnSymbian { get; set; }
	}
}
