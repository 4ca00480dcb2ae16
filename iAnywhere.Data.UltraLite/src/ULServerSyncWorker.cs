/*
 * Runs a background thread that owns a native message window and passes incoming sync messages to
 * registered listeners. Create builds the worker, whose constructor registers the first message
 * name. It then starts Run on a new thread and spins until Run has tried to create the window; a
 * zero window key means failure, and Create returns null. Add and Remove change the registration
 * table under lock(this), the same lock Run holds while it calls listeners, so table changes and
 * callbacks never overlap. Removing the last registration calls RemoveAll, which posts a done
 * request and waits until Run has destroyed the window.
 */
using System;
using System.Threading;


namespace iAnywhere.Data.UltraLite {

    class ULServerSyncWorker 
    {
        const int SAW_DONE = 0;
        const int SAW_SYNC = 1;
        const int SAW_SYNC_LAUNCHED = 2;
        /// <summary>
        /// Run handles these codes from SSWCheckForMsg itself: SS_DONE ends the loop, and the two
        /// SS_ASYNC codes go to the active sync listener. Any other value is looked up as a message
        /// ID.
        /// </summary>
        const int SS_DONE = -1;
        const int SS_ASYNC = -2;
        const int SS_ASYNC_LAUNCHED = -3;
        /// <summary>
        /// Capacity of the three parallel slot arrays; the active sync listener is kept apart and
        /// uses no slot.
        /// </summary>
        const int MAX_LISTENERS = 16;


        int _wndKey;
        string _className;
        /// <summary>
        /// Slot i of _messageIDs, _messageNames and _listeners describes one registration; an ID of
        /// zero marks a free slot.
        /// </summary>
        int[] _messageIDs;
        string[] _messageNames;
        ULServerSyncListener[] _listeners;
        ULActiveSyncListener _asListener;
        /// <summary>
        /// Live registrations, with the active sync listener counted as one. Remove never drops
        /// this to zero; it shuts the worker down instead.
        /// </summary>
        int _count;
        /// <summary>
        /// Run sets this to true once the window attempt is over, and back to false after the
        /// window is destroyed.
        /// </summary>
        bool _ready;
        internal static string _activeSyncMsgName = "ulcs_active_sync";

        static ULNativeIface Native { get { return ULDatabaseManager._native; } }


        //
        // Public API
        //
        internal static ULServerSyncWorker Create( string messageName, string className, object listener ) {
            ULServerSyncWorker worker = new ULServerSyncWorker(messageName, className, listener);
            Thread thread = new Thread(new ThreadStart(worker.Run));
            thread.Start();
            // Sleep(0) yields while waiting for Run to call MakeReady(true). Run stores _wndKey
            // before that call, so IsOK below sees the final key.
            while ( !worker.IsReady )
                Thread.Sleep(0);
            if ( !worker.IsOK )
                return null;
            return worker;
        }

        internal bool Add(string messageName, object listener) {
            lock( this ) {
                // The active sync listener needs no slot and no native registration. _count rises
                // only when none was set before, so replacing it keeps the count: with a count of
                // 2 and a listener already set, Add leaves 2.
                if ( messageName == _activeSyncMsgName ) {
                    if ( _asListener == null ) 
                        _count++;
                    _asListener = (ULActiveSyncListener) listener;
                    return true;
                }
                // if message exists, replace listener
                int i = Find(messageName);
                if ( i >= 0 ) {
                    _listeners[i] = (ULServerSyncListener) listener;
                    return true;
                }
                // otherwise add message to the end of the list
                i = Find(0);    // look for unused entry
                if ( i < 0 )
                    return false;
                // A zero ID from the native side means registration failed, and the slot stays
                // free.
                int msgID = Native.SSWAdd(messageName);
                if ( msgID == 0 )
                    return false;
                _messageIDs[i] = msgID;
                _messageNames[i] = messageName;
                _listeners[i] = (ULServerSyncListener) listener;
                _count++;
                return true;
            }
        }

        internal ULServerSyncWorker Remove(string messageName) {
            bool remove_worker = false;
            lock( this ) {
                // A name that is not registered changes nothing, and the method returns this.
                if ( _activeSyncMsgName.Equals(messageName) ) {
                    if ( _asListener != null ) {
                        // The last registration is not cleared here. remove_worker defers
                        // RemoveAll until after the lock is released: RemoveAll waits for Run, and
                        // Run needs this lock in MakeReady(false) to finish.
                        if ( _count == 1 ) {
                            remove_worker = true;
                        } else {
                            _asListener = null;
                            _count--;
                        }
                    }
                } else {
                    int i = Find(messageName);
                    if ( i >= 0 ) {
                        if ( _count == 1 ) {
                            remove_worker = true;
                        } else {
                            // Zeroing the ID frees the slot for Find(0) in a later Add.
                            _messageIDs[i] = 0;
                            _messageNames[i] = null;
                            _listeners[i] = null;
                            _count--;
                        }
                    }
                }
            }
            // Null signals that the worker thread has stopped; otherwise the same worker keeps
            // serving the remaining names.
            if ( remove_worker ) {
                RemoveAll();
                return null;
            }
            return this;
        }


        //
        // Private worker thread implementation.
        //
        private ULServerSyncWorker(string messageName, string className, object listener) {
            _wndKey = 0;
            _className = className;
            _messageIDs = new int[MAX_LISTENERS];
            _messageNames = new string[MAX_LISTENERS];
            _listeners = new ULServerSyncListener[MAX_LISTENERS];
            // If native registration fails, _count stays 0. Run then creates no window, IsOK is
            // false, and Create returns null.
            if ( _activeSyncMsgName.Equals(messageName) ) {
                _asListener = (ULActiveSyncListener) listener;
                _count = 1;
            } else {
                _messageIDs[0] = Native.SSWAdd(messageName);
                if ( _messageIDs[0] != 0 ) {
                    _messageNames[0] = messageName;
                    _listeners[0] = (ULServerSyncListener) listener;
                    _count = 1;
                } else {
                    _count = 0;
                }
            }
            _ready = false;
        }

        public void Run() {
            // create window
            int wndKey = 0;
            if ( _count > 0 )
                wndKey = Native.SSWCreateWindow(_className);
            _wndKey = wndKey;
            MakeReady(true);
            
            if ( wndKey != 0 ) {
                // continuously check for an event message arrival
                while ( true ) {
                    // check for an event message
                    int res = Native.SSWCheckForMsg(wndKey);
                    if ( res == SS_DONE )
                        break;
                    if ( res == SS_ASYNC ) {
                        // invoke notification listener
                        lock( this ) {
                            if ( _asListener != null ) {
                                _asListener.ActiveSyncInvoked(false);
                            }
                        }
                        continue;
                    }
                    if ( res == SS_ASYNC_LAUNCHED ) {
                        // invoke notification listener
                        lock( this ) {
                            if ( _asListener != null ) {
                                _asListener.ActiveSyncInvoked(true);
                            }
                        }
                        continue;
                    }
                    // Listener calls run under lock(this), so Add and Remove on other threads wait
                    // until a callback returns.
                    lock( this ) {
                        // find listener
                        int i = Find(res);
                        // invoke notification listener
                        if ( i >= 0 )
                            _listeners[i].ServerSyncInvoked(_messageNames[i]);
                    }
                }
                // _wndKey is cleared before MakeReady(false), so once RemoveAll stops waiting,
                // IsOK reports false.
                _wndKey = 0;
                Native.SSWDestroyWindow(wndKey, _className);
                MakeReady(false);
            }
        }

        private bool IsOK {
            get {
                return _wndKey != 0;
            }
        }

        public void RemoveAll() {
            // destroy the message window
            if ( _wndKey != 0 ) {
                // Post the done request, then spin until Run has destroyed the window and cleared
                // _ready.
                Native.SSWPostDone(_wndKey);
                _wndKey = 0;
            }
            while( IsReady ) {
                Thread.Sleep(0);
            }
        }

        private void MakeReady(bool state) {
            lock( this ) {
                _ready = state;
            }
        }

        private bool IsReady {
            get {
                lock( this ) {
                    return _ready;
                }
            }
        }

        internal string AppClassName {
            get {
                return _className;
            }
        }

        //
        // Private utilities
        //
        private int Find(int msgID) {
            // Linear scan of all 16 slots; returns the first match or -1.
            for ( int i = 0; i < MAX_LISTENERS; i++ ) {
                if ( _messageIDs[i] == msgID )
                    return i;
            }
            return -1;
        }

        /// <summary>
        /// Equals is called on the argument, so empty slots with a null name never match.
        /// </summary>
        private int Find(string messageName) {
            for ( int i = 0; i < MAX_LISTENERS; i++ ) {
                if ( messageName.Equals(_messageNames[i]) )
                    return i;
            }
            return -1;
        }
    }
}
