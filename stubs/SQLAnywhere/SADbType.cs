// Part of the stand-in for the database client (see SAConnection.cs): the provider's data types.
// Callers spell two of them two ways; both names stand here with the same value.
namespace iAnywhere.Data.SQLAnywhere
{
	public enum SADbType
	{
		BigInt, Binary, Bit, Char, Date, DateTime, DateTimeOffset, Decimal, Double, Float, Image,
		Integer, LongBinary, LongNVarchar, LongVarbit, LongVarchar, Money, NChar, NText, Numeric,
		NVarChar, Real, SmallDateTime, SmallInt, SmallMoney, SysName, Text, Time, TimeStamp, TinyInt,
		UniqueIdentifier, UniqueIdentifierStr, UnsignedBigInt, UnsignedInt, UnsignedSmallInt,
		VarBinary, VarBit, VarChar, Xml,
		Int = Integer,
		LongVarChar = LongVarchar
	}
}
