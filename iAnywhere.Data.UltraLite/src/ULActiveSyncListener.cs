namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Interface that a synchronization listener class should implement.
    /// </summary>
    /// <example><PRE>
    /// // Synchronization of the Databse
    /// public class MySyncModel : ULActiveSyncListener
    /// {
    ///     public void ActiveSyncInvoked(bool launchedByProvider) 
    ///     {
    ///         if (launchedByProvider)
    ///         {
    ///             MyMobileSyncCode();
    ///         }
    ///     }
    /// }
    /// </PRE></example>
    public interface ULActiveSyncListener
    {
        /// <summary>
        /// launchedByProvider tells whether the provider started the synchronization. The example
        /// syncs only in that case.
        /// </summary>
        void ActiveSyncInvoked(bool launchedByProvider);
    }
}
