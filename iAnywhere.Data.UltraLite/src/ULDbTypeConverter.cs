/*
 * Translates between three descriptions of a column type: System.Data's DbType, CLR System.Type,
 * and the UltraLite ULDbType enum. It also gives each ULDbType a byte size and a display name.
 * Every method is static and pure, and shares no state. Several mappings collapse many types into
 * one, so a round trip can change the type: for example, AnsiString goes to VarChar and comes back
 * as String. Each method throws for any input its cases do not cover.
 */
using System.Data;

namespace iAnywhere.Data.UltraLite
{
    internal class ULDbTypeConverter
    {
        /// <summary>
        /// Maps an ADO.NET DbType to the engine type. Some inputs merge: AnsiString and String both
        /// give VarChar, the two fixed-length string types give Char, and DateTime2 falls back to
        /// DateTime. DbType members not listed here, such as Currency, Object, SByte, Xml or
        /// DateTimeOffset, reach the default branch and raise ArgumentException rather than picking
        /// a near type.
        /// </summary>
        internal static ULDbType FromDbType(DbType dbType)
        {
            switch (dbType)
            {
                case DbType.AnsiString:
                    return ULDbType.VarChar;
                case DbType.Binary:
                    return ULDbType.Binary;
                case DbType.Byte:
                    return ULDbType.TinyInt;
                case DbType.Boolean:
                    return ULDbType.Bit;
                case DbType.Date:
                    return ULDbType.Date;
                case DbType.DateTime:
                    return ULDbType.DateTime;
                case DbType.Decimal:
                    return ULDbType.Decimal;
                case DbType.Double:
                    return ULDbType.Double;
                case DbType.Guid:
                    return ULDbType.UniqueIdentifier;
                case DbType.Int16:
                    return ULDbType.SmallInt;
                case DbType.Int32:
                    return ULDbType.Integer;
                case DbType.Int64:
                    return ULDbType.BigInt;
                case DbType.Single:
                    return ULDbType.Float;
                case DbType.String:
                    return ULDbType.VarChar;
                case DbType.Time:
                    return ULDbType.Time;
                case DbType.UInt16:
                    return ULDbType.UnsignedSmallInt;
                case DbType.UInt32:
                    return ULDbType.UnsignedInt;
                case DbType.UInt64:
                    return ULDbType.UnsignedBigInt;
                case DbType.AnsiStringFixedLength:
                    return ULDbType.Char;
                case DbType.StringFixedLength:
                    return ULDbType.Char;
                case DbType.DateTime2:
                    return ULDbType.DateTime;
                default:
                    // The message carries the rejected DbType's name, and the exception's
                    // parameter name is the literal "DbType".
                    throw new System.ArgumentException(ULRes.GetString(ULResID.IDS_AMP_NO_MAPPING_FROM_DBTYPE_TO_ASADBTYPE, dbType.ToString()), "DbType");
            }
        }

        /// <summary>
        /// Reverse of FromDbType, but not its inverse. LongVarchar, STGeometry,
        /// TimeStampWithTimeZone and VarChar all come back as String, LongBinary comes back as
        /// Binary, and Char as StringFixedLength. For example, DbType.AnsiStringFixedLength goes to
        /// Char and returns as StringFixedLength. An undefined ULDbType value, such as an integer
        /// cast to the enum, raises InvalidOperationException here, not ArgumentException.
        /// </summary>
        internal static DbType ToDbType(ULDbType ulDbType)
        {
            switch (ulDbType)
            {
                case ULDbType.BigInt:
                    return DbType.Int64;
                case ULDbType.Binary:
                    return DbType.Binary;
                case ULDbType.Bit:
                    return DbType.Boolean;
                case ULDbType.Char:
                    return DbType.StringFixedLength;
                case ULDbType.Date:
                    return DbType.Date;
                case ULDbType.Double:
                    return DbType.Double;
                case ULDbType.Integer:
                    return DbType.Int32;
                case ULDbType.LongBinary:
                    return DbType.Binary;
                case ULDbType.LongVarchar:
                    return DbType.String;
                case ULDbType.Decimal:
                    return DbType.Decimal;
                case ULDbType.Float:
                    return DbType.Single;
                case ULDbType.SmallInt:
                    return DbType.Int16;
                case ULDbType.STGeometry:
                    return DbType.String;
                case ULDbType.Time:
                    return DbType.Time;
                case ULDbType.DateTime:
                    return DbType.DateTime;
                case ULDbType.TimeStampWithTimeZone:
                    return DbType.String;
                case ULDbType.TinyInt:
                    return DbType.Byte;
                case ULDbType.UniqueIdentifier:
                    return DbType.Guid;
                case ULDbType.UnsignedBigInt:
                    return DbType.UInt64;
                case ULDbType.UnsignedInt:
                    return DbType.UInt32;
                case ULDbType.UnsignedSmallInt:
                    return DbType.UInt16;
                case ULDbType.VarChar:
                    return DbType.String;
                default:
                    throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE));
            }
        }

        /// <summary>
        /// Picks the engine type for a CLR value type by exact type equality, so the order of the
        /// checks does not change the result. A Nullable&lt;int&gt; does not equal typeof(int) and
        /// so reaches the throw. A null t fails at the first member access with
        /// NullReferenceException.
        /// </summary>
        internal static ULDbType FromType(System.Type t)
        {
            if (t.IsEnum)
            {
                // Enums are reduced to their underlying integer type first. An enum backed by int
                // maps to Integer, while one backed by sbyte has no match below and throws.
                t = System.Enum.GetUnderlyingType(t);
            }
            if (typeof(bool).Equals(t))
            {
                return ULDbType.Bit;
            }
            if (typeof(byte).Equals(t))
            {
                return ULDbType.TinyInt;
            }
            if (typeof(System.DateTime).Equals(t))
            {
                return ULDbType.DateTime;
            }
            if (typeof(decimal).Equals(t))
            {
                return ULDbType.Decimal;
            }
            if (typeof(double).Equals(t))
            {
                return ULDbType.Double;
            }
            if (typeof(System.Guid).Equals(t))
            {
                return ULDbType.UniqueIdentifier;
            }
            if (typeof(short).Equals(t))
            {
                return ULDbType.SmallInt;
            }
            if (typeof(int).Equals(t))
            {
                return ULDbType.Integer;
            }
            if (typeof(long).Equals(t))
            {
                return ULDbType.BigInt;
            }
            if (typeof(float).Equals(t))
            {
                return ULDbType.Float;
            }
            if (typeof(string).Equals(t))
            {
                return ULDbType.VarChar;
            }
            if (typeof(System.TimeSpan).Equals(t))
            {
                return ULDbType.Time;
            }
            if (typeof(ushort).Equals(t))
            {
                return ULDbType.UnsignedSmallInt;
            }
            if (typeof(uint).Equals(t))
            {
                return ULDbType.UnsignedInt;
            }
            if (typeof(ulong).Equals(t))
            {
                return ULDbType.UnsignedBigInt;
            }
            if (typeof(byte[]).Equals(t))
            {
                return ULDbType.Binary;
            }
            // Both char[] and a single char are stored as VarChar, the same as string.
            if (typeof(char[]).Equals(t))
            {
                return ULDbType.VarChar;
            }
            if (typeof(char).Equals(t))
            {
                return ULDbType.VarChar;
            }
            // The message reuses the DbType-mapping resource text but passes the CLR type's name.
            throw new System.ArgumentException(ULRes.GetString(ULResID.IDS_AMP_NO_MAPPING_FROM_DBTYPE_TO_ASADBTYPE, t.ToString()), "DbType");
        }

        /// <summary>
        /// Gives the CLR type that values of each engine type are exposed as. Date and DateTime
        /// both use System.DateTime, and Time uses TimeSpan. TimeStampWithTimeZone and STGeometry
        /// are carried as strings. Feeding the result to FromType does not always return the input:
        /// Char gives string, which gives VarChar.
        /// </summary>
        internal static System.Type ToType(ULDbType ulDbType)
        {
            switch (ulDbType)
            {
                case ULDbType.BigInt:
                    return typeof(long);
                case ULDbType.Binary:
                    return typeof(byte[]);
                case ULDbType.Bit:
                    return typeof(bool);
                case ULDbType.Char:
                    return typeof(string);
                case ULDbType.Date:
                    return typeof(System.DateTime);
                case ULDbType.Double:
                    return typeof(double);
                case ULDbType.Integer:
                    return typeof(int);
                case ULDbType.LongBinary:
                    return typeof(byte[]);
                case ULDbType.LongVarchar:
                    return typeof(string);
                case ULDbType.Decimal:
                    return typeof(decimal);
                case ULDbType.Float:
                    return typeof(float);
                case ULDbType.SmallInt:
                    return typeof(short);
                case ULDbType.STGeometry:
                    return typeof(string);
                case ULDbType.Time:
                    return typeof(System.TimeSpan);
                case ULDbType.DateTime:
                    return typeof(System.DateTime);
                case ULDbType.TimeStampWithTimeZone:
                    return typeof(string);
                case ULDbType.TinyInt:
                    return typeof(byte);
                case ULDbType.UniqueIdentifier:
                    return typeof(System.Guid);
                case ULDbType.UnsignedBigInt:
                    return typeof(ulong);
                case ULDbType.UnsignedInt:
                    return typeof(uint);
                case ULDbType.UnsignedSmallInt:
                    return typeof(ushort);
                case ULDbType.VarChar:
                    return typeof(string);
                default:
                    throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE));
            }
        }

        /// <summary>
        /// Returns a fixed byte width per engine type. It returns 0 for types whose width is not
        /// fixed here (Binary, Char, VarChar, Decimal, STGeometry, TimeStampWithTimeZone) and
        /// int.MaxValue for LongBinary and LongVarchar. Callers must treat 0 as "no fixed size",
        /// not as an empty column.
        /// </summary>
        internal static int GetSize(ULDbType ulDbType)
        {
            switch (ulDbType)
            {
                case ULDbType.BigInt:
                    return 8;
                case ULDbType.Binary:
                    return 0;
                case ULDbType.Bit:
                    return 1;
                case ULDbType.Char:
                    return 0;
                case ULDbType.Date:
                    return 4;
                case ULDbType.Double:
                    return 8;
                case ULDbType.Integer:
                    return 4;
                case ULDbType.LongBinary:
                    // The long types report the largest int as an unbounded length.
                    return int.MaxValue;
                case ULDbType.LongVarchar:
                    return int.MaxValue;
                case ULDbType.Decimal:
                    return 0;
                case ULDbType.Float:
                    return 4;
                case ULDbType.SmallInt:
                    return 2;
                case ULDbType.STGeometry:
                    return 0;
                case ULDbType.Time:
                    return 8;
                case ULDbType.DateTime:
                    return 8;
                case ULDbType.TimeStampWithTimeZone:
                    return 0;
                case ULDbType.TinyInt:
                    return 1;
                case ULDbType.UniqueIdentifier:
                    return 16;
                case ULDbType.UnsignedBigInt:
                    return 8;
                case ULDbType.UnsignedInt:
                    return 4;
                case ULDbType.UnsignedSmallInt:
                    return 2;
                case ULDbType.VarChar:
                    return 0;
                default:
                    throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE));
            }
        }

        /// <summary>
        /// Display names match the enum member names, with one exception: Float is reported as
        /// "Real".
        /// </summary>
        internal static string ToString(ULDbType ulDbType)
        {
            switch (ulDbType)
            {
                case ULDbType.BigInt:
                    return "BigInt";
                case ULDbType.Binary:
                    return "Binary";
                case ULDbType.Bit:
                    return "Bit";
                case ULDbType.Char:
                    return "Char";
                case ULDbType.Date:
                    return "Date";
                case ULDbType.Double:
                    return "Double";
                case ULDbType.Integer:
                    return "Integer";
                case ULDbType.LongBinary:
                    return "LongBinary";
                case ULDbType.LongVarchar:
                    return "LongVarchar";
                case ULDbType.Decimal:
                    return "Decimal";
                case ULDbType.Float:
                    // Float is the 4-byte type, consistent with FromDbType mapping Single to it
                    // and with GetSize returning 4.
                    return "Real";
                case ULDbType.SmallInt:
                    return "SmallInt";
                case ULDbType.STGeometry:
                    return "STGeometry";
                case ULDbType.Time:
                    return "Time";
                case ULDbType.DateTime:
                    return "DateTime";
                case ULDbType.TimeStampWithTimeZone:
                    return "TimeStampWithTimeZone";
                case ULDbType.TinyInt:
                    return "TinyInt";
                case ULDbType.UniqueIdentifier:
                    return "UniqueIdentifier";
                case ULDbType.UnsignedBigInt:
                    return "UnsignedBigInt";
                case ULDbType.UnsignedInt:
                    return "UnsignedInt";
                case ULDbType.UnsignedSmallInt:
                    return "UnsignedSmallInt";
                case ULDbType.VarChar:
                    return "VarChar";
                default:
                    throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_UNKNOWN_ASA_DB_TYPE));
            }
        }

    }  // class ULDbTypeConverter

} // namespace iAnywhere.Data.UltraLite
