/*
 * Column type codes; some names are aliases that share one number.
 */
namespace iAnywhere.Data.UltraLite
{
    // Based on DB_TYPE_XXX in ul_datatypes.h of UL-Server
    //
    public enum ULDbType
    {
        BigInt = 5,
        Binary = 15,
        Bit = 8,
        Char = 0,
        Date = 10,
        DateTime = 9,
        Decimal = 14,
        Double = 12,
        Float = 13,
        Integer = 1,
        LongBinary = 18,
        LongVarchar = 17,
        /// <summary>
        /// Numeric equals Decimal at 14, as Real equals Float, TimeStamp equals DateTime and
        /// VarBinary equals Binary, so a value alone cannot tell these pairs apart.
        /// </summary>
        Numeric = 14,
        Real = 13,
        SmallInt = 3,
        STGeometry = 20,
        Time = 11,
        TimeStamp = 9,
        TimeStampWithTimeZone = 21,
        TinyInt = 7,
        UniqueIdentifier = 19,
        UnsignedBigInt = 6,
        UnsignedInt = 2,
        UnsignedSmallInt = 4,
        VarBinary = 15, //OBSOLETE
        VarChar = 16,
    }
}
