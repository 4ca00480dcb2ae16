using System;
using System.Text;
using System.Windows.Forms;

namespace iAnywhere.Data.UltraLite
{
    /**
	 * Performs management operations on Ultralite databases.
	 * 
	 * <p>All methods in this class are static.
	 */
    sealed public class ULDatabaseManager
    {
        /// <summary>
        /// Single worker that serves all server-sync and Active Sync listeners. It is null while
        /// nothing is registered, and only SetListener changes it.
        /// </summary>
        internal static ULServerSyncWorker _ssWorker = null;

        /**
		 * Specifies the type of UltraLite database runtime.
		 * 
		 * <p>There is a predefined default vaue of 
		 * <b>ULRuntimeType.STANDALONE_UL</b>.
		 */
        static public ULRuntimeType RuntimeType
        {
            set
            {
                // Same type-wide lock as the getter and the listener methods, so a runtime switch
                // cannot interleave with listener changes.
                lock (typeof(ULDatabaseManager))
                {
                    // After any drop, create or validate call sets _locked, new values are ignored
                    // without error. Setting the current value again keeps the existing interface
                    // object.
                    if (!_locked && value != _runtimeType)
                    {
                        if (value == ULRuntimeType.UL_ENGINE_CLIENT)
                        {
                            _native = new ULClientIface();
                        }
                        else // ULRuntimeType.STANDALONE_UL
                        {
                            // Any value other than UL_ENGINE_CLIENT selects the standalone interface.
                            _native = new ULStandAloneIface();
                        }
                        _runtimeType = value;
                    }
                }
            }

            get
            {
                lock (typeof(ULDatabaseManager))
                {
                    return _runtimeType;
                }
            }
        }

        /**
     * Drops the database specified by the connection parameters.
     *
     * <p>Because dropping a database is a destructive operation, care should be 
     * taken when using this method. Before calling it, it is recommended 
     * that the application confirm that the database named in the 
     * connection parameters is under the control of the user, and is 
     * the database they want to drop.
     * 
     * <p>If the database is currently open on any connection, 
     * that database will not be dropped. Only a database that is closed can be 
     * dropped.
     * 
     * @param connString The database connection string.
     * 
     * @exception ULException       (-832) Can't drop database. 
     * @exception ULException       (-291) Table "%1" not found. 
     * @exception ULException       (-2098) Database file "%1" is in use. 
     * @exception ULException 
     */
        public static void DropDatabase(string connString)
        {
            DoDropDatabase(connString);
        }

        /// <summary>
        /// Passes connString to the native layer, which reports failure through sqlcode and
        /// errorContext. Those two become the thrown ULException.
        /// </summary>
        unsafe private static void DoDropDatabase(string connString)
        {
            if(connString == null)
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);

            // Set before the native call, so the runtime type stays fixed even if the drop fails.
            _locked = true;
            ULSQLCode sqlcode = new ULSQLCode();
   
            // Buffer the native side fills with context text for the error message.
            StringBuilder errorContext = new StringBuilder(128);
            if (!_native.DBMgrDropDatabase(connString, &sqlcode, errorContext))
            {
                throw new ULException(sqlcode, errorContext.ToString());
            }
        }

        /**
     * Creates a new UltraLite database.
     *
     * <p>Creates the database specified by the connection parameters 
     * using a specified <i>create string</i> to define the database. The 
     * form of the script is:
     *  
     * <pre>
     * "(create database-options) 
     *  (create file-options) 
     *  (create schema-options)"
     * </pre>
     * 
     * <p>Every create string must include at least one clause from each section.
     *
     * <p>The CREATE statement is also documented in the UltraLite Reference Manual.
     * 
     * @param connString  The database connection string.
     * @param createParms A string used to control aspects of database creation.
     * 
     * @exception ULException       (-830) Can't create database. 
     * @exception ULException       (-845) Hostname/address "%1" is invalid. 
     * @exception ULException 
     */
        public static void CreateDatabase(string connString, string createParms)
        {
            DoCreateDatabase(connString, createParms);
        }

        unsafe private static void DoCreateDatabase(string connString, string createParms)
        {
            if (connString == null || createParms == null)
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);

            // Set before the native call, so the runtime type stays fixed even if creation fails.
            _locked = true;
            
            ULSQLCode sqlcode = new ULSQLCode();
            StringBuilder errorContext = new StringBuilder(128);
            if (!_native.DBMgrCreateDatabase(connString, createParms, &sqlcode, errorContext))
            {
                throw new ULException(sqlcode, errorContext.ToString());
            }
        }

        /**
     * Ensures the database is ready for opening.
     *
     * <p>Calling this method is optional, as opening a table ensures the database
     * is ready for opening.
     *
     * @param start_parms The database connection string.
     * @param how Specifies the scope of the validation.
     * 
     * @exception ULException       (-811) Database "%1" is not an UltraLite database. 
     * @exception ULException       (-812) Database file "%1" not found. 
     * @exception ULException       (-816) Unable to get information about database file "%1". 
     * @exception ULException 
     */
        public static void ValidateDatabase(string start_parms, ULDBValid how)
        {
            DoValidateDatabase(start_parms, how);
        }

        unsafe private static void DoValidateDatabase(string connString, ULDBValid how)
        {
            if (connString == null)
                throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);

            // Set before the native call, so the runtime type stays fixed even if validation
            // fails.
            _locked = true;

            ULSQLCode sqlcode = new ULSQLCode();
            StringBuilder errorContext = new StringBuilder(128);
            // The ULDBValid value reaches the native layer as its integer value.
            if (!_native.DBMgrValidateDatabase(connString, (int)how, &sqlcode, errorContext))
            {
                throw new ULException(sqlcode, errorContext.ToString());
            }
        }

        /**
         * Register a listener for server-initiated synchronizations.
         * 
         * <p>The listener instance's onSynchronize() method will be called
         * when the associated message is sent.
         *
         * @param messageName
         *            The name of a message, unique for this process.
         * 
         * @param appClassName
         *            The name of a class names in an executable (or assembly). This class must be
         *            enabled to create a listener and implement <b>ULServerSyncListener</b>.  
         *
         * @param listener
         *            The listener to be called when the associated message is sent.
         *            Use <b>null</b> to remove the listener.
         * 
         */
       public static void SetServerSyncListener(string messageName, string appClassName, ULServerSyncListener listener) 
        {
           lock(typeof(ULDatabaseManager))
           {
               // This message name is reserved for Active Sync and may only be set through
               // SetActiveSyncListener.
               if(ULServerSyncWorker._activeSyncMsgName.Equals(messageName))
                   throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);

               SetListener(messageName, appClassName, listener);
           }
        }
       
       /**
        * Signal to server-sync message loop that it is currently safe to process server-sync event.
        */ 
       public static void SignalSyncIsComplete() 
        {
           // Uses the same lock as listener registration, so the signal never runs during a
           // listener change.
           lock(typeof(ULDatabaseManager))
           {
               _native.DBMgrSignalSyncIsComplete();
           }
       }

       /**
        * Register a listener for server-initiated Active Sync events.
        * <br/>
        * For a complete list of events, see ULActiveSyncEvent.
        * 
        * <p>The listener instance's onActiveSync() method will be called
        * when an Active Sync event occurs.
        *
        * 
        * @param appClassName
        *            The name of a class names in an executable (or assembly). This class must be
        *            enabled to create a listener and implement <b>ULActiveSyncListener</b>.  
        *
        * @param listener
        *            The listener to be called when an Active Sync event occurs.
        *            Use <b>null</b> to remove the listener.
        * 
        */
       public static void SetActiveSyncListener(string appClassName, ULActiveSyncListener listener) 
        {
           lock(typeof(ULDatabaseManager))
           {
               SetListener(ULServerSyncWorker._activeSyncMsgName, appClassName, listener);
           }
        }      

        /// <summary>
        /// A non-null listener registers; a null listener with a message name removes that one
        /// message; null listener, message and class remove everything. Every other combination
        /// throws SQLE_INVALID_PARAMETER.
        /// </summary>
        private static void SetListener(string messageName, string appClassName, object listener)
        {
            // If there's no app currently associated with a class - or you're tearing worker down - then messing with listeners is always OK.
            if (appClassName == null || _ssWorker == null || appClassName.Equals(_ssWorker.AppClassName))
            {
                if (listener != null) // If this is anything other than a unregister operation...
                {
                    // Registering requires both an app class name and a message name.
                    if (appClassName != null && messageName != null && appClassName.Length > 0 && messageName.Length > 0)
                    {
                        if (_ssWorker == null)
                        {
                            // The first registration creates the worker under this app class. A
                            // null result means it could not be created.
                            _ssWorker = ULServerSyncWorker.Create(messageName, appClassName, listener);
                            if (_ssWorker == null)
                                throw new ULException(ULSQLCode.SQLE_CANNOT_REGISTER_LISTENER);
                        }
                        else if (!_ssWorker.Add(messageName, listener))
                            throw new ULException(ULSQLCode.SQLE_CANNOT_REGISTER_LISTENER);

                        return;
                    }
                }
                else
                {
                    // If you specify a message name, you are removing a single event (can't unregister an app class unless you remove all messages)
                    if (messageName != null)
                    {
                        // The worker that Remove returns replaces the current one.
                        if (_ssWorker != null)
                            _ssWorker = _ssWorker.Remove(messageName);
                        return;
                    }
                    else
                    {        
                        // Unregistering everything requires neither a message name nor an app class name.
                        if (appClassName == null) 
                        {
                            if (_ssWorker != null)
                            {
                                // Dropping the reference afterwards lets a later registration
                                // create a fresh worker under any app class.
                                _ssWorker.RemoveAll();  
                                _ssWorker = null;
                            }
                            return;
                        }
                    }
                }
            }
          
            throw new ULException(ULSQLCode.SQLE_INVALID_PARAMETER);
        }

        /// <summary>
        /// Nothing here resets it, so the runtime type can be chosen only before the first drop,
        /// create or validate call.
        /// </summary>
        internal static bool _locked = false;
        /// <summary>
        /// Must match the default _runtimeType below. The setter compares against _runtimeType and
        /// does not rebuild the interface when the value is unchanged.
        /// </summary>
        internal static ULNativeIface _native  = new ULStandAloneIface();        
        internal static ULRuntimeType _runtimeType = ULRuntimeType.STANDALONE_UL;

    }
}
