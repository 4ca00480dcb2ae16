/*
 * Wraps an unmanaged connection object behind a COM dual interface: commit and rollback, table and
 * prepared-statement lookup, synchronization control, UUID conversion, user grants and encryption
 * key changes. Tables and statements come back as interface pointers marshaled into the ULTable
 * and ULPreparedStatement types. DispId 23 is skipped, so the numbers need not be contiguous, but
 * each one must match the unmanaged type library for late-bound calls.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULConnection
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("82E3EFBF-744C-4C32-B79B-38BBC9D2A3F7")]
	public interface IULConnection
	{
		[DispId(8)]
		void Commit();

		[DispId(9)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ULTable GetTable([In] [MarshalAs(UnmanagedType.BStr)] string name);

		[DispId(10)]
		void Rollback();

		[DispId(11)]
		void Synchronize();

		[DispId(12)]
		void CancelSynchronize();

		[DispId(13)]
		void StartSynchronizationDelete();

		[DispId(14)]
		void StopSynchronizationDelete();

		[DispId(15)]
		void Close();

		[DispId(16)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetNewUUID();

		/// <summary>
		/// StringToUUID and UUIDToString both pass the byte array by ref through the named custom
		/// marshaler, and the parameter name sets a 16-byte buffer.
		/// </summary>
		[DispId(17)]
		void StringToUUID([In] [MarshalAs(UnmanagedType.BStr)] string s_uuid, [In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] buffer_16_bytes);

		[DispId(18)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string UUIDToString([In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] buffer_16_bytes);

		/// <summary>
		/// C# optional values such as Mask = 0 and threshold = -1 are compiled into each call site,
		/// so changing a default here affects only callers rebuilt against this declaration.
		/// </summary>
		[DispId(19)]
		DateTime LastDownloadTime([In] int Mask = 0);

		[DispId(20)]
		int CountUploadRows([In] int Mask = 0, [In] int threshold = -1);

		[DispId(21)]
		void GrantConnectTo([In] [MarshalAs(UnmanagedType.BStr)] string uid, [In] [MarshalAs(UnmanagedType.BStr)] string pwd);

		[DispId(22)]
		void RevokeConnectFrom([In] [MarshalAs(UnmanagedType.BStr)] string user_id);

		[DispId(24)]
		void ChangeEncryptionKey([In] [MarshalAs(UnmanagedType.BStr)] string newKey);

		[DispId(25)]
		void ResetLastDownloadTime([In] int Mask = 0);

		/// <summary>
		/// persistent_name is optional, and its default is compiled into callers in the same way as
		/// Mask.
		/// </summary>
		[DispId(26)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ULPreparedStatement PrepareStatement([In] [MarshalAs(UnmanagedType.BStr)] string sql, [In] [MarshalAs(UnmanagedType.BStr)] string persistent_name = "");

		[DispId(27)]
		void RollbackPartialDownload();
	}
	#endregion IULConnection
}
