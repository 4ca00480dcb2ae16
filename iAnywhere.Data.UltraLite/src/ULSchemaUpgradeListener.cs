namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// <para>An object implementing this interface receives progress information
    /// during schema upgrade.</para>
    /// </summary>
    public interface ULSchemaUpgradeListener
    {
        /// <summary>
        /// Called with each progress report during the schema upgrade; the returned bool is the
        /// listener's say on whether the upgrade continues.
        /// </summary>
        bool SchemaUpgrading(ULSchemaUpgradeData data);
    }
}
