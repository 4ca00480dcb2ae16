/*
 * Declares a connection source: get an IDbConnection, give it back through ReturnConnection, then
 * Close.
 */
using System.Data;

namespace iAnywhere.QAnywhere.ClientImpl
{
    interface DataSource
    {
        IDbConnection GetConnection();
        void ReturnConnection(IDbConnection conn);
        void Close();
    }
}
