/*
 * Declares the imported COM font-manager contract. GetFont and GetFontList select fonts by name,
 * family, fixed pitch, bold, italic, size and a character range. GetFont returns an int handle,
 * and the remaining methods take it to report the font's name, family, style and size, resize it,
 * measure strings or test character coverage. Every method is InternalCall and goes straight to
 * the COM object in declaration order, so that order must match the object's vtable.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib {
	#region Interface UltraLiteAFLib.IFontManager
	[Guid("CF0F0F00-5859-4888-9073-DE685176CD88")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFontManager {
		#region Interface Members

		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetFont(
			[MarshalAs(UnmanagedType.BStr), In] string name, [In] FontFamilyConstants family, 
			[In] bool @fixed, [In] bool bold, [In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IFontList GetFontList([In] FontFamilyConstants family, [In] bool @fixed, [In] bool bold, 
			[In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IFontFoundry2 GetFoundryFromHandle([In] int handle);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetFontName([In] int handle);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		FontFamilyConstants GetFontFamily([In] int handle);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		FontStyleConstants GetFontStyle([In] int handle);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		short GetFontSize([In] int handle);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetFontSize([In, Out] ref int handle, [In] short Size);

		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetStringBounds([In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] int offset, [In] int Length, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetWrappedStringBounds(
			[In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] short wrapWidth, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		bool FontSupportsRange([In] int handle, [In] short minChar, [In] short maxChar);

		#endregion
	}
	#endregion
}
