// A synchronization script as users write them against 006: the rental table's uploaded inserts,
// updates and deletes go into the consolidated database (rental.sql), and the rows changed or
// deleted there since the remote's last download go back to it.
using System;
using System.Data;
using iAnywhere.MobiLink.Script;

namespace Landlord
{
	/// <summary>
	/// Both public methods work through the connection held in context. UploadRentals applies one
	/// upload to rental, and DownloadRentals fills the remote's download for rental.
	/// </summary>
	public class RentalScript
	{
		readonly DBConnectionContext context;

		public RentalScript(DBConnectionContext context)
		{
			this.context = context;
		}

		/// <summary>
		/// Joins a row's values with " | ". It writes NULL for database nulls, formats a DateTime
		/// as yyyy-MM-dd HH:mm:ss and converts all else with the invariant culture. For example, id
		/// 1, a null tenant, rent 700 and a null since give "1 | NULL | 700 | NULL".
		/// </summary>
		static string Show(IDataReader row)
		{
			var values = new string[row.FieldCount];
			for (int i = 0; i < values.Length; i++)
				values[i] = row.IsDBNull(i) ? "NULL" : row.GetValue(i) is DateTime ? ((DateTime)row.GetValue(i)).ToString("yyyy-MM-dd HH:mm:ss")
					: Convert.ToString(row.GetValue(i), System.Globalization.CultureInfo.InvariantCulture);
			return string.Join(" | ", values);
		}

		/// <summary>
		/// Binds the values in order to the ? markers as unnamed parameters and returns the
		/// affected row count.
		/// </summary>
		int Execute(string sql, params object[] values)
		{
			DBCommand command = context.GetConnection().CreateCommand();
			command.CommandText = sql;
			foreach (object value in values)
				command.Parameters.Add(new DBParameter { Value = value });
			return command.ExecuteNonQuery();
		}

		public void UploadRentals(UploadData upload)
		{
			UploadedTableData table = upload.GetUploadedTableByName("rental");
			IDataReader inserts = table.GetInserts();
			while (inserts.Read())
			{
				Console.WriteLine("uploaded insert {0}", Show(inserts));
				// Columns are read by position: 0 id, 1 tenant, 2 rent, 3 since, in the order of
				// the INSERT list.
				Execute("INSERT INTO rental (id, tenant, rent, since) VALUES (?, ?, ?, ?)", inserts[0], inserts[1], inserts[2], inserts[3]);
			}
			UpdateDataReader updates = table.GetUpdates();
			while (updates.Read())
			{
				// The reader shows either the old or the new image of the row. The old image is
				// read first for the log, and the switch to the new image comes before the UPDATE,
				// so the parameters carry the new values.
				updates.SetOldRowValues();
				string old = Show(updates);
				updates.SetNewRowValues();
				Console.WriteLine("uploaded update {0} => {1}", old, Show(updates));
				// The id is bound last because its marker comes last, in the WHERE clause. Setting
				// last_modified lets DownloadRentals pick the row up.
				Execute("UPDATE rental SET tenant = ?, rent = ?, since = ?, last_modified = current timestamp WHERE id = ?", updates[1], updates[2], updates[3], updates[0]);
			}
			IDataReader deletes = table.GetDeletes();
			while (deletes.Read())
			{
				Console.WriteLine("uploaded delete {0}", Show(deletes));
				Execute("DELETE FROM rental WHERE id = ?", deletes[0]);
			}
		}

		public void DownloadRentals()
		{
			DownloadTableData table = context.GetDownloadData().GetDownloadTableByName("rental");
			DBCommand changed = context.GetConnection().CreateCommand();
			// Using >= keeps rows changed exactly at the last download time.
			changed.CommandText = "SELECT id, tenant, rent, since FROM rental WHERE last_modified >= ? ORDER BY id";
			changed.Parameters.Add(new DBParameter { Value = table.GetLastDownloadTime() });
			DBRowReader rows = changed.ExecuteReader();
			// The upsert parameters are filled by position from id, tenant, rent and since, in
			// that order.
			using (IDbCommand upsert = table.GetUpsertCommand())
			{
				for (object[] row; (row = rows.NextRow()) != null; )
				{
					for (int i = 0; i < row.Length; i++)
						((IDataParameter)upsert.Parameters[i]).Value = row[i];
					Console.WriteLine("download upsert {0}{1}", row[0], upsert.ExecuteNonQuery() == 0 ? " (filtered: the remote sent it)" : "");
				}
			}
			// The first reader is closed before the second query runs on the same connection.
			rows.Close();
			DBCommand deleted = context.GetConnection().CreateCommand();
			// Deleted ids come from rental_deleted, because deleted rows are no longer in rental.
			deleted.CommandText = "SELECT id FROM rental_deleted WHERE deleted_at >= ? ORDER BY id";
			deleted.Parameters.Add(new DBParameter { Value = table.GetLastDownloadTime() });
			rows = deleted.ExecuteReader();
			using (IDbCommand delete = table.GetDeleteCommand())
			{
				// Only the id is bound to the delete command.
				for (object[] row; (row = rows.NextRow()) != null; )
				{
					((IDataParameter)delete.Parameters[0]).Value = row[0];
					delete.ExecuteNonQuery();
					Console.WriteLine("download delete {0}", row[0]);
				}
			}
			rows.Close();
		}
	}
}
