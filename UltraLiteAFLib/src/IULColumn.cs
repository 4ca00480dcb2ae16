/*
 * Declares a COM dual interface for a column value that can be set to null or to its default, and
 * read or written in byte or string chunks. The chunk getters take a source offset and a length,
 * return a bool and report a count back through filled_len.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULColumn
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("838D16A2-7396-4717-8BA3-72AFFDB8A351")]
	public interface IULColumn
	{
		[DispId(12)]
		void SetNull();

		[DispId(13)]
		void SetToDefault();

		/// <summary>
		/// The byte array goes by reference through a custom marshaler that the runtime loads by
		/// its type-name string, so that type must be resolvable when the call is made; data_len is
		/// passed apart from the array.
		/// </summary>
		[DispId(14)]
		bool GetByteChunk([In] int src_offset, [In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [In] int data_len, [In, Out] ref int filled_len);

		[DispId(15)]
		void SetByteChunk([In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [In] int data_len);

		[DispId(16)]
		void AppendByteChunk([In, Out] [MarshalAs(UnmanagedType.CustomMarshaler, MarshalType = "GenericMarshaler.GenericInOutMarshaler")] ref byte[] data, [In] int data_len);

		[DispId(17)]
		bool GetStringChunk([In] int src_offset, [In, Out] [MarshalAs(UnmanagedType.BStr)] ref string data, [In] int string_length, [In, Out] ref int filled_len);

		[DispId(18)]
		void AppendStringChunk([In] [MarshalAs(UnmanagedType.BStr)] string data);
	}
	#endregion IULColumn
}
