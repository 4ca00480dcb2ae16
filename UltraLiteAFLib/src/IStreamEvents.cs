/*
 * Callbacks that signal a stream is ready to read or write, passing the readable or writable
 * object and a count of available bytes.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("AEDED02C-4B9E-4D0A-832B-FDBA1F8079AB"), ComImport, System.Runtime.InteropServices.TypeLibType((short) (4096 | 64))]
	public interface IStreamEvents
	{
		/// <summary>
		/// Both arguments are marshalled in only, so nothing flows back to the caller.
		/// </summary>
		[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
		void ReadyRead([In, MarshalAs(UnmanagedType.Interface)] IReadable readable, [In] int bytesAvailable);
		[DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
		void ReadyWrite([In, MarshalAs(UnmanagedType.Interface)] IWritable writable, [In] int bytesAvailable);
	}
}
