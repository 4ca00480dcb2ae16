namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// <para>Specifies the state of a schema upgrade as reported in the arguments
    /// of <see cref="ULSchemaUpgradeListener.SchemaUpgrading"></see>.</para>
    /// </summary>
    public enum ULSchemaUpgradeState : short
    {
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_STARTING</para>
        /// </summary>
        STATE_STARTING = 0,
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_UPGRADING</para>
        /// </summary>
        STATE_UPGRADING = 1,
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_ABORT</para>
        /// </summary>
        STATE_ABORT = 2,
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_ERROR</para>
        /// </summary>
        STATE_ERROR = 3,
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_DONE</para>
        /// </summary>
        STATE_DONE = 4,
        /// <summary>
        /// <para>ULSchemaUpgradeState.STATE_LAST</para>
        /// </summary>
        STATE_LAST = 128,
    }
}
