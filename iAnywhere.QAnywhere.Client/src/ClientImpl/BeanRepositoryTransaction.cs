using System.Data;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// A transaction exposes its ADO.NET connection and transaction so that callers can run
    /// commands inside the same unit of work.
    /// </summary>
    interface BeanRepositoryTransaction
    {
        /** Commit the transaction. */
        void Commit();

        /** Cancel the transaction. */
        void Rollback();

        IDbConnection GetConnection();
        IDbTransaction GetTransaction();
    }
}
