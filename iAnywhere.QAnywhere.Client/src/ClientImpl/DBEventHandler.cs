/*
 * Delegate taking one string; RepositoryFactory accepts one through SetHandler.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    public delegate void DBEventHandler(string text);
}
