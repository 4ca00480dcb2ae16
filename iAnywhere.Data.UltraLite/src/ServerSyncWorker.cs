using System;
using System.Threading;
using System.Runtime.InteropServices;

namespace iAnywhere.Data.UltraLite {
	//
	// ServerSyncWorker
	//
	// The worker class that actually receives the notifications...
	//
	internal class ServerSyncWorker {
		private const int SAW_DONE = 0;
		private const int SAW_SYNC = 1;
		private const int SAW_SYNC_LAUNCHED = 2;

		internal static string _activeSyncMsgName = "ulcs_active_sync";

		private	bool							_ready;
		private	int								_wndKey;
		private	String							_className;
		private	int[]							_messageIDs;
		private	String[]						_messageNames;
		private	ULServerSyncListener[]			_listeners;
		private ULActiveSyncListener			_asListener;
		/// <summary>
		/// Counts the active sync listener plus the filled slots.
		/// </summary>
		private	int								_count;

		[DllImport("ulnet10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNET_SSW_Add(string messageName);

		[DllImport("ulnetclient10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNETC_SSW_Add(string messageName);

		[DllImport("ulnet10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNET_SSW_CreateWindow(string className);

		[DllImport("ulnetclient10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNETC_SSW_CreateWindow(string className);

		[DllImport("ulnet10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNET_SSW_CheckForMsg(int key);

		[DllImport("ulnetclient10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNETC_SSW_CheckForMsg(int key);

		[DllImport("ulnet10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNET_SSW_DestroyWindow(int key, string className);

		[DllImport("ulnetclient10.dll", CharSet=CharSet.Ansi)]
		private static extern int ULNETC_SSW_DestroyWindow(int key, string className);

		[DllImport("ulnet10.dll", CharSet=CharSet.Ansi)]
		private static extern void ULNET_SSW_PostDone(int key);

		[DllImport("ulnetclient10.dll", CharSet=CharSet.Ansi)]
		private static extern void ULNETC_SSW_PostDone(int key);

		//
		// Static factory method for this class
		//
		internal static ServerSyncWorker Create(String messageName, String className, Object listener) {
			ServerSyncWorker wkr = new ServerSyncWorker(messageName, className, listener);
			Thread t = new Thread(new ThreadStart(wkr.Run));
			t.Start();
			// Create blocks until Run has tried to create the window.
			while(!wkr.IsReady) 
				Thread.Sleep(0);
			if(!wkr.IsOK)
			   wkr = null;
		   return wkr;
		}


		//
		// Another listener to listen for...
		//
		internal bool Add(String messageName, Object listener) {
			bool retVal;
			int index;
			lock(this) {
				// The active sync message is never registered natively. It arrives as codes -2 and
				// -3 in Run, and _count grows only when the first such listener is set.
				if(messageName == _activeSyncMsgName) {
					if(_asListener == null)
						++_count;
					_asListener = (ULActiveSyncListener)listener;
					retVal = true;
				} else {
					index = Find(messageName);
					if(index < 0) {
						// this is a new listener...
						index = Find(0);
						// IDs of 0 mark free slots, so Find(0) returned the first free slot; -1
						// means all 16 slots are in use and the listener is refused.
						if(index < 0)
							retVal = false;
						else {
							int msgID;
							if(ULDatabaseManager._nonClient)
								msgID = ULNET_SSW_Add(messageName); 
							else
								msgID = ULNETC_SSW_Add(messageName); 
							// The native add returns 0 when registration fails, and the slot then
							// stays free.
							if(msgID != 0) {  // SAW_DONE
								_messageIDs[index] = msgID;
								_messageNames[index] = messageName;
								_listeners[index] = (ULServerSyncListener)listener;
								_count++;
								retVal = true;
							} else
								retVal = false;
						}
					} else {
						// they're just replacing or leaving it alone...
						_listeners[index] = (ULServerSyncListener)listener;
						retVal = true;
					}
				}
			} // lock
			return retVal;
		}

		//
		// Remove a given listener...
		// If null is returned, because all listeners were removed, the worker is self-destruct.
		//
		internal ServerSyncWorker Remove(String messageName) {
			bool bKill = false;
			int index;
			lock(this) {
				if(_activeSyncMsgName.Equals(messageName)) {
					if(_asListener != null) {
						// Case #32514
						if(_count == 1)
							// this is the last one, kill the worker...
							bKill = true;
						else {
							_asListener = null;
							_count--;
						}
					}
				} else {
					// find this listener, and get it outta dodge...
					index = Find(messageName);
					if(index >= 0) {
						// Case #32514
						if(_count == 1)
							// this is the last one, kill the worker...
							bKill = true;
						else {
							_messageIDs[index] = 0; // SAW_DONE
							_messageNames[index] = null;
							_listeners[index] = null;
							_count--;
						}
					}
				}
			} // lock
			// When the last listener goes, its slot is not cleared; the whole worker is torn down
			// instead, and the caller must drop its reference because null is returned.
			if(bKill) {
				RemoveAll();
				return null;
			} else
				return this;
		}

		//
		// We are an autonomous message listener worker, and our constructor takes the
		// message name and creates a filter if necessary in the ULNetServerSyncWorker 
		// name to listen for...(Unique-ish) then a listener is added to our list...
		//
		private ServerSyncWorker(String messageName, String className, Object listener) {
			_wndKey = 0;
			_className = className;
			_messageIDs = new int[16];
			_messageNames = new String[16];
			_listeners = new ULServerSyncListener[16];

			if(messageName == _activeSyncMsgName) {
				_asListener = (ULActiveSyncListener)listener;
				_count = 1;
			} else {
				if(ULDatabaseManager._nonClient)
					_messageIDs[0] = ULNET_SSW_Add(messageName);
				else
					_messageIDs[0] = ULNETC_SSW_Add(messageName);
				if(_messageIDs[0] != 0) {  // SAW_DONE
					_messageNames[0] = messageName;
					_listeners[0] = (ULServerSyncListener)listener;
					_count = 1;
				} else
					_count = 0;
			}
			_ready = false;
		}

		//
		// The main message loop...As well as calling ULNetServerSyncWorker Common DLL
		// for the stuff we need...
		//
		public void Run() {
			int wndKey;
			if(_count > 0)
				if (ULDatabaseManager._nonClient)
					wndKey = ULNET_SSW_CreateWindow(_className);
				else
					wndKey = ULNETC_SSW_CreateWindow(_className);
			else
				wndKey = 0;		// we're done already
			// _wndKey must be stored before MakeReady, because Create reads IsOK as soon as
			// IsReady turns true. A key of 0 makes Create return null.
			_wndKey = wndKey;
			MakeReady(true);

			if(wndKey != 0) {
				while(true) {
					int msgID;
					if (ULDatabaseManager._nonClient)
						msgID = ULNET_SSW_CheckForMsg(wndKey);
					else
						msgID = ULNETC_SSW_CheckForMsg(wndKey);

					// -1 ends the loop; -2 and -3 are active sync requests, passed to the listener
					// with false and true.
					if(msgID == -1)
						break;

					if(msgID == -2) {
						lock(this) {
							if(_asListener != null)
								_asListener.ActiveSyncInvoked(false);
						}
						continue;
					}

					if(msgID == -3) {
						lock(this) {
							if(_asListener != null)
								_asListener.ActiveSyncInvoked(true);
						}
						continue;
					}

					lock(this) {
						int index = Find(msgID);
						if(index >= 0) {
							// The listener runs while the lock is held, so Add and Remove on other
							// threads wait until the callback returns.
							_listeners[index].ServerSyncInvoked(_messageNames[index]);
						}
					}

				} // while

				// we outta outta here, so...
				_wndKey = 0;
				if(ULDatabaseManager._nonClient)
					ULNET_SSW_DestroyWindow(wndKey, _className);
				else
					ULNETC_SSW_DestroyWindow(wndKey, _className);

				// Clearing the ready flag only after the window is destroyed is what releases the
				// wait in RemoveAll.
				MakeReady(false);

			} // if
		}

		//
		// Am I still in one piece?...Else probably couldn't create window...
		//
        private bool IsOK { 
			get { return _wndKey != 0; }
		}

		//
		// This is tricky, because the PostDone just posts the flag, and when the window is destroyed
		// we've got to eliminate the worker from the list...
		//
        public void RemoveAll() {
			// kill the thread worker window...
			if(_wndKey != 0) {
				// PostDone only posts the flag; the window is destroyed on the worker thread,
				// which then clears the ready flag.
				if (ULDatabaseManager._nonClient)
					ULNET_SSW_PostDone(_wndKey);
				else
					ULNETC_SSW_PostDone(_wndKey);
				// Clearing the key makes IsOK false and keeps a second call from posting again.
				_wndKey = 0;
			}

			// Wait for window to be destroyed...
			while(IsReady) 
				Thread.Sleep(0);
        }

		//
		// All our thread registration and destruction have to be synchronized...
		//
		private void MakeReady(bool state) {
			lock(this) {
				_ready = state;
			}
		}

		//
		// See MakeReady...
		//
		private bool IsReady { 
			get {
				bool bState;
				lock(this) {
					bState = _ready;
				}
				return bState;
			}
		}

        internal string AppClassName { 
			get { return _className; }
		} 


		private int Find(int msgID) {
			for(int i = 0; i < 16; i++)
				if(_messageIDs[i] == msgID)
					return i;
			return -1;
		}

		private int Find(String messageName) {
			// messageName must not be null; empty slots hold null and never match.
			for(int i = 0; i < 16; i++)
				if(messageName.Equals(_messageNames[i]))
					return i;
			return -1;
		}

	}
}
