using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// The overload without a transaction returns without waiting; WaitOn is the way to block until
    /// the sync finishes.
    /// </summary>
    interface SyncAgent
    {
    	/**
	     * Attempts to synchronize messages between the message stores.
         * This method blocks until all qualifying messages are synchronized.
         * A synchronization could result in anything from null up to all
         * messages being synchronized between the message stores.
    	 */
        void Synchronize(int syncFlag, BeanRepositoryTransaction trans);

        /**
	     * Attempts to synchronize messages between the message stores.
         * This method kicks off a new thread to perform the work asynchronously so
         * that the caller does not block.
    	 */
        void Synchronize(int syncFlag);

        /**
	     * Signals any waiter in method waitOn.
         * @throws DatabaseAgentException Thrown if a database access error.
	     */
        void SignalWaiters(BeanRepositoryTransaction trans);

        /**
	     * Tells whether the client can synchronize with a given message size.
         * This method is useful to check at runtime whether a send, receive
         * is possible.
         * A value of true is no guarantee since the server can still
         * come up with some failure on the synchronization.
         * @param reposSize Size of the message repository, usually just
         * page_size * (page_count - free_pages).
         * @param msgSize Size in bytes of the total messages in the repository.
         * @return True or false depending on availability.
         * @throws DatabaseAgentException Problem accessing the database store.
	     */
        bool CanSynchronize(long reposSize, long msgSize);

        /**
         * Join the caller to the synchronization thread if the synchronization
         * is already in progress.  The behavior is unspecified if the thread
         * has already terminated when this method is called.
         * @param maxWait max wait in milliseconds, 0 means it will wait forever
         */
        void WaitOn(int maxWait);
        /// <summary>
        /// Uses the same maxWait rule as the overload above, where 0 means wait forever.
        /// </summary>
        void WaitOn(int maxWait, BeanRepositoryTransaction trans);

        /// <summary>
        /// Comes in three initialize forms: a plain one, one taking a receiver's default agent id,
        /// and one that also takes a transaction.
        /// </summary>
        void SimpleInitialize();
        void ReceiverInitialize(string defaultAgentId);
        void Initialize(string defaultAgentId, BeanRepositoryTransaction trans);

        /// <summary>
        /// Returns the device id for the store.
        /// Some other process could have changed where the store lives or who
        /// its device id is, but for all intents and purposes, the client does
        /// not know, and we care not to undertake yet another transaction into
        /// the store to re-read it every time somebody wants the agent id.
        /// </summary>
        string GetAgentId();

        /// <summary>
        /// Free all resources allocated to this object.  
        /// This method closes all database connections,
        /// and stops any threads associated with this object.  If there is no
        /// sync thread, this merely sets the state of the agent to "closed" and
        /// close the database connections.
        /// </summary>
        void Close();

        /// <summary>
        /// Attempts to interrupt any waiters on this agent, especially those on whom
        /// the calling thread has called waitOn.  Call waitOn again to wait for the
        /// handling thread to flush threads that have resulted from this interrupt.
        /// </summary>
        void InterruptWaitOn();
    }
}
