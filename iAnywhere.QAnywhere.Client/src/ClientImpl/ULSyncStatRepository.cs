/*
 * Keeps the synchronization status row in a bean repository: Update merges bits into its Sync_flag
 * column and Get reads the first row. Both Update overloads retry on the
 * SQLE_ROW_UPDATED_SINCE_READ error code, up to three tries with a one-second pause, and rethrow
 * any other BeanRepositoryException. Only the overload that is given a transaction then posts a
 * "recv" notification to the "agentq" queue on that transaction's UltraLite connection.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    using iAnywhere.Data.UltraLite;
    using System.Threading;

    /// <summary>
    /// UltraLite implementation of the SynchronizationStatusRepository.
    /// </summary>
    internal class ULSyncStatRepository : SyncStatRepository
    {
        private const int SQLE_ROW_UPDATED_SINCE_READ = -208;
        private BeanRepository syncStatRepos;
    
        //-------------
        // Constructors
        //-------------

        /// <summary>
        /// Constructor for performing synchronization status operations.
        /// </summary>
        /// <param name="factory"> the BeanRepositoryFactory to use</param>
        public ULSyncStatRepository(BeanRepositoryFactory factory)
            : base()
        {
            syncStatRepos = factory.GetBeanRepository(typeof(SyncStatNoSyncRepositoryDB));
            primaryRepos = syncStatRepos;
        }

        /// <summary>
        /// Update the synchronization status and send a notification.
        /// </summary>
        /// <param name="syncFlag">bitmask flag to OR to the current synchronization status</param>
        public override void Update(int syncFlag, BeanRepositoryTransaction trans)
        {
            // If all three attempts fail with that error code, the loop ends without an exception
            // and the notification below is still sent.
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    // The new value is an expression string, so bits are ORed into the stored
                    // flag. A stored 1 with syncFlag 4 becomes 5, and repeating the same flag
                    // leaves it unchanged.
                    syncStatRepos.Update(new string[]{ "Sync_flag" }, 
                                         new string[]{ "Sync_flag | " + syncFlag },
                                         null,
                                         null,
                                         null,
                                         trans);
                    break;
                }
                catch (BeanRepositoryException e)
                {
                    if( e.ErrorCode == SQLE_ROW_UPDATED_SINCE_READ )
                    {
                        Thread.Sleep(1000); // just sleep one second
                    }
                    else
                    {
                        throw e;
                    }
                }
            }
            try
            {
                ULConnection conn = (ULConnection)trans.GetConnection();
                conn.SendNotification("agentq", "recv", "");
            }
            catch (ULException e)
            {
                // UltraLite errors from the notification are rethrown as BeanRepositoryException
                // carrying the native error code.
                throw new BeanRepositoryException(e.Message, (int)e.NativeError);
            }
        }

        /// <summary>
        /// Update the synchronization status.
        /// </summary>
        /// <param name="syncFlag">bitmask flag to OR to the current synchronization status</param>
        public override void Update(int syncFlag)
        {
            for (int i = 0; i < 3; i++)
            {
                try
                {
                    syncStatRepos.Update(new string[] { "Sync_flag" },
                                         new string[] { "Sync_flag | " + syncFlag },
                                         null,
                                         null,
                                         null
                                         );
                    // This returns on the first success; unlike the transactional overload, it
                    // sends no notification.
                    return;
                }
                catch (BeanRepositoryException e)
                {
                    if (e.ErrorCode == SQLE_ROW_UPDATED_SINCE_READ)
                    {
                        Thread.Sleep(1000); // just sleep one second
                    }
                    else
                    {
                        throw e;
                    }
                }

            }
        }

        public override SynchronizationStatusObject Get()
        {
            // With no filter, the first row of the repository is returned.
            return (SynchronizationStatusObject)syncStatRepos.GetFirstByFilter(null, null);
        }

        public override SynchronizationStatusObject Get(BeanRepositoryTransaction trans)
        {
            return (SynchronizationStatusObject)syncStatRepos.GetFirstByFilter(null, null, trans);
        }
    }
}
