/*
 * Exposes schema lookups on an unmanaged database through a COM dual interface: table and
 * publication names by 16-bit id, publication schema objects by name, and string-valued database
 * properties and options. Every string crosses the boundary as a BSTR.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region IULDatabaseSchema
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("94EC1979-BB23-4B99-9B74-01B8F6BC1EAD")]
	public interface IULDatabaseSchema
	{
		/// <summary>
		/// The id is a 16-bit short, so no id above 32767 can be passed through this declaration.
		/// </summary>
		[DispId(9)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetTableName([In] short id);

		[DispId(10)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ULPublicationSchema GetPublicationSchema([In] [MarshalAs(UnmanagedType.BStr)] string name);

		[DispId(11)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetPublicationName([In] short id);

		[DispId(12)]
		[return: MarshalAs(UnmanagedType.BStr)]
		string GetDatabaseProperty([In] [MarshalAs(UnmanagedType.BStr)] string property_name);

		[DispId(15)]
		void SetDatabaseOption([In] [MarshalAs(UnmanagedType.BStr)] string option_name, [In] [MarshalAs(UnmanagedType.BStr)] string option_value);
	}
	#endregion IULDatabaseSchema
}
