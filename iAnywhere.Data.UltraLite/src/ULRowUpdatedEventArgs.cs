/*
 * Event data for RowUpdated. It carries the row, the UltraLite command, the statement type and the
 * mapping, plus the affected-row count that Update writes into _recordsAffected. A null mapping
 * becomes an empty DataTableMapping before it reaches the base.
 */
using System.Data;
using System.Data.Common;


namespace iAnywhere.Data.UltraLite
{
	public sealed class ULRowUpdatedEventArgs : RowUpdatedEventArgs
	{
		internal int _recordsAffected;

		public ULRowUpdatedEventArgs(
								   DataRow row, IDbCommand command, StatementType statementType,
								   DataTableMapping tableMapping
							   ) 
					: base(row, command, statementType, tableMapping == null ? new DataTableMapping() : tableMapping)
		{
		}

		public ULCommand Command {
			get { return (ULCommand)base.Command; }
		}

		public int RecordsAffected
		{
			get { return _recordsAffected;}
		}
	}
}
