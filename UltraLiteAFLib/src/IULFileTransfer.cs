/*
 * Drives an unmanaged file download through a COM dual interface: callers add or clear
 * authentication parameters, call DownloadFile for a boolean result, and can call CancelTransfer.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULFileTransfer
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("77F0001B-2477-4E45-B322-C7EF7B7D9A7F")]
	public interface IULFileTransfer
	{
		[DispId(17)]
		void AddAuthenticationParm([In] [MarshalAs(UnmanagedType.BStr)] string newParm);

		[DispId(18)]
		void ClearAuthenticationParms();

		[DispId(19)]
		bool DownloadFile();

		[DispId(20)]
		void CancelTransfer();
	}
	#endregion IULFileTransfer
}
