/*
 * Binds managed code to an unmanaged COM stream object through paired read and write calls for
 * booleans, bytes, 16- and 32-bit integers, strings, dates, floating-point values, currency and
 * tables. Because the interface is ComImport, the order of its members fixes their vtable slots,
 * so reordering them breaks calls; the DispIds serve late-bound IDispatch callers.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region ITypedStream
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("047999F9-5F98-415F-A405-F22D8C6F10B0")]
	public interface ITypedStream
	{
		[DispId(1)]
		bool ReadBoolean();

		[DispId(2)]
		void WriteBoolean([In] bool value);

		[DispId(3)]
		byte ReadByte();

		[DispId(4)]
		void WriteByte([In] byte value);

		/// <summary>
		/// Integer here is a 16-bit short and Long a 32-bit int, so callers must pick the method by
		/// width, not by the .NET type name.
		/// </summary>
		[DispId(5)]
		short ReadInteger();

		[DispId(6)]
		void WriteInteger([In] short value);

		[DispId(7)]
		int ReadLong();

		[DispId(8)]
		void WriteLong([In] int value);

		[DispId(9)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string ReadString();

		[DispId(10)]
		void WriteString([In] [MarshalAs(UnmanagedType.BStr)] string value);

		[DispId(11)]
		DateTime ReadDateTime();

		[DispId(12)]
		void WriteDateTime([In] DateTime value);

		[DispId(13)]
		float ReadSingle();

		[DispId(14)]
		void WriteSingle([In] float value);

		[DispId(15)]
		double ReadDouble();

		[DispId(16)]
		void WriteDouble([In] double value);

		/// <summary>
		/// Currency marshaling passes the decimal as an OLE CURRENCY, an 8-byte fixed-point value
		/// with four decimal places.
		/// </summary>
		[DispId(17)]
		[return: MarshalAs(UnmanagedType.Currency)]
		decimal ReadCurrency();

		[DispId(18)]
		void WriteCurrency([In] [MarshalAs(UnmanagedType.Currency)] decimal value);

		[DispId(19)]
		void ReadTable([In] int pvTableItems, [In] short numTableItems, [In] int pvClass, [In] int pvStack, [In] int Version);

		[DispId(20)]
		void WriteTable([In] int pvTableItems, [In] short numTableItems, [In] int pvClass, [In] int pvStack, [In] int Version);
	}
	#endregion ITypedStream
}
