/*
 * Join kinds a SchemaHelper reports through JoinType: CROSS or LOJ.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum JoinTypeType
    {
        CROSS = 1,
        LOJ = 2
    }
}
