namespace iAnywhere.UltraLite
{
    /**
     * Provides notification to a listener when the surrounding application
     * has been launched by a provider.
     *
     * <p>To receive notification, you must register a listener using
     * <code>DatabaseManager.setActiveSyncListener</code>.</p>
     */
    public interface ActiveSyncListener
    {
        /// <summary>
        /// The flag says whether the launch came from a provider.
        /// </summary>
        void ActiveSyncInvoked(bool launchedByProvider);
    }
}
