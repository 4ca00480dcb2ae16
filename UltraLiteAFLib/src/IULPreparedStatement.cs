/*
 * Declares the COM dual interface of an unmanaged prepared statement. Callers bind parameters by a
 * 16-bit number through typed setters, a null setter, or byte and string chunk calls. The
 * statement then runs through ExecuteQuery, which returns a ULResultSet, or ExecuteStatement,
 * which returns an int; Close is also exposed.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULPreparedStatement
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("20FABB93-486D-4381-82AB-265F2844265C")]
	public interface IULPreparedStatement
	{
		[DispId(4)]
		void SetStringParameter([In] short param_number, [In] [MarshalAs(UnmanagedType.BStr)] string param_value);

		/// <summary>
		/// SetIntegerParameter takes a 16-bit short and SetLongParameter a 32-bit int, the same
		/// width naming that ITypedStream uses.
		/// </summary>
		[DispId(5)]
		void SetIntegerParameter([In] short param_number, [In] short param_value);

		[DispId(6)]
		void SetLongParameter([In] short param_number, [In] int param_value);

		[DispId(7)]
		void SetByteParameter([In] short param_number, [In] byte param_value);

		[DispId(8)]
		void SetDatetimeParameter([In] short param_number, [In] DateTime param_value);

		/// <summary>
		/// Real maps to a 32-bit float and Double to a 64-bit double.
		/// </summary>
		[DispId(9)]
		void SetRealParameter([In] short param_number, [In] float param_value);

		[DispId(10)]
		void SetDoubleParameter([In] short param_number, [In] double param_value);

		[DispId(11)]
		void SetBooleanParameter([In] short param_number, [In] bool param_value);

		[DispId(12)]
		void SetNullParameter([In] short param_number);

		/// <summary>
		/// Byte chunks pass the array by ref through the same named custom marshaler as the column
		/// chunk calls, with data_len given separately.
		/// </summary>
		[DispId(13)]
		void SetByteChunkParameter([In] short param_number, [In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [In] int data_len);

		[DispId(14)]
		void AppendByteChunkParameter([In] short param_number, [In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [In] int data_len);

		[DispId(15)]
		void AppendStringChunkParameter([In] short param_number, [In] [MarshalAs(UnmanagedType.BStr)] string data);

		[DispId(16)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ULResultSet ExecuteQuery();

		[DispId(17)]
		int ExecuteStatement();

		[DispId(18)]
		void Close();
	}
	#endregion IULPreparedStatement
}
