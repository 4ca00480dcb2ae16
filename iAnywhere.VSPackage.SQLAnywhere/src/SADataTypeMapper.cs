/*
 * Translates SQL Anywhere native type names into the provider's SADbType, then a .NET framework
 * type, then a DbType, each step building on the one before, and rewrites native type names into
 * the spellings listed in s_dataTypeNameMaps. Lookups ignore case; an unrecognized native name
 * makes the first step, and so the other two, throw NotImplementedException.
 */
using System;
using System.Data;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataTypeMapper {
		public static SADbType GetProviderTypeFromNativeType(string nativeType) {
			// Spaces are removed so multi-word names line up with enum member names, e.g. "long
			// varchar" becomes "longvarchar" and matches LongVarchar.
			string dataTypeName = nativeType.Replace(" ", "");

			string[] names = Enum.GetNames(typeof(SADbType));
			Array values = Enum.GetValues(typeof(SADbType));

			// ST_Geometry is checked before the enum scan and reported as LongVarchar, which later
			// maps to String.
			if (string.Compare(dataTypeName, "ST_Geometry", StringComparison.InvariantCultureIgnoreCase) == 0)
				return SADbType.LongVarchar;

			for(int i = 0; i < names.Length; i++) {
				// Names and values come back in the same order, so the index of the matching name
				// picks its value.
				if (string.Compare(dataTypeName, names[i], StringComparison.InvariantCultureIgnoreCase) == 0) {
					return (SADbType)values.GetValue(i);
				}
			}

			throw new NotImplementedException();
		}

		public static Type GetFrameworkTypeFromNativeType(string nativeType) {
			// Unlisted provider types fall through to Object, and several native types share one
			// framework type, e.g. Money, Numeric and SmallMoney all give Decimal.
			switch(GetProviderTypeFromNativeType(nativeType)) {
				case SADbType.BigInt: 
					return typeof(Int64);
				case SADbType.Binary:
					return typeof(Byte[]);
				case SADbType.Bit:
					return typeof(Boolean);
				case SADbType.Char :
					return typeof(String);
				case SADbType.Date: 
				case SADbType.DateTime:
					return typeof(DateTime);			
				case SADbType.DateTimeOffset:
					return typeof(DateTimeOffset);			
				case SADbType.Decimal:
					return typeof(Decimal);
				case SADbType.Double: 
					return typeof(Double);			
				case SADbType.Float: 
					return typeof(Single);			
				case SADbType.Image:
					return typeof(Byte[]);
				case SADbType.Integer: 
					return typeof(Int32);			
				case SADbType.LongBinary:
					return typeof(Byte[]);
				case SADbType.LongNVarchar:
				case SADbType.LongVarbit:
				case SADbType.LongVarchar:
					return typeof(String);
				case SADbType.Money: 
					return typeof(Decimal);
				case SADbType.NChar:
				case SADbType.NText:
					return typeof(String);			
				case SADbType.Numeric: 
					return typeof(Decimal);			
				case SADbType.NVarChar:
					return typeof(String);			
				case SADbType.Real: 
					return typeof(Single);			
				case SADbType.SmallDateTime:
					return typeof(DateTime);
				case SADbType.SmallInt:
					return typeof(Int16);
				case SADbType.SmallMoney:
					return typeof(Decimal);
				case SADbType.SysName:
				case SADbType.Text:
					return typeof(String);
				case SADbType.Time: 
					// Time maps to TimeSpan, which the DbType table below lacks, so its DbType
					// comes out as Object.
					return typeof(TimeSpan);
				case SADbType.TimeStamp:
					return typeof(DateTime);
				case SADbType.TinyInt: 
					return typeof(Byte);			
				case SADbType.UniqueIdentifier:
					return typeof(Guid);
				case SADbType.UniqueIdentifierStr:
					return typeof(String);
				case SADbType.UnsignedBigInt: 
					return typeof(UInt64);
				case SADbType.UnsignedInt: 
					return typeof(UInt32);
				case SADbType.UnsignedSmallInt: 
					return typeof(UInt16);
				case SADbType.VarBinary: 
					return typeof(Byte[]);
				case SADbType.VarBit: 
				case SADbType.VarChar:
				case SADbType.Xml:
					return typeof(String);			
				default:
					return typeof(System.Object);
			}
		}

		public static DbType GetDbTypeFromNativeType(string nativeType) {
			Type frameworkType = GetFrameworkTypeFromNativeType(nativeType);

			// Alternating framework type and DbType pairs, scanned two at a time; a type not
			// listed, such as TimeSpan or the unsigned integers, gives DbType.Object. For example,
			// "smallint" gives SmallInt, then Int16, then DbType.Int16.
			object[] typeMaps = { 
			  typeof(Boolean), DbType.Boolean, typeof(Byte), DbType.Byte,
				typeof(Int16), DbType.Int16, typeof(Int32), DbType.Int32, typeof(Int64), DbType.Int64,
				typeof(Single), DbType.Single, typeof(Double), DbType.Double, typeof(Decimal), DbType.Decimal,
				typeof(DateTime), DbType.DateTime, 
				typeof(DateTimeOffset), DbType.DateTimeOffset,
				typeof(Guid), DbType.Guid,
				typeof(Byte[]), DbType.Binary,
				typeof(String), DbType.String
			};
			
			for(int i = 0; i < typeMaps.Length; i += 2) {
				if (frameworkType.Equals(typeMaps[i])) {
					return (DbType)typeMaps[i+1];
				}
			}

			return DbType.Object;
		}

		public static string EnsureDataTypeName(string dataTypeName) {
			for(int i = 0; i < s_dataTypeNameMaps.Length; i += 2) {
				// Every pair is checked with an ordinal case-insensitive comparison and no early
				// exit, but no replacement equals a later key, so at most one rewrite applies. A
				// name that matches nothing comes back unchanged, while "LONG VARCHAR" becomes
				// "varchar(max)".
				if (dataTypeName.Equals(s_dataTypeNameMaps[i], StringComparison.OrdinalIgnoreCase)) {
					dataTypeName = s_dataTypeNameMaps[i+1];
				}
			}
			return dataTypeName;
		}

		/// <summary>
		/// Pairs of native name and replacement name, searched in order by EnsureDataTypeName.
		/// </summary>
		private static string[] s_dataTypeNameMaps = {
			"integer",                 "int",                     // the metadata procx procedures return integer
			"long binary",             "varbinary(max)",          // the metadata procx procedures return long binary
			"long nvarchar",           "nvarchar(max)",           // the metadata procx procedures return long nvarchar
			"long varbit",             "varchar(max)",            // the metadata procx procedures return long varbit
			"long varchar",            "varchar(max)",            // the metadata procx procedures return long varchar
			"date",                    "datetime",                // dbo.date is not supported
			"time",                    "datetime",                // dbo.time is not supported
			"timestamp",               "datetime",                // dbo.timestamp is not supported
			"timestamp with time zone","datetimeoffset", 
			"st_geometry",             "geometry",                // geometry is the normalized type, st_geometry is not real type in DB
			"unsigned bigint",         "decimal",                 // the metadata procx procedures return unsigned bigint
			"unsigned int",            "bigint",                  // the metadata procx procedures return unsigned int
			"unsigned smallint",       "int",                     // the metadata procx procedures return unsigned smallint
			"varbit",                  "varchar",                 // the metadata procx procedures return varbit
			"double",                  "float",                   // the metadata procx procedures return double
			"uniqueidentifierstr",     "char"                     // the metadata procx procedures return uniqueidentifierstr
		};
	}
}
