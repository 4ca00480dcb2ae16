/*
 * Names two content modes, READING as 0 and WRITING as 1.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum ContentModeType
    {
        READING = 0,
        WRITING = 1
    }
}
