/*
 * Lists UltraLite's internal datatypes as short-backed enum values, numbered 1 to 19, with 0 named
 * BAD_INDEX.
 */
namespace iAnywhere.UltraLite
{
    /** An enumeration of the internal datatypes used by UltraLite. */
    public enum SQLType : short
    {
        /// <summary>
        /// Zero is also the default of any unassigned SQLType field, so an unset value reads as
        /// BAD_INDEX.
        /// </summary>
        BAD_INDEX = 0,
        S_LONG = 1,
        U_LONG = 2,
        S_SHORT = 3,
        U_SHORT = 4,
        S_BIG = 5,
        U_BIG = 6,
        TINY = 7,
        BIT = 8,
        TIMESTAMP = 9,
        DATE = 10,
        TIME = 11,
        DOUBLE = 12,
        REAL = 13,
        NUMERIC = 14,
        BINARY = 15,
        CHAR = 16,
        LONGVARCHAR = 17,
        LONGBINARY = 18,
        UUID = 19,
    }
}
