/*
 * Runs SQL Anywhere stored procedures over one connection, which can optionally be held open
 * inside a transaction. GetCommand opens the connection when needed and attaches the current
 * transaction and timeout to each command. After each call, CloseConnection closes the connection
 * only when no transaction is active, so every call between StartTransaction and CommitTransaction
 * or RollbackTransaction shares one open connection. CallStoredProcedure takes an integer return
 * code, either from a return-value parameter or from the last column of the first row, and throws
 * unless the code is 0 or exceptions are suppressed. Other methods read whole result sets into
 * arrays, and CheckSchemaVersion records the outcome of a schema check in a flag that the caller
 * holds.
 */
using System;
using System.Data;
using System.Configuration.Provider;
using System.Collections;
using System.Collections.Generic;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Web.Security
{
    /// <summary>
    /// Each instance owns one SAConnection and at most one open transaction at a time.
    /// </summary>
    internal class SAConnect
    {
        private const string VERSION = "1";

        private SAConnection connection;
        private SATransaction transaction;
        /// <summary>
        /// Copied onto every command that GetCommand creates.
        /// </summary>
        private int commandTimeout;

        internal int CommandTimeout
        {
            get { return commandTimeout; }
        }

        /// <summary>
        /// The connection is only created here; StartTransaction or the first GetCommand call opens
        /// it.
        /// </summary>
        internal SAConnect(string connectionString, int timeout)
        {
            this.connection = new SAConnection(connectionString);
            this.commandTimeout = timeout;
        }

        /// <summary>
        /// Opens the connection explicitly; while the transaction field is set, CloseConnection
        /// leaves it open, so the following procedure calls all run on this transaction.
        /// </summary>
        internal void StartTransaction()
        {
            if (this.transaction != null)
            {
                throw new ProviderException("A transaction is already in progress.");
            }
            this.connection.Open();
            this.transaction = this.connection.BeginTransaction();
        }

        internal void CommitTransaction()
        {
            if (this.transaction == null)
            {
                throw new ProviderException("Cannot commit transaction: no transaction in progress.");
            }
            this.transaction.Commit();
            // Clearing the field before closing means later calls again close the connection after
            // each call.
            this.transaction = null;
            this.connection.Close();
        }

        internal void RollbackTransaction()
        {
            if (this.transaction == null)
            {
                throw new ProviderException("Cannot rollback transaction: no transaction in progress.");
            }
            this.transaction.Rollback();
            this.transaction = null;
            this.connection.Close();
        }

        internal SAParameter NewParameter(string name, SADbType type)
        {
            return new SAParameter(name, type);
        }

        internal SAParameter NewParameter(string name, SADbType type, ParameterDirection direction)
        {
            SAParameter param = NewParameter(name, type);
            param.Direction = direction;

            return param;
        }

        /// <summary>
        /// A null value is sent as DBNull.Value so the database receives an SQL NULL.
        /// </summary>
        internal SAParameter NewParameter(string name, SADbType type, object value)
        {
            SAParameter param = NewParameter(name, type);

            if (value == null)
            {
                param.IsNullable = true;
                param.Value = DBNull.Value;
            }
            else
            {
                param.Value = value;
            }        
            return param;
        }

        internal SAParameter NewParameter(string name, SADbType type, object value, ParameterDirection direction)
        {
            SAParameter param = NewParameter(name, type, value);
            param.Direction = direction;

            return param;
        }

        /// <summary>
        /// Does not suppress exceptions, so any return code other than 0 throws a
        /// ProviderException.
        /// </summary>
        internal int CallStoredProcedure(string procedureName, params SAParameter[] parameters)
        {
            return CallStoredProcedure(procedureName, parameters, false);
        }

        internal int CallStoredProcedure(string procedureName, SAParameter[] parameters, bool suppressException)
        {
            return CallStoredProcedure(procedureName, parameters, suppressException, null, null);
        }
        
        internal int CallStoredProcedure(string procedureName, SAParameter[] parameters, bool suppressException, Hashtable outParameters)
        {
            return CallStoredProcedure(procedureName, parameters, suppressException, outParameters, null);
        }

        internal int CallStoredProcedure(string procedureName, SAParameter[] parameters, bool suppressException, ArrayList readerArray)
        {
            return CallStoredProcedure(procedureName, parameters, suppressException, null, readerArray);
        }

        /// <summary>
        /// Works in two modes. With no readerArray, the return code comes from a ReturnValue
        /// parameter. With a readerArray, the code is the last column of the first row, and the
        /// columns before it are copied into readerArray. When outParameters is given, it receives
        /// the values of all Output and InputOutput parameters, but only after the return-code
        /// check passes.
        /// </summary>
        private int CallStoredProcedure(string procedureName, SAParameter[] parameters, bool suppressException, Hashtable outParameters, ArrayList readerArray)
        {
            SADataReader reader = null;

            try
            {
                Hashtable outParams = null;

                SACommand cmd = GetCommand(procedureName, CommandType.StoredProcedure);

                if (outParameters == null)
                {
                    cmd.Parameters.AddRange(parameters);
                }
                else
                {
                    // Track out parameters in this SP call.
                    outParams = new Hashtable(2);

                    foreach (SAParameter param in parameters)
                    {
                        // Output and InputOutput parameters are remembered here by name so their
                        // values can be read after execution; input-only parameters are just
                        // added.
                        if (param.Direction == ParameterDirection.Output || param.Direction == ParameterDirection.InputOutput)
                        {
                            outParams.Add(param.ParameterName, param);
                        }
                        cmd.Parameters.Add(param);
                    }
                }

                SAParameter rv = null;
                if (readerArray == null)
                {
                    rv = NewParameter("@ReturnValue", SADbType.Integer, ParameterDirection.ReturnValue);
                    // Inserted at index 0 so that the return value comes ahead of the caller's
                    // parameters.
                    cmd.Parameters.Insert(0, rv);
                }

                // Only the first row matters in either mode, so the reader is limited to a single
                // row.
                reader = cmd.ExecuteReader(CommandBehavior.SingleRow);

                bool hasRows = reader != null && reader.Read();

                int returnValue = -1;
                try
                {
                    if (readerArray == null)
                    {
                        // The reader is closed before rv.Value is read, because in ADO.NET output
                        // and return values are only filled once the reader is closed.
                        reader.Close();
                        // If the value is DBNull, the int cast throws InvalidCastException, which
                        // becomes the "did not return a return code" error below.
                        returnValue = rv.Value != null ? (int)rv.Value : -1;
                    }
                    else
                    {
                        // For example, a row with three columns gives the return code from index
                        // 2; an empty result gives -1.
                        returnValue = hasRows ? reader.GetInt32(reader.FieldCount - 1) : -1;
                    }
                }
                catch (InvalidCastException)
                {
                    throw new ProviderException("Stored procedure '" + procedureName + "' did not return a return code.");
                }
                // The -1 from a missing row or missing value also counts as a failure here unless
                // suppressException is set.
                if (returnValue != 0 && !suppressException)
                {
                    throw new ProviderException("Stored procedure '" + procedureName + "' did not return 0. Value returned: " + returnValue);
                }

                // Copy the output parameters if specified
                if (outParameters != null)
                {
                    foreach (string pName in outParams.Keys)
                    {
                        // Hashtable.Add throws if the caller's table already holds a key with the
                        // same parameter name.
                        outParameters.Add(pName, ((SAParameter)outParams[pName]).Value);
                    }
                }

                // Copy the output set if specified
                if (readerArray != null)
                {
                    if (hasRows)
                    {
                        if (reader.FieldCount > 1)
                        {
                            // The array is one shorter than the row, so GetValues copies every
                            // column except the trailing return code; for example, three columns
                            // give two values. DBNull values are copied unchanged.
                            object[] values = new object[reader.FieldCount - 1];
                            reader.GetValues(values);
                            readerArray.AddRange(values);
                        }
                    }
                }

                return returnValue;
            }
            catch
            {
                throw;
            }
            finally
            {
                // The connection stays open if a transaction is active; otherwise it is closed
                // after every call, whether the call succeeded or threw.
                CloseConnection();

                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Returns every row as an object array in column order, with DBNull changed to null; no
        /// return code is checked, and an empty result set gives a zero-length array.
        /// </summary>
        internal object[][] CallResultsSetStoredProcedure(string procedureName, params SAParameter[] parameters)
        {
            SADataReader reader = null;
            try
            {
                SACommand cmd = GetCommand(procedureName, CommandType.StoredProcedure);
                cmd.Parameters.AddRange(parameters);

                // SequentialAccess requires columns to be read in increasing order; the inner loop
                // reads each column once, from index 0 upward.
                reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);

                LinkedList<object[]> results = new LinkedList<object[]>();

                // iterate over all returned rows
                while (reader.Read())
                {
                    object[] row = new object[reader.FieldCount];

                    // iterate over all columns in the current row
                    for (int i = 0; i < reader.FieldCount; ++i)
                    {
                        // This conversion will handle DBNull and return a null object.
                        row[i] = GetNullableObject(reader[i]);
                    }

                    results.AddLast(row);
                }

                // The linked list gathers rows of unknown count; it is then copied into an array
                // of exactly that size.
                object[][] r = new object[results.Count][];
                int j = 0;
                foreach (object[] o in results)
                {
                    r[j++] = o;
                }

                return r;
            }
            catch
            {
                throw;
            }
            finally
            {
                CloseConnection();

                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// Reads only column 0 of each row and casts it to DataType after changing DBNull to null;
        /// any other columns are ignored.
        /// </summary>
        internal DataType[] CallSingleColumnResultsStoredProcedure<DataType>(string procedureName, params SAParameter[] parameters)
        {
            SADataReader reader = null;
            try
            {
                SACommand cmd = GetCommand(procedureName, CommandType.StoredProcedure);
                cmd.Parameters.AddRange(parameters);

                reader = cmd.ExecuteReader(CommandBehavior.SequentialAccess);

                LinkedList<DataType> results = new LinkedList<DataType>();

                // iterate over all returned rows
                while (reader.Read())
                {
                    results.AddLast((DataType)GetNullableObject(reader[0]));
                }

                DataType[] r = new DataType[results.Count];
                int j = 0;
                foreach (DataType o in results)
                {
                    r[j++] = o;
                }

                return r;
            }
            catch
            {
                throw;
            }
            finally
            {
                CloseConnection();

                if (reader != null)
                {
                    reader.Close();
                }
            }
        }

        /// <summary>
        /// schemaVersionCheck is a flag held by the caller: 0 means not yet checked, 1 means
        /// passed, and -1 means failed. With 1 nothing happens, -1 throws at once, and 0 runs the
        /// check under a lock on the provider and then stores the result.
        /// </summary>
        internal static void CheckSchemaVersion(ProviderBase provider, SAConnect sa, ref int schemaVersionCheck, params string[] features)
        {
            if (sa == null)
            {
                throw new ArgumentNullException("sa");
            }
            // A null array throws, but an empty array skips the loop and sets the flag to 1.
            if (features == null)
            {
                throw new ArgumentNullException("You must specify at least one feature to check the version of.");
            }

            if (schemaVersionCheck == -1)
            {
                throw new ProviderException(string.Format("Provider '{0}' is not compatible with the current database schema. There is a version conflict or the required database components are not set up properly.", provider.ToString()));
            }
            else if (schemaVersionCheck == 0)
            {
                lock (provider)
                {
                    foreach (string feature in features)
                    {
                        // Exceptions are suppressed, so a nonzero code is not thrown inside the
                        // call; the procedure's return code is compared with 1 below.
                        int rowsAffected = sa.CallStoredProcedure("aspnet_CheckSchemaVersion",
                                                                    new SAParameter[] {	sa.NewParameter("@Feature", SADbType.VarChar, feature), sa.NewParameter("@CompatibleSchemaVersion", SADbType.VarChar, "1")},
                                                                    true);

                        if (rowsAffected != 1)
                        {
                            // 1: SchemaVersion matches, try next feature
                            // Otherwise:SchemaVersion doesn't match
                            schemaVersionCheck = -1;
                            // The flag is set to -1 before throwing, so every later call fails at
                            // once without querying the database.
                            throw new ProviderException(string.Format("Provider '{0}' is not compatible with the current database schema. There is a version conflict or the required database components are not set up properly.", provider.ToString()) + " Feature: " + feature);
                        }
                    }

                    // No feature mismatched.
                    schemaVersionCheck = 1;
                }
            }
        }

        /// <summary>
        /// Opens the connection only if it is closed; the transaction field is attached even when
        /// it is null, in which case the command runs without a transaction.
        /// </summary>
        private SACommand GetCommand(string cmdText, CommandType commandType)
        {
            if (this.connection.State == ConnectionState.Closed)
            {
                this.connection.Open();
            }

            SACommand cmd = new SACommand(cmdText, this.connection);
            cmd.CommandType = commandType;
            cmd.CommandTimeout = this.commandTimeout;
            cmd.Transaction = this.transaction;

            return cmd;
        }

        /// <summary>
        /// Skipping the close during a transaction keeps the connection that the transaction is
        /// bound to open.
        /// </summary>
        private void CloseConnection()
        {
            if (this.transaction == null)
            {
                this.connection.Close();
            }
        }

        internal static object GetNullableObject(object obj)
        {
            return obj is DBNull ? null : obj;
        }

        internal static string GetNullableString(object obj)
        {
            // Any value that is neither DBNull nor a string makes the cast throw
            // InvalidCastException.
            return obj is DBNull ? null : (string)obj;
        }
    }
}
