/*
 * Enumerates browse modes: all, by queue, by ID, or by selector.
 */
namespace iAnywhere.QAnywhere.ClientImpl
{
    enum BrowseTypes
	{
        BROWSE_ALL = 0,
		BROWSE_BY_QUEUE = 1,
        BROWSE_BY_ID = 2,
        BROWSE_BY_SELECTOR = 3
    }
}
