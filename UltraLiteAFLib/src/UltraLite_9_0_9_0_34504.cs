/*
 * Lets .NET delegates subscribe to two COM outgoing event interfaces: one carries a single
 * progress event and the other carries five synchronization events. Each provider wraps an object
 * that must implement UCOMIConnectionPointContainer. The first add call looks up the connection
 * point lazily through Init, and every add registers a new sink helper with Advise and keeps it in
 * a list together with its cookie. A remove call finds the helper by delegate equality and
 * Unadvises it; when that helper was the last one, it also releases the connection point and
 * resets the state, so a later add starts again from Init.
 */
namespace UltraLiteAFLib {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// Accessor pair for the single progress event; the provider below implements it by registering
    /// one COM sink per added delegate.
    /// </summary>
    internal interface _IULFileTransferEvent_dispatch_Event {
        
        void add_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1);
        
        void remove_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1);
    }
    
    internal sealed partial class _IULFileTransferEvent_dispatch_EventProvider : _IULFileTransferEvent_dispatch_Event, System.IDisposable {
        
        /// <summary>
        /// Set by the constructor and read only by Init, when it looks up the connection point.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Holds one sink helper per successful add, in registration order. It is null before the
        /// first add and null again after the last helper is removed.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// Null until the first add and null again after the last removal; add checks for null to
        /// decide whether Init must run.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        
        /// <summary>
        /// The cast throws InvalidCastException if the argument does not implement the container
        /// interface, so construction fails early for an unsuitable object.
        /// </summary>
        public _IULFileTransferEvent_dispatch_EventProvider(object A_1) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(A_1));
        }
        
        /// <summary>
        /// Runs only inside add, under the lock, and only when m_ConnectionPoint is null. It sets
        /// the connection point and creates a fresh helper list, so those two fields change
        /// together. The byte array is the interface identifier passed to FindConnectionPoint.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.UCOMIConnectionPoint connectionPoint = null;
            System.Guid g = new System.Guid(new byte[] {
                        104,
                        38,
                        182,
                        85,
                        113,
                        139,
                        79,
                        73,
                        140,
                        110,
                        221,
                        70,
                        47,
                        5,
                        191,
                        20});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out connectionPoint);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.UCOMIConnectionPoint)(connectionPoint));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Holds the lock for the whole call, so a concurrent remove cannot null the connection
        /// point between the Init check and Advise.
        /// </summary>
        public void add_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                // Every call creates a new helper, even for a delegate that is already registered.
                // Adding the same delegate twice therefore gives two registrations, two cookies
                // and two entries in the list.
                _IULFileTransferEvent_dispatch_SinkHelper sinkHelper = new _IULFileTransferEvent_dispatch_SinkHelper();
                int cookie = 0;
                // If Advise throws, the lines below never run, so the list holds only helpers that
                // received a cookie.
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                // Unadvise accepts only this cookie, so it is stored on the helper for the
                // matching remove.
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnTransferProgressChangedDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// Scans the helper list for the first helper whose delegate equals the argument, Unadvises
        /// it and removes it from the list. When no helper matches, nothing changes.
        /// </summary>
        public void remove_OnTransferProgressChanged(_IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler A_1) {
            lock (this) {
                // Before any add, or after the last removal, the list is null and count is 0, so
                // the loop is skipped and removing an unknown delegate is silently ignored.
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULFileTransferEvent_dispatch_SinkHelper sinkHelper = ((_IULFileTransferEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    // Delegate Equals compares target and method, so a separately created delegate
                    // for the same method and instance still matches. Because of the break below,
                    // only the first match is removed, and a duplicate registration stays until a
                    // second remove.
                    if (((sinkHelper.m_OnTransferProgressChangedDelegate != null) 
                                && sinkHelper.m_OnTransferProgressChangedDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        // count was read before RemoveAt, so count > 1 means other helpers remain.
                        // Example: with two handlers, the first removal sees count 2 and keeps the
                        // connection point; the second sees count 1 and falls through to the
                        // release.
                        if ((count > 1)) {
                            break;
                        }
                        // The last helper is gone: the runtime wrapper for the connection point is
                        // released and both fields are nulled, so the next add runs Init and looks
                        // the connection point up again.
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Calls Unadvise and then tells the garbage collector not to run a finalizer for this
        /// instance.
        /// </summary>
        public void Dispose() {
            this.Unadvise();
            GC.SuppressFinalize(this);
        }
    }
    
    /// <summary>
    /// Accessor pairs for the five synchronization events, implemented with the same
    /// sink-per-delegate pattern as the progress event.
    /// </summary>
    internal interface _IULSyncEvent_dispatch_Event {
        
        void add_OnWaiting(_IULSyncEvent_dispatch_OnWaitingEventHandler A_1);
        
        void remove_OnWaiting(_IULSyncEvent_dispatch_OnWaitingEventHandler A_1);
        
        void add_OnSend(_IULSyncEvent_dispatch_OnSendEventHandler A_1);
        
        void remove_OnSend(_IULSyncEvent_dispatch_OnSendEventHandler A_1);
        
        void add_OnReceive(_IULSyncEvent_dispatch_OnReceiveEventHandler A_1);
        
        void remove_OnReceive(_IULSyncEvent_dispatch_OnReceiveEventHandler A_1);
        
        void add_OnTableChange(_IULSyncEvent_dispatch_OnTableChangeEventHandler A_1);
        
        void remove_OnTableChange(_IULSyncEvent_dispatch_OnTableChangeEventHandler A_1);
        
        void add_OnStateChange(_IULSyncEvent_dispatch_OnStateChangeEventHandler A_1);
        
        void remove_OnStateChange(_IULSyncEvent_dispatch_OnStateChangeEventHandler A_1);
    }
    
    internal sealed partial class _IULSyncEvent_dispatch_EventProvider : _IULSyncEvent_dispatch_Event, System.IDisposable {
        
        private System.Runtime.InteropServices.UCOMIConnectionPointContainer m_ConnectionPointContainer;
        
        /// <summary>
        /// Shared by all five events. Each add sets only its own event's delegate field on a new
        /// helper, so helpers for different events sit side by side in this one list.
        /// </summary>
        private System.Collections.ArrayList m_aEventSinkHelpers;
        
        /// <summary>
        /// A single connection point serves all five events, and it is released only when the
        /// shared list becomes empty.
        /// </summary>
        private System.Runtime.InteropServices.UCOMIConnectionPoint m_ConnectionPoint;
        
        public _IULSyncEvent_dispatch_EventProvider(object A_1) {
            this.m_ConnectionPointContainer = ((System.Runtime.InteropServices.UCOMIConnectionPointContainer)(A_1));
        }
        
        /// <summary>
        /// Same lookup as in the progress provider, using this interface's identifier; it runs on
        /// the first add of any of the five events.
        /// </summary>
        private void Init() {
            System.Runtime.InteropServices.UCOMIConnectionPoint connectionPoint = null;
            System.Guid g = new System.Guid(new byte[] {
                        174,
                        171,
                        59,
                        213,
                        237,
                        15,
                        51,
                        78,
                        135,
                        203,
                        223,
                        187,
                        93,
                        22,
                        223,
                        249});
            this.m_ConnectionPointContainer.FindConnectionPoint(ref g, out connectionPoint);
            this.m_ConnectionPoint = ((System.Runtime.InteropServices.UCOMIConnectionPoint)(connectionPoint));
            this.m_aEventSinkHelpers = new System.Collections.ArrayList();
        }
        
        /// <summary>
        /// Registers a waiting handler. As with every add here, the call may trigger Init, and
        /// Advise must succeed before the helper is stored.
        /// </summary>
        public void add_OnWaiting(_IULSyncEvent_dispatch_OnWaitingEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IULSyncEvent_dispatch_SinkHelper sinkHelper = new _IULSyncEvent_dispatch_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnWaitingDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// count covers helpers of every event kind, because the list is shared. Example: with one
        /// OnSend and one OnWaiting handler, removing the OnWaiting handler sees count 2, Unadvises
        /// only that helper and keeps the connection point for OnSend.
        /// </summary>
        public void remove_OnWaiting(_IULSyncEvent_dispatch_OnWaitingEventHandler A_1) {
            lock (this) {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULSyncEvent_dispatch_SinkHelper sinkHelper = ((_IULSyncEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    // Helpers created for other events leave this field unset, so the null check
                    // skips them rather than calling Equals on null.
                    if (((sinkHelper.m_OnWaitingDelegate != null) 
                                && sinkHelper.m_OnWaitingDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((count > 1)) {
                            break;
                        }
                        // Reached only when the removed helper was the last one of any event kind;
                        // the next add of any event runs Init again.
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Registers a send handler; its helper is separate from helpers for the other four events,
        /// even when the same object handles several of them.
        /// </summary>
        public void add_OnSend(_IULSyncEvent_dispatch_OnSendEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IULSyncEvent_dispatch_SinkHelper sinkHelper = new _IULSyncEvent_dispatch_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnSendDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// Matches only helpers whose send delegate is set and equal; other event kinds in the
        /// shared list are passed over.
        /// </summary>
        public void remove_OnSend(_IULSyncEvent_dispatch_OnSendEventHandler A_1) {
            lock (this) {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULSyncEvent_dispatch_SinkHelper sinkHelper = ((_IULSyncEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnSendDelegate != null) 
                                && sinkHelper.m_OnSendDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((count > 1)) {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Registers a receive handler with its own helper and cookie in the shared list.
        /// </summary>
        public void add_OnReceive(_IULSyncEvent_dispatch_OnReceiveEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IULSyncEvent_dispatch_SinkHelper sinkHelper = new _IULSyncEvent_dispatch_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnReceiveDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// Removes the first equal receive handler. The connection point is released only if no
        /// helper of any kind remains.
        /// </summary>
        public void remove_OnReceive(_IULSyncEvent_dispatch_OnReceiveEventHandler A_1) {
            lock (this) {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULSyncEvent_dispatch_SinkHelper sinkHelper = ((_IULSyncEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnReceiveDelegate != null) 
                                && sinkHelper.m_OnReceiveDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((count > 1)) {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Registers a table-change handler; the call triggers Init when no other handler of any
        /// event is currently registered.
        /// </summary>
        public void add_OnTableChange(_IULSyncEvent_dispatch_OnTableChangeEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IULSyncEvent_dispatch_SinkHelper sinkHelper = new _IULSyncEvent_dispatch_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnTableChangeDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// Removes the first equal table-change handler, leaving duplicates and other events'
        /// helpers in place.
        /// </summary>
        public void remove_OnTableChange(_IULSyncEvent_dispatch_OnTableChangeEventHandler A_1) {
            lock (this) {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULSyncEvent_dispatch_SinkHelper sinkHelper = ((_IULSyncEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnTableChangeDelegate != null) 
                                && sinkHelper.m_OnTableChangeDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((count > 1)) {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Registers a state-change handler with its own helper and cookie in the shared list.
        /// </summary>
        public void add_OnStateChange(_IULSyncEvent_dispatch_OnStateChangeEventHandler A_1) {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    this.Init();
                }
                _IULSyncEvent_dispatch_SinkHelper sinkHelper = new _IULSyncEvent_dispatch_SinkHelper();
                int cookie = 0;
                this.m_ConnectionPoint.Advise(((object)(sinkHelper)), out cookie);
                sinkHelper.m_dwCookie = cookie;
                sinkHelper.m_OnStateChangeDelegate = A_1;
                this.m_aEventSinkHelpers.Add(((object)(sinkHelper)));
            }
        }
        
        /// <summary>
        /// Removes the first equal state-change handler. When it is the last helper of any kind,
        /// the connection point is released and the list is nulled.
        /// </summary>
        public void remove_OnStateChange(_IULSyncEvent_dispatch_OnStateChangeEventHandler A_1) {
            lock (this) {
                int count = (this.m_aEventSinkHelpers == null) ? 0 : this.m_aEventSinkHelpers.Count;
                int index = 0;
                while ((index < count)) {
                    _IULSyncEvent_dispatch_SinkHelper sinkHelper = ((_IULSyncEvent_dispatch_SinkHelper)(this.m_aEventSinkHelpers[index]));
                    if (((sinkHelper.m_OnStateChangeDelegate != null) 
                                && sinkHelper.m_OnStateChangeDelegate.Equals(A_1))) {
                        this.m_aEventSinkHelpers.RemoveAt(index);
                        this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                        if ((count > 1)) {
                            break;
                        }
                        Marshal.ReleaseComObject(this.m_ConnectionPoint);
                        this.m_ConnectionPoint = null;
                        this.m_aEventSinkHelpers = null;
                        break;
                    }
                    index = (index + 1);
                }
            }
        }
        
        /// <summary>
        /// Calls Unadvise and then tells the garbage collector not to run a finalizer for this
        /// instance.
        /// </summary>
        public void Dispose() {
            this.Unadvise();
            GC.SuppressFinalize(this);
        }
    }
}
