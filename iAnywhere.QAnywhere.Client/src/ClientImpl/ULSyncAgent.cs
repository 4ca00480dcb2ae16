namespace iAnywhere.QAnywhere.ClientImpl
{
    using System;
    using iAnywhere.Data.UltraLite;

	/// <summary>
	/// This class is responsible for starting, stopping and monitoring the status of the 
	/// asynchronous communicator over a persistently connected link.
	/// </summary>
	internal class ULSyncAgent : SyncAgent
	{
        string agentId = null;
        object syncLock = new Object();
        private RepositoryFactory reposFactory;
        private SyncStatRepository syncRepos;
        private bool open = false;
        private bool createQueue = false;

        /// <summary>
        /// Only this constructor creates and opens its own factory, so WaitOn, queue creation and
        /// Close need an agent built this way.
        /// </summary>
        public ULSyncAgent(RepositoryManagerBase reposMgr)
        {
            reposFactory = new RepositoryFactoryDB(reposMgr);
            reposFactory.Open();
            syncRepos = reposFactory.CreateSyncStatRepository();
        }

        /// <summary>
        /// Here reposFactory stays null, so Close skips closing it.
        /// </summary>
        public ULSyncAgent(RepositoryFactory reposFact)
        {
            syncRepos = reposFact.CreateSyncStatRepository();
        }

        /// <summary>
        /// Notification called when a synchronize is initiated.  
        /// </summary>
        /// <params name="syncFlag"> the flag for the synchronization type</params>
        public void Synchronize(int syncFlag, BeanRepositoryTransaction trans)
        {
            // Every public operation is a no-op while the agent is not open.
            if( !open ) return;
            syncRepos.Update(syncFlag, trans);
        }

        /// <summary>
        /// Notification called when a synchronize is initiated.  
        /// </summary>
        /// <params name="syncFlag"> the flag for the synchronization type</params>
        public void Synchronize(int syncFlag)
        {
            if (!open) return;
            syncRepos.Update(syncFlag);
        }

        public void SignalWaiters(BeanRepositoryTransaction trans)
        {
            if (!open) return;

            try
            {
                ULConnection conn = (ULConnection)trans.GetConnection();
                // Wakes receivers blocked in WaitOn, which listen on the "clientq" queue.
                conn.SendNotification("clientq", "recv", "");
            }
            catch (ULException e)
            {
                throw new BeanRepositoryException(e.Message, (int)e.NativeError);
            }
        }

        public bool CanSynchronize(long reposSize, long msgSize)
        {
            // with UltraLite you do not need to give up space
            //  therefore, you don't have to check this.
            if (!open) return false;
            return true;
        }

        /// <summary>
        /// Blocking method that waits for a signal from the ias_SyncStat table.
        ///
        /// Note that the caller must have a transaction open and this method will leave that transaction open.
        /// </summary>
        /// <params name="maxWait">The amount of time to wait, in milliseconds</params>
        public void WaitOn(int maxWait)
        {
            // The lock serializes WaitOn with Close, so the queue is not destroyed while the
            // waiting connection is still using it.
            lock (syncLock)
            {
                if (!open) return;
                try
                {
                    // Start a transaction.  Note that we can't use Database.getConnection(), because we need
                    // an exclusive connection in order to wait on the notification.
                    BeanRepositoryTransaction trans = reposFactory.StartTransaction();
                    ULConnection conn = (ULConnection)trans.GetConnection();

                    bool pass = false;
                    try
                    {
                        conn.GetNotification("clientq", maxWait);
                        pass = true;
                    }
                    catch (ULException e)
                    {
                        // Error -1266 is taken as "semaphore reset": the wait ended without a
                        // notification, and it is not a failure.
                        if ((int)e.NativeError == -1266)
                        {
                            pass = false; // semaphore reset
                        }
                        else
                        {
                            throw e;
                        }
                    }

                    if (pass)
                    {
                        bool interrupted = false;
                        while (true)
                        {
                            try
                            {
                                // After one notification arrives, any further ones that have piled
                                // up are drained with zero-timeout reads until -1266, so a burst
                                // of signals wakes the waiter only once.
                                conn.GetNotification("clientq", 0);
                                interrupted = true;
                            }
                            catch (ULException e)
                            {
                                if ((int)e.NativeError == -1266)
                                {
                                    interrupted = false; // semaphore reset
                                    break;
                                }
                                else
                                {
                                    throw e;
                                }
                            }
                            if (!interrupted) break;
                        }
                    }
                    // The transaction opened above is committed here on every path that does not
                    // throw.
                    trans.Commit();
                }
                catch (ULException e)
                {
                    throw new BeanRepositoryException(e.Message, (int)e.NativeError);
                }
            }
        }

        /// <summary>
        /// Blocking method that waits for a signal from the ias_SyncStat table.
        /// </summary>
        /// <params name="maxWait">The amount of time to wait, in milliseconds</params>
        public void WaitOn(int maxWait, BeanRepositoryTransaction trans)
        {
            try
            {
                ULConnection conn = (ULConnection)trans.GetConnection();

                bool pass = false;
                try
                {
                    // Uses the caller's transaction and leaves it open. Committing it is up to the
                    // caller.
                    conn.GetNotification("clientq", maxWait);
                    pass = true;
                }
                catch (ULException e)
                {
                    if ((int)e.NativeError == -1266)
                    {
                        pass = false; // semaphore reset
                    }
                    else
                    {
                        throw e;
                    }
                }

                if (pass)
                {
                    bool interrupted = false;
                    while (true)
                    {
                        try
                        {
                            // Drains any extra queued notifications so that one wake-up absorbs a
                            // whole burst.
                            conn.GetNotification("clientq", 0);
                            interrupted = true;
                        }
                        catch (ULException e)
                        {
                            if ((int)e.NativeError == -1266)
                            {
                                interrupted = false; // semaphore reset
                                break;
                            }
                            else
                            {
                                throw e;
                            }
                        }
                        if (!interrupted) break;
                    }
                }
            }
            catch (ULException e)
            {
                throw new BeanRepositoryException(e.Message, (int)e.NativeError);
            }
        }

        public void SimpleInitialize()
        {
            if (open) return;

            // Opens the agent without a notification queue, so Close will not try to destroy one.
            createQueue = false;
            open = true;

        }

        public void ReceiverInitialize(string defaultAgentId)
        {
            // Receivers need the "clientq" queue so that WaitOn can block on it. The flag has to
            // be set before Initialize reads it.
            createQueue = true;
            Initialize(defaultAgentId, null);
        }

        public void Initialize(string defaultAgentId, BeanRepositoryTransaction trans)
        {
            if( open ) return;

            // Get the Agent Id, or default if not available
            SynchronizationStatusObject syncStatObj = null;
            try
            {
                // A missing sync status row is not an error. The agent id then stays null.
                syncStatObj = trans==null ? syncRepos.Get() : syncRepos.Get(trans);
                agentId = syncStatObj.Ml_user;
            }
            catch (NotFoundException)
            {
            }

            // open is set before the queue is created, so if queue creation throws, the agent is
            // still marked open.
            open = true;

            if (createQueue)
            {
                // Start a transaction.  Note that we can't use Database.getConnection(), because we need
                // an exclusive connection in order to wait on the notification.
                try
                {
                    if (trans == null)
                    {
                        // If the caller has not assigned a transaction, then we need to start one
                        trans = reposFactory.StartTransaction();
                        ULConnection conn = (ULConnection)trans.GetConnection();
                        conn.CreateNotificationQueue("clientq", "");
                        trans.Commit();
                    }
                    else
                    {
                        ULConnection conn = (ULConnection)trans.GetConnection();
                        conn.CreateNotificationQueue("clientq", "");
                    }
                }
                catch (ULException e)
                {
                    throw new BeanRepositoryException(e.Message, (int)e.NativeError);
                }
            }
        }

        public void Close()
        {
            // This open check runs outside the lock, so a second Close returns early without
            // touching the queue or the factory.
            if (!open) return;

            lock (syncLock)
            {
                // Clearing open inside the lock makes any WaitOn that takes the lock afterwards
                // return immediately.
                open = false;
                if (createQueue)
                {
                    try
                    {
                        BeanRepositoryTransaction trans = reposFactory.StartTransaction();
                        ULConnection conn = (ULConnection)trans.GetConnection();
                        // The queue is destroyed only when this agent created it.
                        conn.DestroyNotificationQueue("clientq");
                        trans.Commit();
                    }
                    catch (ULException e)
                    {
                        throw new BeanRepositoryException(e.Message, (int)e.NativeError);
                    }
                }

                if (reposFactory != null)
                {
                    reposFactory.Close();
                }
            }
        }

        public string GetAgentId()
        {
            if (!open) return null;
            return agentId;
        }

        public void InterruptWaitOn()
        {

        }
    }
}
