namespace iAnywhere.UltraLite
{
	/** This interface is implemented by user who wants to know the progress of the schema upgrade for a Database. */
	public interface SchemaUpgradeListener
	{
        /** Called on a regular basis by the database while a schema upgrade is happening. */
      bool SchemaUpgrading( SchemaUpgradeData data );
	}
}
