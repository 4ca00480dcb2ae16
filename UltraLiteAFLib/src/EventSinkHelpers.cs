/*
 * Forwards COM connection-point events to .NET delegates. Each sink helper implements a dispatch
 * source interface, and each of its methods passes its arguments unchanged to the matching
 * delegate field, or does nothing while that field is null. The providers keep their sinks in
 * m_aEventSinkHelpers and hold one m_ConnectionPoint. Unadvise hands each sink's m_dwCookie back
 * to that connection point, then releases it and sets it to null, so any later call returns at
 * once.
 */
namespace UltraLiteAFLib {
    using System;
    using System.Runtime.InteropServices;
    
    /// <summary>
    /// The sinks that the event providers advise on the coclasses' connection points: each
    /// receives the source interface's calls and hands them to its one delegate.
    /// </summary>
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class _IULFileTransferEvent_dispatch_SinkHelper : _IULFileTransferEvent_dispatch {
        
        /// <summary>
        /// Null until a handler is attached; while it is null, OnTransferProgressChanged drops the
        /// event.
        /// </summary>
        public _IULFileTransferEvent_dispatch_OnTransferProgressChangedEventHandler m_OnTransferProgressChangedDelegate;
        
        /// <summary>
        /// The cookie that Unadvise passes back to the connection point to detach this sink, so it
        /// must hold the value Advise gave for it.
        /// </summary>
        public int m_dwCookie;
        
        /// <summary>
        /// The three counts reach the handler in the order the source sends them.
        /// </summary>
        public void OnTransferProgressChanged(int file_size, int bytes_received, int resumed_at_size) {
            if ((this.m_OnTransferProgressChangedDelegate != null)) {
                this.m_OnTransferProgressChangedDelegate(file_size, bytes_received, resumed_at_size);
            }
        }
    }
    
    [ClassInterface(ClassInterfaceType.None)]
    internal sealed class _IULSyncEvent_dispatch_SinkHelper : _IULSyncEvent_dispatch {
        
        /// <summary>
        /// There is one delegate field per source method, and each method checks only its own
        /// field. A sink can therefore carry handlers for some events and leave the rest null.
        /// </summary>
        public _IULSyncEvent_dispatch_OnStateChangeEventHandler m_OnStateChangeDelegate;
        
        public _IULSyncEvent_dispatch_OnTableChangeEventHandler m_OnTableChangeDelegate;
        
        public _IULSyncEvent_dispatch_OnReceiveEventHandler m_OnReceiveDelegate;
        
        public _IULSyncEvent_dispatch_OnSendEventHandler m_OnSendDelegate;
        
        public _IULSyncEvent_dispatch_OnWaitingEventHandler m_OnWaitingDelegate;
        
        public int m_dwCookie;
        
        /// <summary>
        /// newState goes first and oldState second, in the handler's parameter order.
        /// </summary>
        public void OnStateChange(ULSyncState newState, ULSyncState oldState) {
            if ((this.m_OnStateChangeDelegate != null)) {
                this.m_OnStateChangeDelegate(newState, oldState);
            }
        }
        
        public void OnTableChange(int newTableIndex, int numTables) {
            if ((this.m_OnTableChangeDelegate != null)) {
                this.m_OnTableChangeDelegate(newTableIndex, numTables);
            }
        }
        
        /// <summary>
        /// OnReceive and OnSend carry the same four counts (bytes, inserts, updates, deletes) and
        /// differ only in which delegate they call.
        /// </summary>
        public void OnReceive(int nBytes, int nInserts, int nUpdates, int nDeletes) {
            if ((this.m_OnReceiveDelegate != null)) {
                this.m_OnReceiveDelegate(nBytes, nInserts, nUpdates, nDeletes);
            }
        }
        
        public void OnSend(int nBytes, int nInserts, int nUpdates, int nDeletes) {
            if ((this.m_OnSendDelegate != null)) {
                this.m_OnSendDelegate(nBytes, nInserts, nUpdates, nDeletes);
            }
        }
        
        /// <summary>
        /// No data comes with this event; the handler only learns that it happened.
        /// </summary>
        public void OnWaiting() {
            if ((this.m_OnWaitingDelegate != null)) {
                this.m_OnWaitingDelegate();
            }
        }
    }
    
    /// <summary>
    /// What the providers' finalizers do: unadvise every sink still advised and release the
    /// connection point.
    /// </summary>
    internal sealed partial class _IULFileTransferEvent_dispatch_EventProvider {
        
        /// <summary>
        /// Runs when the provider is collected, so sinks that are still advised get detached here.
        /// </summary>
        ~_IULFileTransferEvent_dispatch_EventProvider() {
            this.Unadvise();
        }
        
        private void Unadvise() {
            // Locking the provider makes a second Unadvise wait. It then finds the connection
            // point null and returns, so the point is released only once.
            lock (this) {
                // Null means there is no connection point left to detach from, as after an earlier
                // Unadvise.
                if ((this.m_ConnectionPoint == null)) {
                    return;
                }
                // Each sink is detached by its own cookie before the point is released. An empty
                // list goes straight to the release.
                foreach (_IULFileTransferEvent_dispatch_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                // Drops the wrapper's reference to the COM object. Nulling the field afterwards
                // keeps later calls from using the released object.
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
            }
        }
    }
    
    internal sealed partial class _IULSyncEvent_dispatch_EventProvider {
        
        ~_IULSyncEvent_dispatch_EventProvider() {
            this.Unadvise();
        }
        
        /// <summary>
        /// The same steps as the file-transfer provider, applied to the sync event's sinks.
        /// </summary>
        private void Unadvise() {
            lock (this) {
                if ((this.m_ConnectionPoint == null)) {
                    return;
                }
                foreach (_IULSyncEvent_dispatch_SinkHelper sinkHelper in this.m_aEventSinkHelpers) {
                    this.m_ConnectionPoint.Unadvise(sinkHelper.m_dwCookie);
                }
                Marshal.ReleaseComObject(this.m_ConnectionPoint);
                this.m_ConnectionPoint = null;
            }
        }
    }
}
