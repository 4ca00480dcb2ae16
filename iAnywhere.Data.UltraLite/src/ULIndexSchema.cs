using System;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// ULIndexSchema gets information about the structure of indexes
    /// </summary>
    /// <remarks>
    /// The index schema can be created by any of the following methods:
    /// Schema.GetIndexSchema()
    /// ULConnection.ExecuteSchemaQuery() with parameter ULSchemaType.Index
    /// </remarks>
    /// <example>
    /// The following example gets the index schema.  To run the example, add a reference to iAnywhere.Data.UltraLite.dll, foo.udb is in ServerDir and has SchemaExample in the dbname parms field as well as a table name T.
    /// <code>
    /// using System;
    /// using System.Data;
    /// using System.Collections;
    /// using iAnywhere.Data.UltraLite;
    /// 
    /// class Test
    /// {
    ///    unsafe public static void Main()
    ///    {
    ///        ULDatabaseManager dbmgr = new ULDatabaseManager();
    ///        ULConnectionParms connectParms = new ULConnectionParms();
    ///        connectParms.DatabaseName = "foo.udb";
    ///        connectParms.Password = "sql";
    ///        connectParms.UserID = "dba";
    ///        ULConnection conn = null;
    ///        ULCreateParms createParms = null;
    ///        connectParms.AutoStop = true;
    /// 
    ///        try {
    ///            conn = new ULConnection(connectParms.ToString());
    ///            conn.Open();
    ///            Schema schema = conn.GetSchema(SchemaType.Index, new string[] { null, null, null, "A" });
    ///            foreach (DataRow row in schema.Rows)
    ///            {
    ///                ULIndexSchema indexSchema = conn.GetIndexSchema(true, row["table_name"].ToString(), row["index_name"].ToString());
    ///                schema.PrintSchema();
    ///            }
    ///            conn.Close();
    ///        }           
    ///        catch(ULException ex) {
    ///            UltraLiteNet.Sample.SampleException(ex);
    ///        }
    ///        finally {
    ///            if (conn != null)
    ///            {
    ///                conn.Close();
    ///            }
    ///        }
    ///    }
    ///}
    /// /* 
    ///** In this example, T is a table with following schema:
    ///** CREATE TABLE T(A char(10),
    ///** 	B varchar(10),
    ///** 	P int not null,
    ///** 	unique (A, B),
    ///** 	primary key (P));
    ///** The output of this program should be the following:
    ///**   IsForeignKey: 0
    ///**   IsForeignKeyCheckOnCommit: 0
    ///**   IsForeignKeyNullable:: 0
    ///**   Name: Primary key
    ///**   ReferencedIndexName:
    ///**   ReferencedTableName:
    ///**   table_name:T
    ///**   PrimaryKey:True
    ///**   UniqueKey:True
    /// */
    /// </code>
    /// </example>
    public sealed class ULIndexSchema
    {
        // The member "_conn" is the connection on which command will be executed
        private ULConnection _conn;
        
        // The member "_natSchema" is the handle to native index schema query.
        private IntPtr _natSchema;

        // The member "isOpen" indicates if this schema is hallocated.
        private bool _isOpen;

        /// <summary>
        /// Starts closed. Open must be called before any property works, and until then they throw
        /// SQLE_ULTRALITE_OBJ_CLOSED.
        /// </summary>
        internal ULIndexSchema()
        {
            _conn = null;
            _natSchema = IntPtr.Zero;
            _isOpen = false;
        }

        /// <summary>
        /// Connects this object to a native schema handle and registers it with the connection, so
        /// that closing the connection also closes it. A null connection is rejected. A zero handle
        /// is accepted, and Close and NotifyConnIsClosing then skip the native close.
        /// </summary>
        internal void Open(ULConnection conn, IntPtr natSchema)
        {
            if (conn == null)
            {
                throw new System.InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "Connection"));
            }
            _conn = conn;
            _natSchema = natSchema;
            _isOpen = true;
            _conn.AddChild(this);
        }

        /// <summary>
        /// Every member that reads native data calls this first, so a closed schema fails with an
        /// engine error, not with a call on a freed handle.
        /// </summary>
        private void VerifyOpen()
        {
            if (!_isOpen)
            {
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULIndexSchema");
            }
        }

        /// <summary>
        /// Called by the connection while it is closing. Unlike Close, it does not call
        /// RemoveChild, since the connection is already dealing with its children. It frees the
        /// native handle and marks this object closed.
        /// </summary>
        internal void NotifyConnIsClosing()
        {
            if (_natSchema != IntPtr.Zero)
            {
                _conn.Native.IndexSchemaClose(_natSchema);
            }
            _natSchema = IntPtr.Zero;
            _isOpen = false;
        }

        /// <summary>
        /// Close the schema for a particular row.
        /// </summary>
        public void Close()
        {
            if (_isOpen)
            {
                _conn.RemoveChild(this);
                if (_natSchema != IntPtr.Zero)
                {
                    _conn.Native.IndexSchemaClose(_natSchema);
                    _natSchema = IntPtr.Zero;
                }
                _isOpen = false;
            }
        }

        /// <summary>
        /// Gets the count of columns in a row. .  For example, if there are three tables:
        /// CREATE TABLE T1 (A CHAR (10), B VARCHAR (10), PRIMARY KEY (B));
        /// CREATE TABLE T2 (A CHAR (10), B VARCHAR (10), UNIQUE (A, B));
        /// CREATE TABLE T3 (A CHAR (10), B CHAR (10), FOREIGN KEY (A, B) REFERENCES T1 (B, A);
        /// If the rows in indexes SYS.SYSINDEX are:
        /// IndexId     TableId     Name
        /// 0           1           Primary key
        /// 1           2           Unique key
        /// 2           3           Foreign key
        /// If we retrieve the index schema on IndexId 0, the ColumnCount = 1, because there is only one column B in index 0.
        /// If we retrieve the index schema on IndexId 1, the ColumnCount = 2, because there is only two column A and B in index 1.
        /// If we retrieve the index schema on IndexId 2, the ColumnCount = 2, because there is only two column A and B in index 2.
        /// </summary>
        public unsafe short ColumnCount
        {
            get
            {
                VerifyOpen();
                // If the native call fails and RuntimeErrorCheck does not throw, 0 is returned.
                short ret = 0;
                if (!_conn.Native.IndexSchemaGetColumnCount(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret;
            }
        }

        /// <summary>
        /// Gets indicator of if this index is a foreign key
        /// </summary>
        public unsafe bool IsForeignKey
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsForeignKey(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                // Only a native value of exactly 1 counts as true, and so does every other boolean
                // member here.
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets indicator of if this foreign key is check on commit
        /// </summary>
        public unsafe bool IsForeignKeyCheckOnCommit
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsForeignKeyCheckOnCommit(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets indicator of if this foreign key is nullable
        /// </summary>
        public unsafe bool IsForeignKeyNullable
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsForeignKeyNullable(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets the value of IsOpen
        /// </summary>
        public bool IsOpen
        {
            get { return _isOpen; }
        }

        /// <summary>
        /// Gets indicator of if this index is a primary key
        /// </summary>
        public unsafe bool IsPrimaryKey
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsPrimaryKey(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets indicator of if this index is an unique index
        /// </summary>
        public unsafe bool IsUniqueIndex
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsUniqueIndex(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets indicator of if this index has an unique key
        /// </summary>
        public unsafe bool IsUniqueKey
        {
            get
            {
                VerifyOpen();
                byte ret = 0;
                if (!_conn.Native.IndexSchemaIsUniqueKey(_natSchema, &ret))
                {
                    _conn.RuntimeErrorCheck();
                }
                return ret == 1;
            }
        }

        /// <summary>
        /// Gets the name of the index
        /// </summary>
        public string Name
        {
            get
            {
                VerifyOpen();
                // The buffer capacity is 129 characters, passed as the native limit. For a name
                // longer than fits, the native call decides what happens.
                System.Text.StringBuilder buf = new System.Text.StringBuilder(129);
                if (!_conn.Native.IndexSchemaGetName(_natSchema, buf, buf.Capacity))
                {
                    _conn.RuntimeErrorCheck();
                }
                return buf.ToString();
            }
        }

        /// <summary>
        /// Gets the name of the referencing index
        /// </summary>
        /// <remarks>For example, there are two tables:
        /// CREATE TABLE T1 (A CHAR (10), B VARCHAR (10), UNIQUE (A, B));
        /// CREATE TABLE T2 (A CHAR (10), B CHAR (10), FOREIGN KEY (A, B) REFERENCES T1 (B, A);
        /// The foreign key A and B refers to unique key B and A, so the referencing index
        /// name is the name of unique index.
        /// </remarks>
        public string ReferencedIndexName
        {
            get
            {
                VerifyOpen();
                System.Text.StringBuilder buf = new System.Text.StringBuilder(129);
                if (!_conn.Native.IndexSchemaGetReferencedIndexName(_natSchema, buf, buf.Capacity))
                {
                    _conn.RuntimeErrorCheck();
                }
                return buf.ToString();
            }
        }

        /// <summary>
        /// Gets the name of the referencing table
        /// </summary>
        /// <remarks>For example, there are two tables:
        /// CREATE TABLE T1 (A CHAR (10), B VARCHAR (10), UNIQUE (A, B));
        /// CREATE TABLE T2 (A CHAR (10), B CHAR (10), FOREIGN KEY (A, B) REFERENCES T1 (B, A);
        /// The foreign key A and B refers to unique key B and A, so the referencing table
        /// name is the name of table T1.
        /// </remarks>
        public string ReferencedTableName
        {
            get
            {
                VerifyOpen();
                System.Text.StringBuilder buf = new System.Text.StringBuilder(129);
                if (!_conn.Native.IndexSchemaGetReferencedTableName(_natSchema, buf, buf.Capacity))
                {
                    _conn.RuntimeErrorCheck();
                }
                return buf.ToString();
            }
        }

        /// <summary>
        /// Gets the column name by the column ordinal index in the index
        /// </summary>
        /// <param name="colOrdinalInIndex">
        /// The ordinal index of the column in the table of current index row.
        /// </param>
        /// <remarks>
        /// For example, there are three tables:
        /// CREATE TABLE T1 (A CHAR (10), B VARCHAR (10), PRIMARY KEY (B));
        /// CREATE TABLE T2 (A CHAR (10), B VARCHAR (10), UNIQUE (A, B));
        /// CREATE TABLE T3 (A CHAR (10), B CHAR (10), FOREIGN KEY (A, B) REFERENCES T1 (B, A);
        /// If the rows in indexes SYS.SYSINDEX are:
        /// IndexId     TableId     Name
        /// 0           1           Primary key
        /// 1           2           Unique key
        /// 2           3           Foreign key
        /// If you retrieve the index schema on IndexId 0 and colOrderInIndex = 0, this
        /// method will return B (The ordinal index of B in index 0 is 0). If you retrieve
        /// the index schema on IndexId 1 and colOrderInIndex = 0, this method will return
        /// A (The ordinal index of A in index 1 is 0). If you retrieve the index schema on
        /// IndexId 1 and colOrderInIndex = 1, this method will return B (The ordinal index
        /// of B in index 1 is 1).
        ///  </remarks>
        public string GetColumnName(short colOrdinalInIndex)
        {
            // The ordinal is zero-based by position in the index, not in the table. Range checking
            // is left to the native call and is reported through RuntimeErrorCheck.
            VerifyOpen();
            System.Text.StringBuilder buf = new System.Text.StringBuilder(129);
            if (!_conn.Native.IndexSchemaGetColumnName(_natSchema, colOrdinalInIndex, buf, buf.Capacity))
            {
                _conn.RuntimeErrorCheck();
            }
            return buf.ToString();
        }

        /// <summary>
        /// Return if a column is descending
        /// </summary>
        /// <param name="name">The name of the column</param>
        public unsafe bool IsColumnDescending(string name)
        {
            VerifyOpen();
            byte ret = 0;
            // This null check runs only after VerifyOpen, so a closed schema reports that it is
            // closed even when name is also null.
            if (name == null)
            {
                throw new ULException(ULSQLCode.SQLE_ARGUMENT_CANNOT_BE_NULL, "name", "ULIndexSchema.IsColumnDescending");
            }
            if (!_conn.Native.IndexSchemaIsColumnDescending(_natSchema, name, &ret))
            {
                _conn.RuntimeErrorCheck();
            }
            return ret == 1;
        }
    }  // class ULIndexSchema
}  // namespace
