/*
 * Byte-sized literal kinds: double, false, long, numeric, string, true, or type.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum LiteralKind : byte
    {
        DoubleType = 0,
        FalseType = 1,
        LongType = 2,
        NumericType = 3,
        StringType = 4,
        TrueType = 5,
        TypeType = 6
    }
}
