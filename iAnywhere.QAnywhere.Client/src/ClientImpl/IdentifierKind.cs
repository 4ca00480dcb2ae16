/*
 * Byte-sized kinds of identifier: any, store, or message.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum IdentifierKind : byte
    {
        AnyIdentifier = 0,
        StoreIdentifier = 1,
        MessageIdentifier = 2
    }
}
