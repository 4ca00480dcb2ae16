using System;

namespace iAnywhere.QAnywhere.ClientImpl
{
    interface RepositoryFactory
    {
        /// <summary>
        /// Prepares to make calls on behalf of this agent. Sets internal 
        /// state and starts a transaction.
        /// </summary>
        void Open();

        /// <summary>
        /// Terminates this particular access.
        /// </summary>
        void Close();

        /// <summary>
        /// Begins an ACID transaction. 
        /// </summary>
        /// <returns>null if there was a problem starting the transaction.</returns>
        /// <exception cref="InvalidOperationException">
        /// Thrown if the factory is closed. The factory has to be open in 
        /// order to start a transaction.
        /// </exception>
        BeanRepositoryTransaction StartTransaction();

        /// <summary>
        /// Each Create method returns a repository bound to this factory.
        /// </summary>
        MessageRepository CreateMessageRepository();

        GlobalPropsRepository CreateGlobalPropsRepository();

        MessagePropsRepository CreateMessagePropsRepository();

        HistoryRepository CreateHistoryRepository();

        SyncStatRepository CreateSyncStatRepository();

        SyncAgent CreateSyncAgent();
        /// <summary>
        /// Unlike CreateSyncAgent, this variant gets a connection of its own.
        /// </summary>
        SyncAgent CreateSyncAgentNewConn();

        /// <summary>
        /// The handler set here is the one that InvokeHandler later calls.
        /// </summary>
        void SetHandler(DBEventHandler handler);

        void InvokeHandler(string text);
	}
}
