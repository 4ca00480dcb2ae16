using System;
using System.Text;

namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Wraps a native schema handle that ULConnection opens and closes. Members that use the handle
    /// require the open state.
    /// </summary>
    sealed public class ULDatabaseSchema
    {
        private ULConnection _conn;  
        /// <summary>
        /// IntPtr.Zero whenever the schema is closed.
        /// </summary>
        private IntPtr _natSchema;   // opaque refernce to _ULDatabaseSchema
        private bool _isOpen;

        // Only gets called by ULConnection
        internal ULDatabaseSchema(ULConnection conn)
        {
            _conn = conn;
            _natSchema = IntPtr.Zero;
            _isOpen = false;
        }

        // Only gets called by ULConnection
        internal void Open(IntPtr natSchema)
        {
            _natSchema = natSchema;
            _isOpen = true;
        }

        /// <summary>
        /// Throws SQLE_ULTRALITE_OBJ_CLOSED when called before Open or after Close.
        /// </summary>
        private void VerifyOpen()
        {
            if (!_isOpen)
                throw new ULException(ULSQLCode.SQLE_ULTRALITE_OBJ_CLOSED, "ULDatabaseSchema");

        }


        // Only gets called by ULConnection
        internal void Close()
        {
            // Handle and flag are cleared after the native close, so VerifyOpen rejects later
            // calls.
            _conn.Native.DatabaseSchemaClose(_natSchema);
            _natSchema = IntPtr.Zero;
            _isOpen = false;
        }

        // Property will return true if the "CaseSensitive" database property is "ON"
        public Boolean IsCaseSensitive
        {
            // Reads through the connection, so it works without the schema being open. The match
            // is exact: "on" gives false.
            get { return _conn.GetDatabaseProperty("CaseSensitive").Equals("ON"); }
        }

        /**
		* Returns the open status of the schema.  
		*/
        public Boolean IsOpen
        {
            get { return _isOpen; }
        }

        /**
		* Determines the number of publications in a database.
		* 
		*/
        public unsafe int PublicationCount
        {
            get
            {
                VerifyOpen();
                // If RuntimeErrorCheck returns without throwing, the count stays 0.
                int value = 0;

                if (_conn.Native.DatabaseSchemaGetPublicationCount(_natSchema, &value) != true)
                {
                    _conn.RuntimeErrorCheck();
                }

                return value;
            }
        }

        /**
		* Determines the number of tables in a database.
		*/
        public unsafe int TableCount
        {
            get
            {
                VerifyOpen();
                int value = 0;

                if (_conn.Native.DatabaseSchemaGetTableCount(_natSchema, &value) != true)
                {
                    _conn.RuntimeErrorCheck();
                }

                return value;
            }
        }

        /**
		* Returns the value of a database property.
		* 
		* @param name The property to be retrieved.
		*/
        public String GetDatabaseProperty(String name)
        {
            // Delegates to the connection with no open check.
            return _conn.GetDatabaseProperty(name);
        }

        /**
		* Returns the name of a publication.
		* 
		* @param pubID The index of the publication whose name is returned.
	
		*/
        public String GetPublicationName(int pubID)
        {
            VerifyOpen();

            // The capacity is passed as the buffer size, so the native call writes no more than
            // that.
            StringBuilder sb = new StringBuilder(129);
            if (_conn.Native.DatabaseSchemaGetPublicationName(_natSchema, pubID, sb, sb.Capacity) != true)
                _conn.RuntimeErrorCheck();
            String name = sb.ToString();
            // An empty name is treated as a missing publication, with the index as context.
            if (name.Equals(""))
                throw new ULException(ULSQLCode.SQLE_PUBLICATION_NOT_FOUND, pubID.ToString());
            return name;
        }

        /**
		* Returns the name of a table. The total number of tables
		* can be obtained by using the <code>TableCount</code> property.
		* 
		* @param tableID The index of the table whose name is returned.
	
		*/
        public String GetTableName(int tableID)
        {
            VerifyOpen();

            StringBuilder sb = new StringBuilder(129);
            if (_conn.Native.DatabaseSchemaGetTableName(_natSchema, tableID, sb, sb.Capacity) != true)
                _conn.RuntimeErrorCheck();
            String name = sb.ToString();
            // An empty name is treated as a missing table, with the index as context.
            if (name.Equals(""))
                throw new ULException(ULSQLCode.SQLE_TABLE_NOT_FOUND, tableID.ToString());
            return name;
        }

        /**
		* Sets a public option to a specified value.
		* 
		* @param name The name of the option.
		* @param value The value to be assigned to the option.
		*/
        public void SetDatabaseOption(String name, String value)
        {
            // Delegates to the connection with no open check.
            _conn.SetDatabaseOption(name, value);
        }

        /**
		* Returns a ULTableSchema object corresponding to a given table
		* 
		* @param tableName The name of the table whose schema will be returned.
      
		*/
        internal unsafe ULTableSchema GetTableSchema(String tableName)
        {
            VerifyOpen();
            IntPtr tableSchema = IntPtr.Zero;
            if (_conn.Native.DatabaseSchemaGetTableSchema(_natSchema, tableName, &tableSchema) == true)
                return new ULTableSchema(_conn, tableSchema, tableName);
            _conn.RuntimeErrorCheck();
            // Reached only when the native call fails and RuntimeErrorCheck does not throw.
            return null;
        }
    }
}
