using System;
using System.Text;
using System.IO;
using System.Collections;
using iAnywhere.QAnywhere.Client;
using iAnywhere.QAnywhere.Resources;

namespace iAnywhere.QAnywhere.ClientImpl
{
/// <exclude/>	
/// 
/// base class of all message agents including background message agents, 
/// providing all private methods and fields shared by all the derived classes
///
/// </exclude>

internal abstract class RepositoryManagerBase: QAManagerBase
{
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/Lockobject/*" />

	internal object mgrLock = new object();

	
	/// <exclude/>
	
	/// <summary>
	/// Starts a sub-transaction. 
	/// </summary>
	///
	/// <returns>The new transaction object.</returns> 

	internal abstract BeanRepositoryTransaction StartSubTransaction();


	/// <exclude/>

	/// <summary>
	/// Ends an sub-transaction as a committed transaction.  This method is paired with <see cref="StartSubtransaction"/>.
	/// </summary>

	internal abstract void EndSubTransaction();
	

	
	/// <exclude/>

	/// <summary>
	/// Ends a sub-transaction as a rollback transaction.
	/// </summary>

	internal abstract void CleanUpSubTransaction();


	
	/// <summary>
	/// Removes message from store that matches the specified selector and returns the message immediately.
	/// If no message was found, a null value is returned. 
	/// </summary>
	///
	/// <param name="filter">the filter used to retrieve message".</param> 
	/// <param name="paramz">parameters used with filter.</param> 
	/// <param name="mode">acknowledge mode</param> 
	///
	/// <returns>A message that matches the value of the selector, or null if queue is empty</returns> 
	
	protected abstract iAnywhere.QAnywhere.Client.QAMessage GetMessageByFilterNoWait(Filter filter, object[] paramz, iAnywhere.QAnywhere.Client.AcknowledgementMode mode);
	
	
	/*
	 * Protected fields
	 */

	protected GlobalPropsRepository globalPropRepos;
	protected MessagePropsRepository msgPropsRepos;
	protected HistoryRepository historyRepos;
		
	protected string agentId;
	protected string receiverid;

	protected bool isOpen;
	protected iAnywhere.QAnywhere.Client.AcknowledgementMode mode;

	/* store properties */
	protected Hashtable props;

	protected RepositoryFactory reposFactory;

	/* 
	 * private fields
	 */
	private Logger logger;
	private XListenerThread listenerThreadObj; 
	private System.Threading.Thread listenerThread;
	private StoreTypes storeType;

	private int compressionLevel;	// 0-9; 0 == no compression. Larger values result in smaller data at the expense of much longer compression times.
	private long maxInMemory;

	internal Hashtable msgListeners;

	internal MessageRepository msgRepos;

	internal SyncAgent syncAgent;
	internal SyncAgent bgSyncAgent; 

	private int maxDeliveryCount;

	private int maxUploadSize;

	private int receiverInterval;	// time in ms for server comm interval
	
	private bool localOnly;			// Indicates whether this message store has been started as local-only

	/*
	 * Constructor
	 */

	internal RepositoryManagerBase()
	{
		msgListeners = new Hashtable();

		this.reposFactory = new RepositoryFactoryDB(this);

		bgSyncAgent = null;
		msgRepos = null;
		globalPropRepos = null;
		msgPropsRepos = null;
		historyRepos = null;
		syncAgent = null;
		isOpen = false;
		props = new Hashtable();
		logger = null;
		listenerThreadObj = null;
		listenerThread = null;
		storeType = StoreTypes.SQL_ANYWHERE; // default

		compressionLevel = 0;	// compression of data is turned off by default
		maxInMemory = 0;
		receiverInterval = 60000;
		maxUploadSize = -1;
		localOnly = false;
	}

	/// <summary>
	/// The finalizer closes a store that was never closed explicitly. It runs on the finalizer
	/// thread.
	/// </summary>
	~RepositoryManagerBase()
	{
		if (isOpen)
		{
			Close();
		}
	}

	/*
	 * Public methods
	 */

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/property[@name='Mode']/*" />

	public iAnywhere.QAnywhere.Client.AcknowledgementMode Mode {
		get { return mode; }
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='Start']/*" />

	public void Start() 
	{
      lock (mgrLock)  
	  {
        CheckIsOpen();

        try
		{
          // Repeated calls reuse the background agent and the listener thread. A second Start only
          // sets the state back to STARTED.
          if (bgSyncAgent == null) 
		  {
            bgSyncAgent = reposFactory.CreateSyncAgentNewConn();
            bgSyncAgent.ReceiverInitialize(null);
          }
    
          if (listenerThreadObj == null) 
		  {
            listenerThreadObj = new XListenerThread(this);
            listenerThread = new System.Threading.Thread(new System.Threading.ThreadStart(listenerThreadObj.ThreadProc));
            listenerThreadObj.SetState(XListenerThread.STATE_STARTED);
            // RECEIVER_INTERVAL reaches the listener only when this call creates it.
            listenerThreadObj.SetReceiverInterval(receiverInterval);
            listenerThread.Start();
          } 
		  else 
		  {
            listenerThreadObj.SetState(XListenerThread.STATE_STARTED);
          }
    
    
          try 
		  {
            BeanRepositoryTransaction trans = StartSubTransaction();
            SignalWaiters(trans);
            EndSubTransaction();
          }
          catch (BeanRepositoryException e)
		  {
            ThrowError(ResMan.GetString(ResID.MSG_START_ERROR), e.Message, ErrorCodes.THREAD, e.ErrorCode);
          } 
		  finally
		  {
            CleanUpSubTransaction();
          }
        } 
		catch (System.Threading.ThreadStateException)
		{
          // The listener object is dropped so that the next Start builds a new one.
          listenerThreadObj = null;
          ThrowError(ResMan.GetString(ResID.MSG_START_ERROR), ErrorCodes.THREAD);
        }
      }
      LogInfo(ResMan.GetString(ResID.LOG_START));
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='Stop']/*" />

	public void Stop()
	{
		// Stop does nothing if Start was never called, and it does not check that the store is
		// open in that case.
		if (listenerThreadObj == null) {
			return;
		}
		lock (mgrLock) 
		{
			CheckIsOpen();
			listenerThreadObj.SetState(XListenerThread.STATE_STOPPED);
		}
		LogInfo(ResMan.GetString(ResID.LOG_STOP));
	}
    
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='Close']/*" />

	public virtual void Close()
	{
		lock (mgrLock) {
			// Only the open check takes the lock. The lock is then released, because the wait loop
			// below takes it once per round.
			if (!this.isOpen) return;
		}

		try
		{ 
			if (listenerThreadObj != null) {

				/* 
				 * set close on background thread, but make sure connection still 
				 * alive when exit listenerThread. 
				 */
				listenerThreadObj.SetState(XListenerThread.STATE_CLOSED);
				try
				{
					// The store stays open while the listener thread winds down. Each round wakes
					// the waiters and interrupts the background agent's wait, then polls once a
					// second until the thread reports it is inactive.
					while (true) {
						lock (mgrLock) 
						{
							try
							{
								BeanRepositoryTransaction trans = StartSubTransaction();
								SignalWaiters(trans);
								// In TRANSACTIONAL mode the derived manager's Commit runs inside
								// the same lock and sub-transaction.
								if (mode == AcknowledgementMode.TRANSACTIONAL)
								{
									((RepositoryTransactionalManager) this).Commit();
								}
								EndSubTransaction();
								bgSyncAgent.InterruptWaitOn();
							} catch (BeanRepositoryException e) {
								LogError(ResMan.GetString(ResID.MSG_STOP_ERROR), e.Message, ErrorCodes.TERM);
							}
							finally
							{
								CleanUpSubTransaction();
							}
						} 

						if (! listenerThreadObj.Active)
						{
							break;
						}

						System.Threading.Thread.Sleep(1000);
					}
				} finally { 
					//join and release resource
					listenerThread.Join();
					listenerThreadObj = null;
					listenerThread = null;
				}
			}

			lock (mgrLock) 
			{
				if (null != bgSyncAgent) {
					bgSyncAgent.Close();
					bgSyncAgent = null;
				}
				reposFactory.Close();

			}//end of lock
		} 
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_STOP_ERROR), e.Message, ErrorCodes.TERM, e.ErrorCode);
		}
		finally
		{
			// isOpen is cleared even when closing fails, so a later Close returns at once.
			this.isOpen = false;
			LogInfo(ResMan.GetString(ResID.LOG_CLOSE));
		}
	}

	/* create an empty binary message */
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='CreateBinaryMessage']/*" />

	public iAnywhere.QAnywhere.Client.QABinaryMessage CreateBinaryMessage()
	{
		iAnywhere.QAnywhere.Client.QABinaryMessage     msg = new SimpleBinaryMessage(agentId, this);
		return msg;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='CreateTextMessage()']/*" />

	public iAnywhere.QAnywhere.Client.QATextMessage CreateTextMessage()
	{
		iAnywhere.QAnywhere.Client.QATextMessage msg = new SimpleTextMessage(agentId, this);
		return msg;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessage(System.String)']/*" />

	public iAnywhere.QAnywhere.Client.QAMessage GetMessage(string address)
	{
		return GetMessageBySelector(address, null);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessageTimeout']/*" />

	public iAnywhere.QAnywhere.Client.QAMessage GetMessageTimeout(string address, long timeout)
	{
		return GetMessageBySelectorTimeout(address, null, timeout);
	}
	
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessageNoWait(System.String)']/*" />
	
	public iAnywhere.QAnywhere.Client.QAMessage GetMessageNoWait(string address)
	{
		return GetMessageNoWait(address, mode, null);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessageNoWaitBySelector(System.String,System.String)']/*" />
	
	public iAnywhere.QAnywhere.Client.QAMessage GetMessageBySelectorNoWait(string address, string selector)
	{
		return GetMessageNoWait(address, mode, selector);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessageBySelector']/*" />

	public iAnywhere.QAnywhere.Client.QAMessage GetMessageBySelector(string address, string selector)
	{
		// Blocks until a message arrives, checking at least every 5000 ms even when no signal
		// comes.
		while (true)
		{
			iAnywhere.QAnywhere.Client.QAMessage recvmsg = GetMessageNoWait(address, mode, selector);
			if (recvmsg != null) return recvmsg;

			try
			{
				lock (mgrLock) {
					BeanRepositoryTransaction sharedTrans = StartSubTransaction();
					syncAgent.WaitOn(5000, sharedTrans);
					EndSubTransaction();
				}//end of lock
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_GET_MESSAGE_ERROR), e.Message, ErrorCodes.GET_MSG, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetMessageBySelectorTimeout']/*" />

	public iAnywhere.QAnywhere.Client.QAMessage GetMessageBySelectorTimeout(string address, string selector, long timeout)
	{
		// The deadline is fixed once, and each wait uses only the time left. A timeout of zero or
		// less skips the loop, leaving a single non-blocking attempt.
		DateTime expirationDate = DateTime.Now.AddMilliseconds((double)timeout);

		while (true)
		{
			long sleepTime = (long) (expirationDate - DateTime.Now).TotalMilliseconds;

			if (sleepTime <= 0) {
				break;
			}

			// WaitOn takes an int, so long waits are capped at Int32.MaxValue milliseconds.
			if (sleepTime > Int32.MaxValue) {
			  sleepTime = Int32.MaxValue;
			}

			iAnywhere.QAnywhere.Client.QAMessage recvmsg = GetMessageNoWait(address, mode, selector);
			if (recvmsg != null) return recvmsg;

			try
			{
				lock (mgrLock) {
					BeanRepositoryTransaction sharedTrans = StartSubTransaction();
					syncAgent.WaitOn((int)sleepTime, sharedTrans);
					EndSubTransaction();
				}//end of lock 
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_GET_MESSAGE_ERROR), e.Message, ErrorCodes.GET_MSG, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
		// One last attempt after the deadline catches a message that arrived during the final
		// wait.
		return GetMessageNoWait(address, mode, selector);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='PutMessage']/*" />

	public void PutMessage(string address, iAnywhere.QAnywhere.Client.QAMessage msg) 
	{
		PutMessageTimeToLive(address, msg, 0);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='PutMessageTimeToLive']/*" />

	public void PutMessageTimeToLive(string address, iAnywhere.QAnywhere.Client.QAMessage msg, long ttl) 
	{
		CheckIsOpen();

		/* add current time as ias_Timestamp in msg */
		long javaCurrTime;

		/* check null message */
		if (msg == null) {
			ThrowError(ResMan.GetString(ResID.MSG_PUT_MESSAGE_ERROR), ResMan.GetString(ResID.MSG_IS_NULL), ErrorCodes.PUT_MSG);
		}
		if(address == null || address.Equals("")) {
			ThrowError(ResMan.GetString(ResID.MSG_PUT_MESSAGE_ERROR), ResMan.GetString(ResID.ADDR_NULL), ErrorCodes.NO_DEST);
		}


		javaCurrTime = convertCppToJavaTime(msg.Timestamp);
		// The timestamp is stored as milliseconds since 1970-01-01. It has to be set before the
		// properties are flattened in QAMessageToMessageDeliveryObject, or it would not travel
		// with the message.
		msg.SetLongProperty("ias_Timestamp", javaCurrTime);
		
		/* 
		 * Create an array of MessageObjects for deliveries. If the message body is below 
		 * the max upload size, then the array has a single MessageObject - otherwise
		 * create multiple MessageObjects as parts of the original message.  
		 *
		 * Each send creates a new message id for each delivery part.  
		 */
		MessageObject[]	defs = QAMessageToMessageDeliveryObject(msg, ttl, this.maxUploadSize);

		lock (mgrLock)	// In case we want to set the message listener to this address after putting the 
		{				// message but before the message listener has had a chance to work.
			// The open check is repeated under the lock because Close may have run since the check
			// on entry.
			CheckIsOpen();

			/* assign new guid for each message part */
			for(int i = 0; i < defs.Length; i ++) 
			{
				// Each send gives every part a fresh id. The last part's id becomes the message's
				// InternalMessageID.
				defs[i].MsgId = "ID:" + System.Guid.NewGuid().ToString();

				/* interpret the address to create target, and convert address to canonical form */
				string finalAddress = CreatePendingDelivery(address, defs[i]);

				/* with multiple message parts, we expect the last part to be the representative 
					* of the entire message. 
					*/
				if (i == (defs.Length - 1)) {
					((SimpleMessage) msg).Address = finalAddress;
					((SimpleMessage) msg).InternalMessageID = defs[i].MsgId;
				}
			} // end of for 1

			/* if more than one message part is detected, we need to place essential qa properties 
				* on the last message part. 
				*/
			if (defs.Length > 1) {
				CreateMultiPartMsgHeader(msg, defs);
			}

			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				int def_index;

				for (def_index = 0; def_index < defs.Length; def_index++)
				{
					AddMessageObjectToRepository(msg, defs[def_index], trans);
				} // end of for 2        

				// All parts are stored in one sub-transaction. The sync flag and the waiter signal
				// follow in a second sub-transaction, so they only happen once the parts are in.
				EndSubTransaction();

				/* signal background thread that we have message to send */
				trans = StartSubTransaction();
				SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, trans);
				SignalWaiters(trans);
				EndSubTransaction();
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_PUT_MESSAGE_ERROR), e.Message, ErrorCodes.PUT_MSG, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}

		}//end of lock
	}//end of method           
	
		
	/*
	 * Multi-part messages, since the transport mechanism sets limits on message size.
	 */
	private MessageObject CreateMultiPartMsgHeader(iAnywhere.QAnywhere.Client.QAMessage msg, MessageObject[] mdobjs)
	{
					
		// The last part is the header. It alone carries the flattened properties and the full list
		// of part ids.
		MessageObject msgHeader = mdobjs[mdobjs.Length - 1];
		byte[] props = null;

		/* copy qa properties to multipart-properties table */
		Hashtable multiPartProps = new Hashtable();
		if (msg.InReplyToID != null) {
			multiPartProps.Add("QAInReplyToID", msg.InReplyToID);
		}
		if (msg.ReplyToAddress != null) {
			multiPartProps.Add("QAReplyToAddress", Utility.ToCanonicalAddress(msg.ReplyToAddress));
		}

		/* attach multipart unique id */
		StringBuilder sb = new StringBuilder();
		for (int i = 0; i < mdobjs.Length; i ++) {
			sb.Append(mdobjs[i].MsgId);
			if (i != mdobjs.Length - 1) {
				sb.Append("|");
			}
		}

		// Example value: "ID:a|ID:b|ID:c". The ids are joined in part order, so reading them back
		// reassembles the content in the order it was split.
		multiPartProps.Add("ias_MessagePartIds", sb.ToString());

		/* create message block for the last message part */
		try{
			props = Utility.FlattenProperties((SimpleMessage) msg, multiPartProps);
		}
		catch(System.IO.IOException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_PUT_MESSAGE_ERROR), e.Message, ErrorCodes.PUT_MSG);
		}	

		msgHeader.Props = props;

		return msgHeader;
	}	
	
	private void AddMessageObjectToRepository(iAnywhere.QAnywhere.Client.QAMessage msg, MessageObject mdobj, BeanRepositoryTransaction trans) 
	{
		/* if we send message to agent itself, there's no need to synch at all */
		if (mdobj.Target == agentId)
		{
			mdobj.SyncStatus = (int) MessageSyncStatusCodes.LOCAL;
		}
		/* if not send to self, set to READY_SEND */
		else
		{
			mdobj.SyncStatus = (int) MessageSyncStatusCodes.UNKNOWN;
		}

		/* add creation of a new message delivery */
		msgRepos.Add(mdobj, trans);
		historyRepos.Add(mdobj, trans);

		/* add message properties from msg */
		PopulateMsgPropTable(msg, mdobj.MsgId, trans);
		
		LogInfo(ResMan.GetString(ResID.LOG_PUT_MSG, mdobj.MsgId));
	}

	/* convert between c++ and java time (java millis are (currTimeCpp - currTimeJava) milli seconds slower than c++) */
	private long convertCppToJavaTime(DateTime cppTime) 
	{
		// Neither date is converted between time zones; the offset is taken as the clock value
		// stands. Example: 1970-01-01 00:00:01 gives 1000.
		DateTime javaBaseTime = new DateTime(1970, 1, 1);
		return (long)cppTime.Subtract(javaBaseTime).TotalMilliseconds;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='convertJavaToCppTime']/*" />

	public DateTime convertJavaToCppTime(long javaTime) 
	{
		DateTime javaBaseTime = new DateTime(1970, 1, 1);
		return javaBaseTime.AddMilliseconds(javaTime);
	}


	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetQueueDepth(System.Int32)']/*" />

	public int GetQueueDepth(iAnywhere.QAnywhere.Client.QueueDepthFilter qdf)
	{
		return GetQueueDepth(null, qdf);
	}
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetQueueDepth(System.String,System.Int32)']/*" />

	public int GetQueueDepth(string address, iAnywhere.QAnywhere.Client.QueueDepthFilter qdf)
	{
		CheckIsOpen();

		// Queue depth needs the agent id, which InternalOpen sets.
		if (agentId == null)
		{
			ThrowError(ResMan.GetString(ResID.MSG_QUEUE_DEPTH_ERROR), ErrorCodes.QD_STOREID);
		}

		int result = 0;

		lock (mgrLock) 
		{
			CheckIsOpen();

			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();

				if (address != null) 
				{
					/* Convert message store ID into its real id */
					address = TransformAddress(address);
					address = Utility.ToCanonicalAddress(address);
				}

				if (qdf == QueueDepthFilter.INCOMING || qdf == QueueDepthFilter.ALL)
				{
					if (address == null)
					{
						// Without an address, incoming counts cover the whole store, using the
						// agentId\System pattern.
						string incomingAddressCache = Utility.ToCanonicalAddress(agentId + "\\System");
						result = msgRepos.CountAllIncoming(incomingAddressCache, agentId, trans);
					}
					else
					{
						result = msgRepos.CountIncoming(address, agentId, trans);
					}

					// A negative count is treated as a failure.
					if (result < 0)
					{
						ThrowError(ResMan.GetString(ResID.MSG_QUEUE_DEPTH_ERROR), ErrorCodes.QUEUE_DEPTH);
					}
				}

				// For ALL, the outgoing count is added to the incoming count already in result.
				if (qdf == QueueDepthFilter.OUTGOING || qdf == QueueDepthFilter.ALL)
				{
					if (address == null)
					{
						string outgoingAddressCache = Utility.ToCanonicalAddress(agentId + "\\%");
						result += msgRepos.CountAllOutgoing(outgoingAddressCache, agentId, trans);
					}
					else
					{
						result += msgRepos.CountOutgoing(address, agentId, trans);
					}

					if (result < 0)
					{
						ThrowError(ResMan.GetString(ResID.MSG_QUEUE_DEPTH_ERROR), ErrorCodes.QUEUE_DEPTH);
					}
				}
				// LOCAL replaces result and is never combined with the other filters.
				if (qdf == QueueDepthFilter.LOCAL)
				{
					if (address == null)
					{
						string localAddressCache = Utility.ToCanonicalAddress(agentId + "\\System");
						result = msgRepos.CountAllLocal(localAddressCache, agentId, trans);
					}
					else
					{
						result = msgRepos.CountLocal(address, agentId, trans);
					}

					if (result < 0)
					{
						ThrowError(ResMan.GetString(ResID.MSG_QUEUE_DEPTH_ERROR), ErrorCodes.QUEUE_DEPTH);
					}
				}

				EndSubTransaction();
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_QUEUE_DEPTH_ERROR), e.Message, ErrorCodes.QUEUE_DEPTH, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}

		return result;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='BrowseMessages(System.String)']/*" />

	public IEnumerator BrowseMessages(string address)
	{
		return BrowseMessagesByQueue(address);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='BrowseMessages']/*" />

	public IEnumerator BrowseMessages()
	{
    	lock (mgrLock) 
	    {
	    	CheckIsOpen();

			return (new BrowseEnumerator(BrowseTypes.BROWSE_ALL, null, this));
		}
	}



	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='BrowseMessagesByQueue(System.String)']/*" />

	public IEnumerator BrowseMessagesByQueue(string address)
	{
		lock (mgrLock)
		{
			CheckIsOpen();
			// The queue's messages are stored under its canonical address, as GetMessage looks them up.
			return (new BrowseEnumerator(BrowseTypes.BROWSE_BY_QUEUE, Utility.ToCanonicalAddress(TransformAddress(address)), this));
		}

	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='BrowseMessagesByID(System.String)']/*" />

	public IEnumerator BrowseMessagesByID(string msgid)
	{
		lock (mgrLock) 
		{
			CheckIsOpen();
			return (new BrowseEnumerator(BrowseTypes.BROWSE_BY_ID, msgid, this));
		}
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='BrowseMessagesBySelector(System.String)']/*" />

	public IEnumerator BrowseMessagesBySelector(string selector)
	{
		lock (mgrLock) 
		{
			CheckIsOpen();
			return (new BrowseEnumerator(BrowseTypes.BROWSE_BY_SELECTOR, selector, this));
		}
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='CancelMessage(System.String)']/*" />

	public void CancelMessage(string msgid)
	{
		lock (mgrLock) 
		{
			CheckIsOpen();

			MessageObject delivery = null;

			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();

				try{
					delivery = msgRepos.Get(msgid, trans);
				}
				catch(NotFoundException)
				{
					// An unknown message id is not an error: the sub-transaction ends and nothing
					// is cancelled.
					EndSubTransaction();
					return;
				}

				// Only a delivery whose Status is 1 and whose SyncStatus is not 1 may go on to be
				// cancelled. Every other combination raises CANCEL_SENT.
				if(delivery.Status != 1 || delivery.SyncStatus == 1)
				{
					ThrowError(ResMan.GetString(ResID.MSG_CANCEL_SENT_ERR), ErrorCodes.CANCEL_SENT);
				}

				UnackedMsg multimsg = new UnackedMsg(delivery);
				string[] msgIds = multimsg.MsgPartIds;
				
				/* 
				 * verify that all messages in this multi-part can be cancelled.
				 * Message that has already been viewed by recipient cannot be cancelled.
				 */

				if(msgRepos.CanCancelMessages(msgIds, trans))
				{
					/* cancel a message */
					delivery.Status = (int) MessageStatusCodes.CANCELLED;
					delivery.StatusTime = DateTime.Now;
					// The cancelled delivery is addressed back to its originator and marked
					// READY_SEND, and REPOS_CHG is raised below so the background sync picks it
					// up.
					delivery.Target = delivery.Originator;
					delivery.SyncStatus =(int) MessageSyncStatusCodes.UNKNOWN;

					msgRepos.UpdateDelivery(delivery, trans);
					historyRepos.Add(delivery, trans);
					
					/* cancel other multi-part messages */
					UpdateMultiMsgParts(multimsg, trans);

					/* Notify background replicator of a pending new message */
					SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, trans);
				}
				else
				{
					ThrowError(ResMan.GetString(ResID.MSG_CANCEL_SENT_ERR), ErrorCodes.CANCEL_SENT);
				}

				EndSubTransaction();
				LogInfo(ResMan.GetString(ResID.LOG_CANCEL_MSG, msgid), 6);
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(e.Message, ResMan.GetString(ResID.MSG_CANCEL_LEGAL_ERR), ErrorCodes.CANCEL_MSG, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
	}


	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='TriggerSendReceive']/*" />

	public virtual void TriggerSendReceive()
	{
		lock (mgrLock) 
		{
			CheckIsOpen();
				
			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				SetSyncFlag(SynchronizationStatusCodes.TRIG_SEND_RECEIVE, trans);
				EndSubTransaction();
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_SET_PROP_ERR), e.Message, ErrorCodes.SET_PROP, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
	}
		
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetMessageListener']/*" />

	public void SetMessageListener(string address, iAnywhere.QAnywhere.Client.MessageListener listener)
	{
		InternalSetMessageListener(address, null, listener, (int) ModelVersion.QA_1);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetMessageListenerBySelector']/*" />

	public void SetMessageListenerBySelector(string address, string selector, iAnywhere.QAnywhere.Client.MessageListener listener)
	{
		InternalSetMessageListener(address, selector, listener, (int) ModelVersion.QA_1);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetMessageListener2']/*" />

	public void SetMessageListener2(string address, iAnywhere.QAnywhere.Client.MessageListener2 listener)
	{
		InternalSetMessageListener(address, null, listener, (int) ModelVersion.QA_2);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetMessageListenerBySelector2']/*" />

	public void SetMessageListenerBySelector2(string address, string selector, iAnywhere.QAnywhere.Client.MessageListener2 listener)
	{
		InternalSetMessageListener(address, selector, listener, (int) ModelVersion.QA_2);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetExceptionListener']/*" />

	public void SetExceptionListener(string address, iAnywhere.QAnywhere.Client.ExceptionListener listener)
	{
		InternalSetExceptionListener(address, listener, (int) ModelVersion.QA_1);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetExceptionListener2']/*" />
	
	public void SetExceptionListener2(string address, iAnywhere.QAnywhere.Client.ExceptionListener2 listener)
	{
		InternalSetExceptionListener(address, listener, (int) ModelVersion.QA_2);
	}


	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetStoreProperty']/*" />

	public object GetStoreProperty(string propName)
	{
		return GetStringStoreProperty(propName);
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetBooleanStoreProperty']/*" />

	public bool GetBooleanStoreProperty(string propName)
	{
		bool returnValue = false;
		try
		{
			string s = CheckPropertyExists(propName);
			// Booleans are stored as "1" or "0", as SetBooleanStoreProperty writes them. Any other
			// text raises GET_PROP.
			if (s == "1") {
				returnValue = true;
			}
			else if(s == "0"){
				returnValue = false;
			}
			else {
				throw new System.FormatException();
			}
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetSbyteStoreProperty']/*" />

	public sbyte GetSbyteStoreProperty(string propName)
	{
		sbyte returnValue = 0;
		try
		{
			returnValue = System.SByte.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetShortStoreProperty']/*" />

	public short GetShortStoreProperty(string propName)
	{
		short returnValue = 0;
		try
		{
			returnValue = System.Int16.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetIntStoreProperty']/*" />

	public int GetIntStoreProperty(string propName)
	{
		int returnValue = 0;
		try
		{
			returnValue = System.Int32.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetLongStoreProperty']/*" />

	public long GetLongStoreProperty(string propName)
	{
		long returnValue = 0;
		try
		{
			returnValue = System.Int64.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetFloatStoreProperty']/*" />

	public float GetFloatStoreProperty(string propName)
	{
		float returnValue = (float) 0.0;
		try
		{
			returnValue = System.Single.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetDoubleStoreProperty']/*" />

	public double GetDoubleStoreProperty(string propName)
	{
		double returnValue = 0.0;
		try
		{
			returnValue = System.Double.Parse(CheckPropertyExists(propName));
		}
		catch (System.FormatException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		catch (System.OverflowException)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		return returnValue;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetStringStoreProperty']/*" />

	public string GetStringStoreProperty(string propName)
	{
		CheckIsOpen();
		if(propName == null || propName.Length == 0)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		// Names longer than 128 characters are rejected, the same limit SetStringStoreProperty
		// enforces.
		if(propName.Length > 128)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP, propName), ErrorCodes.GET_PROP);
		}
		lock (mgrLock) 
		{
			CheckIsOpen();

			// Cached values win. Every value fetched from the store is cached in props, which also
			// holds the open parameters.
			if (props[propName] != null) {
				return (string)props[propName];
			}
			
			GlobalPropertyObject prop = GetStorePropertyObject(propName);

			if (prop != null) 
			{
				props[propName] = prop.Value;
				return prop.Value;
			}

			/* if this is a property name starting with transport, handle it differently */			
			int propNameDot = propName.IndexOf(".");
			// A dotted name "a.b" is resolved indirectly. "a.Type" is looked up first; if it holds
			// "t", the value of "t.b" is returned. A name ending in a dot is not resolved this
			// way.
			if (propNameDot >= 0 && propNameDot < propName.Length - 1) {
				
				/* get the address */
				string address =  propName.Substring(0, propNameDot) + ".Type";
			
				/* check in database to see if address exists */
				string typeaddress = null;
				if (props[address] != null) 
				{
					typeaddress = (string) props[address];
				}
				else 
				{
					prop = GetStorePropertyObject(address);

					if (prop != null) 
					{
						props[address] = prop.Value;
						typeaddress = prop.Value;
					}
				}

				/* if address exists, construct the type property and look in database */
				if (typeaddress != null) 
				{
					/* first make sure transport specific address exists */
					String concataddress = typeaddress + "." + propName.Substring(propNameDot + 1);
					if (props[concataddress] != null) 
					{
						return (string) props[concataddress];
					}
					else 
					{
						prop = GetStorePropertyObject(concataddress);

						if (prop != null) 
						{
							props[concataddress] = prop.Value;
							return prop.Value;
						}
					}
				}
			}
		}//end of lock

		return null;
	}
	
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='PropertyExists']/*" />

	public bool PropertyExists(string propName)
	{
		return GetStringStoreProperty(propName) != null;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetProperty']/*" />

	public void SetProperty(string name, string val)
	{
		// Only the names listed in IsValidParameter are accepted. The value goes only into props,
		// where ProcessParameters reads it at open.
		if (!IsValidParameter(name)) {
			ThrowError(ResMan.GetString(ResID.INVALID_PARAM, name), ErrorCodes.BAD_PROP);
		}
		props[name] = val;
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetStoreProperty']/*" />

	public void SetStoreProperty(string propName, object val)
	{
		CheckIsOpen();

		if (val == null) 
		{
			SetStringStoreProperty(propName, null);
		}
		else
		{
			Type propType = val.GetType();
	
			switch (Type.GetTypeCode(propType))
			{
			
				case TypeCode.Boolean:
					SetBooleanStoreProperty(propName, (bool) val);
					break;
	
				case TypeCode.Byte:	// Map unsigned to next larger type instead of exception, as in the CLR/C#
					SetShortStoreProperty(propName, System.Convert.ToInt16((byte) val));
					break;

				case TypeCode.Char:
					SetStringStoreProperty(propName, new string((char) val, 1));
					break;

				// Conversion tries int, then long, then double. decimal.ToInt32 truncates, so 1.5m
				// is stored as 1, while 3000000000m overflows int and is stored as a long.
				case TypeCode.Decimal:
					decimal dval = (decimal)val;
					try
					{
						SetIntStoreProperty(propName, decimal.ToInt32(dval));
					}
					catch (OverflowException)
					{
						try
						{
							SetLongStoreProperty(propName, decimal.ToInt64(dval));
						}
						catch (OverflowException)
						{
							SetDoubleStoreProperty(propName, decimal.ToDouble(dval));	
						}
					}
					break;					

				case TypeCode.Double:
					SetDoubleStoreProperty(propName, (double) val);
					break;
	
				case TypeCode.Empty:
					SetStringStoreProperty(propName, null);
					break;

				case TypeCode.Int16:
					SetShortStoreProperty(propName, (short) val);
					break;
	
				case TypeCode.Int32:
					SetIntStoreProperty(propName, (int) val);
					break;
	
				case TypeCode.Int64:
					SetLongStoreProperty(propName, (long) val);
					break;
	
				case TypeCode.SByte:
					SetSbyteStoreProperty(propName, (sbyte) val);
					break;

				case TypeCode.Single:
					SetFloatStoreProperty(propName, (float) val);
					break;

				case TypeCode.String:
					SetStringStoreProperty(propName, (string) val);
					break;

				case TypeCode.UInt16:	// Map unsigned to next larger type instead of exception, as in the CLR/C#
					SetIntStoreProperty(propName, System.Convert.ToInt32((ushort) val));
					break;

				case TypeCode.UInt32:	// Map unsigned to next larger type instead of exception, as in the CLR/C#
					SetLongStoreProperty(propName, System.Convert.ToInt64((uint) val));
					break;

				// Example: UInt64.MaxValue is stored as -1.
				case TypeCode.UInt64:	// Note that the returned value may be negative; this is the documented approach; see string representation in .NET api.
					SetLongStoreProperty(propName, unchecked((long)(ulong) val));
					break;
				
				default:
					SetStringStoreProperty(propName, val.ToString());
					break;
			}
		}
	}
	
	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetBooleanStoreProperty']/*" />

	public void SetBooleanStoreProperty(string propName, bool val)
	{
		SetStringStoreProperty(propName, val ? "1" : "0");
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetSbyteStoreProperty']/*" />

	public void SetSbyteStoreProperty(string propName, sbyte val)
	{
		SetStringStoreProperty(propName, val.ToString());
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetShortStoreProperty']/*" />

	public void SetShortStoreProperty(string propName, short val)
	{
		SetStringStoreProperty(propName, val.ToString());
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetIntStoreProperty']/*" />

	public void SetIntStoreProperty(string propName, int val)
	{
		// Keeps the in-memory delivery limit in step with the stored property.
		if (propName.Equals("ias_MaxDeliveryAttempts"))
		{
			maxDeliveryCount = val;
		}
		SetStringStoreProperty(propName, val.ToString());
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetLongStoreProperty']/*" />

	public void SetLongStoreProperty(string propName, long val)
	{
		SetStringStoreProperty(propName, val.ToString());
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetFloatStoreProperty']/*" />

	public void SetFloatStoreProperty(string propName, float val)
	{
		SetStringStoreProperty(propName, val.ToString());
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetDoubleStoreProperty']/*" />

	public void SetDoubleStoreProperty(string propName, double val)
	{
		SetStringStoreProperty(propName, val.ToString());
	}		

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='SetStringStoreProperty']/*" />

	public void SetStringStoreProperty(string propName, string val)
	{
		// Names starting with "ias_" are reserved. The only one callers may set is
		// ias_MaxDeliveryAttempts.
		if (propName == null || propName.Length == 0 || propName.StartsWith("ias_") && !propName.Equals("ias_MaxDeliveryAttempts"))
		{
			ThrowError(ResMan.GetString(ResID.MSG_SET_PROP_ERR), ResMan.GetString(ResID.INVALID_PROP_NAME, propName), ErrorCodes.SET_PROP);
		}
		if (propName.Length > 128) 
		{
			ThrowError(ResMan.GetString(ResID.MSG_SET_PROP_ERR), ResMan.GetString(ResID.PROP_NAME_TOO_LONG), ErrorCodes.SET_PROP);
		}
		
		InternalSetStringStoreProperty(propName, val);
	}
	
	internal void InternalSetStringStoreProperty(string propName, string val) 
	{
		lock (mgrLock) 
		{
			CheckIsOpen();

			// The cache is updated before the store is written.
			props[propName] = val;
			GlobalPropertyObject prop = new GlobalPropertyObject();
			prop.Name = propName;
			prop.Value = val;
			prop.Last_Modified = null;
		
			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				// A null value never creates a row. An existing row is updated to null, and a
				// missing row is left missing.
				if (val != null) // no need to insert if the value is null
				{
					globalPropRepos.Upsert(prop, trans);
				}
				else
				{
					try
					{
						globalPropRepos.Get(propName, trans);
						globalPropRepos.Update(prop, trans);
					} catch (NotFoundException) {}
				}
				EndSubTransaction();
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_SET_PROP_ERR), e.Message, ErrorCodes.SET_PROP, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='GetStorePropertyNames']/*" />

	public IEnumerator GetStorePropertyNames()
	{
		lock (mgrLock) 
		{
			CheckIsOpen();

			IEnumerator myEnum =  null;

			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				myEnum = globalPropRepos.GetNames(trans);
				EndSubTransaction();
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), e.Message, ErrorCodes.GET_PROP, e.ErrorCode);
			}
			finally
			{
				CleanUpSubTransaction();
			}

			return myEnum;
		}//end of lock
	}

	/*
	 * Internal methods
	 */
	internal object GetProperty(string propName)
	{
		if (!IsValidParameter(propName)) {
			ThrowError(ResMan.GetString(ResID.INVALID_PARAM, propName), ErrorCodes.BAD_PROP);
		}

		return props[propName];
	}


	internal StoreTypes StoreType
	{
		get { return storeType; }
	}

			
	internal void LogInfo(string msg)
	{
		if (logger == null) {

			/* do nothing */

		} else {

			try 
			{
				logger.Info(msg);
			} 
			catch (System.IO.IOException e) 
			{
				LogError(e.Message, ResMan.GetString(ResID.LOG_ERROR), ErrorCodes.LOG);
			}
		}
	}

	internal void LogInfo(string msg, int verbosity)
	{
		if (logger == null) {

			/* do nothing */

		} else {

			try 
			{
				logger.Info(msg, verbosity);
			} 
			catch (System.IO.IOException e) 
			{
				LogError(e.Message, ResMan.GetString(ResID.LOG_ERROR), ErrorCodes.LOG);
			}
		}
	}

	internal void LogError(string err, string source, ErrorCodes code)
	{		
		if (logger == null) {

			/* do nothing */

		} else {
			
			try 
			{
				logger.Error(err, source, code);
			} 
			catch (System.IO.IOException) 
			{
			}
		}
	}

	internal void LogError(string err, ErrorCodes code)
	{
		LogError(err, null, code);
	}

	internal void ThrowError(string err, string source, ErrorCodes code)
	{
		ThrowError(err, source, code, -1);
	}
	
	internal void ThrowError(string err, ErrorCodes code)
	{
		ThrowError(err, null, code, -1);

	}

	internal void ThrowError(string err, ErrorCodes code, int nativeCode)
	{
		ThrowError(err, null, code, nativeCode);
	}

	internal void ThrowError(string err, string source, ErrorCodes code, int nativeCode)
	{
		// -1 means no native code. Any other code is prefixed to the source as "[code] ". The
		// method always throws.
		if (nativeCode == -1)
		{
			LogError(err, source, code);
		}
		else
		{
			LogError(err, "[" + nativeCode + "] " + source, code);
		}
		throw new QAExceptionImpl(err, (int) code, nativeCode, source);
	}

	internal bool IsValidParameter(string paramName)
	{
		if (paramName.Equals("LOG_FILE") ||
		    paramName.Equals("LOG_LEVEL") || 
		    paramName.Equals("CONNECT_PARAMS") ||
		    paramName.Equals("MAX_IN_MEMORY_MESSAGE_SIZE") ||
		    paramName.Equals("COMPRESSION_LEVEL") ||
		    paramName.Equals("RECEIVER_INTERVAL") ||
			paramName.Equals("USER") ||
			paramName.Equals("DATABASE_TYPE")) {

			return true;
		}

		return false;
	}

	/// <summary> Returns true if this message store is locally-connected only (as set in Init by property "ias_StoreInitializedAsLocal",
	/// indicating the connection mode at QAManager.Open().
	/// </summary>
	/// <returns>True if the store is initialized as local-only, false otherwise</returns>
	internal bool IsStoreLocalOnly()
	{
		return localOnly;
	}
	
	/* check if the message store is closed */
	internal void CheckIsOpen()
	{
		if (!this.isOpen) {
			ThrowError(ResMan.GetString(ResID.STORE_NOT_OPEN), ErrorCodes.NOT_OPEN);
		}
	}
	
	
	internal iAnywhere.QAnywhere.Client.QAMessage GetMessageNoWait(string address, iAnywhere.QAnywhere.Client.AcknowledgementMode mode, string selector)
	{
		CheckIsOpen();

		if(address == null || address.Equals("")) 
		{
			ThrowError(ResMan.GetString(ResID.ADDR_NULL), ErrorCodes.NO_DEST);
		}

		/* Convert alias into its real id */
		address = TransformAddress(address);

		// convert address to canonical form
		address = Utility.ToCanonicalAddress(address);

		/* construct where clause to retrieve a non-expired message*/
		string whereClause = "Address = ? and (ReceiverId is null or ReceiverId <> ? ) and (Status in ( 1, 10 ) ) and (Status = 10 or Expires is null or Expires > current timestamp) and Kind & 16 = 0 ";
		ArrayList refs = null;
		
		if (selector != null) 
		{
			ExpressionUnparser unparser = ExpressionUnparser.GetUnparser(storeType);

			try {
				selector = unparser.RuleToSql(selector);
			}
			catch (ParserException e) {
				ThrowError(ResMan.GetString(ResID.MSG_GET_MESSAGE_ERROR), e.Message, ErrorCodes.SELECTOR_SYN);
			}
			
			/* find where clauses in the RPN representing properties used in the selector */
			refs = unparser.GetPropRefs();
			whereClause += " and (" + selector + ")";
		}
		
		Filter filter;
		if (refs == null) 
		{
			// A selector that references properties needs FilterBySelector, which is given those
			// references. Without a selector a plain condition filter is enough.
			filter = new FilterByCondition(whereClause, (int) QueuePriorities.ORDINARY_PRIORITY, SchemaNames.BASIC_ORDER_BY);
		} 
		else 
		{
			filter = new FilterBySelector(null, whereClause, (int) QueuePriorities.ORDINARY_PRIORITY, refs, SchemaNames.BASIC_ORDER_BY);
		}
		
		object[] paramz = new object[2];
		paramz[0] = address;
		paramz[1] = receiverid;

		iAnywhere.QAnywhere.Client.QAMessage retMsg;

		lock (mgrLock) 
		{
			CheckIsOpen();

			retMsg = GetMessageByFilterNoWait(filter, paramz, mode);
		}

		if (retMsg != null) {
			LogInfo(ResMan.GetString(ResID.LOG_RECEIVED_MSG, retMsg.MessageID));
		}

		return retMsg;
	}

	/*
	 * convert QAnywhere.Client message to Message Delivery object, if the message body is 
	 * above max send size, break it into multiple delivery objects.  
	 */
	internal MessageObject[] QAMessageToMessageDeliveryObject(iAnywhere.QAnywhere.Client.QAMessage msg, long ttl, int maxMsgSize) 
	{
		int messagePriority = msg.Priority;
		byte[] content = null;
		int size = -1;
		int kind = (int)MessageKindCodes.BINARY_KIND;
		
		/* get content and properties */
		if (msg is SimpleTextMessage) 
		{
			SimpleTextMessage stmsg = (SimpleTextMessage) msg;
			// Text is encoded as UTF-8. Null text gives null content and therefore a single part
			// with no chunk.
			content = (null == stmsg.Text)?null:Encoding.UTF8.GetBytes(stmsg.Text);
			kind = (int)MessageKindCodes.TEXT_KIND;
			size = (int) stmsg.TextLength;
		}
		else if ( msg is SimpleBinaryMessage)
		{
			SimpleBinaryMessage smsg = (SimpleBinaryMessage) msg;
			content = smsg.ContentBytes;
			kind = (int)MessageKindCodes.BINARY_KIND;
			size = (int)smsg.BodyLength;
		}

		/* compress message content if asked to do so */
		if (compressionLevel > 0)
		{
			try
			{
				CompressHelper cHelper = new CompressHelper(content);				
				content = cHelper.CompressAll(compressionLevel);
			}
			catch (DllNotFoundException)
			{
				ThrowError(ResMan.GetString(ResID.COMPRESS_DLL_FAILURE), ErrorCodes.PUT_MSG);
			}

			/* add ias_Compressed property which is true */
			msg.SetBooleanProperty("ias_Compressed", true);
		}
	
		// The expiry is computed once, so all parts of a message share the same expiry time.
		DateTime dueTimeStamp = DateTime.Now.AddMilliseconds((double)ttl);

		/* break content body into several parts if needed */
		int numMsgs = 0;
		// No upload limit (-1 by default), null content or empty content all produce exactly one
		// part.
		if (maxMsgSize <= 0 || content == null || content.Length == 0) 
		{
			numMsgs = 1;
		}
		else
		{
			int len = content.Length;
			// Part count example: 2500 bytes with maxMsgSize 1000 gives 3 parts of 1000, 1000 and
			// 500 bytes. The count is measured on the content after compression.
			while(len > 0)
			{
				len -= maxMsgSize;
				numMsgs ++;
			}
		}

		/* set multi-part message. The last one is the one that records the whole content length */
		MessageObject[] msgContents = new MessageObject[numMsgs];
		int consumed = 0;
		int writtenMsgs = 0;
		int ii = 0;

		while (ii < numMsgs) 
		{
			int end = consumed + maxMsgSize;
			byte[] chunk;

			if (content == null) 
			{
				chunk = null;
			} 
			else 
			{
				// end <= 0 covers a maxMsgSize of zero or less, which yields one part holding
				// everything. It also covers an int overflow of consumed + maxMsgSize. The last
				// part is always trimmed to the content length.
				if (end <= 0 || end > content.Length) 
				{
					end = content.Length;
				}
                chunk = new byte[end - consumed];
				Array.Copy(content, consumed, chunk, 0, chunk.Length);
			}

            MessageObject def = new MessageObject();

			// Every part except the last carries MULTI_MESSAGE_KIND. The last part keeps the plain
			// kind and stands for the whole message.
			if (ii != numMsgs - 1) 
			{
				def.Kind = kind | (int)MessageKindCodes.MULTI_MESSAGE_KIND;
			} 
			else 
			{
				def.Kind = kind;
			}

			// Every part records the size of the whole message body, not the size of its own
			// chunk.
			def.ContentSize = size;
			def.Content = chunk;

			/* expiry time */
			if (ttl == 0)
			{
				def.Expires = null; /* expires never */
			}
			else 
			{
				def.Expires = dueTimeStamp;
			}

			def.Priority = messagePriority;

			/* delivery's originating address */
			def.Originator = agentId;

			msgContents[writtenMsgs] = def;
			writtenMsgs++;
			consumed = end;
			ii++;
		}

		/* set message properties on single content delivery object */
		if (numMsgs == 1) 
		{
			byte[] props = null;
			Hashtable multiPartProps = new Hashtable();

			if (msg.InReplyToID != null) {
				multiPartProps.Add("QAInReplyToID", msg.InReplyToID);
			}
			if (msg.ReplyToAddress != null) {
				multiPartProps.Add("QAReplyToAddress", Utility.ToCanonicalAddress(msg.ReplyToAddress));
			}
            props = Utility.FlattenProperties((SimpleMessage) msg, multiPartProps);
			msgContents[0].Props = props;
		}

		return msgContents;
	}

	/*
	 * convert UnackedMsg to QAnywhere.Client message
	 */
	internal iAnywhere.QAnywhere.Client.QAMessage MessageDeliveryToQAMessage(UnackedMsg unackedMsg, BeanRepositoryTransaction trans) 
	{
		MessageObject msgObj = unackedMsg.MsgObject;

		int deliveryCount = 0;
	
		/* populate QAnywhere.Client message from message delivery object */
		SimpleMessage msg = PopulateQAMessageContent(unackedMsg, trans);

		msg.Reset();

		msg.InternalContentSize = msgObj.ContentSize;

		msg.InternalMessageID = msgObj.MsgId;

		if (msg.GetProperty("ias_Timestamp") != null)
		{
			// ias_Timestamp holds milliseconds since 1970, as set by PutMessageTimeToLive.
			long javaTimestamp = (long)msg.GetProperty("ias_Timestamp");
			msg.InternalTimestamp = convertJavaToCppTime(javaTimestamp);
		}
		msg.InternalExpiration = msgObj.Expires;
		msg.Address = Utility.FromCanonicalAddress(msgObj.Address);
		msg.Priority = msgObj.Priority;
		msg.SetStringProperty("ias_Originator", msgObj.Originator);
		
		/* populate delivery count */
		try
		{
			MessagePropsObject prop = new MessagePropsObject();
			prop.MsgId = msgObj.MsgId;
			prop.Name = "ias_DeliveryCount";
			msgPropsRepos.Get(prop, trans);
			deliveryCount = Int32.Parse(prop.Value);
		}
		catch (NotFoundException) 
		{
		}
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_MESSAGE_ERROR), e.Message, ErrorCodes.GET_MSG, e.ErrorCode);
		}
		
		// Redelivered means the count is above 1. A missing count reads as 0.
		if (deliveryCount > 1)
		{
			msg.InternalRedelivered = true;
		}

		msg.SetIntProperty("ias_DeliveryCount", deliveryCount);
		
		return msg;
	}


	private SimpleMessage PopulateQAMessageContent(UnackedMsg unackedMsg, BeanRepositoryTransaction trans) 
	{
		MessageObject msgObj = unackedMsg.MsgObject;
		Hashtable mprops = null;

		try
		{
			mprops = Utility.UnflattenProperties(msgObj.Props);
		}
		catch (System.IO.IOException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), e.Message, ErrorCodes.CLIENT_PROPS);
		}

		long contentSize = msgObj.ContentSize;
	
		// A message is read fully into memory only if its recorded size is at most maxInMemory (1
		// MiB unless configured). Larger messages get their content written through WriteContent
		// instead.
		bool fitOnMemory = contentSize <= maxInMemory;
		
		/* check to make sure we don't access stream in auto acknowledgement mode, which deletes bytes on reads */
		if (!fitOnMemory && mode == AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT)
		{
			ThrowError(ResMan.GetString(ResID.EOF), ErrorCodes.EOF);
		}

		// A negative content size yields an in-memory message with no content at all.
		if (contentSize < 0)
		{
			msgObj.Content = null;
			return CreateQAMessage(msgObj.Kind, msgObj.MsgId, mprops, null, true, trans);
		}

		if (!fitOnMemory)
		{
			SimpleMessage msg = CreateQAMessage(msgObj.Kind, msgObj.MsgId, mprops, null, false, trans);
			msg.WriteContent(trans, unackedMsg);
			return msg;
		}

		/* read in all the bytes at once and pass it down if fitOnMemory is true */
		byte[] buffer;
		// Buffer size example: with contentSize 1000 and maxInMemory 1048576, the buffer is
		// 1000*4+10 = 4010 bytes. When four times the size reaches maxInMemory, the buffer is
		// capped at maxInMemory. The buffer is only scratch space: ReadContentFromMsg loops until
		// a part is drained, so a small buffer costs extra reads but loses no bytes.
		if (contentSize * 4 < maxInMemory)
		{
			buffer = new byte[(int)(contentSize*4) + 10];
		}
		else
		{
			buffer = new byte[(int)maxInMemory];
		}

		System.IO.MemoryStream mstrm = new System.IO.MemoryStream(); 

		string[] msgIds = unackedMsg.MsgPartIds;

		/* read all the bytes from each message part into a temporary memory stream */ 
		for (int k = 0; k < msgIds.Length; k++) 
		{
			// Parts are appended in MsgPartIds order, which is the order PutMessageTimeToLive
			// split them.
			ReadContentFromMsg(msgIds[k], buffer, mstrm, trans);
		}//end of for 
    
		byte[] bytes = mstrm.ToArray();

		/* uncompress message content if asked to do so */
		if (mprops["ias_Compressed"] != null && (bool)mprops["ias_Compressed"])
		{
			try
			{
				CompressHelper cHelper = new CompressHelper(bytes);
				bytes = cHelper.UncompressAll();
			}
			catch (DllNotFoundException)
			{
				ThrowError(ResMan.GetString(ResID.COMPRESS_DLL_FAILURE), ErrorCodes.GET_MSG);
			}
		}

		// An empty body comes back as a zero-length array rather than null, as long as the
		// recorded size is 0.
		if(bytes == null && msgObj.ContentSize == 0)
		{
			bytes = new byte[0];
		}

		msgObj.Content = bytes;

		/* return the message */
		return CreateQAMessage(msgObj.Kind, msgObj.MsgId, mprops, bytes, true, trans);
	}

	/* read in all the bytes at once - for each message part */
	private void ReadContentFromMsg(string msgid, byte[] buffer, MemoryStream mstrm, BeanRepositoryTransaction trans) 
	{
		int bufferOffset = 0;
		while (true) 
		{
			try
			{
				// Offsets advance by the number of bytes read, and reading stops at the first read
				// that returns zero or less.
				int bytesRead = (int)msgRepos.GetContentBytes(msgid, bufferOffset, buffer, trans);
				if (bytesRead <= 0)
				{
					break;
				}
				mstrm.Write(buffer, 0, bytesRead);
				bufferOffset += bytesRead;
			}
			catch (BeanRepositoryException e)
			{
				ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), e.Message, ErrorCodes.GET_PROP, e.ErrorCode);
			}
		}
	}

	/* a class responsible for creating the corresponding Message type */
	private SimpleMessage CreateQAMessage(int kind, string msgid, Hashtable mprops, byte[] contentBytes, bool fitInMemory, BeanRepositoryTransaction trans) 
	{
		SimpleMessage msg;
		switch (kind)
		{
			/* Binary message */
			case (int)MessageKindCodes.BINARY_KIND:

				SimpleBinaryMessage bin = new SimpleBinaryMessage(agentId, this);

				/* set message's properties */
				SetMessageProperties(bin, mprops);
				bin.InternalMessageID = msgid;

				if (fitInMemory && contentBytes != null)
				{
					bin.WriteBinary(contentBytes, 0, contentBytes.Length);
				}

				msg = bin;
				break;

			/* Text message: default to TEXT_KIND for unidentified kind */
			case (int)MessageKindCodes.TEXT_KIND:
			// Any kind that is not BINARY_KIND is read as text.
			default:
				SimpleTextMessage txt = new SimpleTextMessage(agentId, this);

				/* set message properties */
				SetMessageProperties(txt, mprops);
				txt.InternalMessageID = msgid;
				
				if (fitInMemory)
				{
					String text = null;
					if (contentBytes != null)
					{
						// The bytes are decoded as UTF-8, the same encoding
						// QAMessageToMessageDeliveryObject used for text.
						Decoder decoder = Encoding.UTF8.GetDecoder();
						char[] ch = new char[decoder.GetCharCount(contentBytes, 0, contentBytes.Length)];
						decoder.GetChars(contentBytes, 0, contentBytes.Length, ch, 0);
						text = new string(ch);
					}
					txt.Text = text;
				}
				msg = txt;
				break;

		}
		
		msg.InternalInMemory = fitInMemory;
		return msg;
	}

	/*
	 * For a received multi-part message, responsible for updating the messages in the queue once the QAMessage is obtained. 
	 */

	protected void UpdateMultiMsgParts(UnackedMsg msg, BeanRepositoryTransaction trans) 
	{
		// A single-part message has no other parts to update.
		if (!msg.IsMultiPartMsg) return;

		/* get message part IDs */
		string[] ids = msg.MsgPartIds;

		/* get message delivery - which is different from iAnywhere.QAnywhere.Client message */
		DeliveryObject del = msg.MsgObject;

		/* save the original kind - we need to set each message kind to be (kind | IDS_MTP) */
		int kind = del.Kind;
		string saved = del.MsgId;

		del.Kind = kind | (int) MessageKindCodes.MULTI_MESSAGE_KIND;

		/* for every message part in the queue, update the message state */
		for (int j = 0; j < ids.Length - 1; j++) 
		{
			// Every part except the last is rewritten from the fields of del, with
			// MULTI_MESSAGE_KIND and the part's own id. The last part is the delivery itself, and
			// its caller updates it.
			del.MsgId = ids[j];
			msgRepos.UpdateDelivery(del, trans);
		}//end of for

		// Kind and id are restored so the caller's delivery object leaves this method unchanged.
		del.Kind = kind;
		del.MsgId = saved;
	}

	/* set message properties for iAnywhere.QAnywhere.Client message */
	private void SetMessageProperties(SimpleMessage msg, Hashtable mprops)
	{
		IEnumerator keyIter = mprops.Keys.GetEnumerator();

		while (keyIter.MoveNext()) 
		{
			string key = (string)keyIter.Current;
			
			if (key.Equals("QAInReplyToID")) {
				msg.InReplyToID = (string)mprops[key];
			} else if (key.Equals("QAReplyToAddress")) {
				msg.ReplyToAddress = Utility.FromCanonicalAddress((string)mprops[key]) ;
			} else {
				msg.SetProperty(key, mprops[key]);
			}

		}//end of while
	}

	protected GlobalPropertyObject GetStorePropertyObject(string propName)
	{
		try
		{
			BeanRepositoryTransaction trans = StartSubTransaction();
			GlobalPropertyObject prop = globalPropRepos.Get(propName, trans);
			EndSubTransaction();
			return prop;
		}
		catch (NotFoundException)
		{
			// A missing property yields null. The sub-transaction ends normally in that case.
			EndSubTransaction();
			return null;
		}
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), e.Message, ErrorCodes.GET_PROP, e.ErrorCode);
		}
		finally
		{
			CleanUpSubTransaction();
		}

		/* should not reach here */
		return null;
	}

	protected virtual void SetSyncFlag(SynchronizationStatusCodes syncStat, BeanRepositoryTransaction trans)
	{
		syncAgent.Synchronize((int) syncStat, trans);
	}

	protected virtual void SignalWaiters(BeanRepositoryTransaction trans)
	{
		syncAgent.SignalWaiters(trans);
	}

	protected void InternalOpen()
	{
		if ( isOpen == true)
		{
			return;
		}
		/* receiver ID (if receiver has one) is unique to a single open-close life cycle */
		receiverid = System.Guid.NewGuid().ToString();

		ProcessParameters();

		reposFactory.Open();

		try
		{
			msgRepos = reposFactory.CreateMessageRepository();
			globalPropRepos = reposFactory.CreateGlobalPropsRepository();
			msgPropsRepos = reposFactory.CreateMessagePropsRepository();
			historyRepos = reposFactory.CreateHistoryRepository();
			syncAgent = reposFactory.CreateSyncAgent();
		}
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_STORE_NOT_STARTED), e.Message, ErrorCodes.MSGSTORE_CONN, e.ErrorCode);
		}

		// isOpen is set before initialization because StartSubTransaction and Close are used from
		// here on. Any failure after this point closes the store again before the error
		// propagates.
		this.isOpen = true;

		try
		{
			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				syncAgent.Initialize(null, trans);
				agentId = syncAgent.GetAgentId();
				EndSubTransaction();
			}
			finally
			{
				CleanUpSubTransaction();
			}

			/* get max delivery attempts count */
			maxDeliveryCount = -1;
			// A cached ias_MaxDeliveryAttempts takes precedence. Otherwise the stored value is
			// used, or -1 when absent, and either result is cached as a string.
			if (this.props["ias_MaxDeliveryAttempts"] == null)
			{
				try
				{
					BeanRepositoryTransaction trans = StartSubTransaction();
					GlobalPropertyObject prop = globalPropRepos.Get("ias_MaxDeliveryAttempts", trans);
					EndSubTransaction();
					maxDeliveryCount = Int32.Parse(prop.Value);
				}
				catch (NotFoundException)
				{
				}
				finally
				{
					CleanUpSubTransaction();
				}
				props["ias_MaxDeliveryAttempts"] = maxDeliveryCount.ToString();
			}
			else 
			{
				maxDeliveryCount = Int32.Parse((string)props["ias_MaxDeliveryAttempts"]);
			}
			
			/* get the current upload size, overrides existing value */
			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				GlobalPropertyObject prop = globalPropRepos.Get("ias_MaxUploadSize", trans);
				EndSubTransaction();
				// The stored ias_MaxUploadSize replaces the -1 set in the constructor. Without it,
				// messages are never split.
				maxUploadSize = Int32.Parse(prop.Value);
			}
			catch (NotFoundException)
			{
			}
			finally
			{
				CleanUpSubTransaction();
			}

			/* get whether store is initialized as a local store only (by "ias_StoreInitializedAsLocal" property = true/false */ 
			try
			{
				BeanRepositoryTransaction trans = StartSubTransaction();
				GlobalPropertyObject prop = globalPropRepos.Get("ias_StoreInitializedAsLocal", trans);
				EndSubTransaction();
				// Any casing of "true" counts. A missing property leaves localOnly false.
				localOnly = prop.Value.Equals("true", StringComparison.OrdinalIgnoreCase);
			}
			catch (NotFoundException)
			{
			}
			finally
			{
				CleanUpSubTransaction();
			}
		}
		catch (QAExceptionImpl)
		{
			try
			{
				Close();
			}
			catch (Exception)
			{
			}
			throw;
		}
		catch (BeanRepositoryException e)
		{
			try
			{
				Close();
			}
			catch (Exception)
			{
			}
			ThrowError(ResMan.GetString(ResID.MSG_INIT_ERROR), e.Message, ErrorCodes.INIT, e.ErrorCode);
		}
		
		LogInfo(ResMan.GetString(ResID.LOG_OPEN, agentId));
	}

	///<include href="extdocs.xml" path="doc/class[@name='QAManagerBase']/method[@name='ReOpen']/*" />

	public void ReOpen()
	{
		CheckIsOpen();

		// Only a user thread closes and reopens the store here. The listener thread cannot do it,
		// because Close joins that thread and a thread that joins itself never returns. From the
		// listener thread a reset is scheduled instead.
		if (!(listenerThreadObj != null && System.Threading.Thread.CurrentThread.Equals(listenerThread))) {

			/* if this is a call from user thread, close and restart the agent */
			Close();
			if (Mode == AcknowledgementMode.TRANSACTIONAL)
			{
				((QATransactionalManager) this).Open();
			}
			else
			{
				((QAManager) this).Open(Mode);
			}
		} 
		else 
		{
			/* if this is a call from background thread, schedule a reset */
			listenerThreadObj.SetReset(true);
		}
	}
	
	/*
	 * If the delivery count of this message exceeds 
	 * the max permissible value, this method returns false
	 * else true.
	 */
	protected bool SetAndCheckDeliveryCount(ContentObject cobj, BeanRepositoryTransaction trans)
	{
		int msgDeliveryCount = IncrementMsgDeliveryCount(cobj, trans);

		// A maxDeliveryCount of -1 means there is no limit.
		if (msgDeliveryCount > maxDeliveryCount && maxDeliveryCount != -1)
		{
			return false;
		}
		
		return true;
	}
	
	/*
	 * Increment and Return message delivery count 
	 */
	protected int IncrementMsgDeliveryCount(ContentObject cobj, BeanRepositoryTransaction trans)
	{
		int msgDeliveryCount = 0;

		MessagePropsObject prop = new MessagePropsObject();
		try
		{
			try
			{
				prop.MsgId = ((MessageObject)cobj).MsgId;
				prop.Name = "ias_DeliveryCount";
				msgPropsRepos.Get(prop, trans);
				msgDeliveryCount = Int32.Parse(prop.Value);
			}
			catch (NotFoundException)
			{
			}

			// Counting starts at 1, because the first delivery increments the missing count from
			// 0.
			msgDeliveryCount++;
			prop.Value = msgDeliveryCount.ToString();
			msgPropsRepos.Upsert(prop, trans);
		}
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_MESSAGE_ERROR), e.Message, ErrorCodes.GET_MSG, e.ErrorCode);
		}

		return msgDeliveryCount;
	}

	/* process input parameters */
	private void ProcessParameters()
	{
		try
		{
			int logLevel = 0;

			// LOG_FILE on its own turns on logging at level 1. LOG_LEVEL overrides it and must be
			// between 0 and 6, and level 0 creates no logger.
			if (props["LOG_FILE"] != null) 
			{ 
				logLevel = 1;
			} 

			/* verify logging info */
			if (props["LOG_LEVEL"] != null) 
			{
				logLevel = System.Int32.Parse((string)props["LOG_LEVEL"]); 
				if (logLevel > 6 || logLevel < 0) 
				{
					throw new System.FormatException();
				}
			}

			if (logLevel > 0)
			{
				logger = new Logger((string)props["LOG_FILE"], logLevel); 
				LogInfo(ResMan.GetString(ResID.LOG_PROCESS_PARAM));
			}

			/* verify compression level: valid range is 0-9 */
			compressionLevel = 0; //default
			if (props["COMPRESSION_LEVEL"] != null) 
			{
				compressionLevel = System.Int32.Parse((string)props["COMPRESSION_LEVEL"]);
				if (compressionLevel > 9 || compressionLevel < 0) 
				{
					throw new System.FormatException();
				}
			}

			/* verify maximum message memory */
			maxInMemory = 1024*1024; //default
			if (props["MAX_IN_MEMORY_MESSAGE_SIZE"] != null)
			{
				maxInMemory = System.Int64.Parse((string)props["MAX_IN_MEMORY_MESSAGE_SIZE"]);
				if (maxInMemory < 0)
				{
					throw new System.FormatException();
				}
				// Odd sizes are rounded up to even, for example 1001 becomes 1002. Zero is
				// accepted.
				maxInMemory += maxInMemory % 2;
			}			

			/* verify database type */
			string dbType = "";
			if (props["DATABASE_TYPE"] != null)
			{
				dbType = (string)props["DATABASE_TYPE"];
				// The type name is matched case-insensitively. When it is unset, the default
				// SQL_ANYWHERE from the constructor stays.
				if (dbType.ToLower().Equals("sqlanywhere"))
				{
					storeType = StoreTypes.SQL_ANYWHERE;					
				}
				else if (dbType.ToLower().Equals("ultralite"))
				{
					storeType = StoreTypes.ULTRALITE;
				}
				else
				{
					throw new FormatException();
				}
			}

			/* verify receiver interval */
			if (props["RECEIVER_INTERVAL"] != null)
			{
				receiverInterval = Int32.Parse((string)props["RECEIVER_INTERVAL"]);
				if (receiverInterval < 0)
				{
					throw new FormatException();
				}
			}
			
			LogInfo("LOG_FILE=" + (string)props["LOG_FILE"]);
			String paramsToLog;
			if (props["CONNECT_PARAMS"] == null)
			{
				paramsToLog = ";" + "dbf=qanywhere.udb;uid=ml_qa_user;pwd=<password>" + ";";
			}
			else
			{
				paramsToLog = ";" + (string)props["CONNECT_PARAMS"] + ";";
			}
			// Do simple masking of password in log before outputting (pwd=*** --> pwd=****; pwd=xxx -- pwd=****)
			System.Text.RegularExpressions.Regex pwdMasker = new System.Text.RegularExpressions.Regex("[;][Pp][Ww][Dd][=]([^;]+)");
			paramsToLog = pwdMasker.Replace(paramsToLog, ";pwd=****");
			LogInfo("CONNECT_PARAMS=" + paramsToLog.Substring(1, paramsToLog.Length-1));
			LogInfo("DATABASE_TYPE=" + dbType);
			LogInfo("COMPRESSION_LEVEL=" + compressionLevel); 
			LogInfo("MAX_IN_MEMORY_MESSAGE_SIZE=" + maxInMemory);
		}
		catch (System.FormatException)
		{
			// Every out-of-range value, and every unparsable value that Parse reports as
			// FormatException, ends in INVALID_PARAM_VAL.
			ThrowError(ResMan.GetString(ResID.INVALID_PARAM_VAL), ErrorCodes.INIT);
		}
		catch (System.IO.IOException e)
		{
			ThrowError(ResMan.GetString(ResID.LOG_ERROR), e.Message, ErrorCodes.LOG);
		}

	}
	
	private string CheckPropertyExists(string propName)
	{
		string val = GetStringStoreProperty(propName);

		if (val == null)
		{
			ThrowError(ResMan.GetString(ResID.MSG_GET_PROP_ERR), ResMan.GetString(ResID.PROP_NULL, propName), ErrorCodes.GET_PROP);
		}

		return val;
	}

	private string TransformAddress(string addr) 
	{
		/* check if it's store id */
		if (addr.IndexOf('\\') == -1) {
					// A name without a backslash is taken as a queue of this store. For example
					// "q1" becomes agentId + "\q1".
					addr = agentId + '\\' + addr;
		}
		return addr;
	}

	private string CreatePendingDelivery(string address, MessageObject delivery) 
	{
		address = TransformAddress(address);

		// The target store id is everything before the first backslash.
		int index = address.IndexOf('\\');
		/* get target store id and address */
		delivery.Target = address.Substring(0, index);

		/* save address */
		string finalAddress = address;

		/* convert to canonical form */
		delivery.Address = Utility.ToCanonicalAddress(address);

		/* set status to PENDINGSEND */
		delivery.Status = (int) MessageStatusCodes.PENDING_SEND;
		
		/* set status to PENDING_SEND time */
		delivery.StatusTime = DateTime.Now;

		return finalAddress;
	}

	private void PopulateMsgPropTable(iAnywhere.QAnywhere.Client.QAMessage msg, string msgId, BeanRepositoryTransaction trans) 
	{
		MessagePropsObject prop = new MessagePropsObject();
		prop.MsgId = msgId;

		IEnumerator iter = msg.GetPropertyNames();
		while (iter.MoveNext()) 
		{
			string name = (string)iter.Current;
			prop.Name = name;

			object objVal = msg.GetProperty(name);
			if (objVal == null) 
			{
				prop.Value = null;
			} 
			else 
			{
				if (objVal is bool)
				{
					// Booleans are stored as "1" or "0", matching the store property format.
					prop.Value = (bool)objVal ? "1" : "0";
				}
				else
				{
					prop.Value = objVal.ToString();
				}
			}
			msgPropsRepos.Add(prop, trans);
		}
	}

	private void InternalSetExceptionListener(string address, Object listener, int type) 
	{
		if(address == null || address.Equals("")) 
		{
			ThrowError(ResMan.GetString(ResID.ADDR_NULL), ErrorCodes.NO_DEST);
		}

		lock (mgrLock) 
		{
			/* inspect if we already have a message listener set on this address */
			ListenerInfo linfo = (ListenerInfo) msgListeners[address];

			// Removing the exception listener drops the whole entry only if no message listener
			// shares it.
			if (null == listener)
			{
				if (null != linfo)
				{
					if (null == linfo.MsgListener)
					{
						/* remove the entry altogether if there are no listeners */
						msgListeners[address] = null;
					}
					else 
					{
						linfo.ExListener = null;
					}
				}
			}
			else
			{
				/* create new entry if we don't have an existing entry */
				if (null == linfo || linfo.Type != type)
				{
					linfo = new ListenerInfo(null, type, null, listener);
					msgListeners[address] = linfo;
				}
				else
				{
					linfo.ExListener = listener;
				}
			}
		}//end of lock (mgrLock)
	}

	private void InternalSetMessageListener(string address, string selector, Object listener, int type) 
	{
		if(address == null || address.Equals("")) 
		{
			ThrowError(ResMan.GetString(ResID.ADDR_NULL), ErrorCodes.NO_DEST);
		}

		lock (mgrLock) 
		{
			ListenerInfo linfo = (ListenerInfo) msgListeners[address];
			if (null == listener) 
			{
				// Clearing the message listener removes the entire entry, including any exception
				// listener.
				msgListeners[address] = null;
			}
			else 
			{
				/* create new entry if we don't have an existing entry */
				if (null == linfo || linfo.Type != type) 
				{
					ListenerInfo newlinfo = new ListenerInfo(selector, type, listener, null);
					msgListeners[address] = newlinfo;
				}
				else 
				{
					linfo.Selector = selector;
					linfo.MsgListener = listener;
				}
			}
		}//end of lock
	}

	/// <summary>
	/// Reopens the factory's connection. A background agent is rebuilt only if one existed before.
	/// </summary>
	internal void Reset()
	{
		CheckIsOpen();
		try
		{
			lock (mgrLock) 
			{
				if (null != bgSyncAgent) 
				{
					bgSyncAgent.Close();
				}

				reposFactory.Close();

				reposFactory.Open();

				if (null != bgSyncAgent) 
				{
					bgSyncAgent = reposFactory.CreateSyncAgentNewConn();
					bgSyncAgent.ReceiverInitialize(null);
				}
			}//end of lock
		}
		catch (BeanRepositoryException e)
		{
			ThrowError(ResMan.GetString(ResID.MSG_REOPEN_ERROR), e.Message, 
				ErrorCodes.REOPEN, e.ErrorCode);
		}
	}
}//end of class
}//end of namespace
