/*
 * Tracks the message store's receive and acknowledge work for client sessions. RepositoryManager
 * keeps the messages it has handed out in an in-memory unacked list and commits each get or
 * acknowledge in its own short repository transaction. RepositoryTransactionalManager instead
 * holds one long-lived transaction until the application calls Commit or Rollback, and defers sync
 * and signal work until then. BrowseEnumerator walks a snapshot of message ids taken when it is
 * built. XListenerThread repeatedly pulls messages for registered listeners through the manager's
 * get path; ListenerInfo and UnackedMsg are the records these classes share.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;
using iAnywhere.Data.UltraLite;

namespace iAnywhere.QAnywhere.ClientImpl
{
    // == RepositoryManager ==
    internal class RepositoryManager : RepositoryManagerBase, iAnywhere.QAnywhere.Client.QAManager
    {
        /// <summary>
        /// UnackedMsg entries in the order gets added them. AcknowledgeUntil relies on this order,
        /// and every access shown happens while mgrLock is held or inside GetMessageByFilterNoWait.
        /// </summary>
        private ArrayList unacked           = new ArrayList();
        /// <summary>
        /// Lazily started repository transaction shared by nested sub-transaction calls. It is null
        /// whenever no sub-transaction is in progress, because EndSubTransaction and
        /// CleanUpSubTransaction both reset it.
        /// </summary>
        private BeanRepositoryTransaction subTrans = null;
            
        internal RepositoryManager() { }
        
        //-------- from QAManager --------------
        public void Open(iAnywhere.QAnywhere.Client.AcknowledgementMode mode)
        {
            // The open check and the state changes happen under mgrLock, so two concurrent Open
            // calls cannot both get past the isOpen test.
            lock (mgrLock) {
                if (isOpen) {
                    ThrowError(ResMan.GetString(ResID.MGR_ALREADY_OPEN),
                        ErrorCodes.ALREADY_OPEN);
                }
                // This class has no user-level transaction, so TRANSACTIONAL mode is rejected.
                // RepositoryTransactionalManager serves that mode.
                if (mode == iAnywhere.QAnywhere.Client.AcknowledgementMode.TRANSACTIONAL) {
                    ThrowError(ResMan.GetString(ResID.MGR_TRANSACT_NOT_ALLOWED),
                        ErrorCodes.INIT);
                }                    
                InternalOpen();
                // Clears unacked entries left by a previous session of this instance so that later
                // acknowledges only see messages from this one.
                unacked.Clear();
                this.mode = mode;
                LogInfo(ResMan.GetString(ResID.MGR_SESSION_OPEN, mode.ToString()));
            }
        }


        //------------ from QAManagerBase ---------------

        public void Acknowledge(iAnywhere.QAnywhere.Client.QAMessage msg)
        {
            // Finds the message by MsgId and, in one sub-transaction, writes status 60 to the
            // delivery row, adds it to history, updates its parts and flags a repository change.
            // An id that is not in unacked, for example one already acknowledged, makes the method
            // return silently.
            lock (mgrLock) {
                CheckIsOpen();
                if (msg == null) {
                    ThrowError(ResMan.GetString(ResID.MGR_ACK),
                        ResMan.GetString(ResID.INTERNAL_MSG_ARG_NAME),
                        ErrorCodes.ACK_MSG);
                }
                // Browsed messages carry a transient state set by BrowseEnumerator.Current, and
                // they are refused here so that browsing never changes stored status.
                if (((SimpleMessage)msg).InternalIsBrowsedMsg) {
                    ThrowError(ResMan.GetString(ResID.MGR_BROWSE_NOT_ALLOWED),
                        ErrorCodes.ACK_MSG);
                }
                // This is a linear scan that compares ids, so a message can be acknowledged
                // through a different QAMessage instance as long as MessageID matches.
                for (int i = 0; i < unacked.Count; i++) {
                    UnackedMsg um = (UnackedMsg)unacked[i];
                    DeliveryObject md = um.MsgObject;
                    if (md.MsgId.Equals(msg.MessageID)) {
                        //
                        // update status of all message parts in msg repos
                        // and add message parts to history repos
                        //
                        try {
                            LogInfo(ResMan.GetString(ResID.MGR_ACK_MSG, msg.MessageID),
                                6);
                            // All four repository writes below share this transaction, so either
                            // every one of them commits together or CleanUpSubTransaction rolls
                            // them all back.
                            BeanRepositoryTransaction trans = StartSubTransaction();
                            md.Status = 60;
                            md.StatusTime = System.DateTime.Now;
                            msgRepos.UpdateDelivery(md, trans);
                            historyRepos.Add(md, trans);
                            UpdateMultiMsgParts(um, trans);
                            SetSyncFlag(
                                SynchronizationStatusCodes.REPOS_CHG,
                                trans);
                            EndSubTransaction();
                            // The entry is removed only after EndSubTransaction has committed. If
                            // any repository call throws, the entry stays in unacked and the
                            // acknowledge can be retried.
                            unacked.RemoveAt(i);        // remove current message            
                        }
                        catch (BeanRepositoryException e) {
                            // A repository failure is reported through ThrowError with the
                            // repository's own error code attached. The finally block then rolls
                            // back whatever was still open.
                            ThrowError(ResMan.GetString(ResID.MGR_ACK),
                               e.Message, ErrorCodes.ACK_MSG, e.ErrorCode);
                        }
                        finally {
                            CleanUpSubTransaction();
                        }
                        // RemoveAt shifted the later entries down, so i no longer points at the
                        // message just handled. Because ids are unique in unacked, stopping here
                        // loses nothing.
                        break;                  // don't use i after this point
                    }            
                }
            }
        }


        /// <summary>
        /// Acknowledges every message received up to and including msg, in receipt order, inside
        /// one sub-transaction. Example: with unacked [A, B, C], AcknowledgeUntil(B) acknowledges A
        /// and B, breaks at i = 1, and RemoveRange(0, 2) leaves [C].
        /// </summary>
        public void AcknowledgeUntil(iAnywhere.QAnywhere.Client.QAMessage msg)
        {
            lock (mgrLock) {
                bool found = false;
                CheckIsOpen();
                if (msg == null) {
                    ThrowError(ResMan.GetString(ResID.MGR_ACK),
                        ResMan.GetString(ResID.INTERNAL_MSG_ARG_NAME),
                       ErrorCodes.ACK_MSG);
                }
                if (((SimpleMessage)msg).InternalIsBrowsedMsg) {
                    ThrowError(ResMan.GetString(ResID.MGR_BROWSE_NOT_ALLOWED),
                       ErrorCodes.ACK_MSG);
                }
                // The first pass only locates msg. An unknown id therefore returns before any
                // transaction starts, and no earlier message is acknowledged by mistake.
                int i;
                for (i = 0; i < unacked.Count; i++) {         
                    UnackedMsg um = (UnackedMsg)unacked[i];
                    DeliveryObject md = um.MsgObject;
                    if (md.MsgId.Equals(msg.MessageID)) {
                        found = true;
                        break;
                    }
                }
                if (!found) return;  // this is not an error
                try {
                    // The second pass repeats the per-message writes used by Acknowledge until the
                    // matching id is reached. When the loop breaks, i holds that message's index.
                    BeanRepositoryTransaction trans = StartSubTransaction();
                    for (i = 0; i < unacked.Count; i++) {
                        UnackedMsg um = (UnackedMsg)unacked[i];
                        DeliveryObject md = um.MsgObject;

                        //
                        // update status of all message parts in msg repos
                        // and add message parts to history repos
                        // 
                        LogInfo(ResMan.GetString(ResID.MGR_ACK_MSG, md.MsgId),
                            6);
                        md.Status = 60;
                        md.StatusTime = System.DateTime.Now;
                        msgRepos.UpdateDelivery(md, trans);
                        historyRepos.Add(md, trans);
                        UpdateMultiMsgParts(um, trans);
                        if (md.MsgId.Equals(msg.MessageID)) {
                            break;
                        }
                    }
                    SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, trans);
                    EndSubTransaction();
                    // The in-memory prefix is dropped only after a successful commit, which keeps
                    // unacked in line with the repository when a write fails.
                    unacked.RemoveRange(0, i + 1);
                }
                catch (BeanRepositoryException e) {
                    ThrowError(ResMan.GetString(ResID.MGR_ACK), e.Message,
                        ErrorCodes.ACK_MSG, e.ErrorCode);
                }
                finally {
                    CleanUpSubTransaction();
                }     
            }   
        }


        /// <summary>
        /// Acknowledges every entry in unacked in one sub-transaction. With an empty list it still
        /// flags a repository change and commits the empty transaction.
        /// </summary>
        public void AcknowledgeAll()
        {
            lock (mgrLock) {
                CheckIsOpen();
                IEnumerator e = unacked.GetEnumerator();
                try {
                    BeanRepositoryTransaction trans = StartSubTransaction();
                    while (e.MoveNext()) {
                        UnackedMsg um = (UnackedMsg)e.Current;
                        DeliveryObject md = um.MsgObject;
                        LogInfo(ResMan.GetString(ResID.MGR_ACK_MSG, md.MsgId),
                           6);
                        md.Status = 60;
                        md.StatusTime = System.DateTime.Now;
                        msgRepos.UpdateDelivery(md, trans);
                        historyRepos.Add(md, trans);
                        UpdateMultiMsgParts(um, trans);
                    }
                    SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, trans);
                    EndSubTransaction();
                    // The list is cleared only after the commit. On a repository failure, unacked
                    // stays whole.
                    unacked.Clear();
                }
                catch (BeanRepositoryException b) {
                    ThrowError(ResMan.GetString(ResID.MGR_ACK), b.Message, 
                        ErrorCodes.ACK_MSG, b.ErrorCode);
                }
                finally {
                    CleanUpSubTransaction();
                }
            }
        }


        /// <summary>
        /// Forgets all unacknowledged messages without touching the repository. The stored rows
        /// keep the status and receiver id written at get time; only the in-memory list and the
        /// receiver id stamped on later gets change.
        /// </summary>
        public void Recover()
        {
            lock (mgrLock) {
                CheckIsOpen();
                LogInfo(ResMan.GetString(ResID.MGR_RECOVER),
                   6);
                unacked.Clear();
                // A new GUID is used from now on, so later gets stamp rows with an id that differs
                // from the one written before Recover.
                receiverid = System.Guid.NewGuid().ToString();
            }
        }
        
        /// <summary>
        /// Reuses subTrans if it is already active. A second Start before End, for example from a
        /// BrowseEnumerator built on this manager, joins the same transaction rather than opening
        /// another.
        /// </summary>
        internal override BeanRepositoryTransaction StartSubTransaction()
        {
            if (subTrans == null) {
                subTrans = reposFactory.StartTransaction();
            }
            return subTrans;
        }


        /// <summary>
        /// Commits and forgets the shared transaction. Callers place this as the last step of a
        /// successful path, so the finally call to CleanUpSubTransaction that follows finds nothing
        /// to roll back.
        /// </summary>
        internal override void EndSubTransaction()
        {
            if (subTrans != null) {
                subTrans.Commit();
                subTrans = null;
            }
        }


        /// <summary>
        /// Runs from finally blocks, so it only does work when End was not reached. Rollback errors
        /// are swallowed, and subTrans is always cleared so the next Start opens a fresh
        /// transaction.
        /// </summary>
        internal override void CleanUpSubTransaction()
        {
            if (subTrans != null) {
                try {
                    subTrans.Rollback();
                }
                catch (BeanRepositoryException) { }
                catch (System.ArgumentException) { }
                subTrans = null;
            }
        }


        /// <summary>
        /// Fetches one matching message and records the get in one sub-transaction. No match
        /// returns null. A message that SetAndCheckDeliveryCount rejects is stored with status 50
        /// and yields null. Implicit mode stores status 60. Any other mode stores status 10 and
        /// adds the message to unacked.
        /// </summary>
        protected override iAnywhere.QAnywhere.Client.QAMessage GetMessageByFilterNoWait(
            Filter filter, object[] paramz,
            iAnywhere.QAnywhere.Client.AcknowledgementMode ackMode)
        {
            iAnywhere.QAnywhere.Client.QAMessage msg = null;
            try {
                BeanRepositoryTransaction trans = StartSubTransaction();
                MessageObject mo;
                try {
                    mo = msgRepos.Get(filter, paramz, trans);
                }
                catch (NotFoundException) {
                    // An empty match is not an error: the empty transaction is committed and null
                    // goes back to the caller, which the listener thread treats as "no more
                    // messages".
                    EndSubTransaction();
                    return null;
                }
                // This check runs before the status is chosen, and its result decides which of the
                // three branches below is taken.
                bool usable = SetAndCheckDeliveryCount(mo, trans);
                mo.StatusTime = System.DateTime.Now;
                mo.SyncStatus = 0;
                mo.Target = mo.Originator;
                UnackedMsg um = new UnackedMsg(mo);
                if (!usable) {                  // too many failures,
                    mo.Status = 50;
                    msg = null;                 // don't use this msg
                }
                else if (ackMode == iAnywhere.QAnywhere.Client.AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT) {
                    msg = MessageDeliveryToQAMessage(um, trans);
                    mo.Status = 60;
                }
                else {
                    mo.Status = 10;
                    msg = MessageDeliveryToQAMessage(um, trans);
                    // Contains uses UnackedMsg.Equals, which compares MsgId, so a message fetched
                    // again (for example a repeated request get) is not listed twice.
                    if (!unacked.Contains(um)) {
                        unacked.Add(um);
                    }
                }
                // The current session's receiver id is written on every branch, including the
                // unusable one.
                mo.ReceiverId = receiverid;
                try {
                    msgRepos.UpdateDelivery(mo, trans);

                    //
                    // FOR REQ/REP: we need to handle case where repos already had this message
                    // in Acquired state but Application err'd out before responding.  repeat 
                    // GetRequestNoWait will retrieve previous request so we need to update receiverId 
                    // to current application session.
                    //
                    historyRepos.Add(mo, trans);    // record this successful get in history
                    // The unusable branch also reaches these writes, so a rejected message is
                    // still updated, recorded in history and has its parts updated.
                    UpdateMultiMsgParts(um, trans); // mark msg parts as successfully sent/received
                }
                catch (NotFoundException) {         // shouldn't occur but
                    EndSubTransaction();            // continue if it wasn't around
                    return null;
                }
                // The change flag is raised only for unusable or implicitly acknowledged messages.
                // For explicit receipts the flag waits until Acknowledge, AcknowledgeUntil or
                // AcknowledgeAll sets it.
                if (!(usable && (ackMode != iAnywhere.QAnywhere.Client.AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT))) {
                    SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, trans);
                }
                EndSubTransaction();
            }
            catch (BeanRepositoryException d) {
                ThrowError(ResMan.GetString(ResID.MGR_GET_INTERNAL), d.Message, 
                    ErrorCodes.GET_MSG, d.ErrorCode);
            }
            finally {
                // This rolls back only when End was skipped by an exception. msg may already be
                // built, but a failure reported by ThrowError means the caller never sees it.
                CleanUpSubTransaction();
            }
            return msg;
        }
    }
    
    // == RepositoryManager end ==


    // == BrowseEnumerator ==

    /// <summary>
    /// Represents an enumeration over messages stored in message repository.
    /// </summary>
    internal class BrowseEnumerator : IEnumerator
    {
        private BrowseTypes             type;
        private string                  data;
        /// <summary>
        /// Id enumerator taken once in the constructor. Later additions to the store do not appear,
        /// and ids whose messages are gone are found out in Current.
        /// </summary>
        private IEnumerator             snapshot;
        /// <summary>
        /// Cleared when Current finds the message missing. From then on every member throws
        /// InvalidOperationException.
        /// </summary>
        private bool                    valid;
        private RepositoryManagerBase   parent;
    
        /// <summary>
        /// Creates a new instance of BrowserEnumerator
        /// </summary>
        /// <param name="type">Represents the browse type (by queue, selector etc.)</param>
        /// <param name="data">queue name or selector</param>
        /// <param name="parent">parent manager instance</param>
        internal BrowseEnumerator(BrowseTypes type, string data,
                RepositoryManagerBase parent)
        {
            this.type   = type;
            this.data   = data;
            this.parent = parent;

            // The id query runs in the parent's sub-transaction and is committed right away.
            // Current later loads each message by id on demand.
            try {
                BeanRepositoryTransaction trans = parent.StartSubTransaction();
                switch (type) {
                    case BrowseTypes.BROWSE_BY_QUEUE: 
                        snapshot = parent.msgRepos.GetMsgIdsByQueue(data, trans);
                        break;
                    case BrowseTypes.BROWSE_BY_ID:   
                        snapshot = parent.msgRepos.GetMsgIdsById(data, trans);
                        break;
                    case BrowseTypes.BROWSE_ALL:
                    case BrowseTypes.BROWSE_BY_SELECTOR:
                    default:
                        if (data != null) {
                            try {
                                // The selector text is turned into SQL for the parent's store
                                // type. The property references it uses go with it, so
                                // GetMsgIdsBySelector can match on message properties.
                                ExpressionUnparser unparser =
                                    ExpressionUnparser.GetUnparser(parent.StoreType);
                                string rule = unparser.RuleToSql(data);
                                ArrayList propRefs = unparser.GetPropRefs();
                                snapshot = parent.msgRepos.GetMsgIdsBySelector(rule, 
                                    propRefs, trans);
                            }
                            catch (ParserException e) {
                                parent.ThrowError(ResMan.GetString(
                                   ResID.MGR_NOT_AN_EXPRESSION), e.Message,
                                   ErrorCodes.SELECTOR_SYN);
                            }
                        }
                        else {
                            // A null selector, or BROWSE_ALL without data, enumerates the ids of
                            // all messages.
                            snapshot = parent.msgRepos.GetMsgIds(trans);
                        }
                        break;
                }
                parent.EndSubTransaction();
            }
            catch (BeanRepositoryException e) {
                parent.ThrowError(ResMan.GetString(ResID.MGR_BROWSE_CONN),
                   e.Message, ErrorCodes.MSGSTORE_CONN, e.ErrorCode);
            }
            finally {
                parent.CleanUpSubTransaction();
            }
            valid = true;
        }
        //-------------------- From IEnumerator -----------------
        
        public object Current {
            // Loads the message for the current id every time it is read, so each call returns a
            // new SimpleMessage built from the store's current content. It runs under the parent's
            // mgrLock and requires the manager to be open.
            get {
                SimpleMessage currentMsg = null;
                if (!valid) throw new InvalidOperationException();
                MessageObject mo = null;
                lock (parent.mgrLock) {
                    try {
                        parent.CheckIsOpen();
                        BeanRepositoryTransaction trans = 
                            parent.StartSubTransaction();
                        // The message is fetched by the id alone. If the message was removed after
                        // the snapshot was taken, NotFoundException follows.
                        mo = parent.msgRepos.Get((string)snapshot.Current, trans);
                        //
                        // msgs returned by browse enumerator have a "transient"
                        // state which lets apps ack them without affecting the 
                        // actual message state.  so we always get the QAMessage here
                        // without updating status in the repository.
                        //
                        UnackedMsg um = new UnackedMsg(mo);
                        currentMsg = (SimpleMessage)parent.MessageDeliveryToQAMessage(um, trans);
                        // This flag makes Acknowledge and AcknowledgeUntil refuse the message, and
                        // no status is written for a browse.
                        currentMsg.InternalIsBrowsedMsg = true;
                        parent.EndSubTransaction();
                    }
                    catch (NotFoundException) {
                        // A vanished message ends the enumeration for good. The transaction is
                        // committed rather than rolled back, because nothing was written.
                        valid = false;
                        parent.EndSubTransaction();
                        throw new InvalidOperationException();
                    }
                    catch (BeanRepositoryException e) {
                        parent.ThrowError(ResMan.GetString(ResID.MGR_BROWSE_CONN),
                              e.Message, ErrorCodes.MSGSTORE_CONN, 
                              e.ErrorCode);
                    }
                    finally {
                        parent.CleanUpSubTransaction();
                    }
                }
                return currentMsg;
            }
        }

        /// <summary>
        /// MoveNext and Reset work only on the snapshot. They take no lock and do not check whether
        /// the manager is open.
        /// </summary>
        public bool MoveNext()
        {
            if (!valid) throw new InvalidOperationException();
            //
            // backing store snapshot is already thread safe and doesn't use
            // any of class's fields
            //
            return snapshot.MoveNext();
        }
        public void Reset()
        {
            if (!valid) throw new InvalidOperationException();
            //
            // backing store snapshot is already thread safe and doesn't use
            // any of class's fields
            //
            snapshot.Reset();
        }
    }

    // == BrowseEnumerator end ==

    // == XListenerThread ==

    /// <summary>
    /// Background thread that handles message listener event processing (for both
    /// the transactional and non-transactional message managers)
    /// </summary>
    internal class XListenerThread
    {
        private RepositoryManagerBase parent;       // manager this thread is attached to
        /// <summary>
        /// Values for state. ThreadProc exits on CLOSED, fetches on STARTED, and only waits on
        /// STOPPED.
        /// </summary>
        public static int STATE_CLOSED  = 0;
        public static int STATE_STOPPED = 1;
        public static int STATE_STARTED = 2;
    
        private int                 state;
        /// <summary>
        /// Passed to bgSyncAgent.WaitOn between passes. It starts at 60000 ms and
        /// SetReceiverInterval can change it.
        /// </summary>
        private int                 receiverInterval;   // value is stored in milliseconds
        /// <summary>
        /// True while ThreadProc's loop runs. It is set at entry and cleared only when the loop
        /// breaks on CLOSED or on a failed reset.
        /// </summary>
        private bool				active;
        /// <summary>
        /// Set through SetReset, and read and cleared by checkForReset under lock(this).
        /// </summary>
        private bool 				reset;
        
        internal XListenerThread(RepositoryManagerBase parent)
        {
            this.parent = parent;
            state = STATE_STOPPED;
            active = false;
            reset = false;
            receiverInterval = 60000;
        }

        /// <summary>
        /// Main loop: read state under lock, deliver messages when started, try a pending
        /// connection reset, then wait on the background sync agent. A WaitOn failure is logged and
        /// followed by a one-second sleep, so a failing store does not cause a tight loop.
        /// </summary>
        public void ThreadProc()
        {
            active = true;
            while (true) {
                int s;
                // state is copied under the lock so that SetState from another thread is seen, and
                // the rest of the pass uses that one snapshot.
                lock (this) {
                    s = state;
                }
                if (s == STATE_CLOSED)
                    break;
                if (s == STATE_STARTED) {
                    ReceiveAndProcessMessages();
                }
                // checkForReset runs under the same lock SetReset uses, so a reset request that
                // arrives during parent.Reset is not overwritten halfway.
                lock (this) {
                    if (checkForReset())
                        break;
                }
                try {
                    parent.bgSyncAgent.WaitOn(receiverInterval);
                }
                catch (BeanRepositoryException e) {
                    parent.LogError(ResMan.GetString(ResID.MGR_THREAD_ERR, "WaitOn"),
                        e.Message, ErrorCodes.GET_MSG);
                    System.Threading.Thread.Sleep(1000);
                }
            }
            active = false;
        }
        
        public bool Active
        {
            get { return active; }
        }
        
        public void SetState(int state)
        {
            lock (this) {
                this.state = state;
            }
        }
        public void SetReceiverInterval(int interval)
        {
            receiverInterval = interval;
        }
        
        /// <summary>
        /// Asks the loop to reset the parent connection on its next pass, after the delivery step
        /// and before the wait.
        /// </summary>
        public void SetReset(bool reset)
        {
        	lock (this) {
        		this.reset = reset;
        	}
        }
        
        /// <summary>
        /// Returns true only when parent.Reset throws a QAException. In that case every registered
        /// exception listener gets the error with a null message, and the caller ends the thread.
        /// After a successful reset the flag is cleared and false is returned.
        /// </summary>
        private bool checkForReset()
        {
        	bool closing = false;
        	if (reset) {		
        		//
        		// attempt to reset connection so our background thread can stay alive if 
        		// connect problem is recovered from
        		//
        		try {
        			parent.Reset();
        			// reset the reset flag so the next msg available notification will trigger us again
        			reset = false;	
                }
		        catch (iAnywhere.QAnywhere.Client.QAException e) {
		            // if message listener registered, signal error back to application
		            Hashtable l = (Hashtable)parent.msgListeners.Clone();
		            // The listener table is cloned, so registrations that change during the
		            // callbacks do not disturb this iteration.
		            IDictionaryEnumerator dEnum = l.GetEnumerator();
		            while (dEnum.MoveNext()) {
		                ListenerInfo li = (ListenerInfo)dEnum.Value;
		                if ((li != null) && (li.ExListener != null)) {
		                    // Type 1 selects the single-argument ExceptionListener delegate; any
		                    // other type uses ExceptionListener2, which also receives the manager.
		                    if (li.Type == 1) {
                                ((iAnywhere.QAnywhere.Client.ExceptionListener)li.ExListener).Invoke(e, null);
                            } else {
                                ((iAnywhere.QAnywhere.Client.ExceptionListener2)li.ExListener).Invoke(parent, e, null);
                            }
		                }      
		            }
		            parent.LogError(ResMan.GetString(ResID.MGR_THREAD_ERR, "Reset"),
		                 e.Message, ErrorCodes.REOPEN);
		            parent.LogInfo("Terminating background receiver");
		            // The thread then ends. Messages keep arriving only if the application reopens
		            // the manager after the cause is resolved.
		            closing = true;
		            // for platforms that don't have background thread receivers, 
		            // if connection is never made this session, the background 
		            // thread will not start back up so no messages will ever arrive.
		            // the only way to recover in this case is for the application to call
		            // reOpen() again after the issue has been resolved.
		        }
        	}
        	return closing;
        }


        /// <summary>
        /// For each queue that has a message listener, drains messages one by one until a get
        /// returns null or state leaves STARTED. Each message goes to that queue's listener, and in
        /// implicit mode it is then acknowledged.
        /// </summary>
        private void ReceiveAndProcessMessages()
        {
            Hashtable l = (Hashtable)parent.msgListeners.Clone();
            IDictionaryEnumerator dEnum = l.GetEnumerator();
            while (dEnum.MoveNext()) {
                ListenerInfo li = (ListenerInfo)dEnum.Value;
                if ((li != null) && (li.MsgListener != null)) {
                    // The table key is the queue id, and the listener's selector narrows which
                    // messages on that queue are delivered.
                    string qid = (string)dEnum.Key;
                    string selector = li.Selector;  
                    // state is checked before each message, so a stop request takes effect between
                    // deliveries but never interrupts a listener call.
                    while (state == STATE_STARTED) { // minimal interruptability
                        iAnywhere.QAnywhere.Client.QAMessage msg = null;
                        iAnywhere.QAnywhere.Client.AcknowledgementMode ack = parent.Mode;
                        // Implicit mode is fetched as explicit, so the message sits in unacked
                        // while the listener runs. The Acknowledge below then commits it after
                        // delivery, not at get time.
                        if (ack == iAnywhere.QAnywhere.Client.AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT) {
                            ack = iAnywhere.QAnywhere.Client.AcknowledgementMode.EXPLICIT_ACKNOWLEDGEMENT;
                        }
                        try {
                            // If the get throws, msg stays null. The exception listener therefore
                            // gets a null message, and the check below ends this queue's loop.
                            msg = parent.GetMessageNoWait(qid, ack, selector);
                        }
				        catch (iAnywhere.QAnywhere.Client.QAException e) {
                            // if message listener registered, signal error back to application
                            if (li.ExListener != null) {
                                try {
                                    if (li.Type == 1) {
                                        ((iAnywhere.QAnywhere.Client.ExceptionListener)li.ExListener).Invoke(e, msg);
                                    } else {
                                        ((iAnywhere.QAnywhere.Client.ExceptionListener2)li.ExListener).Invoke(parent, e, msg);
                                    }
                                }
                                catch (System.Exception t) {
                                    parent.LogError(ResMan.GetString(ResID.MGR_THREAD_ERR, "ExceptionListener"),
                                    t.Message, ErrorCodes.GET_MSG);
                                }   
                            }
				        }
                        // A null result, whether from an empty queue, an unusable message or a
                        // failed get, moves on to the next listener's queue.
                        if (msg == null) break; // message listener learns there are no messages here.
                        try {
                            // Type 1 uses the MessageListener delegate; any other type uses
                            // MessageListener2, which also receives the manager.
                            if (li.Type == 1) {
                                ((iAnywhere.QAnywhere.Client.MessageListener)li.MsgListener).Invoke(msg);
                            } else {
                                ((iAnywhere.QAnywhere.Client.MessageListener2)li.MsgListener).Invoke(parent, msg);
                            }
                        }
				        catch (iAnywhere.QAnywhere.Client.QAException e) {
                            // if message listener registered, signal error back to application
                            if (li.ExListener != null) {
                                try {
                                    if (li.Type == 1) {
                                        ((iAnywhere.QAnywhere.Client.ExceptionListener)li.ExListener).Invoke(e, msg);
                                     } else {
                                        ((iAnywhere.QAnywhere.Client.ExceptionListener2)li.ExListener).Invoke(parent, e, msg);
                                    }
                                }
                                catch (System.Exception t) {
                                parent.LogError(ResMan.GetString(ResID.MGR_THREAD_ERR, "ExceptionListener"),
                                    t.Message, ErrorCodes.GET_MSG);
                                }   
                            }
                        }
                        catch (System.Exception e) {
                            // Non-QA exceptions from a listener are only logged. They never reach
                            // the exception listener, and the loop carries on.
                            parent.LogError(ResMan.GetString(ResID.MGR_THREAD_ERR, "MessageListener"),
                                e.Message, ErrorCodes.GET_MSG);
                        }
                        // if implicit acknowlegdement, ack the message immediately
			            if (parent.Mode == iAnywhere.QAnywhere.Client.AcknowledgementMode.IMPLICIT_ACKNOWLEDGEMENT) {
				            // The acknowledge runs whether or not the listener threw, and its
				            // failures are swallowed. The cast fits RepositoryManager; the
				            // transactional manager fixes its mode to TRANSACTIONAL, so it never
				            // reaches this branch.
				            try {
				                ((RepositoryManager)parent).Acknowledge(msg);
				                }
				            catch (iAnywhere.QAnywhere.Client.QAException) { }
			            }
                    }
                }
            }
        }
    }

    // == XListenerThread end ==

    // == ListenerInfo ==
    /// <summary>
    /// Contains info about msglistener/exlistener 
    /// </summary>
    internal class ListenerInfo
    {
        /// <summary>
        /// Selects the delegate family: 1 means MessageListener and ExceptionListener, any other
        /// value means the variants ending in 2. Both listeners are stored as Object and cast at
        /// call time.
        /// </summary>
        private int    ltype;
        private string selector;
        private Object msgListener;
        private Object exListener;


        public ListenerInfo(string selector, int ltype, Object msgListener, Object exListener)
        {
            this.selector = selector;
            this.ltype    = ltype;
            this.msgListener = msgListener;
            this.exListener  = exListener;
        }
        
        public int Type
        {
            get { return ltype; }
        }

        public string Selector
        {
            get { return selector; }
            set { selector = value; }
        }

        public Object MsgListener
        {
            get { return msgListener; }
            set { msgListener = value; }
        }

        public Object ExListener
        {
            get { return exListener; }
            set { exListener = value; }
        }      
    };

    // == ListenerInfo end ==

    // == UnackedMsg ==

    /// <summary>
    /// Contains data about unacked messages.  For multipart messages, the same
    /// object is shared by all messages.
    /// </summary>
    internal class UnackedMsg
    {
        private bool            isMultiPartMsg;
        /// <summary>
        /// Ids of every part of the message, or just the message's own id when it is single-part.
        /// </summary>
        private string[]	    msgids;
        private MessageObject   mdobj;

        /// <summary>
        /// Reads the ias_MessagePartIds property. If present, its value is split on '|', so "a|b|c"
        /// gives three part ids. If it is absent, or unflattening the properties throws
        /// IOException, the message counts as single-part with its own MsgId.
        /// </summary>
        public UnackedMsg(MessageObject mdobj)
        {
            this.mdobj      = mdobj;
            string mpids    = null;
            try {
                Hashtable props = Utility.UnflattenProperties(mdobj.Props); 
                mpids       = (string)props["ias_MessagePartIds"];
            }
            catch (IOException) { }
            if (mpids == null) {
                msgids = new string[] { mdobj.MsgId };
                isMultiPartMsg = false;
            }
            else {
                isMultiPartMsg = true;
                msgids = mpids.Split('|');
            }
        }

        /// <summary>
        /// Two entries are equal when they are the same object or wrap messages with the same
        /// MsgId. unacked.Contains relies on this to avoid duplicates.
        /// </summary>
        public bool Equals(UnackedMsg obj)
        {
            if (this == obj) return true;
            if (obj == null) return false;
            return mdobj.MsgId.Equals(obj.MsgObject.MsgId);
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as UnackedMsg);
        }


        /// <summary>
        /// Hashcode of the referenced MessageObject
        /// </summary>
        /// <returns>The hashcode for the referenced MessageObject</returns>
        public override int GetHashCode()
        {
            // The hash comes from the wrapped MessageObject, not from the MsgId compared in
            // Equals.
            return mdobj.GetHashCode();
        }
        
        //--------------

        public bool IsMultiPartMsg
        {
            get { return isMultiPartMsg; }
        }

        public string[] MsgPartIds
        {
            get { return msgids; }
        }

        public MessageObject MsgObject
        {
            get { return mdobj; }
        }
    }

    // == UnackedMsg end == 


    // == RepositoryTransactionalManager ==

    /// <summary>
    /// Implementation of TransactionalMessageManager.
    /// </summary>
    internal class RepositoryTransactionalManager : RepositoryManagerBase, 
                iAnywhere.QAnywhere.Client.QATransactionalManager
    {       
        /// <summary>
        /// The one repository transaction that holds all of the user's uncommitted work. Commit and
        /// Rollback replace it with a fresh transaction, so it is non-null after any successful
        /// Open, Commit or Rollback.
        /// </summary>
        private BeanRepositoryTransaction trans;

        //  Helps with cleanup in the event of deadlocking transaction on Flush
        private bool isSubTransOpen = false;


        //
        // processing that needs to happen after the transaction commits,
        // e.g. synchronize after ack, signal waiters on new msg
        //
        private int syncOnCommit = 0;
        /// <summary>
        /// Set by SignalWaiters during the transaction; Commit acts on it and then clears it.
        /// </summary>
        private bool signalOnCommit = false;
        /// <summary>
        /// MsgIds of messages received in the current transaction, with no repeats. Rollback uses
        /// them to adjust delivery counts.
        /// </summary>
        private ArrayList uncommitted = new ArrayList();


        /// <summary>
        /// The mode is fixed here, so the listener thread's implicit-acknowledge branch never
        /// applies to this manager.
        /// </summary>
        internal RepositoryTransactionalManager()
        {
            mode = iAnywhere.QAnywhere.Client.AcknowledgementMode.TRANSACTIONAL;
        }


        // ------ from QATransactionalManager -------------

        public void Open()
        {
            // Unlike RepositoryManager.Open, there is no mode argument. An existing transaction
            // from an earlier session is reused; otherwise a new one is started.
            lock (mgrLock) {
                if (isOpen) {
                    ThrowError(ResMan.GetString(ResID.MGR_ALREADY_OPEN),
                        ErrorCodes.ALREADY_OPEN);
                }
                InternalOpen();  // sets isOpen flag if successful
                if (trans == null) {
                    trans = reposFactory.StartTransaction();
                }
                uncommitted.Clear();
                LogInfo(ResMan.GetString(ResID.MGR_SESSION_OPEN, mode.ToString()));
            }
        }
        /// <summary>
        /// Any uncommitted work, and the delivery-count adjustment done by Rollback, is applied
        /// before the base close. This is skipped when the manager is not open.
        /// </summary>
        public override void Close()
        {
            if (!isOpen) return;
            Rollback();
            base.Close();
        }

        /// <summary>
        /// Runs a synchronization on a newly created agent with its own connection, separate from
        /// syncAgent and the user transaction. The agent is closed in finally even when
        /// synchronization fails, and close errors are ignored.
        /// </summary>
        public override void TriggerSendReceive()
        {
            lock (mgrLock) {
                CheckIsOpen();
                SyncAgent agent = null;
                try {
                    agent = reposFactory.CreateSyncAgentNewConn();  
                    agent.SimpleInitialize();
                    agent.Synchronize(1);
                }
                catch (BeanRepositoryException e) {
                    ThrowError(ResMan.GetString(ResID.MGR_TRIGGER),
                        e.Message,ErrorCodes.MSGSTORE_CONN, e.ErrorCode);
                }
                finally {
                    if (agent != null) {
                        try { agent.Close(); }
                        catch (BeanRepositoryException) { }
                    }
                }  
            }
        }


        // ------------- from RepositoryManagerBase -----------------------

        /// <summary>
        /// Starts a repository "sub" transaction.  All work is done in the
        /// manager's single transaction, which is either held until commit time
        /// or already held by the user by the time they ack or call a
        /// back-end operation.
        /// </summary>
        /// <returns></returns>
        internal override BeanRepositoryTransaction StartSubTransaction()
        {
            // Always hands out the manager's single transaction, creating it if needed.
            // isSubTransOpen marks that a repository step is under way until End is called.
            if (trans == null) {
                trans = reposFactory.StartTransaction();
            }
            isSubTransOpen = true;
            return trans;
        }
        
        
        /// <summary>
        /// Commits nothing. The work stays in trans until the user calls Commit.
        /// </summary>
        internal override void EndSubTransaction()
        {
            isSubTransOpen = false;
        }
        
        
        /// <summary>
        /// If a step failed while a sub-transaction was open, the whole user transaction is rolled
        /// back through Rollback, not just that step. QA and argument errors from Rollback are
        /// swallowed.
        /// </summary>
        internal override void CleanUpSubTransaction()
        {
            if (trans != null && isSubTransOpen) {
                try {
                    Rollback();
                }
                catch (iAnywhere.QAnywhere.Client.QAException) { }
                catch (ArgumentException) { }
                isSubTransOpen = false;
            }
        }


        /// <summary>
        /// Flag bits are ORed together so that several changes in one transaction lead to a single
        /// Synchronize call at Commit with the combined value.
        /// </summary>
        protected override void SetSyncFlag(SynchronizationStatusCodes s,
            BeanRepositoryTransaction trans)
        {
            syncOnCommit |= (int)s;
        }

        /// <summary>
        /// The signal is deferred until Commit, where syncAgent.SignalWaiters runs inside the
        /// transaction before it commits.
        /// </summary>
        protected override void SignalWaiters(BeanRepositoryTransaction trans)
        {
            signalOnCommit = true;
        }


        // ----------------- from QATransactionalManager ---------

        public void Commit()
        {
            // Order matters: the deferred Synchronize and SignalWaiters run on trans first, then
            // trans commits. Only after that are the deferred flags and the uncommitted list
            // cleared and a new transaction started for the next unit of work.
            lock (mgrLock) {
                CheckIsOpen();
                try {
                    if (trans != null) {
                        // When no step raised a flag, syncOnCommit stays 0 and no synchronization
                        // runs.
                        if (syncOnCommit != 0) {
                            syncAgent.Synchronize(syncOnCommit, trans);
                        }
                        if (signalOnCommit) {
                            syncAgent.SignalWaiters(trans);
                        }
                        // If this or an earlier step throws a BeanRepositoryException, it goes to
                        // ThrowError. The deferred flags and uncommitted are then left as they
                        // were.
                        trans.Commit();
                        uncommitted.Clear();
                    }
                    syncOnCommit = 0;
                    signalOnCommit = false;
                    // start a new system transaction for the next user
                    // transaction
                    trans = reposFactory.StartTransaction();    
                }
                catch (BeanRepositoryException e) {
                    ThrowError(ResMan.GetString(ResID.MGR_TRIGGER), e.Message,
                      ErrorCodes.MSGSTORE_CONN, e.ErrorCode);
                }
                isSubTransOpen = false;
            }
            LogInfo(ResMan.GetString(ResID.MGR_TRANS_COMM), 3);
        }


        /// <summary>
        /// Discards the user transaction, then adjusts delivery counts for the messages received in
        /// it through a separate committed transaction, and starts a fresh transaction.
        /// </summary>
        public void Rollback()
        {
            lock (mgrLock) {
                CheckIsOpen();
                try {
                    if (trans != null) {
                        // The rollback must come first. ResetMsgDeliveryCounts uses its own
                        // transaction, and its updates have to survive this rollback.
                        trans.Rollback();
                        //
                        // start a new transaction to reset message delivery counts
                        //
                        ResetMsgDeliveryCounts();
                        // Cleared only after the delivery counts have been adjusted, because
                        // ResetMsgDeliveryCounts reads this list.
                        uncommitted.Clear();
                    }
                    // Only the sync flags are cleared here; signalOnCommit keeps its value for the
                    // next Commit.
                    syncOnCommit = 0;
                    // start a new system transaction for the next user
                    // transaction
                    trans = reposFactory.StartTransaction();    
                }
                catch (BeanRepositoryException e) {
                    ThrowError(ResMan.GetString(ResID.MGR_TRIGGER),
                        e.Message, ErrorCodes.MSGSTORE_CONN, e.ErrorCode);
                }
                isSubTransOpen = false;
            }
            LogInfo(ResMan.GetString(ResID.MGR_TRANS_ROLL), 3);
        }


        // ------------ from MessageManagerBase -------------------
        
        protected override iAnywhere.QAnywhere.Client.QAMessage GetMessageByFilterNoWait(
            Filter filter, object[] paramz, 
            iAnywhere.QAnywhere.Client.AcknowledgementMode ackMode)
        {
            // Works like RepositoryManager's get, but every usable message is written with status
            // 60 and its id is recorded in uncommitted. Nothing is committed here: all writes wait
            // in trans for the user's Commit or Rollback.
            iAnywhere.QAnywhere.Client.QAMessage msg = null;
            try {
                BeanRepositoryTransaction trans = StartSubTransaction();
                MessageObject mo;
                try {
                    mo = msgRepos.Get(filter, paramz, trans);
                }
                catch (NotFoundException) {
                    EndSubTransaction();
                    return null;
                }
                bool usable = SetAndCheckDeliveryCount(mo, trans);
                mo.StatusTime = System.DateTime.Now;
                mo.SyncStatus = 0;
                mo.Target = mo.Originator;
                UnackedMsg um = new UnackedMsg(mo);
                // An unusable message is written with status 50 and returns null. Unlike the
                // non-transactional get, it raises no sync flag.
                if (!usable) {                  // too many failures,
                    mo.Status = 50;
                    msg = null;                 // don't use this msg
                }
                else {
                    msg = MessageDeliveryToQAMessage(um, trans);
                    mo.Status = 60;
                    // The id is recorded once, even when the same message is fetched again in one
                    // transaction, so Rollback adjusts its count once.
                    if (!uncommitted.Contains(mo.MsgId)) {
                        uncommitted.Add(mo.MsgId);
                    }
                    // Only ORs the flag into syncOnCommit; the synchronization happens at Commit.
                    SetSyncFlag(SynchronizationStatusCodes.REPOS_CHG, 
                        trans);
                }
                mo.ReceiverId = receiverid;
                try {
                    msgRepos.UpdateDelivery(mo, trans);

                    //
                    // FOR REQ/REP: we need to handle case where repos already had this message
                    // in Acquired state but Application err'd out before responding.  repeat 
                    // GetRequestNoWait will retrieve previous request so we need to update receiverId 
                    // to current application session.
                    //
                    historyRepos.Add(mo, trans);    // record this successful get in history
                    UpdateMultiMsgParts(um, trans); // mark msg parts as successfully sent/received
                }
                catch (NotFoundException) {         // shouldn't occur but
                    EndSubTransaction();            // continue if it wasn't around
                    return null;
                }
                // Leaves trans open. The finally call then does nothing, because isSubTransOpen is
                // already false.
                EndSubTransaction();
            }
            catch (BeanRepositoryException d) {
                ThrowError(ResMan.GetString(ResID.MGR_GET_INTERNAL), d.Message, 
                     ErrorCodes.GET_MSG, d.ErrorCode);
            }
            finally {
                CleanUpSubTransaction();
            }
            return msg;
        }


        //
        // executed if a rollback occurs to decrement the delivery count of messages
        // encountered during transaction.  these are ones ref'd in the uncommitted list
        // 
        private void ResetMsgDeliveryCounts()
        {
            // For each id in uncommitted, loads its content in a new transaction, calls
            // IncrementMsgDeliveryCount, and writes it back, then commits. Ids with no content row
            // are skipped. A failing update goes to ThrowError, and the finally block rolls back
            // the new transaction.
            BeanRepositoryTransaction trans = null;
            bool committed = false;
            try {
                // This separate transaction is needed because the user transaction was just rolled
                // back and can no longer carry changes.
                trans = reposFactory.StartTransaction();
                foreach (string msgId in uncommitted) {
                    ContentObject co;
                    try {
                        co = msgRepos.GetContent(msgId, trans);
                    }
                    catch (NotFoundException) { // wasn't put there in this transaction
                        // Skipping these ids lets the rest of the list be processed normally.
                        continue;
                    }
                    IncrementMsgDeliveryCount(co, trans);
                    try {
                        msgRepos.UpdateContent(co, trans);
                    }
                    catch (BeanRepositoryException e) {
                        ThrowError(ResMan.GetString(ResID.MGR_GET_INTERNAL), 
                            e.Message, ErrorCodes.GET_MSG, e.ErrorCode);
                    }
                }
                trans.Commit();
                committed = true;
            }
            finally {
                // The committed flag keeps a successful run from being rolled back, while any
                // exception leaves it false so the partial updates are discarded.
                if (!committed) {
                    trans.Rollback();
                }
            }        
        }
    }

    // == RepositoryTransactionalManager end ==
}
