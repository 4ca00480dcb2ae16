/*
 * Defines the SQL type codes that tag DBParameter values; for the character and binary codes,
 * DBParameter sets Size from the assigned value's length, counting two per string character.
 */
namespace iAnywhere.MobiLink.Script
{
	/// <summary>
	/// Represents types for parameters in DBParameter objects.
	/// </summary>
	public enum SQLType {
		SQL_TYPE_NULL = 0,
		SQL_UNKNOWN_TYPE = 0,
		SQL_CHAR = 1,
		SQL_NUMERIC = 2,
		SQL_DECIMAL = 3,
		SQL_INTEGER = 4,
		SQL_SMALLINT = 5,
		SQL_FLOAT = 6,
		SQL_REAL = 7,
		SQL_DOUBLE = 8,
		SQL_DATE = 9,
		/// <summary>
		/// Shares 9 with SQL_DATE, so the two names are equal values and cannot be told apart at
		/// run time.
		/// </summary>
		SQL_DATETIME = 9,
		SQL_TIME = 10,
		SQL_INTERVAL = 10,
		SQL_TIMESTAMP = 11,
		SQL_VARCHAR = 12,
		SQL_TYPE_DATE = 91,
		SQL_TYPE_TIME = 92,
		SQL_TYPE_TIMESTAMP = 93,
		SQL_DEFAULT = 99,
		SQL_ARD_TYPE = -99,
		SQL_BIT = -7,
		SQL_TINYINT = -6,
		SQL_BIGINT = -5,
		SQL_LONGVARBINARY = -4,
		SQL_VARBINARY = -3,
		SQL_BINARY = -2,
		SQL_LONGVARCHAR = -1,
		SQL_GUID = -11,
		SQL_WCHAR = -8,
		SQL_WVARCHAR = -9,
		SQL_WLONGVARCHAR = -10,
		SQL_SS_TIMESTAMPOFFSET = -155
	}
}
