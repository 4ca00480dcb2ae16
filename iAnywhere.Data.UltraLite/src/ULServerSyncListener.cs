using System;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    ///  Sync Listener that can be registered as an active server listener.
    /// </summary>
    public interface ULServerSyncListener
    {
        /// <summary>
        ///  Method is called when a server calls notify_server 
        /// </summary>
        /// <param name="messageName"> the server name registered for this listener </param>
        void ServerSyncInvoked(String messageName);
    }
}
