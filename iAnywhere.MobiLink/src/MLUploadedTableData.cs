/*
 * Represents one uploaded table for script code. It reads the table's schema from the native
 * upload handle when first needed and hands out readers over deletes, inserts and updates. Every
 * access locks the owning MLUploadData's shared object, and each reader created is kept so
 * ResetData can close it.
 */
using System.Data;
using System.Collections;

namespace iAnywhere.MobiLink
{
		public class MLUploadedTableData : iAnywhere.MobiLink.Script.UploadedTableData
		{
			/// <summary>
			/// No schema is read here; the methods below fill it lazily on first use.
			/// </summary>
			public MLUploadedTableData(MLUploadData upload_data, int table_index) : base()
			{
				this._schema_table = null;
				this._private_schema_table = null;
				this._upload_data = upload_data;
				this._table_index = table_index;
				this._data_readers = new ArrayList();
			} /* End of constructor MLUploadedTableData() */

            public void ResetData()
            {
                // Readers are closed outside the lock, before the link to the upload data is
                // dropped.
                if (this._data_readers != null)
                {
                    foreach (MLUploadedDataReader dataReader in this._data_readers)
                    {
                        dataReader.Close();
                    }
                }
                lock(this._upload_data._call_lock_obj)
                {
                    // After this, any method that locks on _upload_data._call_lock_obj throws
                    // NullReferenceException, so the object cannot be used once reset.
                    this._upload_data = null;
                    this._table_index = 0;
                }
            } /* End of function ResetData() */

            public string GetName()
            {
                string ret;
     
                lock (this._upload_data._call_lock_obj)
                {
                    // The name comes from the private schema, filled on first use by
                    // MLDownloadTableData.FillSchemaTable from the native handle.
                    if (this._private_schema_table == null)
                    {
                        this._private_schema_table = MLDownloadTableData.FillSchemaTable(
                            this._table_index, this._upload_data._native_table_data);
                    }
                    ret = this._private_schema_table.TableName;
                }
                return ret;
            } /* End of function GetName() */

            public DataTable GetSchemaTable()
            {
                DataTable ret;

                lock(this._upload_data._call_lock_obj)
                {
                    // Fills and caches the schema handed to callers, separately from the one that
                    // backs the name and the readers.
                    if(this._schema_table == null)
                    {
                        this._schema_table = MLDownloadTableData.FillSchemaTable(this._table_index, this._upload_data._native_table_data);
                    }
                    ret = this._schema_table;
                }

                return ret;
            } /* End of function GetSchemaTable() */
		
            public IDataReader GetDeletes()
            {
                IDataReader ret;

                lock(this._upload_data._call_lock_obj)
                {
                    if(this._private_schema_table == null)
                    {
                        this._private_schema_table = MLDownloadTableData.FillSchemaTable(this._table_index, this._upload_data._native_table_data);
                    }
                    // Each call creates a new reader and adds it to _data_readers, so the list
                    // grows until ResetData closes them all.
                    ret = new MLUploadedDataReader(this._upload_data, this._table_index,
                        this._private_schema_table, MLUploadedDataReader.DATA_READER_TYPE.READER_DELETES);
                    this._data_readers.Add(ret);
                }
                return ret;
            } /* End of function GetDeletes() */

            public IDataReader GetInserts()
            {
                IDataReader ret;

                lock(this._upload_data._call_lock_obj)
                {
                    if(this._private_schema_table == null)
                    {
                        this._private_schema_table = MLDownloadTableData.FillSchemaTable(this._table_index, this._upload_data._native_table_data);
                    }
                    ret = new MLUploadedDataReader(this._upload_data, this._table_index,
                        this._private_schema_table, MLUploadedDataReader.DATA_READER_TYPE.READER_INSERTS);
                    this._data_readers.Add(ret);
                }
                return ret;
            } /* End of function GetInserts() */

            public iAnywhere.MobiLink.Script.UpdateDataReader GetUpdates()
            {
                iAnywhere.MobiLink.Script.UpdateDataReader ret;

                lock(this._upload_data._call_lock_obj)
                {
                    if(this._private_schema_table == null)
                    {
                        this._private_schema_table = MLDownloadTableData.FillSchemaTable(this._table_index, this._upload_data._native_table_data);
                    }
                    ret = new MLUploadedDataReader(this._upload_data, this._table_index,
                        this._private_schema_table, MLUploadedDataReader.DATA_READER_TYPE.READER_UPDATES);
                    this._data_readers.Add(ret);
                }
                return ret;
            } /* End of function GetUpdates() */



            /// <summary>
            /// _schema_table is what GetSchemaTable returns, while _private_schema_table backs
            /// GetName and the readers. Each one comes from its own FillSchemaTable call.
            /// </summary>
            private DataTable _schema_table;
            private DataTable _private_schema_table;
            private MLUploadData _upload_data;
            private int _table_index;
            /// <summary>
            /// Readers created by the Get methods, kept only so ResetData can close them.
            /// </summary>
            private ArrayList _data_readers;
		} /* End of class MLUploadedTableData */
}
