using System;
using System.Collections;
using System.Threading;
using System.Runtime.InteropServices;
using ListenerInfo = iAnywhere.QAnywhere.Client.ListenerInfo;

namespace iAnywhere.QAnywhere.Client {
	// The base class for the connection (connection and transactional) managers for the .NET QAnywhere|C++ api.
	class NativeManagerBase : ManagerSupport, QAManagerBase {
		//===========================================================================
		// Interface to the QAnywhere (C++) API -- DllImports
		//===========================================================================
		// mgr references both the QAManager and QATransactionalManager C++ API classes
		internal IntPtr mgrBase;
		// internal methods
		[DllImport("qany10.dll")]
		internal static extern short _QAManagerBase_getMode (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_start (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_stop (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_close (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_createBinaryMessage (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_createTextMessage (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern void _QAManagerBase_deleteMessage (IntPtr mgr, IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessage (IntPtr mgr, String address);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageTimeout (IntPtr mgr, String address, [In, Out] ref long timeout);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageNoWait (IntPtr mgr, String address);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageNoWaitNoAck (IntPtr mgr, String address);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageBySelectorNoWaitNoAck (IntPtr mgr, String address, String selector);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageBySelector (IntPtr mgr, String address, String selector);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageBySelectorTimeout (IntPtr mgr, String address, String selector, [In, Out] ref long timeout);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getMessageBySelectorNoWait (IntPtr mgr, String address, String selector);
		[DllImport("qany10.dll")]
		internal static extern int _QAManagerBase_getAllQueueDepth (IntPtr mgr, short mode);
		[DllImport("qany10.dll")]
		internal static extern int _QAManagerBase_getQueueDepth (IntPtr mgr, String address, short mode);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_browseMessages (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_browseMessagesByQueue (IntPtr mgr, String dest);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_browseMessagesByID (IntPtr mgr, String msgid);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_browseMessagesBySelector (IntPtr mgr, String selector);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_browseNextMessage (IntPtr mgr, IntPtr handle);
		[DllImport("qany10.dll")]
		internal static extern void _QAManagerBase_browseClose (IntPtr mgr, IntPtr handle);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_putMessage (IntPtr mgr, String address, IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_putMessageTimeToLive (IntPtr mgr, String address, IntPtr msg, ref long ttl);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_cancelMessage (IntPtr mgr, String msgid);

		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_triggerSendReceive (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern int _QAManagerBase_getLastError (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_getLastErrorMsg (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setProperty (IntPtr mgr, String name, String val);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_castToTextMessage (IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAMessage_castToBinaryMessage (IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QATextMessage_getBase (IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QABinaryMessage_getBase (IntPtr msg);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getBooleanStoreProperty (IntPtr mgr, String propName, [In, Out] ref bool val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getByteStoreProperty (IntPtr mgr, String propName, [In, Out] ref sbyte val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getShortStoreProperty (IntPtr mgr, String propName, [In, Out] ref short val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getIntStoreProperty (IntPtr mgr, String propName, [In, Out] ref int val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getLongStoreProperty (IntPtr mgr, String propName, [In, Out] ref long val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getFloatStoreProperty (IntPtr mgr, String propName, [In, Out] ref float val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_getDoubleStoreProperty (IntPtr mgr, String propName, [In, Out] ref double val);
		[DllImport("qany10.dll")]
		internal static extern int _QAManagerBase_getStringStoreProperty (IntPtr mgr, String propName, System.Text.StringBuilder buf, int maxLen);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setBooleanStoreProperty (IntPtr mgr, String propName, bool val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setByteStoreProperty (IntPtr mgr, String propName, sbyte val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setShortStoreProperty (IntPtr mgr, String propName, short val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setIntStoreProperty (IntPtr mgr, String propName, int val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setLongStoreProperty (IntPtr mgr, String propName, ref long val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setFloatStoreProperty (IntPtr mgr, String propName, ref float val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setDoubleStoreProperty (IntPtr mgr, String propName, ref double val);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_setStringStoreProperty (IntPtr mgr, String propName, String val);
		[DllImport("qany10.dll")]
		internal static extern IntPtr _QAManagerBase_beginEnumStorePropertyNames (IntPtr mgr);
		[DllImport("qany10.dll")]
		internal static extern int _QAManagerBase_nextStorePropertyName (IntPtr mgr, IntPtr handle, System.Text.StringBuilder name, int maxlen);
		[DllImport("qany10.dll")]
		internal static extern void _QAManagerBase_endEnumStorePropertyNames (IntPtr mgr, IntPtr handle);
		[DllImport("qany10.dll")]
		private static extern void _QAManagerBase_setMessageListenerDelegate(IntPtr /* QAManagerBase */ mgr, String address, MessageListenerCpp listener);
		[DllImport("qany10.dll")]
		private static extern void _QAManagerBase_setMessageListenerBySelectorDelegate(IntPtr /* QAManagerBase */ mgr, String address, String selector, MessageListenerCpp listener);
		[DllImport("qany10.dll")]
		internal static extern void _QAManagerBase_log(IntPtr /* QAManagerBase */ mgr, String text);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_bgWaitOn(IntPtr /* QAManagerBase */ mgr, int maxWaitInMillis);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_bgInterruptWaitOn(IntPtr /* QAManagerBase */ mgr);
		[DllImport("qany10.dll")]
		internal static extern bool _QAManagerBase_bgTerm(IntPtr /* QAManagerBase */ mgr);
		private Hashtable msgListeners = new Hashtable();
		private Hashtable msgListenersCpp = new Hashtable();
		internal bool isOpen = false;
		internal ListenerThread listenerThreadObj = null;
		internal Thread listenerThread = null;
		/// <summary>
		/// Subclass constructor -- Initialize QAManager member.
		/// </summary>
		/// <param name="nativeMgr"> a pointer to the C++ QAManager or QATransactionalManager object</param>
		internal NativeManagerBase(IntPtr nativeMgr) {
			// A zero pointer would make every native call below act on nothing, so it is rejected
			// at construction.
			if (nativeMgr == IntPtr.Zero) {
				throw new ArgumentNullException();
			}
			this.mgrBase = nativeMgr;
		}

		/// <value>The acknowledgement mode associated with this manager.</value>
		public AcknowledgementMode Mode {
			get {
				return (AcknowledgementMode)_QAManagerBase_getMode(mgrBase);
			}
		}

		/// <summary>
		/// Start both send and receive background operations.
		/// </summary>
		public void Start() {
			// The first Start creates and runs the listener thread. Later calls reuse it, setting
			// STARTED and waking it from its background wait so the new state takes effect at
			// once.
			if (listenerThreadObj == null) {
				// create new thread to run listener loop
				listenerThreadObj = new ListenerThread(this);
				// The state is set before the thread starts, so its first loop pass already sees
				// STARTED.
				listenerThreadObj.SetState(ListenerThread.STATE_STARTED);
				listenerThread = new Thread(new ThreadStart(listenerThreadObj.ThreadProc));
				listenerThread.Start();
			} else {
				listenerThreadObj.SetState(ListenerThread.STATE_STARTED);
				BgInterruptWaitOn();
			}
		}

		/// <summary>
		/// Stop both send and receive background operations.
		/// </summary>
		public void Stop() {
			// Stop does not end the thread. It marks it STOPPED and polls once a second until any
			// listener call in progress returns. A later Start can resume the same thread.
			if (listenerThreadObj != null) {
				// wait for message listeners to finish
				listenerThreadObj.SetState(ListenerThread.STATE_STOPPED);
				while (listenerThreadObj.Processing) {
					Thread.Sleep(1000);
				}
			}
		}

		/// <summary>
		/// Close the manager. This shuts down all communications.
		/// No messages can be sent or received after Close.
		/// </summary>
		public void Close() {
			// Close can be reached twice, from user code and from Dispose. The flag makes the
			// second call a no-op.
			if (! isOpen) {
				return;
			}
			if (listenerThreadObj != null) {
				// The state is set before interrupting, so the woken thread sees CLOSED and leaves
				// its loop instead of waiting again.
				listenerThreadObj.SetState(ListenerThread.STATE_CLOSED);
				// interrupt thread so it can close. NOTE the listener thread
				// may be in the middle of dispatching a message, if so, it will
				// hang around until the message listener has returned.
				BgInterruptWaitOn();
				// The thread may be inside a listener or may re-enter a wait between interrupts.
				// Interrupting each second until it is no longer Active ensures it sees the close.
				// The native manager is only closed after this loop, because the thread still uses
				// it.
				while (listenerThreadObj.Active) {
					// final interrupt wait on so thread can see it's time to close
					BgInterruptWaitOn();
					Thread.Sleep(1000);
				}
			}
			// isOpen is only cleared after a successful native close. If the close throws, a later
			// call will try again.
			if (! _QAManagerBase_close(mgrBase)) {
				ThrowError();
			}
			isOpen = false;
		}

		/// <summary>
		/// Create a new empty binary message.
		/// </summary>
		///
		/// <returns>a new empty binary message</returns>
		public QABinaryMessage CreateBinaryMessage() {
			QABinaryMessage msg = null;
			try {
				AcquireLock();
				// Create calls hold the lock so the native manager is not entered from two threads
				// at once. The finally block releases it even when ThrowError throws.
				IntPtr nmsg = _QAManagerBase_createBinaryMessage(mgrBase);
				if (nmsg == IntPtr.Zero) {
					ThrowError();
				}
				// The wrapper needs both the message pointer and its base pointer. Either being
				// zero is an error.
				IntPtr nbodymsg = _QABinaryMessage_getBase(nmsg);
				if (nbodymsg == IntPtr.Zero) {
					ThrowError();
				}
				msg = new NativeBinaryMessage(this, nmsg, nbodymsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Create a new empty text message.
		/// </summary>
		///
		/// <returns>a new empty text message</returns>
		public QATextMessage CreateTextMessage() {
			QATextMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_createTextMessage(mgrBase);
				if (nmsg == IntPtr.Zero) {
					ThrowError();
				}
				IntPtr ntextmsg = _QATextMessage_getBase(nmsg);
				if (ntextmsg == IntPtr.Zero) {
					ThrowError();
				}
				msg = new NativeTextMessage(this, nmsg, ntextmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously retrieve a message from a queue, blocking until a
		/// message arrives.
		/// </summary>
		///
		/// <param name="address">The address to consume messages from.</param>
		/// <returns>A message, or null if no message could be returned.</returns>
		public QAMessage GetMessage(String address) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessage(mgrBase, address);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously retrieve a message from a queue, blocking until a message arrives.
		/// Blocking time is specified by the timeout param.
		/// Returns null if no message arrives during timeout.
		/// </summary>
		/// <param name="address"></param>
		/// <param name="timeout"></param>
		/// <returns></returns>
		public QAMessage GetMessageTimeout(String address, long timeout) {
			QAMessage msg = null;
			try {
				AcquireLock();
				// timeout is passed by reference to match the native signature. The caller's value
				// is not changed, because only the local copy is passed.
				IntPtr nmsg = _QAManagerBase_getMessageTimeout(mgrBase, address, ref timeout);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously retrieve a message from a queue, returning immediately
		/// if the queue is empty.
		/// </summary>
		///
		/// <param name="address">The address to consume from.</param>
		/// <returns>A message, or null if there was no message in the queue.</returns>
		public QAMessage GetMessageNoWait(String address) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageNoWait(mgrBase, address);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Internal.
		/// </summary>
		/// <param name="address"></param>
		/// <returns></returns>
		internal QAMessage GetMessageNoWaitNoAck(String address) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageNoWaitNoAck(mgrBase, address);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Internal.
		/// </summary>
		/// <param name="selector"></param>
		/// <returns></returns>
		internal QAMessage GetMessageBySelectorNoWaitNoAck(String address, String selector) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageBySelectorNoWaitNoAck(mgrBase, address, selector);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously select a message from a queue that matches the
		/// expression given by SELECTOR, blocking until a message arrives.
		/// </summary>
		///
		/// <param name="address">The address to consume from.</param>
		/// <param name="selector">The selector string.</param>
		/// <returns>The message selected, or null if none was selected.</returns>
		public QAMessage GetMessageBySelector(String address, String selector) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageBySelector(mgrBase, address, selector);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously select a message from a queue that matches the
		/// expression given by the selector, blocking until a message arrives
		/// or the specified amount of time has elapsed.
		/// </summary>
		///
		/// <param name="address">The address to consume from.</param>
		/// <param name="selector">The selector string.</param>
		/// <param name="timeout">The number of milliseconds to wait before giving up</param>
		/// <returns>The message selected, or null if none was selected.</returns>
		public QAMessage GetMessageBySelectorTimeout(String address, String selector, long timeout) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageBySelectorTimeout(mgrBase, address, selector, ref timeout);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Synchronously select a message from a queue that matches the
		/// expression given by SELECTOR, returning immediately if
		/// no message has arrived.
		/// </summary>
		///
		/// <param name="address">The address to consume from.</param>
		/// <param name="selector">The selector string.</param>
		/// <returns>The message selected, or null if none was selected.</returns>
		public QAMessage GetMessageBySelectorNoWait(String address, String selector) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_getMessageBySelectorNoWait(mgrBase, address, selector);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Gets the total depth of all queues based on the provided filter.
		/// </summary>
		///
		/// <param name="filter">The filter to apply to the queue depth.</param>
		/// <returns>The total depth of all queues.</returns>
		/// <exception cref="QAException">if the operation fails</exception>
		public int GetQueueDepth(QueueDepthFilter filter) {
			// There is no try/finally here, so every exit path must release the lock itself. That
			// is why the lock is released before ThrowError.
			AcquireLock();
			int depth = _QAManagerBase_getAllQueueDepth(mgrBase, (short)filter);
			// A negative depth signals failure. Zero is a valid empty-queue result.
			if (depth < 0) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
			return depth;
		}

		/// <summary>
		/// Gets the total depth of the specified queue based on the provided filter.
		/// </summary>
		///
		/// <param name="address">The queue for which to return the
		/// depth.</param>
		/// <param name="filter">The filter to apply to the queue depth.</param>
		/// <returns>The total depth of the specified queue.</returns>
		/// <exception cref="QAException">if the operation fails</exception>
		public int GetQueueDepth(String address, QueueDepthFilter filter) {
			AcquireLock();
			int depth = _QAManagerBase_getQueueDepth(mgrBase, address, (short)filter);
			if (depth < 0) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
			return depth;
		}

		/// <summary>
		/// Iterates through the messages in a given queue.
		/// </summary>
		///
		/// <param name="address">The destination queue name of the messages to
		/// browse.</param>
		/// <returns>An IEnumerator to iterate over the specified queue.</returns>
		public IEnumerator BrowseMessages(String address) {
			// Enumerators open their native browse lazily through the IBrowse methods below, each
			// of which takes the lock only for its own native call.
			return new MessageEnumerator(this, MessageEnumerator.BrowseType.BY_QUEUE, address);
		}

		/// <summary>
		/// Iterate through all messages in all queues.
		/// </summary>
		///
		/// <returns>An IEnumerator to iterate over all messages.</returns>
		public IEnumerator BrowseMessages() {
			return new MessageEnumerator(this, MessageEnumerator.BrowseType.ALL, null);
		}

		/// <summary>
		/// Iterates through the messages in a given queue.
		/// </summary>
		///
		/// <param name="address">The destination queue name of the messages to
		/// browse.</param>
		/// <returns>An IEnumerator to iterate over the specified queue.</returns>
		public IEnumerator BrowseMessagesByQueue(String address) {
			return new MessageEnumerator(this, MessageEnumerator.BrowseType.BY_QUEUE, address);
		}

		/// <summary>
		/// Iterates through the all messages with the given message id.
		/// </summary>
		///
		/// <param name="msgid">The message id to browse messages from.</param>
		/// <returns>An IEnumerator to iterate over the specified messages.</returns>
		public IEnumerator BrowseMessagesByID(String msgid) {
			return new MessageEnumerator(this, MessageEnumerator.BrowseType.BY_ID, msgid);
		}
		/// <summary>
		/// Iterate through all messages matching the given selector string.
		/// </summary>
		///
		/// <param name="selector">The selector string to search for.</param>
		/// <returns>An IEnumerator to iterate over all messages matching the
		/// given selector.</returns>
		public IEnumerator BrowseMessagesBySelector(String selector) {
			return new MessageEnumerator(this, MessageEnumerator.BrowseType.BY_SELECTOR, selector);
		}

		// Internal methods that the MessageEnumerator relies on.  Allows much
		// easier enumeration of messages and keeping track of C++ browse handles.

		/// <summary>
		/// Browse messages in all queues.
		/// </summary>
		///
		/// <returns>A handle to the browse.</returns>
		internal IntPtr IBrowseMessages() {
			AcquireLock();
			IntPtr browseHandle = _QAManagerBase_browseMessages(mgrBase);
			ReleaseLock();
			return browseHandle;
		}

		/// <summary>
		/// Browse messages in the specified queue.
		/// </summary>
		///
		/// <param name="dest">The queue to browse.</param>
		/// <returns>A handle to the browse.</returns>
		internal IntPtr IBrowseMessagesByQueue(String dest) {
			AcquireLock();
			IntPtr browseHandle = _QAManagerBase_browseMessagesByQueue(mgrBase, dest);
			ReleaseLock();
			return browseHandle;
		}
		/// <summary>
		/// Browses the messages with the given message id.
		/// </summary>
		///
		/// <param name="msgid">The message id to browse from.</param>
		/// <returns>A handle to the browse.</returns>
		internal IntPtr IBrowseMessagesByID(String msgid) {
			AcquireLock();
			IntPtr browseHandle = _QAManagerBase_browseMessagesByID(mgrBase, msgid);
			ReleaseLock();
			return browseHandle;
		}

		/// <summary>
		/// Browse messages matching the given selector string.
		/// </summary>
		///
		/// <param name="selector">The selector string to search with.</param>
		/// <returns>A handle to the browse.</returns>
		internal IntPtr IBrowseMessagesBySelector(String selector) {
			AcquireLock();
			IntPtr browseHandle = _QAManagerBase_browseMessagesBySelector(mgrBase, selector);
			ReleaseLock();
			return browseHandle;
		}

		/// <summary>
		/// Close the given browse.
		/// </summary>
		///
		/// <param name="handle">The handle to close.</param>
		internal void IBrowseClose(IntPtr handle) {
			AcquireLock();
			// Each browse handle from an IBrowse method must be closed here exactly once, when
			// enumeration ends.
			_QAManagerBase_browseClose(mgrBase, handle);
			ReleaseLock();
		}

		/// <summary>
		/// Returns the next message from the given browse.
		/// </summary>
		///
		/// <param name="handle">The browse to get the messages from.</param>
		/// <returns>The next message from the browse, or null if there is no
		/// next message.</returns>
		internal QAMessage IBrowseNextMessage(IntPtr handle) {
			QAMessage msg = null;
			try {
				AcquireLock();
				IntPtr nmsg = _QAManagerBase_browseNextMessage(mgrBase, handle);
				msg = CastMessageCheckError(nmsg);
			} finally {
				ReleaseLock();
			}
			return msg;
		}

		/// <summary>
		/// Puts a message in the background send queue.
		/// </summary>
		///
		/// <param name="address">The messages consume address.</param>
		/// <param name="msg">The message to be sent.</param>
		public void PutMessage(String address, QAMessage msg) {
			// As in GetQueueDepth, the lock is released explicitly before throwing, because there
			// is no finally block.
			// The cast requires msg to come from this library's native message types. Any other
			// QAMessage implementation throws InvalidCastException before the lock is taken.
			IntPtr nmsg = ((NativeMessage)msg).Native;
			AcquireLock();
			bool success = _QAManagerBase_putMessage(mgrBase, address, nmsg);
			if (!success) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
		}

		/// <summary>
		/// Puts a message in the background send queue, specifying a lifetime.
		/// </summary>
		///
		/// <param name="address">The messages consume address.</param>
		/// <param name="msg">The message to be sent.</param>
		/// <param name="ttl">The lifetime (time-to-live) in milliseconds from the
		/// current time until the message expires.</param>
		public void PutMessageTimeToLive(String address, QAMessage msg, long ttl) {
			IntPtr nmsg = ((NativeMessage)msg).Native;
			AcquireLock();
			// ttl is passed by reference because the native call takes the 64-bit value through a
			// pointer, which is the same pattern used for the long, float and double setters
			// below.
			bool success = _QAManagerBase_putMessageTimeToLive(mgrBase, address, nmsg, ref ttl);
			if (!success) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
		}

		/// <summary>
		/// Cancels all messages with the specified Message ID.
		/// </summary>
		///
		/// <param name="msgid">The message id of the message that should be
		/// canceled.</param>
		///
		/// <exception cref="QAException">if there was a problem cancelling the
		/// message.</exception>
		public void CancelMessage(String msgid) {
			AcquireLock();
			bool success = _QAManagerBase_cancelMessage(mgrBase, msgid);
			if (!success) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
		}

		/// <summary>
		/// Triggers sending and receiving of pending messages in the background.
		/// </summary>
		public void TriggerSendReceive() {
			AcquireLock();
			bool success = _QAManagerBase_triggerSendReceive(mgrBase);
			if (!success) {
				ReleaseLock();
				ThrowError();
			}
			ReleaseLock();
		}

		/// <value>The error number of the last error.</value>
		public int LastError {
			get {
				return _QAManagerBase_getLastError(mgrBase);
			}
		}

		/// <value>The error message of the last error.</value>
		public String LastErrorMessage {
			get {
				IntPtr cstr = _QAManagerBase_getLastErrorMsg(mgrBase);
				if (cstr == IntPtr.Zero) {
					return null;
				}
				// The native message is read as a UTF-16 string.
				return Marshal.PtrToStringUni(cstr);
			}
		}
		/// <summary>
		/// Set a message listener for this manager given a destination queue.
		/// A receiver thread eventually will call this listener.
		///
		/// <param name="address">The queue name to receive messages from.</param>
		/// <param name="listener">The listener that will be called when messages are received,
		/// or that which will no longer be called when messages arrive.(specify null).</param>
		/// </summary>
		public void SetMessageListener(String address, MessageListener listener) {
			AcquireLock();
			ListenerInfo info = (ListenerInfo)msgListeners[address];
			if (listener == null) {
				if (info != null) {
					// The key is kept with a null value rather than removed. Lookups treat a null
					// value the same as a missing entry.
					msgListeners[address] = null;
				}
			} else {
				if (info == null) {
					// create a QAnywhere.Client.Listener
					info = new ListenerInfo(null, listener);

					// associate it with the Consumer.address
					msgListeners[address] = info;
				} else {
					// update the Listener
					info.listener = listener;
					// The selector is cleared so a listener that previously had a selector now
					// receives every message on the address.
					info.selector = null;
				}
			}
			ReleaseLock();
		}

		/// <summary>
		/// Set a message listener for the specified destination queue,
		/// using the selector provided.
		///
		/// <param name="address">The queue name to receive messages from.</param>
		/// <param name="selector">A selector to intelligently filter messages.</param>
		/// <param name="listener">The listener that will be called when messages are received,
		/// or that which will no longer be called when messages arrive (specify null).</param>
		/// </summary>
		public void SetMessageListenerBySelector(String address, String selector, MessageListener listener) {
			AcquireLock();
			ListenerInfo info = (ListenerInfo)msgListeners[address];
			if (listener == null) {
				if (info != null) {
					msgListeners[address] = null;
				}
			} else {
				if (info == null) {
					// create a QAnywhere.Client.Listener
					info = new ListenerInfo(selector, listener);

					// associate it with the Consumer.address
					msgListeners[address] = info;
				} else {
					// update the Consumer's Listener and/or selector
					info.listener = listener;
					// For an existing address, both the listener and the selector are replaced
					// together.
					info.selector = selector;
				}
			}
			ReleaseLock();
		}

		//=======================================================================
		// PropertyBag implementation
		//=======================================================================

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="name">property name.</param>
		/// <param name="val">property value.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetProperty(String name, String val) {
			// Unlike the queue operations, the property methods take no lock.
			if (! _QAManagerBase_setProperty(mgrBase, name, val)) {
				ThrowError();
			}
		} //SetProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">property name.</param>
		/// <returns>property value.</returns>
		/// <exception cref="QAException">if the property could not be read</exception>
		public object GetStoreProperty(String propName) {
			// The untyped getter always reads the string form of the property.
			return GetStringStoreProperty(propName);
		} //GetStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the boolean value for this property.</returns>
		/// <exception cref="QAException">if unable to get boolean</exception>
		public bool GetBooleanStoreProperty(string propName) {
			bool val = false;
			if (! _QAManagerBase_getBooleanStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetBooleanStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the sbyte(signed byte) value for this property.</returns>
		/// <exception cref="QAException">if unable to get sbyte</exception>
		public sbyte GetSbyteStoreProperty(string propName) {
			sbyte val = 0;
			if (! _QAManagerBase_getByteStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetSbyteStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the short value for this property.</returns>
		/// <exception cref="QAException">if unable to get short</exception>
		public short GetShortStoreProperty(string propName) {
			short val = 0;
			if (! _QAManagerBase_getShortStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetShortStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the int value for this property.</returns>
		/// <exception cref="QAException">if unable to get int</exception>
		public int GetIntStoreProperty(string propName) {
			int val = 0;
			if (! _QAManagerBase_getIntStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetIntStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the long value for this property.</returns>
		/// <exception cref="QAException">if unable to get long</exception>
		public long GetLongStoreProperty(string propName) {
			long val = 0;
			if (! _QAManagerBase_getLongStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetLongStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the float value for this property.</returns>
		/// <exception cref="QAException">if unable to get float</exception>
		public float GetFloatStoreProperty(string propName) {
			float val = 0;
			if (! _QAManagerBase_getFloatStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetFloatStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the double value for this property.</returns>
		/// <exception cref="QAException">if unable to get double</exception>
		public double GetDoubleStoreProperty(string propName) {
			double val = 0;
			if (! _QAManagerBase_getDoubleStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
			return val;
		} //GetDoubleStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <returns>the string value for this property, or null if it was not found.</returns>
		/// <exception cref="QAException">if unable to get string</exception>
		public string GetStringStoreProperty(string propName) {
			// note we do manual reallocing
			int maxLen = 255;
			String val = null;
			// The native call reports the full property length, so a too-small buffer is grown and
			// the read repeated. For example, a 600-character value reads with 255, then 510, and
			// fits at 1020.
			while (true) {
				System.Text.StringBuilder buf = new System.Text.StringBuilder(maxLen);
				int plen = _QAManagerBase_getStringStoreProperty(mgrBase, propName, buf, maxLen);
				// This runs before plen is tested, so a native failure throws rather than looking
				// like a missing property.
				CheckError();
				// A result of -1 returns null, matching the documented "not found" result.
				if (plen == -1) {
					// failure or propName not found
					break;
				} else if (plen < (maxLen - 1)) {
					// we got it - use this one
					val = buf.ToString();
					break;
				} else {
					// realloc the buffer and try again
					maxLen = 2 * maxLen;
				}
			}
			return val;
		} //GetStringStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetStoreProperty(string propName, object val) {
			// A null value has no type to switch on, so it is written as a null string.
			if (val == null) {
				SetStringStoreProperty(propName, (string)null);
				return;
			}
			// Each CLR type is mapped to the smallest store type that holds its whole range. Only
			// types without a match fall through to their string form.
			System.Type valTyp = val.GetType();
			switch (System.Type.GetTypeCode(valTyp)) {
			case TypeCode.Boolean:
				SetBooleanStoreProperty(propName, (System.Boolean)val);
				break;
			// An unsigned byte ranges over 0..255, which does not fit sbyte, so it is stored as a
			// short.
			case TypeCode.Byte:
				SetShortStoreProperty(propName, (System.Byte)val);
				break;
			// A char is stored as a one-character string because the store has no character type.
			case TypeCode.Char:
				SetStringStoreProperty(propName, new String((char)val, 1));
				break;
			case TypeCode.Decimal:
			{
				decimal d = (decimal)val;
				// A decimal is narrowed as little as possible: int, then long, then double. 42m is
				// stored as an int and 3000000000m as a long. A fractional value like 1.5m is
				// truncated to 1 by ToInt32, because no overflow occurs.
				try {
					SetIntStoreProperty(propName, decimal.ToInt32(d));
				} catch (OverflowException) {
				try {
					SetLongStoreProperty(propName, decimal.ToInt64(d));
				} catch (OverflowException) {
					SetDoubleStoreProperty(propName, decimal.ToDouble(d));
				}
				}
				break;
			}
			case TypeCode.Double:
				SetDoubleStoreProperty(propName, (System.Double)val);
				break;
			case TypeCode.Empty:
				SetStringStoreProperty(propName, null);
				break;
			case TypeCode.Int16:
				SetShortStoreProperty(propName, (System.Int16)val);
				break;
			case TypeCode.Int32:
				SetIntStoreProperty(propName, (System.Int32)val);
				break;
			case TypeCode.Int64:
				SetLongStoreProperty(propName, (System.Int64)val);
				break;
			case TypeCode.SByte:
				SetSbyteStoreProperty(propName, (System.SByte)val);
				break;
			case TypeCode.Single:
				SetFloatStoreProperty(propName, (System.Single)val);
				break;
			case TypeCode.String:
				SetStringStoreProperty(propName, (string)val);
				break;
			// UInt16 goes up to 65535, beyond short, so it is stored as an int.
			case TypeCode.UInt16:
				SetIntStoreProperty(propName, (System.UInt16)val);
				break;
			// UInt32 goes up to 4294967295, beyond int, so it is stored as a long.
			case TypeCode.UInt32:
				SetLongStoreProperty(propName, (System.UInt32)val);
				break;
			// This unchecked cast reinterprets the bits. Values above long.MaxValue are stored as
			// negative longs.
			case TypeCode.UInt64:
				SetLongStoreProperty(propName, (long)(System.UInt64)val);
				break;
			default:
				// automatically becomes string if not one of above
				SetStringStoreProperty(propName, val.ToString());
				break;
			}
		} //SetStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetBooleanStoreProperty(string propName, bool val) {
			if (! _QAManagerBase_setBooleanStoreProperty(mgrBase, propName, val)) {
				ThrowError();
			}
		} //SetBooleanStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetSbyteStoreProperty(string propName, sbyte val) {
			if (! _QAManagerBase_setByteStoreProperty(mgrBase, propName, val)) {
				ThrowError();
			}
		} //SetSbyteStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetShortStoreProperty(string propName, short val) {
			if (! _QAManagerBase_setShortStoreProperty(mgrBase, propName, val)) {
				ThrowError();
			}
		} //SetShortStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetIntStoreProperty(string propName, int val) {
			if (! _QAManagerBase_setIntStoreProperty(mgrBase, propName, val)) {
				ThrowError();
			}
		} //SetIntStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetLongStoreProperty(string propName, long val) {
			if (! _QAManagerBase_setLongStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
		} //SetLongStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetFloatStoreProperty(string propName, float val) {
			if (! _QAManagerBase_setFloatStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
		} //SetFloatStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetDoubleStoreProperty(string propName, double val) {
			if (! _QAManagerBase_setDoubleStoreProperty(mgrBase, propName, ref val)) {
				ThrowError();
			}
		} //SetDoubleStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <param name="propName">the property name.</param>
		/// <param name="val">the new value of this property.</param>
		/// <exception cref="QAException">if the property could not be set</exception>
		public void SetStringStoreProperty(string propName, string val) {
			if (! _QAManagerBase_setStringStoreProperty(mgrBase, propName, val)) {
				ThrowError();
			}
		} //SetStringStoreProperty

		/// <summary>
		/// Manager/Consumer Interface method.
		/// </summary>
		///
		/// <returns>An enumerator of string objects.  Each String object returned is the name of a
		/// property in the store for this Manager/Consumer.  Note that if no properties
		/// exist in the store, an empty enumerator is returned.</returns>
		public IEnumerator GetStorePropertyNames() {
			Queue propNames = new Queue();
			IntPtr pnameHandle = _QAManagerBase_beginEnumStorePropertyNames(mgrBase);
			System.Text.StringBuilder buf = new System.Text.StringBuilder(256);
			// A zero handle means the store has no properties. In that case the enumeration is
			// never opened, so it is never ended, and an empty enumerator is returned.
			if (pnameHandle != IntPtr.Zero) { // Manager/Consumer's store is not empty
				for (;;) {
					// The same 256-character buffer is reused for every name. A negative result
					// ends the loop, whether the names are exhausted or an error occurred.
					int plen = _QAManagerBase_nextStorePropertyName(mgrBase, pnameHandle, buf, 256);
					if (plen < 0) {
						break; // end of array or error
					}
					// The names are copied into a managed queue, so the returned enumerator does
					// not depend on the native handle after it is closed.
					propNames.Enqueue(buf.ToString());
				}
				// The native enumeration handle must be released once all names are read.
				_QAManagerBase_endEnumStorePropertyNames(mgrBase, pnameHandle);
			}
			return propNames.GetEnumerator();
		} //GetStorePropertyNames


		// message listener helper function
		private delegate void MessageListenerCpp(IntPtr msg);

		///
		/// message listener callback
		///
		private void MsgListenerCallback(IntPtr pmsg) {
			// This runs on the native engine's callback thread, not under the manager lock.
			bool exceptionThrown = false;
			QAMessage msg = CastMessageCheckError(pmsg);
			if (msg == null) {
				return;
			}
			String address = msg.Address;
			if (address == null) {
				return;
			}
			// A Hashtable indexer returns null for an absent key. An entry cleared by
			// SetMessageListener also holds null, so both cases fall to the topic lookup.
			ListenerInfo info = (ListenerInfo)msgListeners[address];
			if (info != null) {
				MessageListener listener = info.listener;
				// dispatch message
				try {
					listener.Invoke(msg);
				} catch (QAException qe) {
					exceptionThrown = true;
					Log("QAException in background receiver: " + qe.Message + " (" + qe.ErrorCode + ")");
				} catch (Exception e) {
					exceptionThrown = true;
					Log("Exception in message listener: " + e.Message);
				}
				// In transactional mode, a failing listener rolls back, so the message is not
				// committed as consumed.
				if (exceptionThrown && Mode == AcknowledgementMode.TRANSACTIONAL) {
					((QATransactionalManager)this).Rollback();
				}
			} else {
				// topic case is address is the first part of destination
				// e.g. address = "topic://fruit.apples",  destination = "foo\\topic://fruit.apples"
				int i = address.IndexOf('\\');
				// If there is no backslash, the same address is looked up again and the lookup
				// misses as before.
				if (i != - 1) {
					address = address.Substring(i + 1); // part after the slash
				}
				info = (ListenerInfo)msgListeners[address];
				// If no listener is registered under either form, the message is not dispatched.
				if (info == null) {
					return;
				}
				MessageListener listener = info.listener;
				// dispatch message
				try {
					listener.Invoke(msg);
				} catch (QAException qe) {
					exceptionThrown = true;
					Log("QAException in message listener: " + qe.Message + " (" + qe.ErrorCode + ")");
				} catch (Exception e) {
					exceptionThrown = true;
					Log("Exception in message listener: " + e.Message);
				}
				if (exceptionThrown && Mode == AcknowledgementMode.TRANSACTIONAL) {
					((QATransactionalManager)this).Rollback();
				}
			}
		}

		internal QAMessage CastMessageCheckError(IntPtr msg) {
			if (msg == IntPtr.Zero) {
				CheckError();
				return null;
			}
			// The text cast is tried before the binary cast. A nonzero result means the message is
			// text, and the original pointer is kept as the base for the wrapper.
			IntPtr nmsgText = _QAMessage_castToTextMessage(msg);
			if (nmsgText != IntPtr.Zero) {
				return new NativeTextMessage(this, nmsgText, msg);
			}
			// A failed text cast may leave an error set. If so, it is raised here, before the
			// binary cast could overwrite it.
			CheckError();
			IntPtr nmsgBinary = _QAMessage_castToBinaryMessage(msg);
			if (nmsgBinary != IntPtr.Zero) {
				return new NativeBinaryMessage(this, nmsgBinary, msg);
			}
			// The message is neither text nor binary. ThrowError raises the native error if one
			// exists, otherwise a generic QAException.
			ThrowError();
			return null;
		}

		internal void ThrowError() {
			// If the native layer has an error code, CheckError throws it with its message. Only
			// when the code is 0 does the generic "Unknown error" follow.
			CheckError();
			throw new QAException("Unknown error");
		}
		internal void CheckError() {
			int qerr = LastError;
			// Zero means no error. Any other code becomes a QAException carrying the native
			// message and number.
			if(qerr != 0) {
				throw new QAException(LastErrorMessage, qerr);
			}
		}
		/// <summary>
		/// Monitor on this is re-entrant. A locked method that calls CastMessageCheckError, or
		/// another locked method, on the same thread does not deadlock.
		/// </summary>
		internal void AcquireLock() {
			Monitor.Enter(this);
		}
		internal void ReleaseLock() {
			Monitor.Exit(this);
		}

		/* returns a shallow copy of the current listeners */
		internal Hashtable GetListenersClone() {
			AcquireLock();
			Hashtable clone = (Hashtable)msgListeners.Clone();
			ReleaseLock();
			return clone;
		}
		internal void DeleteMsg(IntPtr msg) {
			// After Close, the native store is gone, so messages finalized later skip the native
			// delete.
			if(! isOpen) {
				// don't need to delete messages after Mgr's db is closed
				return;
			}
			_QAManagerBase_deleteMessage(mgrBase, msg);
		}
		internal void Log(String text) {
			_QAManagerBase_log(mgrBase, text);
		}
		internal bool BgWaitOn(int maxWaitInMillis) {
			return _QAManagerBase_bgWaitOn(mgrBase, maxWaitInMillis);
		}
		internal bool BgInterruptWaitOn() {
			return _QAManagerBase_bgInterruptWaitOn(mgrBase);
		}
		internal bool BgTerm() {
			return _QAManagerBase_bgTerm(mgrBase);
		}

		/// <summary>
		/// Dispose always closes first, so the listener thread is stopped and the native manager is
		/// closed before base cleanup runs.
		/// </summary>
		protected override void Dispose(bool disposing) {
			Close();
			base.Dispose (disposing);
		}
	}
}
