/*
 * Wraps the native upload handle and table count and builds one MLUploadedTableData per table
 * index. Its lock object is shared with those table objects, which lock on it before touching
 * native data. ResetData detaches everything from the native handle.
 */
using System;

namespace iAnywhere.MobiLink
{
	public class MLUploadData : iAnywhere.MobiLink.Script.UploadData
	{
		/// <summary>
		/// Shared monitor; every table object of this upload locks on it too.
		/// </summary>
		public System.Object _call_lock_obj;

		public int _num_tables;
		public System.IntPtr _native_table_data;

		private MLUploadedTableData[]	_table_data_array;

		public MLUploadData(int num_tables, System.IntPtr native_table_data)
		{
			this._native_table_data = native_table_data;
			this._num_tables = num_tables;

			this._table_data_array = new MLUploadedTableData[this._num_tables];
			this._call_lock_obj = new System.Object();

			try
			{
				// For each uploaded table, create an uploaded table object
				for(int i = 0; i < this._num_tables; ++i)
				{
					this._table_data_array[i] = new MLUploadedTableData(this, i);
				}
			}
			catch(Exception e)
			{
				// A failure while building table objects is logged but not rethrown, so later
				// array slots may stay null.
				MLPrintStreamWriter.DNetPrintError(0, "failed to allocate upload data");
				Console.Error.Write(e.ToString());
			}

		} /* End of function MLUploadData() */

		public void ResetData()
		{
			lock(this._call_lock_obj)
			{
				for(int i = 0; i < this._num_tables; ++i)
				{
					// Each table's ResetData locks this same object again, which works because
					// monitors are re-entrant on one thread.
					this._table_data_array[i].ResetData();
				}
			}

			this._native_table_data = System.IntPtr.Zero;
			this._num_tables = 0;
			this._table_data_array = null;
		} /* End of function ResetData */

		public iAnywhere.MobiLink.Script.UploadedTableData[] GetUploadedTables()
		{
			iAnywhere.MobiLink.Script.UploadedTableData[] ret;

			lock(this._call_lock_obj)
			{
				// Returns the internal array itself, which is null after ResetData.
				ret = this._table_data_array;
			}
			return ret;
		} /* End of function GetUploadedTables() */

		public iAnywhere.MobiLink.Script.UploadedTableData GetUploadedTableByName(String table_name)
		{
			iAnywhere.MobiLink.Script.UploadedTableData ret;

			lock(this._call_lock_obj)
			{
				for(int i = 0; i < this._num_tables; ++i)
				{
					// Ordinal, case-sensitive match. The first table with the name wins, and null
					// comes back when none matches.
					if(this._table_data_array[i].GetName().Equals(table_name))
					{
						ret = this._table_data_array[i];
						return ret;
					}
				}
			}
			return null;
		} /* End of function GetUploadedTableByName */
	} /* End of class MLUploadData */
}
