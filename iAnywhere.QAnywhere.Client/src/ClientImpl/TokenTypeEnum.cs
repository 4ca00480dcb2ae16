/*
 * Byte-sized token codes: EOI, single-character punctuation and operators, string and number
 * literals, several spellings of true and false, identifiers, an unterminated-string marker, and
 * keywords for expressions, scheduling and date and string functions.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum TokenTypeEnum : byte
    {
		EOI = 0,

        /* Tokens corresponding to characters */
        GT = 1,
        GE = 2,
        LT = 3,
        LE = 4,
        EQ = 5,
        NE = 6,
        LBRAC = 7,
        RBRAC = 8,
        COMMA = 9,
        CROSS = 10,
        DASH = 11,
        STAR = 12,
        SLASH = 13,
        COLON = 14,
        AT = 15,
        DOT = 16,
        STR = 17,
        INTEGER = 18,
        NUMERIC = 19,
        FLT = 20,

        /* special literals */
        TRUE_LITERAL = 21,
        YES_LITERAL = 22,
        Y_LITERAL = 23,
        T_LITERAL = 24,
        ON_LITERAL = 25,

        FALSE_LITERAL = 26,
        NO_LITERAL = 27,
        N_LITERAL = 28,
        F_LITERAL = 29,
        OFF_LITERAL = 30,

        /* identifiers */
        ID = 31,

        UNTERMINATED_STR = 32,

        /* Keywords */
        AS = 33,
        CAST = 34,
        NOT = 35,
        OR = 36,
        AND = 37,
        BETWEEN = 38,
        IN_TOKEN = 39,
        IS = 40,
        NUL = 41,
        ESCAPE = 42,
        LIKE = 43,

        AUTOMATIC = 44,
        ONDEMAND = 45,
        EVERY = 46,
        ON = 47,
        STARTING = 48,

        DATE_TOKEN = 49,
        TIME = 50,
        HOURS = 51,
        MINUTES = 52,
        SECONDS = 53,
        EVERYDAY = 54,
        DATEADD = 55,
        DATEDIFF = 56,
        DATEPART = 57,
        DATETIME_FUNCTION = 58,
        SUBSTRING = 59, 
        LENGTH = 60,

	    /// <summary>
	    /// UNK has no explicit value, so it takes 61, one past LENGTH.
	    /// </summary>
	    UNK
	}
}
