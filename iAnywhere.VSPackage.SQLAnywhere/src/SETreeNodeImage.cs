/*
 * Tree node image identifiers, numbered from zero in declaration order.
 */
namespace iAnywhere.VSPackage.SQLAnywhere
{
	internal enum SETreeNodeImage : int
	{
		Column,
		ConnectionOpen,
		ConnectionClosed,
		Connections,
		Parameter,
		Procedure,
		Procedures,
		Table,
		Tables,
		View,
		Views,
	}
}
