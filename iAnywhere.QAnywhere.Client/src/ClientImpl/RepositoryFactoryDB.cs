using System;
using System.Collections;
using System.Data;
using System.Runtime.Remoting;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.Resources;

using SAConnection = iAnywhere.Data.SQLAnywhere.SAConnection;
using SACommand = iAnywhere.Data.SQLAnywhere.SACommand;
using SAException = iAnywhere.Data.SQLAnywhere.SAException;
using SAInfoMessageEventArgs = iAnywhere.Data.SQLAnywhere.SAInfoMessageEventArgs;
using SAInfoMessageEventHandler = iAnywhere.Data.SQLAnywhere.SAInfoMessageEventHandler;
using ULConnection = iAnywhere.Data.UltraLite.ULConnection;
using ULDatabaseManager = iAnywhere.Data.UltraLite.ULDatabaseManager;
using ULException = iAnywhere.Data.UltraLite.ULException;
using ULRuntimeType = iAnywhere.Data.UltraLite.ULRuntimeType;


namespace iAnywhere.QAnywhere.ClientImpl
{
    /// <summary>
    /// The concrete RepositoryFactory
    /// </summary>
	internal class RepositoryFactoryDB : RepositoryFactory
	{
        // The BeanRepositoryFactory
        private BeanRepositoryFactory fact;

        // The RepositoryManagerBase that created this factory
        // Throw errors to this object
        private RepositoryManagerBase reposMgr;

        // The MessageRepository
        private MessageRepository    _msgRepos = null;

        // The DBEvent Handler
        private DBEventHandler       _handler  = null;

        // HandlerContainer
        private static Hashtable     _handlerContainer = Hashtable.Synchronized(new Hashtable()); 



        /// <summary>
        /// Nothing is opened here. Open must run before any Create method, StartTransaction or
        /// Close.
        /// </summary>
        public RepositoryFactoryDB(RepositoryManagerBase reposMgr)
        {
            this.reposMgr = reposMgr;
            _msgRepos = null;
            _handler = null;
        }

		/// <summary>
		/// Keeps the UltraLite repository in _msgRepos. SQL Anywhere repositories are not kept.
		/// </summary>
		public MessageRepository CreateMessageRepository()
		{
			CheckOpen();
			MessageRepository repos = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        repos = new ULMessageRepository(fact);
                        _msgRepos = repos;
                        // Only the UltraLite store runs initULConnection. CheckOpen has already
                        // passed at this point, so the StartTransaction call inside it finds the
                        // factory open. The queue is created every time this method is called for
                        // UltraLite.
                        initULConnection();
                        break;
                    default:
                        repos = new SAMessageRepository(fact);
                        break;
                }
			} 
			catch (Exception e) 
			{
                // Every creation failure is reported with MSGSTORE_CONN. QAExceptionImpl passes
                // through unchanged.
                ThrowErrorToRepos(e, ResMan.GetString(ResID.CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return repos;
		}

		public GlobalPropsRepository CreateGlobalPropsRepository()
		{
			CheckOpen();
			GlobalPropsRepository repos = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        repos = new ULGlobalPropsRepository(fact);
                        break;
                    default:
                        repos = new SAGlobalPropsRepository(fact);
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.GLOBALPROPS_CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return repos;
		}

		public MessagePropsRepository CreateMessagePropsRepository()
		{
			CheckOpen();
			MessagePropsRepository repos = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        repos = new ULMessagePropsRepository(fact);
                        break;
                    default:
                        repos = new SAMessagePropsRepository(fact);
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.MSGPROPS_CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return repos;
		}

		public SyncStatRepository CreateSyncStatRepository()
		{
			CheckOpen();
			SyncStatRepository repos = null;
            try
            {
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        repos = new ULSyncStatRepository(fact);
                        break;
                    default:
                        repos = new SASyncStatRepository(fact);
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.SYNCSTAT_CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return repos;
		}

		public HistoryRepository CreateHistoryRepository()
		{
			CheckOpen();
            HistoryRepository repos = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        repos = new ULHistoryRepository(fact);
                        break;
                    default:
                        repos = new SAHistoryRepository(fact);
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return repos;
		}

        /// <summary>
        /// Creates a SyncAgent that uses the connection from the RepositoryFactory
        /// </summary>
        /// <returns>the SyncAgent</returns>
		public SyncAgent CreateSyncAgent()
		{
			CheckOpen();
            SyncAgent agent = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        // This agent shares this factory's connection, so its work can take part
                        // in the same transactions.
                        agent = new ULSyncAgent(this);
                        break;
                    default:
                        // The local-only flag is passed only to the SQL Anywhere agent.
                        agent = new SASyncAgent(this, reposMgr.IsStoreLocalOnly());
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.SYNCSTAT_CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return agent;
		}

        /// <summary>
        /// Creates a SyncAgent with its own database connection
        /// </summary>
        /// <returns>the SyncAgent</returns>
		public SyncAgent CreateSyncAgentNewConn()
		{
			CheckOpen();
            SyncAgent agent = null;
			try 
			{
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
                        // This agent is built from the manager rather than this factory, so it
                        // does not share this factory's connection.
                        agent = new ULSyncAgent(reposMgr);
                        break;
                    default:
                        agent = new SASyncAgent(reposMgr, reposMgr.IsStoreLocalOnly());
                        break;
                }
			} 
			catch (Exception e) 
			{
                ThrowErrorToRepos(e, ResMan.GetString(ResID.SYNCSTAT_CACHE_CREATE_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return agent;
		}


		/// <summary>
		/// Each call builds a new connection and factory and replaces the previous one.
		/// </summary>
		public void Open()
		{
			fact = CreateBeanRepositoryFactory();
		}

		public BeanRepositoryTransaction StartTransaction()
		{
			CheckOpen();
			return fact.StartTransaction();
		}

		/// <summary>
		/// Close throws through CheckOpen if Open never succeeded.
		/// </summary>
		public void Close()
		{
			CheckOpen();
			fact.Close();
		}

        public void SetHandler(DBEventHandler handler)
        {
            _handler = handler;
        }


        /// <summary>Invoked by infoMessageHandler</summary>
        public void InvokeHandler(string text)
        {
            // No handler is required. Without one, database info messages are ignored.
            if (_handler != null)
            {
                _handler(text);
            }
        }


        /// <summary>
        /// Handles iAnywhere.Data.SQLAnywhere.SAInfoMessageEventHandler  events.
        /// </summary>
        /// <param name="obj">The Connection that triggered the event</param>
        /// <param name="args">The event</param>
        private static void infoMessageHandler(object obj, SAInfoMessageEventArgs args)
        {
            // The key must match the one used when registering in CreateSAConnection. If no
            // factory is found, the message is dropped.
            String hKey = obj.ToString();
            RepositoryFactory repos = (RepositoryFactory)_handlerContainer[hKey];

            //Invoke the handler
            if (repos != null)
            {
                repos.InvokeHandler(args.ToString());
            }            
        }



        /// <summary>
        /// Create a Factory based on a SAConnection
        /// </summary>
        /// <param name="connStr">The Connect String</param>
        /// <returns>The BeanRepositoryFactory backed by a SAConnection </returns>
        private BeanRepositoryFactory CreateSAConnection(String connStr)
        {
            try
            {
                // Create & Open the ADO.NET SAConnection
                SAConnection saConn = new SAConnection(connStr);

                //Update the InfoHandler HashTable to Invoke DBEventHandler
                _handlerContainer[saConn.ToString()] = this;
                //Register InfoHandler
                saConn.InfoMessage += new SAInfoMessageEventHandler(infoMessageHandler);

                // Both options below are set on this one connection after it opens and before the
                // factory is built. Every transaction made through the factory therefore runs with
                // them.
                saConn.Open();
                // Set Wait for Commit
                SACommand command = saConn.CreateCommand();
                // With WAIT_FOR_COMMIT on, SQL Anywhere checks referential integrity at commit
                // rather than on each statement. This lets related rows be written in any order
                // within a transaction.
                command.CommandText = "set option WAIT_FOR_COMMIT = 'ON'";
                command.ExecuteNonQuery();
                // set isolation level
                command.CommandText = "set option ISOLATION_LEVEL = 1";
                command.ExecuteNonQuery();

                // Create the BeanRepositoryFactory
                DbExceptionHandler handler = new DbExceptionHandler(StoreTypes.SQL_ANYWHERE);
                BeanRepositoryFactory factory = new BeanRepositoryFactoryDB(saConn, handler);
        
                return factory;

            }
			catch (SAException e) 
			{
				// NativeError is kept as the error code so callers can tell database errors apart.
				throw new BeanRepositoryException(e.Message, e.NativeError);
			}
		}

        /// <summary>
        /// Create a BeanRepositoryFactory backed by a ULConnection
        /// </summary>
        /// <param name="connStr">The Connect String</param>
        /// <returns>The BeanRepositoryFactory backed by a ULConnection </returns>
        private BeanRepositoryFactory CreateULConnection(String connStr)
        {
            try
            {
                // Select the UltraLite runtime
                ULDatabaseManager.RuntimeType = ULRuntimeType.UL_ENGINE_CLIENT;

                // Create & Open the ADO.NET ULConnection
                ULConnection ulConn = new ULConnection();
                ulConn.ConnectionString = connStr; 
                ulConn.Open();

                // Create the BeanRepositoryFactory
                DbExceptionHandler handler = new DbExceptionHandler(StoreTypes.ULTRALITE);
                BeanRepositoryFactory factory = new BeanRepositoryFactoryDB(ulConn, handler);

                return factory;
            }
			catch (ULException e) 
			{
				// The UltraLite native error is cast to int to fit BeanRepositoryException.
				throw new BeanRepositoryException(e.Message, (int) e.NativeError);
			}
        }


        /// <summary>
        /// Initializes the UltraLite client
        /// </summary>
        /// <exception cref="BeanRepositoryException"></exception>
        ///
        /// The following need to done to initialize the client as part of the
        /// first connection.  Since the BeanRepositoryFactoryDB is used for
        /// all transactions we do this after the connection is open.
        ///
        /// 1. create the Notification Queue
        private void initULConnection()
        {
            try
            {

                // StartTransaction goes through CheckOpen, so fact must already be set by Open.
                BeanRepositoryTransaction tx = StartTransaction();
                ULConnection ulConn = (ULConnection)tx.GetConnection();

                // setup the notification queue
                ulConn.CreateNotificationQueue("clientq", "");

                // need to all be done at once
                tx.Commit();

            }
			catch (ULException e) 
            {
            throw new BeanRepositoryException(e.Message, (int)e.NativeError);
            }
        }


        /// <summary>
        /// Creates the BeanRepositoryFactory that is used to create the 
        /// repository delegates in this factory.  It is helpful having this repository
        /// bases on just one connection since all operations can be performed in a
        /// transaction using this connection.
        /// </summary>
        /// <returns>The BeanRepositoryFactoryDB</returns>
		private BeanRepositoryFactory CreateBeanRepositoryFactory()
		{
            // Connect params have already been validated in RepositoryManagerBase
			String connStr = (String)reposMgr.GetProperty("CONNECT_PARAMS");
			// The fallback string is used only when CONNECT_PARAMS is absent.
			if (connStr == null) // should never happen after validation
				connStr = "dbf=qanywhere.udb;uid=ml_qa_user;pwd=qanywhere";

            // Create the connection and the BeanRepositoryFactory
            BeanRepositoryFactory factory = null;
			try 
			{
                // Any store type other than ULTRALITE is treated as SQL Anywhere, which matches
                // every Create method.
                switch (reposMgr.StoreType)
                {
                    case StoreTypes.ULTRALITE:
            	        factory = CreateULConnection(connStr);
                        break;
                    default:  //SQL_ANYWHERE_STORE:
            	        factory = CreateSAConnection(connStr);
                        break;
                }
			} 
			catch (Exception e) 
			{
                // If reporting the error returns instead of throwing, the method returns null.
                ThrowErrorToRepos(e, ResMan.GetString(ResID.CACHE_CONNECT_ERROR), ErrorCodes.MSGSTORE_CONN);
			}
			return factory;
		}


        /// <summary>
        /// RepositoryManagerBase that created this factory has sufficient info
        /// to create a new BeanRepositoryFactory.  It would have been good
        /// (for debugging) to make the connection here, but it leads to 
        /// access errors for the web store (since they are on different 
        /// Threads).
        /// </summary> 
        private void CheckOpen()
        {
            // fact stays null until Open has run. Every Create method, StartTransaction and Close
            // start here.
            if (fact == null)
            {
                // Without a manager there is nowhere to report to, so this throws directly with
                // code 1000.
                if (reposMgr == null)
                    throw new BeanRepositoryException(ResMan.GetString(ResID.CACHE_CONNECT_ERROR), 1000);
                reposMgr.ThrowError(
                    ResMan.GetString(ResID.CACHE_CONNECT_ERROR),
                    ErrorCodes.INIT);
            }
        }



        /// <summary>
        /// Helper method to throw errors to RepositoryManagerBase
        /// </summary>
        /// <param name="e"></param>
        /// <param name="errMsg"></param>
        /// <param name="code"></param>
        private void ThrowErrorToRepos(Exception e, String errMsg, ErrorCodes code)
        {
            // A QAExceptionImpl is rethrown unchanged so an error that was already reported is not
            // wrapped a second time.
            if (e is QAExceptionImpl)
                throw (QAExceptionImpl)e;
            // A BeanRepositoryException passes on its own ErrorCode, which may hold the database's
            // native error.
            if (e is BeanRepositoryException)
            {
                BeanRepositoryException bre = (BeanRepositoryException)e;
                reposMgr.ThrowError(errMsg, bre.Message, code, bre.ErrorCode);
            }
            reposMgr.ThrowError(errMsg, e.Message, code);
        }

	}





    /// <summary>
    /// Returns a DbExceptionHandler
    /// </summary>	
    // Need to wrap the errors to be able return errorCodes when possible
    internal class DbExceptionHandler
    {
        private StoreTypes dbType;

        public DbExceptionHandler(StoreTypes dbType)
        {
            this.dbType = dbType; 
        }

        /// <summary>
        /// Every branch throws, so Handle never returns normally.
        /// </summary>
        public void Handle(Exception e)
        {
            switch (dbType)
            {
                case StoreTypes.ULTRALITE:
                    HandleUL(e);
                    break;
                default:  // SqlAnywhere
                    HandleSA(e);
                    break;
            }
        }

        public void HandleSA(Exception e)
        {
            // Database errors keep their native code.
            if (e is SAException)
            {
                throw new BeanRepositoryException(e.Message, ((iAnywhere.Data.SQLAnywhere.SAException)e).NativeError);
            }
            else if (e is BeanRepositoryException)
                throw e;
            else
                throw new BeanRepositoryException(e.Message);
        }

        public void HandleUL(Exception e)
        {
            // Same rules as HandleSA, for the UltraLite exception type.
            if (e is ULException)
            {
                throw new BeanRepositoryException(e.Message, (int)((ULException)e).NativeError);
            }
            else if (e is BeanRepositoryException)
                throw e;
            else
                throw new BeanRepositoryException(e.Message);
        }

    }

    /// <summary>
    /// Backs the sync status repository so clients can only see the fields
    /// intended in the spec.
    /// </summary>
    internal class SyncStatRepositoryDB : DelegatingBeanRepository
    {
        public SyncStatRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            // The same type is given for both type parameters, so reads and writes map to
            // SynchronizationStatusObject.
            repos.initialize(new SyncStatRepositorySchemaHelper(), 
                typeof(SynchronizationStatusObject), 
                typeof(SynchronizationStatusObject));
        }
    }



    /// <summary>
    /// This class provides access to the QAnywhere
    /// ml_qaagent_sync_status table.
    /// </summary>
    internal class SyncStatRepositorySchemaHelper : SchemaHelperAdapter
    {
    
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qaagent_sync_status";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "ss";
          }
        }

        public override String[] Keys
        {
          get
          {
            // Rows are keyed by Ml_user alone.
            return new String[] {"Ml_user"};
          }
        }
      
        #endregion

    }
    


    /// <summary>
    /// Backs the sync status repository on the _NOSYNC table so clients can only
    /// see the fields intended in the spec.
    /// </summary>
    internal class SyncStatNoSyncRepositoryDB : DelegatingBeanRepository
    {
        public SyncStatNoSyncRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            // Same mapping as SyncStatRepositoryDB, but pointed at the _nosync table.
            repos.initialize(new SyncStatNoSyncRepositorySchemaHelper(), 
                typeof(SynchronizationStatusObject), 
                typeof(SynchronizationStatusObject));
        }
    }



    /// <summary>
    /// This class provides access to the underlying _NOSYNC table.
    /// </summary>
    internal class SyncStatNoSyncRepositorySchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qaagent_sync_status_nosync";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "ss";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[] {"Ml_user"};
          }
        }
        #endregion

    }
    


    /// <summary>
    /// Backs the message view repository
    /// </summary>
    internal class MessageViewRepositoryDB : DelegatingBeanRepository
    {
        public MessageViewRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            repos.initialize(new MessageViewSchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }



    /// <summary>
    /// This class provides access to the QAnywhere
    /// MessageViewRepository.
    /// </summary>
    internal class MessageViewSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            // This schema helper, DeliveryViewRepositorySchemaHelper and
            // ContentViewRepositorySchemaHelper all read the same readpast view, each under its
            // own correlation name.
            return "ml_qa_user_group.ml_qa_messages_client_readpast";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "mv";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[] {"MsgId", "Address"};
          }
        }
      
        public override String[] IncludeReadableProps
        {
          get
          {
            
            return new String[] {};
          }
        }
      
        public override String[] ExcludeWritableProps
        {
          get
          {

            // Verbiage, SeqNo and Content are kept out of writes through this view.
            return new String[] {"Verbiage", "SeqNo", "Content"};
          }
        }
      
        #endregion
    }
    


 
    /// <summary>
    /// A DeliveryRepository that sits on the view _READPAST
    /// </summary>
    internal class DeliveryViewRepositoryDB : DelegatingBeanRepository
    {
        public DeliveryViewRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            repos.initialize(new DeliveryViewRepositorySchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }

   
    /// <summary>
    /// This class provides access to the QAnywhere
    /// DeliveryViewRepository.
    /// </summary>
    internal class DeliveryViewRepositorySchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_messages_client_readpast";
          }
        }

        public override String CorrelationName
        {
          get
          {
            // Same correlation name as the delivery helpers on ml_qa_delivery_client.
            return "dr";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[] {"MsgId", "Address"};
          }
        }
      
        public override String[] IncludeReadableProps
        {
          get
          {
            
            return new String[] {};
          }
        }
      
        public override String[] ExcludeWritableProps
        {
          get
          {

            // Unlike the message view, Props is also kept out of writes here.
            return new String[] {"Verbiage", "Props", "Content", "SeqNo"};
          }
        }
      
        #endregion
    }

    


 
    /// <summary>
    /// A DeliveryRepository that sits on the non-synced staging table
    /// </summary>
    internal class DeliveryStageRepositoryDB : DelegatingBeanRepository
    {
        public DeliveryStageRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            repos.initialize(new DeliveryStageSchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }

   
    /// <summary>
    /// This class provides access to the (non-synced) QAnywhere
    /// delivery staging table.
    /// </summary>
    internal class DeliveryStageSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_delivery_staging_client_nosync";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "sdr";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[] {"MsgId", "Address"};
          }
        }
      
        public override String[] IncludeReadableProps
        {
          get
          {
            // Only these four columns are read from the staging table.
            return new String[] {"MsgId", "Address", "SyncStatus", "ReceiverId"};
          }
        }
      
        public override String[] IncludeWritableProps
        {
          get
          {
            // The writable columns are always the same set as the readable ones.
            return IncludeReadableProps;
          }
        }
      
        #endregion
    }

    

 
    /// <summary>
    /// A DeliveryRepository that sits on the synced delivery table
    /// </summary>
    internal class DeliverySyncRepositoryDB : DelegatingBeanRepository
    {
        public DeliverySyncRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            
            repos.initialize(new DeliverySyncSchemaHelper(), typeof(MessageObject), typeof(MessageObject));
        }
    }

   
    /// <summary>
    /// This class provides access to the QAnywhere
    /// delivery table.
    /// </summary>
    internal class DeliverySyncSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_delivery_client";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "dr";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[] {"MsgId", "Address"};
          }
        }
      
        public override String[] IncludeReadableProps
        {
          get
          {
            
            // These ten delivery columns are the only ones read or written through this
            // repository.
            return new String[] {  "MsgId",
                                  "Address",
                                  "Target",
                                  "Originator",
                                  "Priority",
                                  "Expires",
                                  "Kind",
                                  "ContentSize",
                                  "Status",
                                  "StatusTime"
                                 };
          }
        }
      
        public override String[] IncludeWritableProps
        {
          get
          {
            // Writable columns are the readable list, so the two cannot drift apart.
            return IncludeReadableProps;
          }
        }
      
        #endregion
    }



    /// <summary>
    /// Backs the message repository so clients can only see the fields
    /// intended in the spec.
    /// </summary>
    internal class MessageRepositoryDB : DelegatingBeanRepository
    {
        public MessageRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            MessagePartSchemaHelper mkSchema = new MessagePartSchemaHelper();
            DeliveryPartSchemaHelper mdSchema = new DeliveryPartSchemaHelper();
            DeliveryStagingPartSchemaHelper mdStageSchema = new DeliveryStagingPartSchemaHelper();

            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            sb.Append(mkSchema.CorrelationName).Append(".MsgId");
            sb.Append("=").Append(mdSchema.CorrelationName).Append(".MsgId");
            sb.Append(" and ").Append(mdStageSchema.CorrelationName).Append(".MsgId");
            sb.Append(" = ").Append(mdSchema.CorrelationName).Append(".MsgId");
            sb.Append(" and ").Append(mdStageSchema.CorrelationName).Append(".Address");
            sb.Append(" = ").Append(mdSchema.CorrelationName).Append(".Address");
            // With the names used here the condition reads "mr.MsgId=dr.MsgId and sdr.MsgId =
            // dr.MsgId and sdr.Address = dr.Address". It depends on the three correlation names
            // being distinct.
            Filter   joinFilter = new FilterByCondition(sb.ToString(), 0, null);
            // The order of the helpers matches the order of their correlation names in the join.
            repos.initialize(
                new SchemaHelper[]{mkSchema, mdSchema, mdStageSchema},
                  typeof(MessageObject), typeof(MessageObject), joinFilter);
        }
    }

  


    /// <summary>
    /// This class provides access to the "delivery" part of the underlying "join"
    /// query backing the message repository.
    /// </summary>
    internal class DeliveryPartSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_delivery_client";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "dr";
          }
        }

        public override String[] Keys
        {
          get
          {
            // The delivery part is keyed on MsgId and Address, the same columns the join matches on.
            return new String[] {"MsgId", "Address"};
          }
        }
      
        public override String[] ExcludeWritableProps
        {
          get
          {

            // ReceiverId and SyncStatus are excluded here because the staging part writes them.
            return new String[] {"Verbiage", "Props", "Content", "SeqNo", "ReceiverId", "SyncStatus"};
          }
        }
      
        public override String[] IncludeReadableProps
        {
          get
          {
            return new String[]{};
          }
        }
      
        #endregion
    }
    


    /// <summary>
    /// This class provides access to the "message" part of the underlying "join"
    /// query backing the message repository.
    /// </summary>
    internal class MessagePartSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_repository_client";
          }
        }

        public override String CorrelationName
        {
          get
          {
            return "mr";
          }
        }

        public override String[] Keys
        {
          get
          {
            return new String[]{};  // ALL MTV's are keys - treat as read-only
          }
        }
       
        public override String[] IncludeReadableProps
        {
          get
          {
            return new String[]{};
          }
        }

        public override String[] IncludeWritableProps
        {
          get
          {
            // Only Props and Content are written to the message table through the join.
            return new String[] {"Props", "Content"};
          }
        }
      
        #endregion
    }
    


    /// <summary>
    /// This class provides access to the "delivery-staging" part of the underlying "join"
    /// query backing the message repository.
    /// </summary>
    /// <remarks>Store delivery status in the separate no sync table.</remarks>
    internal class DeliveryStagingPartSchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
            get
            {
                return "ml_qa_user_group.ml_qa_delivery_staging_client_nosync";
            }
        }

        public override String CorrelationName
        {
            get
            {
                return "sdr";
            }
        }

        public override String[] Keys
        {
            get
            {
                return new String[] { };  // ALL MTV's are keys - treat as read-only
            }
        }

        public override String[] IncludeReadableProps
        {
            get
            {
                return new String[] { };
            }
        }

        public override String[] IncludeWritableProps
        {
            get
            {
                // Delivery status written through the join goes to the staging table, not the
                // synced delivery table.
                return new String[] { "ReceiverId", "SyncStatus" };
            }
        }

        #endregion
    }



    /// <summary>
    /// Backs the content view repository so clients can only see the fields
    /// intended in the spec.
    /// </summary>
    internal class ContentViewRepositoryDB : DelegatingBeanRepository
    {
        public ContentViewRepositoryDB(BeanRepositoryDB repos):
            base(repos)
        {
            repos.initialize(new ContentViewRepositorySchemaHelper(), 
                typeof(MessageObject), 
                typeof(MessageObject));
        }
    }  



    /// <summary>
    /// This class provides access to the QAnywhere
    /// content view.
    /// </summary>
    internal class ContentViewRepositorySchemaHelper : SchemaHelperAdapter
    {
        #region SchemaHelper Interface

        public override String TableName
        {
          get
          {
            return "ml_qa_user_group.ml_qa_messages_client_readpast";
          }
        }

        public override String CorrelationName
        {
          get
          {
            // Same correlation name as MessagePartSchemaHelper, but over the readpast view.
            return "mr";
          }
        }

        public override String[] Keys
        {
          get
          {
            // Keyed by MsgId alone, unlike the other readpast helpers, which add Address.
            return new String[] {"MsgId"};
          }
        }
       
        public override String[] IncludeReadableProps
        {
          get
          {
            return new String[]{};
          }
        }

        public override String[] IncludeWritableProps
        {
          get
          {
            // MsgId is writable here together with Props and Content.
            return new String[] {"MsgId", "Props", "Content"};
          }
        }
      
        #endregion
    }
}
