/*
 * COM text writer whose members mirror ITextWriter: encoding, a settable line terminator, closing,
 * flushing, writing and reading the content back as a string, all called through the native
 * object.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("484F2B02-CDE1-48B4-8513-694FBD5CC3E3"), TypeLibType((short) (4096 | 64)), ComImport]
	public interface IStringWriter : ITextWriter
	{
		/// <summary>
		/// Each member is redeclared with new so that this interface's own vtable lists DispIds 1
		/// to 8 in order, because a COM interop interface does not carry its base interface's
		/// slots; the inherited members are hidden, not overridden.
		/// </summary>
		[DispId(1)]
		new AFTextEncodingConstants Encoding
		{
			[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
			get;
		}

		/// <summary>
		/// Both accessors marshal the value as a BSTR.
		/// </summary>
		[DispId(2)]
		new string NewLine
		{
			#region Get Accessor
			 [DispId(2), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
			get;
			#endregion

			#region Set Accessor
			 [DispId(2), MethodImpl(MethodImplOptions.InternalCall)][param: In, MarshalAs(UnmanagedType.BStr)]
			set;
			#endregion
		}

		[DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
		new void Close();
		[DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
		new void Flush();
		[DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
		new int Write([In] int buffer, [In] int index, [In] int count);
		[DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
		new void WriteString([In, MarshalAs(UnmanagedType.BStr)] string aString);
		[DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
		new void WriteLine([In, MarshalAs(UnmanagedType.BStr)] string aString);
		/// <summary>
		/// Hides object.ToString for callers typed as IStringWriter and returns a BSTR from the COM
		/// object.
		/// </summary>
		[DispId(8), MethodImpl(MethodImplOptions.InternalCall)][return: MarshalAs(UnmanagedType.BStr)]
		new string ToString();
	}
}
