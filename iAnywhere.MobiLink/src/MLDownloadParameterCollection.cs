/*
 * Builds and manages the parameter list behind a download command: one MLDownloadParameter per
 * column for upserts, or per primary-key column for deletes, each typed from the column's native
 * replication type. Only the constructor fills the list; the public Add overloads throw, so script
 * code looks parameters up by position or by case-insensitive name and sets their values.
 * MoveRowToNative checks the delete key for nulls, opens a pending native row, copies each
 * parameter's value in list order, and ends the row through the native filter. It cancels the
 * pending row if any step throws, and all of this work runs under the download data's shared call
 * lock.
 */
using System;
using System.Data;
using System.Collections;
using System.Globalization;

namespace iAnywhere.MobiLink {
    public class MLDownloadParameterCollection :
        System.Collections.ArrayList,
    System.Data.IDataParameterCollection {
        /// <summary>
        /// These fields identify the native table the parameters write to; they are set once in the
        /// constructor and passed on to each parameter.
        /// </summary>
        MLDownloadData _download_data;
        int _table_index = 0;
        DataTable _schema;
        bool _for_delete = false;


        public MLDownloadParameterCollection( MLDownloadData download_data,
                                              int table_index,
                                              DataTable schema,
                                              bool for_delete ) {
            _download_data = download_data;
            _table_index = table_index;
            _schema = schema;
            _for_delete = for_delete;
            // The layout is chosen once, so a collection never holds both the upsert and the
            // delete layout.
            if( _for_delete ) {
                this.ConfigureForDelete();
                return;
            }
            this.ConfigureForUpsert();
        }

        /// <summary>
        /// Column position n is passed to the parameter as its ordinal, so list order matches
        /// schema column order; a three-column table yields parameters 0, 1 and 2.
        /// </summary>
        void ConfigureForUpsert() {
            DataColumnCollection columns = this._schema.Columns;
            for( int n = 0; n < columns.Count; ++n ) {
                DataColumn col = columns[ n ];
                MLTypeUtils.RP_TYPE col_rp_type = MLTypeUtils.RP_TYPE.DOMAIN_ANY;
                // The native type overwrites the DOMAIN_ANY placeholder and decides the
                // parameter's DbType.
                MLTypeUtils.native_GetColRPType( _table_index,
                                                 _download_data._native_table_data,
                                                 n,
                                                 ref( col_rp_type ) );
                MLDownloadParameter parameter = new MLDownloadParameter( _download_data,
                                                                         _table_index,
                                                                         _schema,
                                                                         MLTypeUtils.DbTypeForRPTYPE( col_rp_type ),
                                                                         n,
                                                                         _for_delete );
                // Calls base.Add directly because this class's own Add overloads throw.
                base.Add( parameter );
            }
        }
        /// <summary>
        /// Walks the columns in order while offset tracks the next expected key column, so the
        /// PrimaryKey array must list key columns in column order, as FillSchemaTable builds it.
        /// For example, columns a, b, c with key (a, c) yield parameters for ordinals 0 and 2.
        /// </summary>
        void ConfigureForDelete() {
            int offset = 0;
            DataColumn[] pk_cols = this._schema.PrimaryKey;
            DataColumnCollection columns = this._schema.Columns;
            for( int n = 0; n < columns.Count; ++n ) {
                DataColumn col = columns[ n ];
                DataColumn pk_col = pk_cols[ offset ];
                // This is a reference comparison, so only the same DataColumn object from this
                // schema matches.
                if( col == pk_col ) {
                    MLTypeUtils.RP_TYPE col_rp_type = MLTypeUtils.RP_TYPE.DOMAIN_ANY;
                    MLTypeUtils.native_GetColRPType( _table_index,
                                                     _download_data._native_table_data,
                                                     n,
                                                     ref( col_rp_type ) );
                    MLDownloadParameter parameter = new MLDownloadParameter( _download_data,
                                                                             _table_index,
                                                                             _schema,
                                                                             MLTypeUtils.DbTypeForRPTYPE( col_rp_type ),
                                                                             n,
                                                                             _for_delete );
                    ++offset;
                    base.Add( parameter );
                    // Stops once every key column has a parameter, so columns after the last key
                    // column are not inspected.
                    if( offset >= pk_cols.Length ) return;
                }
            }
        }

        public object this[ String index ] {
            get {
                // Name lookup goes through IndexOf; an unknown name gives -1, which the ArrayList
                // positional indexer rejects with an out-of-range exception.
                return this[ this.IndexOf( index ) ];
            }
            set {
                throw new NotSupportedException();
            }
        }
        public bool Contains( String parameterName ) {
            return ( -1 != this.IndexOf( parameterName ) );
        }
        /// <summary>
        /// A linear scan that returns the first match under _cultureAwareCompare, so names that
        /// differ only in case, kana type or width count as equal.
        /// </summary>
        public int IndexOf( String parameterName ) {
            int index = 0;
            foreach( MLDownloadParameter param in this ) {
                if( 0 == this._cultureAwareCompare( param.ParameterName, parameterName ) ) {
                    return index;
                }
                ++index;
            }
            return -1;
        }
        public void RemoveAt( String parameterName ) {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Adding is refused, so callers cannot grow the list beyond what the constructor built.
        /// </summary>
        public override int Add( object value ) {
            throw new NotSupportedException();
        }
        public int Add( string parameterName,
                        DbType type ) {
            throw new NotSupportedException();
        }
        public int Add( string parameterName,
                        object value ) {
            throw new NotSupportedException();
        }
        public int Add( string parameterName,
                        DbType dbType,
                        string sourceColumn ) {
            throw new NotSupportedException();
        }
        private int _cultureAwareCompare( string strA, string strB ) {
            // Compares with the current thread's culture, so matching follows the culture the
            // calling thread runs under.
            return CultureInfo.CurrentCulture.CompareInfo.Compare( strA,
                                                                   strB,
                                                                   CompareOptions.IgnoreCase | CompareOptions.IgnoreKanaType | CompareOptions.IgnoreWidth );
        }
        public void CancelValues() {
            foreach( MLDownloadParameter p in this ) {
                p.CancelValues();
            }
        }
        /// <summary>
        /// The native end-of-row call sets row_was_filtered; if that call is never reached, the
        /// argument keeps the value the caller passed in.
        /// </summary>
        public void MoveRowToNative( ref bool row_was_filtered ) {
            lock( _download_data._call_lock_obj ) {
                bool completed_transaction = false;
                completed_transaction = false;
                // Runs before the native row is started, so a key-null error throws without
                // opening a pending row.
                this.verifyNullability();
                try {
                    MLTypeUtils.native_StartPendingRow( _table_index,
                                                        _download_data._native_table_data,
                                                        _for_delete );
                    foreach( MLDownloadParameter p in this ) {
                        p.MoveCSValueToNative();
                    }
                    MLTypeUtils.native_CheckFilterAndEndPendingRow( _table_index,
                                                                    _download_data._native_table_data,
                                                                    _for_delete,
                                                                    ref row_was_filtered );
                    // Set only after the native end call returns; any exception before that leaves
                    // it false, so the finally block cancels the half-built row.
                    completed_transaction = true;
                } finally {
                    if( completed_transaction == false ) {
                        MLTypeUtils.native_CancelPendingRow( _table_index,
                                                             _download_data._native_table_data );
                        completed_transaction = true;
                    }
                }
            }
        }
        /// <summary>
        /// Applies only to deletes. Every key parameter must have been set, and the key must be
        /// either all null or all non-null, otherwise an exception is thrown. For example, values
        /// (1, null) throw at ordinal 1, while (null, null) passes.
        /// </summary>
        private void verifyNullability() {
            if( this._for_delete == true ) {
                bool sawNull = false;
                bool sawValue = false;
                int ordinal = 0;
                foreach( MLDownloadParameter p in this ) {
                    if( p.IsUnset ) {
                        throw new System.SystemException( "Parameter " + ordinal + " was not set." );
                    }

                    if( p.IsNull ) {
                        if( sawValue ) {
                            throw new System.SystemException( "Parameter " + ordinal + " can not be null." );
                        } else {
                            sawNull = true;
                        }
                    } else {
                        if( sawNull ) {
                            throw new System.SystemException( "Parameter 0 can not be null." );
                        } else {
                            sawValue = true;
                        }
                    }
                    ordinal++;
                }
            }
        }
    }
}
