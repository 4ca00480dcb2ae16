/*
 * Context-menu entry identifiers; AddConnection is zero and the rest count upward.
 */
namespace iAnywhere.VSPackage.SQLAnywhere
{
	internal enum SEContextMenuItem : int
	{
		AddConnection = 0,
		CloseConnection,
		DeleteConnection,
        Filter,
		Properties,
		Refresh,
		Rename,
		RetrieveData,
		Separator
	}
}
