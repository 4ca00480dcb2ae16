/*
 * Exposes a formatter's basic stream, which callers can read or replace, and a typed stream they
 * can only read.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	/// <summary>
	/// Flags 4096 and 64 mark the interface as dispatchable and dual.
	/// </summary>
	[Guid("C9F7644A-8DBE-4F63-A0D0-2668EF3F175D"), TypeLibType((short) (4096 | 64)), ComImport]
	public interface IStreamFormatter
	{
		[DispId(1)]
		IBasicStream basicStream
		{
		#region Get Accessor
			[DispId(1), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		#endregion

		#region Set Accessor
			[DispId(1), MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.Interface)]
			set;
		#endregion
		}

		/// <summary>
		/// No setter is declared, so TypedStream cannot be assigned from managed code.
		/// </summary>
		[DispId(2)]
		ITypedStream TypedStream
		{
		#region Get Accessor
			[DispId(2), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.Interface)]
			get;
		#endregion
		}
	}
}
