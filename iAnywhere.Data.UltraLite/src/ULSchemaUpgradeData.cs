namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Immutable snapshot of one schema upgrade progress report. Only the provider can create it,
    /// since the constructor is internal; listeners can only read it.
    /// </summary>
    public class ULSchemaUpgradeData
    {
        private ULSchemaUpgradeState state;
        private long progressCounter;
        private long finalProgressCount;
        /// <summary>
        /// Fields are never written after construction, so one instance always describes a single
        /// moment of the upgrade.
        /// </summary>
        private long upgradeOperations;

        /// <summary>
        ///     The current upgrade state.
        /// </summary>
        /// <returns>ULSchemaUpgradeState</returns>
        public ULSchemaUpgradeState State
        {
            get { return state; }
        }

        /// <summary>
        ///     The current value of the UltraLite progress counter property.
        /// </summary>
        /// <returns>long</returns>
        public long ProgressCounter
        {
            get { return progressCounter; }
        }

        /// <summary>
        ///     The value of the UltraLite final progress counter property.
        /// </summary>
        /// <returns>long</returns>
        public long FinalProgressCount
        {
            get { return finalProgressCount; }
        }

        /// <summary>
        ///     The number of SQL upgrade operations performed.
        /// </summary>
        /// <returns>long</returns>
        public long UpgradeOperations
        {
            get { return upgradeOperations; }
        }

        /// <summary>
        /// Values are stored as given, with no range checks, so ProgressCounter is not guaranteed
        /// to stay at or below FinalProgressCount.
        /// </summary>
        internal ULSchemaUpgradeData(ULSchemaUpgradeState upgrade_state,
                long progress_counter,
                long final_progress_count,
                long upgrade_operations)
        {
            state = upgrade_state;
            progressCounter = progress_counter;
            finalProgressCount = final_progress_count;
            upgradeOperations = upgrade_operations;
        }
    }
}
