/*
 * Helpers for a native data client: a column metadata record, conversion of strings into
 * null-terminated character buffers for unmanaged calls, and checks on integer handles and return
 * codes.
 */
namespace iAnywhere.Data.AsaClient 
{
	using System;


	internal struct AsaColumnMetaData
	{
		public int			Ordinal;
		public AsaDbType	AsaDataType;
		public string		AsaDataTypeName;
		public string		ColumnName;

		public AsaColumnMetaData(
				int			ordinal,
				int			asaDataType,
				string		asaDataTypeName,
				string		columnName)
		{
			this.Ordinal = ordinal;
			// The integer type code is cast to AsaDbType with no range check.
			this.AsaDataType = (AsaDbType)asaDataType;
			this.AsaDataTypeName = asaDataTypeName;
			this.ColumnName = columnName;
		}
	}

	internal sealed class UnmanagedString 
	{		
		public static char [] GetCharArray(string str)
		{
			// Appending '\0' makes "ab" a three-char array ending in a terminator.
			return (str + "\0").ToCharArray();
		}

		public unsafe static IntPtr GetUnmanagedString(string str) 
		{
			if (str == null)
			{
				return IntPtr.Zero;
			}

			unsafe
			{
				// Requests (Length + 1) * 2 bytes, two per UTF-16 char plus one terminator slot,
				// so "ab" asks for 6 bytes.
				char *pw = (char *)((uint)AsaUnmanagedMemory.Alloc((str.Length + 1) * 2));
				char[] achar = str.ToCharArray();
				for(int i = 0; i < achar.Length; i++)
				{
					*(pw + i) = achar[i];
				}
				return (IntPtr)(void *)pw;
			}
		}
	}

	internal sealed class AsaDebug 
	{
		public static bool IsValidHandle(int handle)
		{
			// Both -1 and 0 count as invalid.
			return (handle != -1 && handle != 0);
		}

		public static bool Succeeded(int handle)
		{
			// Only zero means success.
			return (handle == 0);
		}
	}
}
