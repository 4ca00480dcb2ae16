/*
 * Exposes one table of the download to script code: its name, its last download time, a schema
 * table, and upsert and delete commands that write rows into the native download buffer.
 * FillSchemaTable reads schema information column by column through native calls into a DataTable,
 * which is built lazily and cached. Two separate cached schema tables are kept: one is handed out
 * by GetSchemaTable, and a private one is shared by GetName and every command. Each instance
 * method that reads native state holds the download data's call lock.
 */
using System;
using System.Text;
using System.Data;
using iAnywhere.MobiLink;
using iAnywhere.MobiLink.Script;

namespace iAnywhere.MobiLink {
    sealed class MLDownloadTableData : DownloadTableData {
        public MLDownloadTableData( MLDownloadData download_data, int table_index ) {
            _download_data = download_data;
            _table_index = table_index;
        }
        /// <summary>
        /// Clears the link to the download data and resets the index. The other methods dereference
        /// _download_data to take the lock, so they are usable only before this call.
        /// </summary>
        public void ResetData() {
            lock( _download_data._call_lock_obj ) {
                _download_data = null;
                _table_index = 0;
            }
        }
        public string GetName() {
            lock( _download_data._call_lock_obj ) {
                // The private schema is filled on first use and then reused, so the native name is
                // read only once.
                if( _private_schema_table == null )
                    _private_schema_table = FillSchemaTable( _table_index, _download_data._native_table_data );
                return _private_schema_table.TableName;
            }
        }
        public DateTime GetLastDownloadTime() {
            lock( _download_data._call_lock_obj ) {
                int year, month, day, hours, minutes, seconds, millisecs;
                MLTypeUtils.native_GetLastDownloadTime( _table_index,
                                                        _download_data._native_table_data,
                                                        out year,
                                                        out month,
                                                        out day,
                                                        out hours,
                                                        out minutes,
                                                        out seconds,
                                                        out millisecs );
                // The native month is shifted up by one, so a native value of 0 produces month 1.
                return new DateTime( year, month + 1, day, hours, minutes, seconds, millisecs );
            }
        }
        public DataTable GetSchemaTable() {
            lock( _download_data._call_lock_obj ) {
                // This copy is separate from _private_schema_table, so changes a caller makes to
                // the returned table do not reach the schema the commands use.
                if( _schema_table == null )
                    _schema_table = FillSchemaTable( _table_index, _download_data._native_table_data );
                return _schema_table;
            }
        }
        public IDbCommand GetUpsertCommand() {
            lock( _download_data._call_lock_obj ) {
                if( _private_schema_table == null )
                    _private_schema_table = FillSchemaTable( _table_index, _download_data._native_table_data );
                // Each call creates a new command, and with it a new parameter collection, but
                // every command shares the one private schema.
                return new MLDownloadDbCommand( _download_data, 
                                                _table_index,
                                                _private_schema_table,
                                                false );
            }
        }
        public IDbCommand GetDeleteCommand() {
            lock( _download_data._call_lock_obj ) {
                if( _private_schema_table == null )
                    _private_schema_table = FillSchemaTable( _table_index, _download_data._native_table_data );
                return new MLDownloadDbCommand( _download_data, 
                                                _table_index,
                                                _private_schema_table,
                                                true );
            }
        }
        /// <summary>
        /// Reads the column and key counts first, then reads each column's nullability, name, type
        /// and key flag, adding read-only typed DataColumns in native order. Key columns go into
        /// pk_cols in column order, which ConfigureForDelete relies on. For example, key flags
        /// false, true, true make pk_cols the second and third columns.
        /// </summary>
        public static DataTable FillSchemaTable( int table_index, IntPtr native_table_data ) {
            DataTable table = new DataTable( GetTableName( table_index,
                                                           native_table_data ) );
            int num_col = 0;
            MLTypeUtils.native_GetNumColumns( table_index,
                                              native_table_data,
                                              ref( num_col ) );
            int num_pk_col = 0;
            MLTypeUtils.native_GetNumPKColumns( table_index,
                                                native_table_data,
                                                ref( num_pk_col ) );
            int offset = 0;
            // Sized by the native key count; offset fills it as key columns are met.
            DataColumn[] pk_cols = new DataColumn[ num_pk_col ];
            for( int n = 0; n < num_col; ++n ) {
                bool nullable = false;
                MLTypeUtils.native_GetColIsNullable( table_index,
                                                     native_table_data,
                                                     n,
                                                     ref( nullable ) );
                int name_len = 0;
                MLTypeUtils.native_GetColNameLen( table_index,
                                                  native_table_data,
                                                  n,
                                                  ref( name_len ) );
                // The capacity comes from the native length, giving the native call room to write
                // the name.
                StringBuilder name = new StringBuilder( name_len );
                if( name_len > 0 )
                    MLTypeUtils.native_GetColName( table_index,
                                                   native_table_data,
                                                   n,
                                                   name );
                DataColumn col = new DataColumn();
                col.AllowDBNull = nullable;
                // With a zero length, the column keeps its default name and is not given an empty
                // one.
                if( name_len > 0 )
                    col.ColumnName = name.ToString();
                MLTypeUtils.RP_TYPE col_rp_type = MLTypeUtils.RP_TYPE.DOMAIN_ANY;
                MLTypeUtils.native_GetColRPType( table_index,
                                                 native_table_data,
                                                 n,
                                                 ref( col_rp_type ) );
                col.DataType = MLTypeUtils.TypeForRPTYPE( col_rp_type );
                col.ReadOnly = true;
                table.Columns.Add( col );
                bool is_pk = false;
                MLTypeUtils.native_GetColIsPK( table_index,
                                               native_table_data,
                                               n,
                                               ref( is_pk ) );
                if( is_pk ) {
                    pk_cols[ offset ] = col;
                    ++offset;
                }
            }
            // Setting PrimaryKey makes ADO.NET add a unique constraint and set AllowDBNull to
            // false on these columns, which overrides the native nullability read above.
            table.PrimaryKey = pk_cols;
            return table;
        }
        /// <summary>
        /// Uses the same two-step pattern as the column names: read the length, then fill a builder
        /// whose capacity is that length.
        /// </summary>
        static string GetTableName( int table_index, IntPtr native_table_data ) {
            int name_len = 0;
            MLTypeUtils.native_GetTableNameLen( table_index,
                                                native_table_data,
                                                ref( name_len ) );
            StringBuilder name = new StringBuilder( name_len );
            MLTypeUtils.native_GetTableName( table_index,
                                             native_table_data,
                                             name );
            return name.ToString();
        }
        MLDownloadData _download_data;
        int _table_index = 0;
        /// <summary>
        /// Cache used only by GetSchemaTable.
        /// </summary>
        DataTable _schema_table = null;
        /// <summary>
        /// Cache used by GetName and both command factories; every command keeps a reference to it.
        /// </summary>
        DataTable _private_schema_table = null;
    }
}
