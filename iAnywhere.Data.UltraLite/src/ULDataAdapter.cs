/*
 * Connects UltraLite commands to the ADO.NET DbDataAdapter pipeline. Fill copies query results
 * into DataTables, FillSchema builds columns and keys from the reader's schema, and Update sends
 * added, deleted and modified DataRows back through the insert, delete and update commands. Fill
 * and FillSchema get a reader from OpenDataReader, which opens a closed connection and tells the
 * caller to close it again. Each result set is matched to a DataTable and its columns through
 * TableMappings, MissingMappingAction and MissingSchemaAction. Update keeps a per-call map from
 * parameter source columns to DataTable ordinals and raises RowUpdating and RowUpdated around each
 * row. _methodName labels error messages, and _canceled lets CancelFill stop a running fill.
 */
namespace iAnywhere.Data.UltraLite 
{
    using System;
    using System.Data;
    using System.ComponentModel;
    using System.Data.Common;
    using System.Collections;

    /// <summary>
	/// Represents a data adapter for UltraLite Data provider.
	/// </summary>
    [Designer ("iAnywhere.VSPackage.UltraLite.DataAdapterDesigner, iAnywhere.VSPackage.UltraLite, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5, Version=16.0.0.2320", typeof(System.ComponentModel.Design.IDesigner))]
    public sealed class ULDataAdapter : DbDataAdapter, ICloneable
    {
        /// <summary>
        /// Consulted by Update for a command when the matching command property is null. Init
        /// clears it, and the copy constructor does not set it, so a clone starts without one.
        /// </summary>
        private ULCommandBuilder _cmdBuilder;

        /// <summary>
        /// Set after the first Dispose so that later calls skip straight past the cleanup.
        /// </summary>
        private bool _disposed;

        // indicator that the last Fill was canceled by a call to Cancel() 
        private bool _canceled;

        // name of the method that is currently executing
        private string _methodName;

        //
        // CLASS CONSTRUCTORS
        //

        // Default constructor
		/// <summary>
		/// Constructs a ULDataAdapter object.
		/// </summary>
        public ULDataAdapter()
            : base()
        {
            // Init disposes any attached commands and sets the default mapping and schema actions.
            Init();
        }

        // Main Working constructor
		/// <summary>
		/// Constructs a ULDataAdapter object.
		/// </summary>
		/// <param name="selectCommand"> specifies the SQL statement for selecting data. </param>		
		public ULDataAdapter (ULCommand selectCommand)
            : base()
        {
            // Init must run before SelectCommand is assigned, because Init disposes the current
            // SelectCommand. Swapping these lines would dispose the command just passed in.
            Init();
            SelectCommand = selectCommand;
        }

        // Extra Convenience overloaded constructors

		/// <summary>
		/// Constructs a ULDataAdapter object.
		/// </summary>
		/// <param name="selectCommandText">specifies the SQL SELECT statement for the adapter</param>
		/// <param name="selectConnection">is an UltraLite Data Connection object</param>
        public ULDataAdapter(string selectCommandText, ULConnection selectConnection)
            : this(new ULCommand(selectCommandText, selectConnection))
        {
        }

		/// <summary>
		/// Constructs a ULDataAdapter object.
		/// </summary>
		/// <param name="selectCommandText"> specifies the SQL SELECT statement for the command </param>		
		/// <param name="selectConnectionString"> specifies the Connection string used by the connection object </param>
        public ULDataAdapter(string selectCommandText, string selectConnectionString)
            : this(new ULCommand(selectCommandText, new ULConnection(selectConnectionString)))
        {
        }

        // Copy constructor
        private ULDataAdapter(ULDataAdapter other) : base((DbDataAdapter)other) {}

        // ICloneable.Clone() delegate.
        object ICloneable.Clone() 
        {
            // Builds the copy through the base DbDataAdapter copy constructor. The private fields
            // of this class keep their defaults in the clone.
            return new ULDataAdapter(this);
        }

        // IDisposable methods

        protected override void Dispose(Boolean disposing) 
        {
            // The first call with disposing true runs Init, which disposes all four commands and
            // clears the builder. base.Dispose runs in the finally block even if a command's
            // Dispose throws.
            if (_disposed == false) 
            {
                try 
                {
                    if (disposing == true) 
                    {
                        Init();
                    }
                    // Must follow Init, because Init resets _disposed to false.
                    _disposed = true;
                } 
                finally 
                {
                    base.Dispose(disposing);
                }
            }
        }

        // Clean up resources

        private void Init()
        {
            // Serves as both the constructor setup and the dispose cleanup. Any command still
            // attached is disposed before the defaults are reapplied.
            if (SelectCommand != null)
                SelectCommand.Dispose();

            if (DeleteCommand != null)
                DeleteCommand.Dispose();

            if (UpdateCommand != null)
                UpdateCommand.Dispose();

            if (InsertCommand != null)
                InsertCommand.Dispose();

            CommandBuilder = null;

            // Initialize default property values and other fields.
            MissingMappingAction = System.Data.MissingMappingAction.Passthrough;
            MissingSchemaAction = System.Data.MissingSchemaAction.Add;
            ContinueUpdateOnError = false;  
            // With AcceptChangesDuringFill true, LoadDataRow marks loaded rows Unchanged, so a
            // later Update skips them.
            AcceptChangesDuringFill = true;
            _methodName = null;

            // Resetting the flags here means Dispose has to set _disposed after it calls Init.
            _disposed = false;
            _canceled = false;
        }

        // PROPERTIES

        internal ULCommandBuilder CommandBuilder
        {
            get { return _cmdBuilder; }
            set { _cmdBuilder = value; }
        }

        #region ULDataAdapter Properties

		/// <summary>
		/// Gets or sets a SQL statement used to delete records from the data set.
		/// </summary>
        [Description("A ULCommand class object that is executed to delete rows in the database that correspond to deleted rows in the DataSet.")]
        [Category("Update")]
        public new ULCommand DeleteCommand
        {
            get 
            { 
                // The typed properties cast to and from DbCommand, so the base class and callers
                // share one stored command per statement type.
                return (ULCommand)base.DeleteCommand; 
            }
            set 
            { 
                base.DeleteCommand = (DbCommand)value; 
            }
        }

		/// <summary>
		/// Gets or sets a SQL statement used to insert new records into the data set.		
		/// </summary>
        [Category("Update")]
        [Description("A ULCommand class object that is executed to insert rows in the database that correspond to inserted rows in the DataSet.")]
        public new ULCommand InsertCommand
        {
            get 
            {
                return (ULCommand)base.InsertCommand; 
            }
            set 
            { 
                base.InsertCommand = (DbCommand)value; 
            }
        }

		/// <summary>
		/// Gets or sets a SQL statement used to select records in the data set.
		/// </summary>
        [Category("Fill")]
        [Description("A ULCommand class object that is executed to fill the DataSet.")]
        public new ULCommand SelectCommand
        {
            get 
            { 
                return (ULCommand)base.SelectCommand; 
            }
            set 
            { 
                base.SelectCommand = (DbCommand)value; 
            }
        }

		/// <summary>
		/// Gets or sets a SQL statement used to updated records in the data set.
		/// </summary>		
        [Description("A ULCommand class object that is executed to update rows in the database that correspond to updated rows in the DataSet.")]
        [Category("Update")]
        public new ULCommand UpdateCommand
        {
            get 
            { 
                return (ULCommand) base.UpdateCommand; 
            }
            set 
            { 
                base.UpdateCommand = (DbCommand)value; 
            }
        }

		/// <summary>
        /// Gets a collection object that provides the master mapping between a source table and a DataTable.
		/// </summary>		
        [Category("Mapping")]
        [Description("A Collection of DataTableMapping objects providing the master mapping between source table and DataTables.")]
        [Editor("iAnywhere.VSPackage.UltraLite.TableMappingEditor, iAnywhere.VSPackage.UltraLite, Culture=neutral, PublicKeyToken=ff11483eb5a8c1a5, Version=16.0.0.2320", typeof(System.Drawing.Design.UITypeEditor))]
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Content)]
        public new DataTableMappingCollection TableMappings
	    {
		    get { return base.TableMappings; }
	    }

        #endregion

        #region ULRowUpdated and ULRowUpdating events

		/// <summary>
		/// Occurs during Update after a command is executed against the data source.
		/// </summary>		
        [Category("Update")]
        [Description("Event triggered after every DataRow is updated.")]
        public event ULRowUpdatedEventHandler RowUpdated;

		/// <summary>
		/// Occurs during Update before a command is executed against the data source.
		/// </summary>		
        [Category("Update")]
        [Description("Event triggered after every DataRow is updated.")]
        public event ULRowUpdatingEventHandler RowUpdating;
        #endregion

		#region Private Helper Methods

        /// <summary>
        /// Throws ArgumentNullException with the caller's parameter name when dataSet is null.
        /// </summary>
        private void CheckDataSet(DataSet dataSet, string parmName)
        {
            if (dataSet == null)
                throw new ArgumentNullException(parmName);
        }

        private void CheckDataTable(DataTable dataTable, string parmName)
        {
            if (dataTable == null)
                throw new ArgumentNullException(parmName);
        }

        /// <summary>
        /// Both null and "" are rejected. The message includes _methodName, so callers set that
        /// first.
        /// </summary>
        private void CheckSourceTableName(string srcTable, string parmName)
        {
            if (srcTable == null || srcTable.Length < 1)
                throw new ArgumentException(
                    ULRes.GetString(ULResID.IDS_AMP_NULL_SRC_TABLE_NAME, _methodName), parmName);
        }

        /// <summary>
        /// A null command throws InvalidOperationException with a message chosen by the statement
        /// type. A Select message names the property and _methodName.
        /// </summary>
        private void CheckCommand(
            ULCommand cmd, 
            string cmdName, 
            StatementType stmtType)
        {
            if (cmd == null)
            {
                if (stmtType == StatementType.Select)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED2, cmdName, _methodName));
                else if (stmtType == StatementType.Insert)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_INVALID_INSERT_COMMAND));
                else if (stmtType == StatementType.Delete)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_INVALID_DELETE_COMMAND));
                else if (stmtType == StatementType.Update)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_INVALID_UPDATE_COMMAND));
            }

            // The connection is required because OpenDataReader and Update use cmd.Connection
            // directly for its state and to open it.
            if (cmd.Connection == null)
                throw new InvalidOperationException(
                    ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED2, cmdName + ".Connection", _methodName));
        }

        /// <summary>
        /// Find the target DataTable for the given source table name in
        /// the DataSet, given the current TableMappings, MissingSchemaAction
        /// and MissingMappingAction settings.
        /// </summary>
        /// <param name="dataSet">target DataSet</param>
        /// <param name="srcTableName">source table name for which to find a DataTable</param>
        /// <param name="dataTable">
        /// matching DataTable found in the target DataSet, or null if none was
        /// found and we were not in FillSchema.
        /// </param>
        /// <param name="tm">
        /// applied DataTableMapping, or null if the DataTableMapping is missing and
        /// we are in FillSchema.
        /// </param>
        /// <param name="newTable">
        /// boolean value that indicates if the dataTable param came from an
        /// existing DataTable or was newly created
        /// </param>
        private void FindDataTable(
            DataSet dataSet, 
            string srcTableName,
            out DataTable dataTable,
            out DataTableMapping tm,
            out bool newTable)
        {
            // All outputs start empty, so an early return leaves dataTable null and the caller
            // skips that result set.
            string dataSetTable = null;
            tm = null;
            dataTable = null;
            newTable = false;

            // A TableMapping for the source name wins, and its DataSetTable names the target
            // table.
            if (TableMappings.Contains(srcTableName))
            {
                tm = TableMappings[srcTableName];
                dataSetTable = TableMappings[srcTableName].DataSetTable;
            }
            else
            {
                // With no mapping: Error throws, Ignore returns with no table, and Passthrough
                // uses the source name itself, e.g. "Table1" maps to a DataSet table "Table1".
                if (MissingMappingAction == MissingMappingAction.Error)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_MISSING_TABLEMAPPING_SOURCE, srcTableName));
                else if (MissingMappingAction == MissingMappingAction.Ignore)
                    return;
                else if (MissingMappingAction == MissingMappingAction.Passthrough)
                    dataSetTable = srcTableName;
            }

            // An existing table is reused. Otherwise Add and AddWithKey create a detached table
            // and set newTable so the caller decides whether to attach it. Error throws, and
            // Ignore leaves dataTable null.
            if (dataSet.Tables.Contains(dataSetTable))
                dataTable = dataSet.Tables[dataSetTable];
            else
            {
                if (MissingSchemaAction == MissingSchemaAction.Add ||
                    MissingSchemaAction == MissingSchemaAction.AddWithKey)
                {
                    dataTable = new DataTable(dataSetTable);
                    newTable = true;
                }
                else if (MissingSchemaAction == MissingSchemaAction.Error)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_MISSING_DATATABLE, dataSetTable, srcTableName));
                else if (MissingSchemaAction == MissingSchemaAction.Ignore)
                    return;
            }
        }

        /// <summary>
        /// Find the target DataColumn for the given source column name in the given
        /// DataTable, based on the DataTableMapping provided, or the current
        /// MissingSchemaAction and MissingMappingAction settings.
        /// </summary>
        /// <param name="dataTable">target DataTable</param>
        /// <param name="srcColName">source column name for which to find a DataColumn</param>
        /// <param name="tm">DataTableMapping to use to find the matching DataColumn</param>
        /// <param name="dataType">
        /// type of the source column being added, needed to resolve a column
        /// match using a DataColumn that doesn't exist.
        /// A new DataColumn of the given type will be created if the source
        /// column needs to be added due to the current MissingSchemaAction
        /// and MissingMappingAction settings.
        /// </param>
        /// <param name="dataCol">
        /// the matching DataColumn found, or null if none found and we are
        /// in FillSchema.
        /// </param>
        /// <param name="newCol">
        /// boolean value that indicates if the dataCol param came from an
        /// existing DataColumn or was newly created
        /// </param>
        private void FindDataColumn(
            DataTable dataTable, 
            string srcColName, 
            DataTableMapping tm,
            Type dataType,
            out DataColumn dataCol,
            out bool newCol)
        {
            // Starts with no column and newCol false, so Ignore paths hand the caller a null
            // column that it skips.
            dataCol = null;
            newCol = false;

            // With no table mapping, or no column mapping for this name, MissingMappingAction
            // decides. Passthrough looks for a column named exactly as the source column.
            if (tm == null || !tm.ColumnMappings.Contains(srcColName))
            {
                if (MissingMappingAction == MissingMappingAction.Error)
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_MISSING_COLUMNMAPPING_SOURCE, srcColName));
                else if (MissingMappingAction == MissingMappingAction.Ignore)
                    return;
                else if (MissingMappingAction == MissingMappingAction.Passthrough)
                {
                    if (dataTable.Columns.Contains(srcColName))
                        dataCol = dataTable.Columns[srcColName];
                    else if (MissingSchemaAction == MissingSchemaAction.Add ||
                        MissingSchemaAction == MissingSchemaAction.AddWithKey)
                    {
                        // A new column takes the reader's field type, and newCol lets the caller
                        // copy schema properties such as AllowDBNull onto it.
                        dataCol = dataTable.Columns.Add(
                            srcColName, dataType);
                        newCol = true;
                    }
                    else if (MissingSchemaAction == MissingSchemaAction.Error)
                        throw new InvalidOperationException(
                            ULRes.GetString(
                            ULResID.IDS_AMP_MISSING_DATACOLUMN, 
                            srcColName, 
                            dataTable.TableName,
                            srcColName));
                    else if (MissingSchemaAction == MissingSchemaAction.Ignore)
                        return;
                }
            }
            else
            {
                // The column mapping renames the source column, e.g. "emp_id" to "Id", and the
                // lookup and creation below use the mapped name.
                string dataSetCol = tm.ColumnMappings[srcColName].DataSetColumn;

                if (dataTable.Columns.Contains(dataSetCol))
                    dataCol = dataTable.Columns[dataSetCol];
                else
                {
                    if (MissingSchemaAction == MissingSchemaAction.Add ||
                        MissingSchemaAction == MissingSchemaAction.AddWithKey)
                    {
                        dataCol = dataCol = dataTable.Columns.Add(
                            dataSetCol, dataType);
                        newCol = true;
                    }
                    else if (MissingSchemaAction == MissingSchemaAction.Error)
                        throw new InvalidOperationException(
                            ULRes.GetString(
                            ULResID.IDS_AMP_MISSING_DATACOLUMN, 
                            dataSetCol, 
                            dataTable.TableName,
                            srcColName));
                    else if (MissingSchemaAction == MissingSchemaAction.Ignore)
                        return;
                }
            }
        }

        // Cancel the fill operation
        internal void CancelFill()
        {
            // Read by _Fill between rows and by the Fill loops after each table. Fill resets the
            // flag after opening its reader, so a cancel issued before that point is lost.
            _canceled = true;
        }

	    #endregion
      
        #region Fill Support

        /// <summary>
        /// Adds or refreshes rows to a specified range in the DataSet to match those in
        /// the data source using the DataSet name, starting record, and maximum records.
        /// Moves to the first result set after filling table.
        /// </summary>        
        protected override int Fill(DataSet dataSet, 
            int startRecord, int maxRecords, string srcTable, IDbCommand cmd, CommandBehavior behavior)
        {
            // The statement-type checks below rely on this cast, so any other IDbCommand type
            // throws InvalidCastException here.
            ULCommand selectCommand = (ULCommand)cmd;

            // Labels argument and command errors raised by the Check helpers during this call.
            _methodName = "Fill";

            // parameter validation
            CheckDataSet(dataSet, "dataSet");
            // Both values must be 0 or more. A maxRecords of 0 means no limit in _Fill.
            if (startRecord < 0)
                throw new ArgumentException(
                    ULRes.GetString(ULResID.IDS_AMP_INVALID_START_RECORD, startRecord.ToString()), "startRecord");
            if (maxRecords < 0)
                throw new ArgumentException(
                    ULRes.GetString(ULResID.IDS_AMP_INVALID_MAX_RECORDS, maxRecords.ToString()), "maxRecords");
            CheckSourceTableName(srcTable, "srcTable");
            CheckCommand(selectCommand, "SelectCommand", System.Data.StatementType.Select);

            int rowsAdded = 0;
            int tableIndex = 0;
            bool closeConnection;
            bool newTable = false;
            DataTable dataTable = null;
            DataTableMapping tm;
            Exception error = null;

            // Opens the reader from the SelectCommand property. closeConnection is true only when
            // this call opened the connection, and every exit below then closes it.
            ULDataReader dataReader = OpenDataReader(false, out closeConnection);
            if (dataReader == null)
            {
                if (closeConnection)
                    selectCommand.Connection.Close();
                return 0;
            }

            // Cleared only after the reader is open, so a cancel applies to this fill alone.
            _canceled = false;

            // One pass per result set. Names follow GetSourceTableName: with srcTable "Table" they
            // are "Table", "Table1", "Table2".
            do
            {
                try
                {
                    FindDataTable(dataSet, GetSourceTableName(srcTable, tableIndex), out dataTable, out tm, out newTable);
                    if (dataTable != null)
                    {
                        // The same startRecord and maxRecords apply to every result set.
                        rowsAdded += _Fill(dataTable, startRecord, maxRecords, dataReader, tm);

                        // Stops before a new table is attached, so a cancelled new table is not
                        // added to the DataSet.
                        if (_canceled)
                            break;

                        // A new table is attached only if it got columns, e.g. not when every
                        // column was ignored by the mapping actions.
                        if (newTable && dataTable.Columns.Count > 0)
                            dataSet.Tables.Add(dataTable);
                    }

                    tableIndex++;
                }
                catch (Exception e)
                {
                    // The exception is held so the reader and connection can be closed before it
                    // is rethrown below.
                    error = e;
                    break;
                }
            } 
            while (dataReader.NextResult());

            dataReader.Close();
            if (closeConnection)
                selectCommand.Connection.Close();

            if (error != null) 
                throw error;

            return rowsAdded;
        }

        // Fill DataTable using the SelectCommandText and MissingSchema/MissingMapping action
        // columns returned are matched to the source columns by case-insensitive, ordinal matching
        // and new columns are added based on the MissingSchemaAction
        protected override int Fill(DataTable[] dataTables, int startRecord, 
            int maxRecords, IDbCommand cmd, CommandBehavior behavior)
        {
            // Set first so errors from the checks that follow name this method.
            _methodName = "Fill";

            ULCommand selectCommand = (ULCommand)cmd;

            // parameter validations
            CheckDataTable(dataTables[0], "dataTable");
            CheckCommand(selectCommand, "SelectCommand", System.Data.StatementType.Select);

            int rowsAdded = 0;
            int tableIndex = 0;
            bool closeConnection;

            // Passes the cast command explicitly, unlike the DataSet overload, which reads the
            // SelectCommand property.
            ULDataReader dataReader = OpenDataReader(false, out closeConnection, selectCommand);
            if (dataReader == null)
            {
                if (closeConnection)
                    selectCommand.Connection.Close();
                return 0;
            }

            _canceled = false;

            // The finally block closes the reader and any connection opened here, even when a
            // table check or load throws.
            try
            {
                do
                {
                    // Result sets beyond the end of the array are stepped over by NextResult
                    // without being loaded.
                    if (tableIndex != dataTables.Length)
                    {
                        DataTable dataTable = dataTables[tableIndex];
                        CheckDataTable(dataTable, "dataTable");
                        // The mapping is found by DataSetTable name. Without one, Error throws,
                        // Ignore skips filling, and Passthrough fills with tm null so columns
                        // follow FindDataColumn's passthrough rules.
                        DataTableMapping tm = GetTableMapping(dataTable);
                        if (tm == null)
                        {
                            if (MissingMappingAction == MissingMappingAction.Error)
                                throw new InvalidOperationException(
                                    ULRes.GetString(ULResID.IDS_AMP_MISSING_TABLEMAPPING_DATASET, dataTable.TableName));
                            else if (MissingMappingAction == MissingMappingAction.Ignore)
                                continue;
                        }

                        rowsAdded += _Fill(dataTable, startRecord, maxRecords, dataReader, tm);

                        if (_canceled)
                            break;

                        tableIndex++;
                    }
                } 
                while (dataReader.NextResult());
            }
            finally
            {
                dataReader.Close();
	            if (closeConnection)
		                selectCommand.Connection.Close();
            }

            return rowsAdded;
        }

        /// <summary>
        /// Matches the current result set's columns to the table and loads its rows. Returns how
        /// many rows were loaded. Key columns are collected and applied only under AddWithKey when
        /// the table has no key yet.
        /// </summary>
        private int _Fill(
            DataTable dataTable, 
            int startRecord, int maxRecords, 
            ULDataReader dataReader, 
            DataTableMapping tm)
        {
            int fieldCountReturned = dataReader.FieldCount;
            bool newCol;
            string srcColName;
            DataColumn dataCol;
            DataTable schemaTable = null;
            ArrayList primaryKey = null;
            // These are parallel lists: for each matched column, dataReaderColMap holds the reader
            // ordinal and dataColMap holds the DataTable ordinal at the same position.
            ArrayList dataColMap = new ArrayList();
            ArrayList dataReaderColMap = new ArrayList();
            bool hasMultipleBaseTables = false;

            // primary key info is only needed for AddWithKey, so create nice empty ArrayList when needed
            if (dataTable.PrimaryKey == null || dataTable.PrimaryKey.Length < 1)
            {
                // The key is collected only when the table has no key yet. A table that already
                // has a key keeps it.
                if (this.MissingSchemaAction == MissingSchemaAction.AddWithKey)
                {
                    primaryKey = new ArrayList();
                    schemaTable = dataReader.GetSchemaTable();
                    hasMultipleBaseTables = HasMultipleBaseTables(schemaTable);
                }
            }

            // Each reader column gets a unique source name, then a target column. Unmatched
            // columns (null) are left out of both maps and are not loaded.
            for (int i = 0; i < fieldCountReturned; ++i)
            {
                srcColName = GetSourceColumnName(dataReader, i);

                FindDataColumn(
                    dataTable, 
                    srcColName,
                    tm,
                    dataReader.GetFieldType(i),
                    out dataCol,
                    out newCol);

                if (dataCol != null) 
                {
                    dataReaderColMap.Add(i);
                    dataColMap.Add(dataCol.Ordinal);

                    if (MissingSchemaAction == MissingSchemaAction.AddWithKey)
                    { 
                        // only set DataColumn props for new DataColumns
                        if (newCol)
                        {
                            // Under AddWithKey on a table that already has a key, the schema table
                            // is fetched lazily, only when a new column needs its properties.
                            if (schemaTable == null)
                            {
                                schemaTable = dataReader.GetSchemaTable();
                                hasMultipleBaseTables = HasMultipleBaseTables(schemaTable);
                            }
                            SetDataColumnProperties(dataCol, schemaTable, i, 
                                hasMultipleBaseTables);
                        }

                        // primaryKey is null when the table already has a key, so existing keys
                        // are not extended.
                        if (primaryKey != null && IsKeyColumn(schemaTable, i))
                            primaryKey.Add(dataCol);
                    }
                }
            }

            // With no matched column no rows are read and 0 is returned.
            if (dataColMap.Count < 1)
                return 0;

            int addedRecords = 0;
            int receivedRecords = 0;
            // Type differences are computed once per result set, e.g. an Int32 reader field loaded
            // into an existing Int64 column is marked and converted row by row.
            bool[] typeMismatch = new bool[dataColMap.Count];
            // Sized to every table column, so columns not in the result stay null for LoadDataRow.
            object[] values = new object[dataTable.Columns.Count];

            for (int i = 0; i < typeMismatch.Length; i++)
            {
                if (dataReader.GetFieldType((int)dataReaderColMap[i]).Equals(
                    dataTable.Columns[(int)dataColMap[i]].DataType))
                    typeMismatch[i] = false;
                else
                    typeMismatch[i] = true;
            }

            // The first startRecord rows are counted but not loaded. With startRecord 2 and
            // maxRecords 3, rows 0 and 1 are skipped, rows 2 to 4 are loaded, and reading stops
            // after the third load.
            while (dataReader.Read())
            {
                // Returns the count so far and skips the primary-key step below.
                if (_canceled)
                    return addedRecords;

                if (receivedRecords < startRecord)
                {
                    receivedRecords++;
                    continue;
                }

                // Resets all slots so only this row's mapped values are set.
                Array.Clear(values, 0, values.Length);
                for (int i = 0; i < dataColMap.Count; i++)
                {
                    object value = dataReader.GetValue((int)dataReaderColMap[i]);
                    // DBNull is passed through unconverted, because Convert.ChangeType cannot turn
                    // DBNull into a value type.
                    if (typeMismatch[i] && value.Equals(System.DBNull.Value) == false)
                        values[(int)dataColMap[i]] = Convert.ChangeType(
                            value, dataTable.Columns[(int)dataColMap[i]].DataType);
                    else
                        values[(int)dataColMap[i]] = value;
                }

                try
                {
                    // When the table has a primary key, LoadDataRow updates the row with a
                    // matching key; otherwise it adds a new row.
                    dataTable.BeginLoadData();
                    dataTable.LoadDataRow(values, AcceptChangesDuringFill);
                    dataTable.EndLoadData();
                }
                catch (Exception errors)
                {
                    // A load failure raises FillError. A handler that sets Continue lets the loop
                    // go on; otherwise the original exception is rethrown.
                    FillErrorEventArgs fillError = new FillErrorEventArgs(dataTable, values);
                    fillError.Errors = errors;
                    OnFillError(fillError);
                    if (!fillError.Continue)
                        throw errors;
                }

                addedRecords++;
                // Stops once maxRecords rows have been loaded. A maxRecords of 0 never matches, so
                // all rows are read.
                if (maxRecords > 0 && addedRecords == maxRecords)
                    break;

                receivedRecords++;
            }

            // The key is set after all rows are in, from the columns the schema marks IsKey, in
            // result-column order.
            if ((primaryKey != null) && (primaryKey.Count > 0) && 
                (MissingSchemaAction == MissingSchemaAction.AddWithKey))
            {
                SetPrimaryKey(dataTable, primaryKey);
            }

            return addedRecords;
        }

        // Get base table names for the results
        private bool HasMultipleBaseTables(DataTable schemaTable)
        {
            // Counts distinct non-null BaseTableName values and returns true as soon as a second
            // one appears. Names A, A, B give true at B; all DBNull gives false.
            object val;
            string tblName;
            ArrayList tblList = new ArrayList();

            foreach (DataRow row in schemaTable.Rows)
            {
                val = row ["BaseTableName"];
                if (!val.Equals(DBNull.Value))
                {
                    tblName = (string)val;

                    if (!tblList.Contains (tblName))
                    {
                        tblList.Add (tblName);
                        if (tblList.Count > 1)
                            return true;
                    }
                }
            }

            return tblList.Count > 1;
        }

        /// <summary>
        /// Index 0 keeps srcTable as is; index 2 with "Table" gives "Table2".
        /// </summary>
        private string GetSourceTableName(string srcTable, int tableIndex)
        {
            string srcTableName = null;
            if (tableIndex == 0)
                srcTableName = srcTable;
            else
                srcTableName = srcTable + tableIndex.ToString();
            return srcTableName;
        }

        /// <summary>
        /// Schema-table twin of the reader overload below. Repeated names get a suffix counting
        /// earlier equal names, so "id", "id", "id" become "id", "id1", "id2". An empty name
        /// becomes "Column" plus one more than that count.
        /// </summary>
        private string GetSourceColumnName(DataTable schemaTable, int columnIndex)
        {
            string srcColName = (string)schemaTable.Rows[columnIndex]["ColumnName"];

            int ordinal = 0;
            for (int i = 0; i < columnIndex; ++i)
                if (((string)schemaTable.Rows[i]["ColumnName"]).Equals(srcColName))
                    ordinal++;

            if (srcColName != null && srcColName.Length > 0)
            {
                if (ordinal > 0)
                    srcColName += ordinal.ToString();
            }
            else
                srcColName = "Column" + (ordinal+1);

            return srcColName;
        }

        // Returns SourceColumnName handling duplicates and provides a default
        private string GetSourceColumnName(ULDataReader dataReader, int columnIndex)
        {
            // Names are compared with case-sensitive string Equals, so "ID" and "id" stay
            // distinct. Two empty names become "Column1" and "Column2".
            string srcColName = dataReader.GetName(columnIndex);

            int ordinal = 0;
            for (int i = 0; i < columnIndex; ++i)
                if (srcColName.Equals(dataReader.GetName(i)))
                    ordinal++;

            if (srcColName != null && srcColName.Length > 0)
            {
                if (ordinal > 0)
                    srcColName += ordinal.ToString();
            }
            else
                srcColName = "Column" + (ordinal+1);

            return srcColName;
        }

        #endregion

        #region FillSchema Support

        /// <summary>
        /// Adds a DataTable named <paramref name="srcTable"/> to the specified DataSet and configures the schema 
		/// to match that in the data source based on the specified <see cref="SchemaType"/>. Returns
		/// a reference to a collection of DataTable objects that were added to the DataSet.
        /// </summary>
		/// <param name="dataSet">A reference to the DataSet in which to insert the new DataTable.</param>
		/// <param name="schemaType">One of the SchemaType values that specifies how to insert the new DataTable into the specified destination DataSet.</param>
		/// <param name="srcTable">The name of the DataTable to map to in the DataSet.</param>
		/// <param name="cmd">The SQL SELECT statement or stored procedure used to retrieve rows from the data source.</param>
		/// <param name="behavior">One of the CommandBehavior values that specifies how the query results are to be applied.</param>
		/// <returns>A reference to the DataTable object that was added to the DataSet.</returns>
        override protected DataTable[] FillSchema(DataSet dataSet, 
            SchemaType schemaType, 
            IDbCommand cmd, 
            string srcTable,
            CommandBehavior behavior)
        {
            // Set first so the parameter and command checks below report FillSchema.
            _methodName = "FillSchema";

            ULCommand selectCommand = (ULCommand) cmd;

            // parameter validation
            CheckDataSet(dataSet, "dataSet");
            CheckSourceTableName(srcTable, "srcTable");
            CheckCommand(selectCommand, "SelectCommand", System.Data.StatementType.Select);

            int tableIndex = 0;
            bool closeConnection;
            string srcTableName;
            DataTable dataTable = null;
            DataTableMapping tm;
            bool newTable = false;
            Exception error = null;
            DataTable retValue = null;

            // schemaOnly runs the query with CommandBehavior.SchemaOnly, so no rows are fetched.
            ULDataReader dataReader = OpenDataReader(true, out closeConnection);
            if (dataReader == null)
            {
                if (closeConnection)
                    selectCommand.Connection.Close();
                return null;
            }

            ArrayList tables = new ArrayList();
            do
            {
                try
                {
                    tm = null;
                    srcTableName = GetSourceTableName(srcTable, tableIndex);

                    // Source takes the source table name directly and ignores TableMappings.
                    // Mapped resolves the table through FindDataTable and the mapping actions.
                    if (schemaType == SchemaType.Source)
                    {
                        if (dataSet.Tables.Contains(srcTableName))
                            dataTable = dataSet.Tables[srcTableName];
                        else
                        {
                            dataTable = new DataTable(srcTableName);
                            newTable = true;
                        }
                    }
                    else if (schemaType == SchemaType.Mapped)
                        FindDataTable(dataSet, srcTableName, out dataTable, out tm, out newTable);

                    if (dataTable != null)
                    {
                        // Returns null when no column was matched, in which case the table is
                        // neither returned nor attached.
                        retValue = FillSchema(dataTable, schemaType, dataReader, tm);
                        // Table may have been discarded
                        if (retValue != null)
                        {
                            tables.Add (retValue);
                            // A new table is attached once at least one column was mapped into it.
                            if (newTable)
                                dataSet.Tables.Add(retValue);
                        }
                    }

                    tableIndex++;
                }
                catch (Exception e)
                {
                    error = e;
                    break;
                }
            } 
            while (dataReader.NextResult());

            dataReader.Close();
            if (closeConnection)
                selectCommand.Connection.Close();

            if (error != null) 
                throw error;

            // Copies the collected tables into the typed result array, in result-set order.
            DataTable[] tbls = new DataTable [tables.Count];
            for (int i = 0; i < tables.Count; ++i)
                tbls [i] = (DataTable) tables [i];

            return tbls;
        }

        // Overloaded version to fill DataTable columns
        override protected DataTable FillSchema(DataTable dataTable, SchemaType schemaType, IDbCommand cmd, CommandBehavior behavior)
        {
            ULCommand selectCommand = (ULCommand) cmd;

            _methodName = "FillSchema";

            CheckDataTable(dataTable, "dataTable");
            CheckCommand(selectCommand, "SelectCommand", System.Data.StatementType.Select);

            DataTableMapping tm = null;
            // Mapped needs a mapping whose DataSetTable equals the table's name. Under Ignore, a
            // missing mapping returns null without running the command.
            if (schemaType == SchemaType.Mapped)
            {
                tm = GetTableMapping(dataTable);
                if (tm == null)
                {
                    if (MissingMappingAction == MissingMappingAction.Error)
                        throw new InvalidOperationException(
                            ULRes.GetString(ULResID.IDS_AMP_MISSING_TABLEMAPPING_DATASET, dataTable.TableName));
                    else if (MissingMappingAction == MissingMappingAction.Ignore)
                        return null;
                }
            }

            DataTable retValue = null;
            bool closeConnection;
            Exception error = null;

            // Uses the SelectCommand property with SchemaOnly behaviour. closeConnection tells
            // this method to close a connection it opened.
            ULDataReader dataReader = OpenDataReader(true, out closeConnection);
            if (dataReader == null)
            {
                if (closeConnection == true)
                    selectCommand.Connection.Close();
            }

            try
            {
                // A failure is held so the reader and connection can be closed before it is
                // rethrown.
                retValue = FillSchema(dataTable, schemaType, dataReader, tm);
            }
            catch (Exception e)
            {
                error = e;
            }

            dataReader.Close();
            if (closeConnection == true)
                selectCommand.Connection.Close();

            if (error != null)
                throw error;

            return retValue;
        }

        /// <summary>
        /// Adds or finds a column for each schema row, copies schema properties onto new columns,
        /// and sets a primary key when the table had none. Returns dataTable if any column was
        /// matched, otherwise null.
        /// </summary>
        private DataTable FillSchema(DataTable dataTable, SchemaType schemaType, 
            ULDataReader dataReader, DataTableMapping tm)
        {
            bool newCol;
            string srcColName;
            DataColumn dataCol = null;
            DataTable schemaTable = dataReader.GetSchemaTable();
            ArrayList primaryKey = null;
            bool hasMultipleBaseTables = HasMultipleBaseTables(schemaTable);
            DataTable returnTable = null;
            object isKey;
            Type t;
            // Counts every schema row marked IsKey, whether or not that column ends up mapped.
            int primaryKeys = 0;

            // Keys are collected only for a table that has no primary key yet.
            if (dataTable.PrimaryKey == null || dataTable.PrimaryKey.Length < 1)
                primaryKey = new ArrayList();

            for (int i = 0; i < schemaTable.Rows.Count; ++i)
            {
                newCol = false;
                srcColName = GetSourceColumnName(schemaTable, i);

                isKey = schemaTable.Rows[i]["IsKey"];
                if ((!isKey.Equals(DBNull.Value)) && ((bool)isKey == true))
                    primaryKeys++;

                // Under Source an existing column of the same name is reused unchanged. Otherwise
                // the column is added with the schema's DataType.
                t = (Type) schemaTable.Rows[i]["DataType"];
                if (schemaType == SchemaType.Source)
                {
                    if (dataTable.Columns.Contains(srcColName))
                        dataCol = dataTable.Columns[srcColName];
                    else
                    {
                        dataCol = dataTable.Columns.Add(srcColName, t);
                        newCol = true;
                    }
                }
                else if (schemaType == SchemaType.Mapped)
                    FindDataColumn(
                        dataTable, 
                        srcColName,
                        tm,
                        t,
                        out dataCol,
                        out newCol);

                if (dataCol != null)
                {
                    // Only new columns take their properties from the schema row, so existing
                    // columns keep their settings.
                    if (newCol)
                        SetDataColumnProperties(dataCol, schemaTable, i, 
                            hasMultipleBaseTables);

                    if (primaryKey != null && IsKeyColumn(schemaTable, i))
                        primaryKey.Add(dataCol);

                    // Any matched column makes the table count as filled.
                    returnTable = dataTable;
                }
            }
         
            // The key is set only when every key column in the result was collected, e.g. 2 key
            // columns with one dropped by mapping leaves 1 of 2 and no key is set.
            if ((primaryKey != null) && (primaryKey.Count > 0) && (primaryKey.Count == primaryKeys))
            {
                SetPrimaryKey(dataTable, primaryKey);
            }

            return returnTable;
        }

        private bool IsKeyColumn(DataTable schemaTable, int columnIndex)
        {
            // A DBNull IsKey value counts as not a key.
            object isKey = schemaTable.Rows [columnIndex] ["IsKey"];
            if ((!isKey.Equals(DBNull.Value)) && ((bool)isKey == true))
                return true;
            return false;
        }

        private void SetPrimaryKey(DataTable dataTable, ArrayList primaryKey)
        {
            // Builds the key array in the order the columns were collected.
            DataColumn[] keyColumns = new DataColumn [primaryKey.Count];
            for (int i = 0; i < keyColumns.Length; ++i)
                keyColumns [i] = (DataColumn) primaryKey [i];

            dataTable.PrimaryKey = keyColumns;
        }

        private void SetDataColumnProperties(DataColumn dataCol, 
            DataTable schemaTable, int fieldIndex, bool hasMultipleBaseTables)
        {
            object dataValue;
            // Copies AllowDBNull, AutoIncrement, MaxLength, ReadOnly and Unique from the schema
            // row for this field. A DBNull entry leaves that column default in place.
            DataRow schemaRow = schemaTable.Rows [fieldIndex];

            dataValue = schemaRow ["AllowDBNull"];
            if (!dataValue.Equals (DBNull.Value))
                dataCol.AllowDBNull = (bool) dataValue;

            Type dataType = dataCol.DataType;

            // AUTO-INCREMENT is only set for numeric column types.
            dataValue = schemaRow ["IsAutoIncrement"];
            if (!dataValue.Equals (DBNull.Value))
            {
                // AutoIncrement is set only for Int16, Int32, Int64 and Decimal columns. A flagged
                // column of any other type gets false.
                if ((bool) dataValue)
                {
                    if ((dataType.Equals (typeof (Int32))) ||
                        (dataType.Equals (typeof (Int64))) ||
                        (dataType.Equals (typeof (Int16))) ||
                        (dataType.Equals (typeof (Decimal))))
                        dataCol.AutoIncrement = true;
                    else
                        dataCol.AutoIncrement = false;
                }
                else
                    dataCol.AutoIncrement = false;
            }

            // We only set the max length for the column if it is set in the schema and if the SchemaTable reflects the
            // actual DataTable returned.
            if ((dataType.Equals (typeof (String)) && dataType.Equals ((Type) schemaRow ["DataType"])))
            {
                // BUG [9573/9950]: don't allow a value of -1, because it can be returned for DataReaders
                //                  for which the max length can't be determined
                dataValue = schemaRow["ColumnSize"];
                // MaxLength is only ever raised, never lowered.
                if (!dataValue.Equals(DBNull.Value))
                {
                    int newValue = (int) dataValue;
                    if (newValue > dataCol.MaxLength)
                        dataCol.MaxLength = newValue;
                }
            }

            dataValue = schemaRow ["IsReadOnly"];
            if (!dataValue.Equals (DBNull.Value))
                dataCol.ReadOnly = (bool) dataValue;

            // Column should only be marked as unique if it can be determined to be unique from
            // a single base table; otherwise, it should not be marked as unique.
            if (!hasMultipleBaseTables)
            {
                // A single base table is required before Unique is set, as explained above.
                dataValue = schemaRow ["IsUnique"];
                if (!dataValue.Equals (DBNull.Value))
                    dataCol.Unique = (bool) dataValue;
            }
        }

        // finds the DataTableMapping that was used to generate a DataTable
        private DataTableMapping GetTableMapping(DataTable dataTable)
        {
            // Returns the first mapping whose DataSetTable equals the table name by case-sensitive
            // Equals, or null if none matches.
            foreach (DataTableMapping tm in TableMappings)
            {
                if (tm.DataSetTable.Equals(dataTable.TableName))
                    return tm;
            }

            return null;
        }

        // finds a dataTable by name in the given dataSet
        private DataTable GetDataTable(DataSet dataSet, string dataTableName)
        {
            foreach (DataTable dt in dataSet.Tables)
            {
                if (dt.TableName.Equals(dataTableName))
                    return dt;
            }

            return null;
        }

        #endregion

        #region Misc Support

        // Default Overload of OpenDataReader command method

        private ULDataReader OpenDataReader(bool schemaOnly, out bool closeConnection)
        {
            // The overload without a command reads from the SelectCommand property.
            return OpenDataReader(schemaOnly, out closeConnection, SelectCommand);
        }

        // Main OpenDataReader method
        private ULDataReader OpenDataReader(bool schemaOnly, out bool closeConnection, ULCommand selectCommand)
        {
            // open the connection, if it's closed
            if (selectCommand.Connection.State == ConnectionState.Closed)
            {
                // An already open connection is left open and reported as false, so the caller
                // only closes connections opened here.
                selectCommand.Connection.Open();
                closeConnection = true;
            }
            else
                closeConnection = false;

            // open the reader
            if (schemaOnly)
                return selectCommand.ExecuteReader(CommandBehavior.SchemaOnly);

            // With no behaviour argument the reader returns rows as well as schema.
            return selectCommand.ExecuteReader();
        }

		/// <summary>
		/// Retrieves params set by the user when executing SELECT using SelectCommand
		/// </summary>
        public ULParameter[] GetFillParameters()
        {
            // With no SelectCommand an empty array is returned rather than null. Otherwise the
            // array holds the command's parameters in order.
            if (SelectCommand == null)
                return new ULParameter[0];

            ULParameter[] parms = new ULParameter[SelectCommand.Parameters.Count];
            for(int i=0; i<parms.Length; i++)
                parms[i] = SelectCommand.Parameters[i];

            return parms;
        }

        #endregion

        private DataRow[] GetDataRows(DataTable dataTable)
        {
            DataRow[] dataRows = new DataRow [dataTable.Rows.Count];
            for (int i = 0; i < dataRows.Length; ++i)
                dataRows [i] = dataTable.Rows [i];

            return dataRows;
        }

        #region Update Code
		/// <summary>
		/// updates the current data row
		/// </summary>
        override protected int Update(DataRow[] dataRows, DataTableMapping tm)
        {
            // Each "missing" flag stays true until the first row of that kind. That row checks the
            // connection and builds column mappings, and later rows of the same kind reuse the
            // map.
            bool insertMissingCommand = true;
            bool updateMissingCommand = true;
            bool deleteMissingCommand = true;
            bool closeInsertConnection = false;
            bool closeDeleteConnection = false;
            bool closeUpdateConnection = false;
            bool closeCommandConnection = false;
            // Records whether the select connection was closed on entry, so it is closed again at
            // the end.
            bool closeSelectConnection = CloseCommandConnection(SelectCommand);
            int index = 0;
            int cumulativeRecordsAffected = 0;
            // Takes the table from the first row, so an empty dataRows throws
            // IndexOutOfRangeException here.
            DataTable dataTable = dataRows[0].Table;
            ULCommand command = null;
            // One map for all commands in this call, keyed by parameter SourceColumn and holding
            // the DataTable ordinal.
            Hashtable srcColMapToDataCol = new Hashtable(); // src col to data col map for each command
            StatementType stmtType = System.Data.StatementType.Select; 
            Exception error = null;
            string cmdName = null;

            foreach (DataRow row in dataRows)
            {
                // Detached and Unchanged rows are skipped without raising any event.
                if ((row.RowState == DataRowState.Detached) || 
                    (row.RowState == DataRowState.Unchanged))
                    continue;

                // Per-row state is reset. Only a command substituted by a handler sets
                // closeCommandConnection.
                error = null;
                closeCommandConnection = false;

                try
                {
                    if (row.RowState == DataRowState.Added)
                    {
                        command = InsertCommand;
                        cmdName = "InsertCommand";
                        stmtType = StatementType.Insert;
                        // Falls back to the builder's command when the property is null.
                        if (command == null && CommandBuilder != null)
                            command = CommandBuilder.GetInsertCommand();

                        if (insertMissingCommand)
                        {
                            // Records whether the insert connection was closed at first use, so it
                            // is closed after the loop.
                            closeInsertConnection = CloseCommandConnection(InsertCommand);
                            // When a RowUpdating handler exists and no command is set, validation
                            // waits so the handler can supply one.
                            if (command != null || RowUpdating == null)
                            {
                                CheckCommand(command, cmdName, stmtType);
                                MapSrcColToDataColumn(command, dataTable, tm, srcColMapToDataCol);
                            }

                            insertMissingCommand = false;
                        }
                    }
                    else if (row.RowState == DataRowState.Deleted)
                    {
                        command = DeleteCommand;
                        cmdName = "DeleteCommand";
                        stmtType = StatementType.Delete;
                        if (command == null && CommandBuilder != null)
                            command = CommandBuilder.GetDeleteCommand();

                        if (deleteMissingCommand)
                        {
                            closeDeleteConnection = CloseCommandConnection(DeleteCommand);
                            if (command != null || RowUpdating == null)
                            {
                                CheckCommand(command, cmdName, stmtType);
                                MapSrcColToDataColumn(command, dataTable, tm, srcColMapToDataCol);
                            }

                            deleteMissingCommand = false;
                        }
                    }
                    else if (row.RowState == DataRowState.Modified)
                    {
                        command = UpdateCommand;
                        cmdName = "UpdateCommand";
                        stmtType = StatementType.Update;
                        if (command == null && CommandBuilder != null)
                            command = CommandBuilder.GetUpdateCommand();

                        if (updateMissingCommand)
                        {
                            closeUpdateConnection = CloseCommandConnection(UpdateCommand);
                            if (command != null || RowUpdating == null)
                            {
                                CheckCommand(command, cmdName, stmtType);
                                MapSrcColToDataColumn(command, dataTable, tm, srcColMapToDataCol);
                            }

                            updateMissingCommand = false;
                        }
                    }
                }
                catch (Exception e)
                {
                    // Errors are held rather than thrown so the RowUpdating handler or
                    // ContinueUpdateOnError can decide what happens.
                    error = e;
                }

                if ((error == null) && (command != null))
                {
                    // Row values are copied only when the command is valid so far.
                    try
                    {
                        // map the data from the row into the input parameters of the command
                        CopyDataRowToInputParameters(command, 
                            stmtType, row, srcColMapToDataCol);
                    }
                    catch (Exception e)
                    {
                        error = e;
                    }
                }

                // With no handler, an error either records RowError and moves to the next row, or
                // stops the loop so the error is thrown at the end.
                if (RowUpdating == null) // no RowUpdating event
                {
                    if (error != null)
                    {
                        // error: ContinueUpdateOnError determines if we continue
                        if (this.ContinueUpdateOnError == true)
                        {
                            row.RowError = error.Message;
                            continue;
                        }
                        else
                            break;
                    }
                }
                else // RowUpdating event triggered
                {
                    // The handler sees Status Continue, or ErrorsOccurred with Errors holding the
                    // pending exception.
                    ULRowUpdatingEventArgs rowUpdatingEvent = 
                        new ULRowUpdatingEventArgs(row, command, stmtType, tm);
                    rowUpdatingEvent.Status = (error == null ? 
                        UpdateStatus.Continue : UpdateStatus.ErrorsOccurred);
                    rowUpdatingEvent.Errors = error;
                    RowUpdating(this, rowUpdatingEvent);

                    // SkipCurrentRow leaves the row unchanged and sets no RowError.
                    if (rowUpdatingEvent.Status == UpdateStatus.SkipCurrentRow)
                        continue;
                    else if (rowUpdatingEvent.Status == UpdateStatus.SkipAllRemainingRows)
                    {
                        error = null; // reset 'cause no error; 'cause Adapter won't throw
                        break;
                    }
                    else if (rowUpdatingEvent.Status == UpdateStatus.ErrorsOccurred)
                    {
                        // ErrorsOccurred means continue update, but an Exception should
                        // be added, so we have real errors plus what the user added;
                        // if they added no error then we create one for RowError, but
                        // it's not added to the RowUpdatingEvent itself
                        if (rowUpdatingEvent.Errors != null)
                            error = rowUpdatingEvent.Errors;
                        else
                            error = new DataException(
                                ULRes.GetString(ULResID.IDS_AMP_ERRORS_OCCURRED, "RowUpdatingEvent"));

                        row.RowError = error.Message;
                        if (this.ContinueUpdateOnError == true)
                            continue;
                        else 
                            break;
                    }
                    else if (rowUpdatingEvent.Status == UpdateStatus.Continue)
                    {
                        try
                        {
                            // The handler kept the command. A null command makes CheckCommand
                            // throw. If an earlier error occurred and the handler still chose
                            // Continue, the mapping and copy are run again.
                            if (rowUpdatingEvent.Command == command)
                            {
                                if (command == null)
                                    CheckCommand(command, cmdName, stmtType);
                                else if (error != null)
                                {
                                    // the handler chose to continue: map the row again
                                    error = null;
                                    MapSrcColToDataColumn(command, dataTable, tm, srcColMapToDataCol);
                                    CopyDataRowToInputParameters(command, stmtType, row, srcColMapToDataCol);
                                }
                            }
                            else
                            {
                                error = null;
                                // The handler substituted a command. It is validated, mapped and
                                // loaded here, and its connection is closed after execution if it
                                // was closed now.
                                command = rowUpdatingEvent.Command;
                                closeCommandConnection = CloseCommandConnection(command);
                                CheckCommand(command, cmdName, stmtType);
                                MapSrcColToDataColumn(command, dataTable, tm, srcColMapToDataCol);
                                CopyDataRowToInputParameters(command, stmtType, row, srcColMapToDataCol);
                            }
                        }
                        catch (Exception e)
                        {
                            error = e;
                        }

                        // Errors from the handler path follow ContinueUpdateOnError like any other
                        // row error.
                        if (error != null && this.ContinueUpdateOnError == true)
                        {
                            row.RowError = error.Message;
                            continue;
                        }
                        else if (error != null)
                            break;
                    }
                }

                // execute the command
                try
                {
                    // open the connection, if it's closed
                    if (command.Connection.State == ConnectionState.Closed)
                        command.Connection.Open();

                    // Opens a closed connection first. UpdatedRowSource then decides what flows
                    // back: None only counts rows, OutputParameters copies non-input parameters
                    // into the row, FirstReturnedRecord copies the first reader row by column
                    // name, and Both does both.
                    if (command.UpdatedRowSource == UpdateRowSource.None)
                        index = command.ExecuteNonQuery();
                    else if (command.UpdatedRowSource == UpdateRowSource.OutputParameters)
                    {
                        index = command.ExecuteNonQuery();
                        CopyOutputParmsToDataRow(command, row, srcColMapToDataCol);
                    }
                    else if (command.UpdatedRowSource == UpdateRowSource.FirstReturnedRecord)
                    {
                        // no output parameters, result affected through data reader
                        ULDataReader dataReader = command.ExecuteReader();
                        // The affected count is taken right after ExecuteReader, before the
                        // returned record is read.
                        index = command.RecordsAffected;
                        if (dataReader != null)
                        {
                            CopyFirstRecordToDataRow(dataReader, row, tm, srcColMapToDataCol);
                            dataReader.Close();
                        }
                    }
                    else if (command.UpdatedRowSource == UpdateRowSource.Both)
                    {
                        // both output parameters and result through data reader
                        ULDataReader dataReader = command.ExecuteReader();
                        index = command.RecordsAffected;
                        CopyOutputParmsToDataRow(command, row, srcColMapToDataCol);
                        if (dataReader != null)
                        {
                            CopyFirstRecordToDataRow(dataReader, row, tm, srcColMapToDataCol);
                            dataReader.Close();
                        }
                    }

                    // A command that affects 0 rows raises DBConcurrencyException naming the
                    // command and carrying the row. It is handled like any other row error.
                    if (index == 0)
                    {
                        string msg = null;
                        if (stmtType == StatementType.Delete)
                            msg = "DeleteCommand";
                        else if (stmtType == StatementType.Insert)
                            msg = "InsertCommand";
                        else if (stmtType == StatementType.Update)
                            msg = "UpdateCommand";

                        DBConcurrencyException dbce = new DBConcurrencyException(
                            ULRes.GetString(ULResID.IDS_AMP_DB_CONCURRENCY_EX, msg));
                        dbce.Row = row;
                        throw dbce;
                    }
                }
                catch (Exception e)
                {
                    error = e;
                }

                // Closes only the connection of a handler-substituted command that was closed
                // before it ran.
                if (closeCommandConnection)
                    command.Connection.Close();

                // On success the count is added and AcceptChanges marks the row Unchanged. Three
                // modified rows affecting one record each give a return of 3.
                if (error == null)
                {
                    cumulativeRecordsAffected += index;
                    row.AcceptChanges();
                }
                else
                {
                    // if error occurred during Update() execution, 
                    // add it to the RowError of the dataRow regardless of 
                    // whether it is a DBConcurrencyException or not.
                    row.RowError = error.Message;
                }

                if (RowUpdated == null) // No RowUpdated event
                {
                    // no error: proceed to the next data row
                    if (error == null)
                        continue;
                    // error and ContinueUpdateOnError determines if we continue
                    else if (this.ContinueUpdateOnError == true)
                        continue;
                    else 
                        break;
                }
                else // RowUpdated event triggered
                {
                    // The event's count is set directly, since the base event arguments take no
                    // count.
                    ULRowUpdatedEventArgs rowUpdatedEvent = new ULRowUpdatedEventArgs(row, command, stmtType, tm);
                    rowUpdatedEvent.Status = (error == null ? UpdateStatus.Continue : UpdateStatus.ErrorsOccurred);
                    rowUpdatedEvent.Errors = error; // may be null
                    rowUpdatedEvent._recordsAffected = index;
                    RowUpdated(this, rowUpdatedEvent);

                    // Continue and SkipCurrentRow both move to the next row. Any RowError set
                    // above stays on the row.
                    if ((rowUpdatedEvent.Status == UpdateStatus.Continue) ||
                        (rowUpdatedEvent.Status == UpdateStatus.SkipCurrentRow))
                    {
                        // continue to the next row
                        continue;
                    }
                    else if (rowUpdatedEvent.Status == UpdateStatus.SkipAllRemainingRows)
                    {
                        // Cleared so the remaining rows are skipped without an exception.
                        error = null; // reset 'cause we don't want Adapter to throw an Exception.
                        break;
                    }
                    // ErrorsOccurred handled below
                    else if (rowUpdatedEvent.Status == UpdateStatus.ErrorsOccurred)
                    {
                        // ErrorsOccurred means continue update, but an Exception should
                        // be created form the Errors property if it was null
                        if (rowUpdatedEvent.Errors != null)
                            error = rowUpdatedEvent.Errors;
                        else
                        {
                            // With ErrorsOccurred and no Errors given, a generic DataException
                            // supplies the RowError message.
                            error = new DataException();
                            row.RowError = error.Message;
                        }

                        // With ContinueUpdateOnError true the loop carries on after a
                        // handler-reported error.
                        if (this.ContinueUpdateOnError == false)
                            break;
                    }
                }
            }

            // close open connections
            if (closeInsertConnection)
                InsertCommand.Connection.Close();

            // Each command's connection is closed only if it was closed when that command was
            // first used in this call.
            if (closeUpdateConnection)
                UpdateCommand.Connection.Close();

            if (closeDeleteConnection)
                DeleteCommand.Connection.Close();
        
            if (closeSelectConnection)
                SelectCommand.Connection.Close();

            // Throws only when ContinueUpdateOnError is false. Otherwise failures stay in each
            // row's RowError, and the return value counts successful rows only.
            if (error != null && this.ContinueUpdateOnError == false)
                throw error;
            
            return cumulativeRecordsAffected;
        }

		#region Update Support
        // discover if the command is not open and it should be
        private bool CloseCommandConnection(ULCommand cmd)
        {
            // True only when the command and its connection exist and the connection is Closed. A
            // null command or connection gives false.
            if (cmd != null && cmd.Connection != null &&
                cmd.Connection.State == System.Data.ConnectionState.Closed)
                return true;
            return false;
        }

        private void CopyDataRowToInputParameters(ULCommand cmd, 
            StatementType stmtType, DataRow row, Hashtable srcColMapToDataCol)
        {
            // Input and InputOutput parameters take their row value through the column map.
            foreach (ULParameter parm in cmd.Parameters)
            {
                // BUG [16023]: also include InputOutput 
                if (parm.Direction == ParameterDirection.Input || 
                    parm.Direction == ParameterDirection.InputOutput)
                {
                    // Deleted rows have no Current version, so deletes always read the Original
                    // values. Other statements use each parameter's SourceVersion.
                    if (stmtType == StatementType.Delete)
                        parm.Value = row[(int)srcColMapToDataCol[parm.SourceColumn],
                            DataRowVersion.Original];
                    else
                        parm.Value = row[(int)srcColMapToDataCol[parm.SourceColumn],
                            parm.SourceVersion];
                }
            }
        }

        private void CopyOutputParmsToDataRow(ULCommand cmd, 
            DataRow row, Hashtable srcColMapToDataCol)
        {
            foreach (ULParameter parm in cmd.Parameters)
            {
                // Output, InputOutput and ReturnValue parameters are written back into the mapped
                // row columns.
                if (parm.Direction != ParameterDirection.Input)
                    row[(int)srcColMapToDataCol[parm.SourceColumn]] = parm.Value;
            }
        }

        private void CopyFirstRecordToDataRow(ULDataReader dataReader,
            DataRow row, DataTableMapping tm, Hashtable srcColMapToDataCol)
        {
            // Only the first returned record is used. Each column is mapped by reader name, which
            // may add entries to the shared map, and an unmatched name throws.
            if (dataReader.Read())
            {
                int index;
                for (int i = 0; i < dataReader.FieldCount; ++i)
                {
                    index = MapSrcColToDataColumn(dataReader.GetName(i), 
                        row.Table, tm, srcColMapToDataCol);
                    row[index] = dataReader.GetValue(i);
                }
            }
        }

        // map parameter sourceColumns to datatable columns
        private void MapSrcColToDataColumn(ULCommand cmd, DataTable dataTable, 
            DataTableMapping tm, Hashtable srcColMapToDataCol)
        {
            // Every parameter's SourceColumn is mapped up front, so a missing column fails before
            // any value is copied.
            foreach (ULParameter parm in cmd.Parameters)
                MapSrcColToDataColumn(parm.SourceColumn, 
                    dataTable, tm, srcColMapToDataCol);
        }

        // Map a single source column to a DataTable column.  Understands both
        // MissingMappingActions and DataTableMappings if they are provided.
        private int MapSrcColToDataColumn(
            string srcCol, 
            DataTable dataTable, 
            DataTableMapping tm, 
            Hashtable srcColMapToDataCol)
        {
            // A cached name returns at once. Otherwise a column mapping wins, then Passthrough
            // uses the name itself, and any other MissingMappingAction throws. E.g. mapping
            // "emp_id" to "Id" yields the ordinal of Id, cached under "emp_id".
            int dataColumnIndex = -1;

            if (srcColMapToDataCol.Contains(srcCol))
                dataColumnIndex = (int)srcColMapToDataCol[srcCol];
            else
            {
                string dataSetCol;
                if (tm != null && tm.ColumnMappings.Contains(srcCol) == true)
                    dataSetCol = tm.ColumnMappings[srcCol].DataSetColumn;
                else if (MissingMappingAction == MissingMappingAction.Passthrough)
                    dataSetCol = srcCol;
                else
                    throw new InvalidOperationException(
                        ULRes.GetString(ULResID.IDS_AMP_MISSING_COLUMNMAPPING_SOURCE, srcCol));
                        
                if (dataTable.Columns.Contains (dataSetCol))
                {
                    dataColumnIndex = dataTable.Columns [dataSetCol].Ordinal;
                    // The cache makes later rows and commands reuse the lookup for this source
                    // column.
                    srcColMapToDataCol [srcCol] = dataColumnIndex;
                }
                else
                    throw new InvalidOperationException(
                        ULRes.GetString(
                        ULResID.IDS_AMP_MISSING_DATACOLUMN, 
                        dataSetCol, 
                        dataTable.TableName,
                        srcCol));
            }

            return dataColumnIndex;
        }
		#endregion
		#endregion
    }
}
