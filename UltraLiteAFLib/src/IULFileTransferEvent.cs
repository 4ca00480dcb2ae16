/*
 * Declares a COM dual callback interface with one method that receives a file size, a received
 * byte count and a resume size, each as a 32-bit int.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULFileTransferEvent
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("55B62667-8B71-494F-8C6E-DD462F05BF14")]
	public interface IULFileTransferEvent
	{
		[DispId(1)]
		void OnTransferProgressChanged(int file_size, int bytes_received, int resumed_at_size);
	}
	#endregion IULFileTransferEvent
}
