/*
 * Extends the font-manager contract in two steps. IFontManager2 adds FitString. IFontManager3 adds
 * GetFont2 and GetFontList2, which take TriBooleanConstants instead of bool for the fixed, bold
 * and italic filters. COM interop builds each imported interface's vtable only from its own
 * declarations, so both interfaces restate every inherited member with new, in the base order and
 * with the same DispIds, before their own additions. Moving, dropping or reordering a restated
 * member would shift the later slots, and calls would land on the wrong native method.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib {
	#region Interface UltraLiteAFLib.IFontManager2
	[Guid("EF53E933-B6F6-47E7-9421-91056EBD0A93")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFontManager2 : IFontManager {
		#region Interface Members

		/// <summary>
		/// DispId 1 repeats the base value, so late-bound calls made through either interface reach
		/// the same member.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new int GetFont([MarshalAs(UnmanagedType.BStr), In] string name, [In] FontFamilyConstants family, [In] bool @fixed, [In] bool bold, [In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IFontList GetFontList([In] FontFamilyConstants family, [In] bool @fixed, [In] bool bold, [In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IFontFoundry2 GetFoundryFromHandle([In] int handle);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string GetFontName([In] int handle);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new FontFamilyConstants GetFontFamily([In] int handle);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new FontStyleConstants GetFontStyle([In] int handle);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new short GetFontSize([In] int handle);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void SetFontSize([In, Out] ref int handle, [In] short Size);

		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetStringBounds([In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] int offset, [In] int Length, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetWrappedStringBounds([In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] short wrapWidth, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new bool FontSupportsRange([In] int handle, [In] short minChar, [In] short maxChar);

		/// <summary>
		/// This slot is added by IFontManager2 after the eleven inherited ones. It takes a font
		/// handle, a short width and a string, and returns a BStr string, so any further member of
		/// IFontManager2 must go after it.
		/// </summary>
		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string FitString([In] int handle, [In] short Width, [MarshalAs(UnmanagedType.BStr), In] string @string);

		#endregion
	}
	#endregion

	#region Interface UltraLiteAFLib.IFontManager3
	[Guid("6CC3DADC-1225-4983-B137-F3166021AC43")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFontManager3 : IFontManager2 {
		#region Interface Members

		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new int GetFont(
			[MarshalAs(UnmanagedType.BStr), In] string name, [In] FontFamilyConstants family, 
			[In] bool @fixed, [In] bool bold, [In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IFontList GetFontList(
			[In] FontFamilyConstants family, [In] bool @fixed, [In] bool bold, 
			[In] bool italic, [In] short Size, [In] short minRange, [In] short maxRange);

		[DispId(3)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		new IFontFoundry2 GetFoundryFromHandle([In] int handle);

		[DispId(4)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string GetFontName([In] int handle);

		[DispId(5)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new FontFamilyConstants GetFontFamily([In] int handle);

		[DispId(6)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new FontStyleConstants GetFontStyle([In] int handle);

		[DispId(7)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new short GetFontSize([In] int handle);

		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void SetFontSize([In, Out] ref int handle, [In] short Size);

		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetStringBounds([In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] int offset, [In] int Length, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void GetWrappedStringBounds(
			[In] int handle, [MarshalAs(UnmanagedType.BStr), In] string @string, [In] short wrapWidth, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new bool FontSupportsRange([In] int handle, [In] short minChar, [In] short maxChar);

		[DispId(12)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.BStr)]
		new string FitString([In] int handle, [In] short Width, [MarshalAs(UnmanagedType.BStr), In] string @string);

		/// <summary>
		/// Same parameters and order as GetFont, except the three flags are TriBooleanConstants.
		/// That is a separate enum, so passing a bool here does not compile and the values must
		/// come from that enum.
		/// </summary>
		[DispId(13)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		int GetFont2(
			[MarshalAs(UnmanagedType.BStr), In] string name, [In] FontFamilyConstants family, 
			[In] TriBooleanConstants @fixed, [In] TriBooleanConstants bold, [In] TriBooleanConstants italic, [In] short Size, [In] short minRange, [In] short maxRange);

		/// <summary>
		/// Counterpart of GetFontList with the same enum flags; it has its own DispId 14, so
		/// late-bound callers reach it by that number rather than by DispId 2.
		/// </summary>
		[DispId(14)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IFontList GetFontList2(
			[In] FontFamilyConstants family, [In] TriBooleanConstants @fixed, [In] TriBooleanConstants bold, 
			[In] TriBooleanConstants italic, [In] short Size, [In] short minRange, [In] short maxRange);

		#endregion
	}
	#endregion
}
