/*
 * Byte-sized parse failure codes: UNEXPECTED_EOI, an unexpected token, or an unterminated string.
 */
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    enum ParseError : byte
    {
        UNEXPECTED_EOI = 0,
        UNEXPECTED_TOKEN = 1,
        UNTERMINATED_STRING = 2
    }
}
