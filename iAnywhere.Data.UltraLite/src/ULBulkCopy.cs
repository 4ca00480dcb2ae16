using System;
using System.Collections;
using System.Data;
using System.Text;

namespace iAnywhere.Data.UltraLite {
	/// <summary>
	/// Copies DataRow sets into DestinationTableName through one prepared INSERT with positional
	/// parameters. An instance built from a connection string owns that connection. It opens the
	/// connection for each write and closes it afterwards and on Dispose.
	/// </summary>
	public sealed class ULBulkCopy : IDisposable
	{
		/// <summary>
		/// This is compared against the elapsed TotalSeconds of a run, so the unit is seconds.
		/// </summary>
		const int c_TimeoutDefaultValue = 600; //10 mins

		ULBulkCopyColumnMappingCollection _mappings;

		/// <summary>
		/// Gets the collection of ULBulkCopyColumnMapping items.
		/// The mapping between the data source and the destination table.
		/// </summary>
		public ULBulkCopyColumnMappingCollection ColumnMappings { get { return _mappings; } }

		ULConnection _conn;

		ULTransaction _externalTransaction;

		ULBulkCopyOptions _options;

		int _batchSize;
		int _bulkCopyTimeout = c_TimeoutDefaultValue;

		string _destinationTableName;

		int _notifyAfter;

		/// <summary>
		/// This is true only when this instance created _conn from a connection string. Only then
		/// does it open and close the connection.
		/// </summary>
		bool _ownConnection;

		bool _closed;

		/// <summary>
		/// This is set while a ULRowsCopied handler runs, so that a Close call from inside the
		/// callback throws instead of closing mid-copy.
		/// </summary>
		bool _cantClose;

		/// <summary>
		/// Occurs every time that the number of rows specified by the ULBulkCopy.NotifyAfter
		/// property have been processed.
		/// </summary>
		public event ULRowsCopiedEventHandler ULRowsCopied;

		/// <summary>
		/// Initializes a new instance of the ULBulkCopy class
		/// using the specified open instance of ULConnection.
		/// </summary>
		public ULBulkCopy(ULConnection connection)
			: this(connection, ULBulkCopyOptions.Default, null)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ULBulkCopy class
		/// using the specified connection string.
		/// </summary>
		public ULBulkCopy(string connectionString) : this(connectionString, ULBulkCopyOptions.Default)
		{
		}

		/// <summary>
		/// Initializes a new instance of the ULBulkCopy class
		/// using the specified connection string and options.
		/// </summary>
		public ULBulkCopy(string connectionString, ULBulkCopyOptions copyOptions)
		{
			if (connectionString == null)
				throw new ArgumentNullException("connectionString");

			_conn = new ULConnection(connectionString);
			_ownConnection = true;
			_mappings = new ULBulkCopyColumnMappingCollection();
			_externalTransaction = null;
			_options = copyOptions;
		}

		/// <summary>
		/// Initializes a new instance of the ULBulkCopy class using
		/// the specified open instance of ULConnection, and where
		/// each bulk copy operation will executed in the context of the specified transaction.
		/// </summary>
		public ULBulkCopy(ULConnection connection, ULBulkCopyOptions copyOptions, ULTransaction externalTransaction)
		{
			if (connection == null)
				throw new ArgumentNullException("connection");

			// The internal transaction option commits and begins its own transactions on the
			// connection, so it cannot be combined with a caller's transaction.
			if ((copyOptions & ULBulkCopyOptions.UseInternalTransaction) != 0 && externalTransaction != null)
				throw new System.ArgumentException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_INTERNAL_TRANSACTION), "externalTransaction");

			_mappings = new ULBulkCopyColumnMappingCollection();
			_conn = connection;
			_externalTransaction = externalTransaction;
			_options = copyOptions;
		}

		/// <summary>
		/// Finalizes the object.
		/// </summary>
		~ULBulkCopy()
		{
			Dispose(false);
		}

		/// <summary>
		/// Closes the ULBulkCopy instance.
		/// </summary>
		public void Dispose()
		{
			Dispose(true);
			GC.SuppressFinalize(this);
		}

		/// <summary>
		/// Only an owned connection is closed, and only on explicit dispose. The finalizer path
		/// just marks the instance closed and leaves _conn alone.
		/// </summary>
		void Dispose(bool disposing)
		{
			if (!_closed)
			{
				if (disposing && _ownConnection)
				{
					if (_conn.State == ConnectionState.Open)
						_conn.Close();
				}
				_closed = true;
			}
		}

		/// <summary>
		/// Zero means no intermediate commits, so the commit check then passes only on the last
		/// source row. For example, with 250 rows and a size of 100, commits happen after rows 100,
		/// 200 and 250.
		/// </summary>
		public int BatchSize
		{
			get
			{
				return _batchSize;
			}

			set
			{
				if (value < 0)
                    throw new System.ArgumentOutOfRangeException("BatchSize", ULRes.GetString(ULResID.IDS_AMP_NEGATIVE_VAL, "BatchSize"));

				_batchSize = value;
			}
		}

		public int BulkCopyTimeout
		{
			get
			{
				return _bulkCopyTimeout;
			}

			set
			{
				if (value < 0)
                    throw new ArgumentOutOfRangeException("BulkCopyTimeout", ULRes.GetString(ULResID.IDS_AMP_NEGATIVE_VAL, "BulkCopyTimeout"));

				_bulkCopyTimeout = value;
			}
		}

		/// <summary>
		/// The name of the destination table on the server.
		/// </summary>
		/// <value>String representing the destination table name. Value must not be an empty string.</value>
		public string DestinationTableName
		{
			get
			{
				return _destinationTableName;
			}

			set
			{
				if (value == null)
					throw new ArgumentNullException("DestinationTableName");
				if (value.Length == 0)
					throw new ArgumentOutOfRangeException("DestinationTableName");

				_destinationTableName = value;
			}
		}

		/// <summary>
		/// Zero disables ULRowsCopied. Otherwise the event fires at each multiple. For example,
		/// with 25 and 60 rows it fires after rows 25 and 50.
		/// </summary>
		public int NotifyAfter
		{
			get
			{
				return _notifyAfter;
			}

			set
			{
				if (value < 0)
                    throw new ArgumentOutOfRangeException("NotifyAfter", ULRes.GetString(ULResID.IDS_AMP_NEGATIVE_VAL, "NotifyAfter"));
				_notifyAfter = value;
			}
		}

		/// <summary>
		/// Closes the ULBulkCopy instance.
		/// </summary>
		public void Close()
		{
			if (_cantClose)
				throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_CLOSE_IN_CALLBACK));
			Dispose();
		}

		/// <summary>
		/// Copy all rows in the supplied System.Data.DataRow array to a destination table
		/// specified by the ULBulkCopy.DestinationTableName property
		/// of the ULBulkCopy object.
		/// </summary>
		public void WriteToServer(DataRow[] rows)
		{
			CheckSource(rows);
			// filterByRowState is false, so this state value is never compared.
			_WriteToServer(rows, false, (DataRowState)(-1));
		}

		/// <summary>
		/// Copies all rows in the supplied System.Data.DataTable to a destination table
		/// specified by the ULBulkCopy.DestinationTableName property
		/// of the ULBulkCopy object.
		/// </summary>
		public void WriteToServer(DataTable table)
		{
			CheckSource(table);
			DataRow[] rowsToCopy = FindRowsFromTable(table);
			_WriteToServer(rowsToCopy, false, (DataRowState)(-1));
		}

		/// <summary>
		/// Copy all rows in the supplied System.Data.IDataReader to a destination table
		/// specified by the ULBulkCopy.DestinationTableName property
		/// of the ULBulkCopy object.
		/// </summary>
		public void WriteToServer(IDataReader reader)
		{
			CheckSource(reader);
			DataRow[] rowsToCopy = FindRowsFromReader(reader);
			_WriteToServer(rowsToCopy, false, (DataRowState)(-1));
		}

		/// <summary>
		/// Copies only rows that match the supplied row state in the System.Data.DataTable
		/// to a destination table specified by the ULBulkCopy.DestinationTableName
		/// property of the ULBulkCopy object.
		/// </summary>
		public void WriteToServer(DataTable table, DataRowState rowState)
		{
			CheckSource(table);
			DataRow[] rowsToCopy = FindRowsFromTable(table);
			_WriteToServer(rowsToCopy, true, rowState);
		}

		void CheckSource(object source)
		{
			if (source == null)
				throw new ArgumentNullException("source");
		}

		unsafe void _WriteToServer(DataRow[] source, bool filterByRowState, DataRowState rowState)
		{
            if (_closed)
                throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_OPER_ON_CLOSED_BC));

            // An owned connection is opened on demand. A caller-supplied connection must already
            // be open.
            if (_ownConnection && _conn.State == ConnectionState.Closed)
                _conn.Open();
            else if (_conn.State == ConnectionState.Closed)
                throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_INVALID_OPER_ON_EXECUTE_CMD));

			if (_destinationTableName == null)
                throw new System.InvalidOperationException(ULRes.GetString(
                    ULResID.IDS_AMP_PROP_NOT_INITIALIZED2, 
                    "DestinationTableName",
                    "WriteToServer"));

			// An empty source returns before any schema query, prepare or transaction. source[0]
			// below relies on at least one row.
			if (source.Length == 0)
				return;

			ULTransaction trans = null;
			IntPtr cmd = IntPtr.Zero;

			try
			{
				// Mappings are locked so the parameter ordering built from them stays valid for
				// the whole copy. The finally block unlocks them.
				_mappings.AllowChanges = false;

				int numRemainingInBatch = _batchSize;

				// If the notification occurs at every 10 rows, we bulk copy the first 10 rows,
				// then fire off the event, then to the next 10 rows, then fire off the event, then
				// the rest
				int nextNotification = _notifyAfter;

				// Find out when were start it so that we can timeout when necessary
				DateTime start = DateTime.Now;

				ArrayList sourceColumnOrdering = new ArrayList();
				string insertStmt = BuildInsertStmt(source[0], sourceColumnOrdering);
				// A statement with 32767 or more parameters is rejected before it is prepared.
				if (sourceColumnOrdering.Count >= 32767)
					throw new ULException(ULSQLCode.SQLE_BAD_PARAM_INDEX, sourceColumnOrdering.Count.ToString());

				// We prepare the insert stmt. Send parameters are used to send the values rather
				// than binding since we want to chunk the blobs and bulk copy says nothing about
				// error checking column names compared to table column names.
				if (!_conn.Native.PrepStmtPrepare(_conn.GetNativeConn(), insertStmt, &cmd))
					_conn.RuntimeErrorCheck();

				if ((_options & ULBulkCopyOptions.UseInternalTransaction) != 0)
					trans = _conn.BeginTransaction();

				long insertedRowCount = 0;
				for (int i = 0; i < source.Length; ++i)
				{
					CheckBulkCopyRunTime(start);

					DataRow sourceRow = source[i];

					// Skipped rows never reach the counter increment. Batch and notification
					// counts therefore refer to inserted rows only.
					if (filterByRowState && rowState != sourceRow.RowState)
						continue;

					// Push the column values into the parameters.
					for (int j = 0; j < sourceColumnOrdering.Count; ++j)
						ULCommand.SendParameter(cmd, _conn, (ushort)j, FindColumnVal(sourceRow, sourceColumnOrdering[j]));

					// Execute the insert statement
					if (!_conn.Native.PrepStmtExecuteStatement(cmd))
						_conn.RuntimeErrorCheck();

					// Determine if we need to fire a notification event.
					FireNotifyAfterEvent(insertedRowCount, ref nextNotification);

					// Check for commit
					if (i == source.Length - 1 || (numRemainingInBatch != 0 && (insertedRowCount + 1) % numRemainingInBatch == 0))
					{
						numRemainingInBatch = _batchSize;

						if ((_options & ULBulkCopyOptions.UseInternalTransaction) != 0)
						{
							// Each commit immediately starts a new transaction, so the next batch
							// also runs inside one.
							trans.Commit();
							trans = i < source.Length - 1 ? _conn.BeginTransaction() : null;
						}
						else
						{
							// Without a transaction of the caller's, each batch commits as every
							// other write does.
							_conn.AutoCommit();
						}
					}

					insertedRowCount++;
				}

				// A last row left out by its state reaches no commit check above.
				if (trans != null)
					trans.Commit();
				else if ((_options & ULBulkCopyOptions.UseInternalTransaction) == 0)
					_conn.AutoCommit();
			}
			catch (Exception)
			{
				// Only the current uncommitted batch is rolled back. Earlier batches stay
				// committed.
				if (trans != null)
					trans.Rollback();
				throw;
			}
			finally
			{
				// The prepared statement is closed whether the copy succeeded or threw.
				if (cmd != IntPtr.Zero)
					_conn.Native.PrepStmtClose(cmd);

				// An owned connection is closed after every write, and the next write reopens it.
				if (_ownConnection)
					_conn.Close();

				_mappings.AllowChanges = true;
			}
		}

		//
		// Helper Methods
		//

		ULCommand CreateCommand(string stmt)
		{
			ULCommand cmd = new ULCommand(stmt, _conn);
			if (_externalTransaction != null)
				cmd.Transaction = _externalTransaction;

			return cmd;
		}

	    /// <summary>
	    /// The check runs once per source row, before that row is sent. A single slow insert is
	    /// therefore never interrupted, and the overrun is seen at the next row. A timeout of 0 is
	    /// no limit.
	    /// </summary>
	    void CheckBulkCopyRunTime(DateTime start)
		{
			DateTime now = DateTime.Now;
			TimeSpan span = now - start;

			if (_bulkCopyTimeout != 0 && span.TotalSeconds > _bulkCopyTimeout)
				throw new System.Exception(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_TIMEOUT));
		}

        /// <summary>
        /// rowCount is the zero-based count before this row, hence the +1. With notifyAfter 10,
        /// args carry 10, 20 and so on. An Abort thrown here reaches the catch in _WriteToServer,
        /// which rolls back an internal transaction.
        /// </summary>
        void FireNotifyAfterEvent(long rowCount, ref int notifyAfter)
        {
            if (notifyAfter != 0 && (rowCount + 1) % notifyAfter == 0)
            {
                if (ULRowsCopied != null)
                {
                    ULRowsCopiedEventArgs args = new ULRowsCopiedEventArgs(rowCount + 1);

                    _cantClose = true;
                    try
                    {
                        ULRowsCopied(this, args);
                    }
                    finally
                    {
                        _cantClose = false;
                    }

                    if (args.Abort)
                        throw new System.SystemException("ULBulkCopy operation aborted");
                }
                notifyAfter = _notifyAfter;
            }            
        }

		/// <summary>
		/// An int indicator is treated as an ordinal and anything else as a column name. This
		/// matches what BuildInsertStmt puts into sourceColumnOrdering.
		/// </summary>
		object FindColumnVal(DataRow row, object columnIndicator)
		{
			object val = null;

			if (columnIndicator is int)
				val = row[(int)columnIndicator];
			else
				val = row[(string)columnIndicator];
			return val;
		}

		/// <summary>
		/// Builds "INSERT INTO t ( a, b ) VALUES ( ?, ? )" and adds one source indicator per '?' in
		/// the same order. Without mappings, destination column i takes source column i. The schema
		/// query runs in the external transaction, if there is one.
		/// </summary>
		string BuildInsertStmt(DataRow sourceRow, ArrayList sourceColumnOrdering)
		{
			StringBuilder sb = new StringBuilder();

			sb.Append("INSERT INTO ");
			sb.Append(_destinationTableName);
			sb.Append(" ");

			StringBuilder selStmt = new StringBuilder();
			selStmt.Append("SELECT * FROM ");
			selStmt.Append(_destinationTableName);

			ULCommand destinationCmd = CreateCommand(selStmt.ToString());
			DataTable destinationTableSchema;
			using (ULDataReader reader = destinationCmd.ExecuteReader(CommandBehavior.SchemaOnly))
				destinationTableSchema = reader.GetSchemaTable();

			DataTable sourceTableSchema;
			using (DataTableReader reader = sourceRow.Table.CreateDataReader())
				sourceTableSchema = reader.GetSchemaTable();

		    if (_mappings == null || _mappings.Count == 0)
			{
				CheckThatSchemasMatch(sourceTableSchema, destinationTableSchema);

				sb.Append("( ");

				int amtPopulatedSchema = destinationTableSchema.Rows.Count;
				for (int i = 0; i < amtPopulatedSchema; i++)
				{
					DataRow curSchemaRow = destinationTableSchema.Rows[i];

					// Destination columns beyond the source's column count are left out of the
					// INSERT.
					if (i < sourceRow.ItemArray.Length)
					{
						// Omit identity columns for the ordinal positioning if desiring to keep identity
						if (!IsIdentityColumn(curSchemaRow["ColumnName"], destinationTableSchema) || (_options & ULBulkCopyOptions.KeepIdentity) != 0)
						{
							if (sourceColumnOrdering.Count > 0)
								sb.Append(", ");
							sb.Append(curSchemaRow["BaseColumnName"]);

							sourceColumnOrdering.Add(i);
						}
					}
				}

				// One '?' is written per ordering entry. Three entries give "( ?, ?, ? )".
				sb.Append(" ) VALUES ( ?");
				for (int j = 1; j < sourceColumnOrdering.Count; ++j)
					sb.Append(", ?");

				sb.Append(" )");
			}
			else
			{
				sb.Append("( ");

				// Each mapping must name an existing source column and an existing destination
				// column with an equal DataType before it is used.
				for (int i = 0; i < _mappings.Count; ++i)
				{
					CheckTypesMatch(_mappings[i], sourceTableSchema, destinationTableSchema);
				
					if (sourceColumnOrdering.Count > 0)
						sb.Append(", ");

					sb.Append(ColumnName(_mappings[i], destinationTableSchema));

					sourceColumnOrdering.Add(_mappings[i].Source);
				}

				sb.Append(" ) VALUES ( ?");
				for (int j = 1; j < sourceColumnOrdering.Count; ++j)
					sb.Append(", ?");

				sb.Append(" )");
			}
			
			return sb.ToString();
		}

		/// <summary>
		/// An int marker is matched against ColumnOrdinal and anything else against ColumnName.
		/// Equals on the boxed values means an int matches only an int ordinal. Returns null when
		/// nothing matches.
		/// </summary>
		DataRow FindSchemaRow(object columnMarker, DataTable schema)
		{
			string columnIndicator;
			if (columnMarker is int)
				columnIndicator = "ColumnOrdinal";
			else
				columnIndicator = "ColumnName";

			         
			foreach (DataRow row in schema.Rows)
			{
				if (row[columnIndicator].Equals(columnMarker))
					return row;
			}

			return null;
		}

		string AddDestTableName(string colName)
		{
			if (colName.IndexOf('.') == -1)
				return DestinationTableName + "." + colName;
			else
				return colName;
		}

		/// <summary>
		/// Throws InvalidOperation whenever the assumption between the source and dest table do not match.
		/// </summary>
		void CheckTypesMatch(ULBulkCopyColumnMapping mapping, DataTable sourceSchema, DataTable destinationSchema)
		{
			DataRow sourceSchemaRow = FindSchemaRow(mapping.Source, sourceSchema);
			if (sourceSchemaRow == null)
				throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_INVALID_SOURCE_COLUMN, mapping.Source.ToString()));
			
			DataRow destinationSchemaRow = FindSchemaRow(mapping.Destination, destinationSchema);
			if (destinationSchemaRow == null)
				throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_INVALID_COLUMN, mapping.Destination.ToString()));

			CheckTypesMatch(sourceSchemaRow, destinationSchemaRow);
		}

		void CheckTypesMatch(DataRow sourceRow, DataRow destinationRow)
		{
			object sourceType = sourceRow["DataType"];
			object destType = destinationRow["DataType"];

			if (!sourceType.Equals(destType))
				throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_COLUMN_TYPES_NOT_MATCH, sourceType.ToString(), destType.ToString()));
		}

		/// <summary>
		/// Columns are compared by position only. Extra destination columns are not type-checked.
		/// </summary>
		void CheckThatSchemasMatch(DataTable sourceSchema, DataTable destinationSchema)
		{
			// The destination must have at least as many columns as the source.
			if (sourceSchema.Rows.Count > destinationSchema.Rows.Count)
				throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_BULKCOPY_SCHEMA_NOT_MATCH));

			for (int i = 0; i < sourceSchema.Rows.Count; i++)
			{
				DataRow sourceRow = sourceSchema.Rows[i];
				DataRow destRow = destinationSchema.Rows[i];

				CheckTypesMatch(sourceRow, destRow);
			}
		}

		bool IsIdentityColumn(object destination, DataTable schemaTable)
		{
			foreach (DataRow row in schemaTable.Rows)
			{
				if ((destination is int && (int)row["ColumnName"] == (int)destination) ||
					(destination is string && (string)row["ColumnName"] == (string)destination))
				{
					return ((bool)row["IsIdentity"] || (bool)row["IsAutoIncrement"]);
				}
			}
			return false;
		}

		/// <summary>
		/// Returns null when no schema row has the ordinal.
		/// </summary>
		string ColumnName(int destinationOrdinal, DataTable schema)
		{
			foreach (DataRow row in schema.Rows)
			{
				int schemaOrdinal = (int)row["ColumnOrdinal"];
				if (schemaOrdinal == destinationOrdinal)
					return (string)row["ColumnName"];
			}

			return null;
		}

		/// <summary>
		/// Returns the mapped column indicator. If the mapping happens via string, it returns
		/// that string. If mapping via ordinals, the column name is determined via the ordinal.
		/// </summary>
		string ColumnName(ULBulkCopyColumnMapping mapping, DataTable schema)
		{
			// A destination name takes precedence over a destination ordinal.
			string colName;
			if (mapping.DestinationColumn != null)
				colName = mapping.DestinationColumn;
			else
				colName = ColumnName(mapping.DestinationOrdinal, schema);

			// Table names are not allowed
			int index = colName.IndexOf('.');
			// Only the text up to the first dot is removed. "t.col" becomes "col", and "a.b.c"
			// becomes "b.c".
			if (index != -1)
				colName = colName.Remove(0, index + 1);

			return colName;
		}

		/// <summary>
		/// Returns the rows in the DataTable. If a updated only table is preferred, then
		/// use ULBulkCopy.WriteToServer(DataRow[] rows)
		/// </summary>
		/// <param name="source">The source of the rows.</param>
		DataRow[] FindRowsFromTable(DataTable source)
		{
			// All rows are copied regardless of RowState. The overload that takes a state filters
			// them later.
			DataRow[] rowsToCopy = new DataRow[source.Rows.Count];

			source.Rows.CopyTo(rowsToCopy, 0);
			return rowsToCopy;
		}

		DataRow[] FindRowsFromReader(IDataReader source)
		{
			DataTable dt = new DataTable();
			// Load reads the reader to the end before any insert happens.
			dt.Load(source);

			return FindRowsFromTable(dt);
		}
	}
}
