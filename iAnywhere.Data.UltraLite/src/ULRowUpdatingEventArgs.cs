/*
 * Event data for RowUpdating. A handler can assign Command to substitute the UltraLite command
 * that Update runs for the row, and a null mapping becomes an empty DataTableMapping.
 */
using System.Data;
using System.Data.Common;

namespace iAnywhere.Data.UltraLite
{
	public sealed class ULRowUpdatingEventArgs : RowUpdatingEventArgs
	{

		public ULRowUpdatingEventArgs(
								   DataRow row, IDbCommand command, StatementType statementType,
								   DataTableMapping tableMapping
							   ) 
					: base(row, command, statementType, tableMapping == null ? new DataTableMapping() : tableMapping)
		{
		}

		public new ULCommand Command {
			get { return (ULCommand)base.Command; }
			set { base.Command = value; }
		}
	}
}
