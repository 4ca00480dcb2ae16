namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// SQL_ANYWHERE is fixed at 0, and ULTRALITE implicitly follows as 1.
    /// </summary>
    enum StoreTypes
	{
		/* SQL Anywhere datastore. */
		SQL_ANYWHERE = 0,

		/* UltraLite datastore. */
		ULTRALITE
	}
}
