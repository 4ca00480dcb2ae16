/*
 * Runs a dedicated thread that owns a native message window and passes incoming messages to
 * listeners. Create starts the thread and spins until Run has tried to create the window,
 * returning null when no window exists. Add and Remove register and drop listeners in up to 16
 * named slots plus one separate ActiveSync listener, all guarded by locking the worker. Run takes
 * the same lock while calling a listener, so registrations cannot change during a dispatch.
 * Removing the last registration calls RemoveAll, which posts a done message that ends Run's loop
 * and destroys the window.
 */
using System;
using System.Threading;

namespace iAnywhere.UltraLite
{
  /// <summary>
  /// Background worker that listens for server-initiated and ActiveSync synchronization messages and notifies the registered listeners.
  /// </summary>
  internal class ServerSyncWorker
  {
    /// <summary>
    /// Run sets this to true once window creation has been attempted, even if it failed, and back
    /// to false after the window is destroyed; it is read and written only under the lock.
    /// </summary>
    private bool _ready;
    private Thread _thread;

    private const int SAW_DONE = 0;
    private const int SAW_SYNC = 1;
    private const int SAW_SYNC_LAUNCHED = 2;

    private const int MAX_MESSAGES = 16;

    /// <summary>
    /// Native window key. Zero means there is no window: creation failed, Run's loop has ended, or
    /// RemoveAll has posted done.
    /// </summary>
    private int _wndKey;
    private String _className;
    /// <summary>
    /// These are parallel arrays indexed by slot. A zero message ID marks a free slot, which
    /// Find(0) locates when adding.
    /// </summary>
    private int[] _messageIDs;
    private String[] _messageNames;
    private ServerSyncListener[] _listeners;
    private ActiveSyncListener _asListener;
    /// <summary>
    /// Number of live registrations, with the ActiveSync listener counted as one. Remove compares
    /// it with 1 to decide whether to shut the worker down.
    /// </summary>
    private int _count;
    internal static string _activeSyncMsgName = "ulcs_active_sync";
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    private unsafe static extern int ULNET_SSW_Add(char* messageName);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    private unsafe static extern int ULNETC_SSW_Add(char* messageName);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    private unsafe static extern int ULNET_SSW_CreateWindow(char* className);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    private unsafe static extern int ULNETC_SSW_CreateWindow(char* className);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    private unsafe static extern int ULNET_SSW_CheckForMsg(int key);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    private unsafe static extern int ULNETC_SSW_CheckForMsg(int key);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    private unsafe static extern int ULNET_SSW_DestroyWindow(int key, char* className);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    private unsafe static extern int ULNETC_SSW_DestroyWindow(int key, char* className);
    [System.Runtime.InteropServices.DllImport("ulnet9.dll")]
    private unsafe static extern void ULNET_SSW_PostDone(int key);
    [System.Runtime.InteropServices.DllImport("ulnetclient9.dll")]
    private unsafe static extern void ULNETC_SSW_PostDone(int key);

    // This is a static method ...
    internal static ServerSyncWorker Create(String messageName, String className, Object listener)
    {
      ServerSyncWorker s = new ServerSyncWorker(messageName, className, listener);
      Thread t = new Thread(new ThreadStart(s.Run));
      s._thread = t;
      t.Start();
      // Run sets the ready flag right after the window attempt, so this spin ends whether or not
      // creation succeeded; Sleep(0) only yields the processor.
      while (false == s.IsReady)
      {
        Thread.Sleep(0);
      }
      // A zero window key means the native registration or window creation failed, so the caller
      // gets null and the thread has already returned.
      if (false == s.IsOK)
        s = null;
      return s;
    }

    internal unsafe bool Add(string messageName, Object listener)
    {
      int error, key;
      bool rslt;
      lock (this)
      {
        if (_activeSyncMsgName == messageName)
        {
          // Only the first ActiveSync listener adds a registration; replacing an existing one
          // leaves the count unchanged.
          if (null == _asListener)
          {
            _count += 1;
          }
          _asListener = (ActiveSyncListener)listener;
          rslt = true;
        }
        else
        {
          if (-1 == (key = Find(messageName)))
          {
            // The name is not registered yet, so take a free slot; this fails when all 16 slots
            // are in use.
            if (-1 == (key = Find(0)))
              rslt = false;
            else
            {
              fixed (char* msgName = ValueSupport.ToNullArray(messageName))
              {
                if (DatabaseManager._nonClient)
                  error = ULNET_SSW_Add(msgName);
                else
                  error = ULNETC_SSW_Add(msgName);
              }
              // The native add returns the message ID, or zero on failure. Run's dispatch later
              // matches against this ID.
              if (0 != error)
              {
                _messageIDs[key] = error;
                _messageNames[key] = messageName;
                _listeners[key] = (ServerSyncListener)listener;
                _count += 1;
                rslt = true;
              }
              else
                rslt = false;
            }
          }
          else
          {
            // Adding a name that is already registered only swaps its listener.
            _listeners[key] = (ServerSyncListener)listener;
            rslt = true;
          }
        }
      }
      return rslt;
    }

    internal ServerSyncWorker Remove(string messageName)
    {
      bool removeAll = false;
      int key;
      lock (this)
      {
        if (_activeSyncMsgName == messageName)
        {
          if (null != _asListener)
          {
            // Dropping the final registration shuts down the whole worker rather than leaving an
            // idle window.
            if (1 == _count)
            {
              removeAll = true;
            }
            else
            {
              _asListener = null;
              _count -= 1;
            }
          }
        }
        else if (-1 != (key = Find(messageName)))
        {
          if (1 == _count)
          {
            removeAll = true;
          }
          else
          {
            _messageIDs[key] = 0;
            _messageNames[key] = null;
            _listeners[key] = null;
            _count -= 1;
          }
        }
      }
      // RemoveAll runs outside the lock because it waits for Run, and Run needs the lock to
      // dispatch and to clear the ready flag.
      if (removeAll)
      {
        RemoveAll();
        // A null return tells the caller the worker is gone; otherwise the caller keeps this
        // instance.
        return null;
      }
      return this;
    }

    private unsafe ServerSyncWorker(string messageName, string className, Object listener)
    {
      _wndKey = 0;
      _className = className;
      _messageIDs = new int[MAX_MESSAGES];
      _messageNames = new string[MAX_MESSAGES];
      _listeners = new ServerSyncListener[MAX_MESSAGES];
      if (_activeSyncMsgName == messageName)
      {
        _asListener = (ActiveSyncListener)listener;
        _count = 1;
      }
      else
      {
        fixed (char* name = ValueSupport.ToNullArray(messageName))
        {
          if (DatabaseManager._nonClient)
            _messageIDs[0] = ULNET_SSW_Add(name);
          else
            _messageIDs[0] = ULNETC_SSW_Add(name);
        }
        // If the native add fails, _count stays 0, so Run skips creating a window and Create
        // returns null.
        if (0 != _messageIDs[0])
        {
          _messageNames[0] = messageName;
          _listeners[0] = (ServerSyncListener)listener;
          _count = 1;
        }
        else
          _count = 0;
      }
      _ready = false;
    }

    public unsafe void Run() {
      int key = 0;
      if (0 < _count) {
        fixed (char* clsName = ValueSupport.ToNullArray(_className))
        {
          if (DatabaseManager._nonClient)
            key = ULNET_SSW_CreateWindow(clsName);
          else
            key = ULNETC_SSW_CreateWindow(clsName);
        }
      }
      _wndKey = key;
      // This signals Create even when key is 0. In that case the thread ends here and the flag
      // stays true.
      MakeReady(true);
      if (0 != key) {
        int msgKey;
        int rslt;
        while (true)
        {
          if (DatabaseManager._nonClient)
            rslt = ULNET_SSW_CheckForMsg(key);
          else
            rslt = ULNETC_SSW_CheckForMsg(key);
          // Return codes: -1 ends the loop; -2 and -3 go to the ActiveSync listener with false and
          // true; any other value is a registered message ID.
          if (-1 == rslt)
            break;
          switch (rslt)
          {
            case -2:
              lock (this)
              {
                if (null != _asListener)
                  _asListener.ActiveSyncInvoked(false);
              }
              break;
            case -3:
              lock (this)
              {
                if (null != _asListener)
                  _asListener.ActiveSyncInvoked(true);
              }
              break;
            default:
              lock (this)
              {
                // We need the lock to avoid a race condition with Remove();
                // Call the right listener...
                msgKey = Find(rslt);
                if (-1 != msgKey)
                  _listeners[msgKey].ServerSyncInvoked( _messageNames[msgKey]);
              }
              break;
          }
        }
        // The key is cleared before the window is destroyed, so a later RemoveAll does not post to
        // a window that no longer exists.
        _wndKey = 0;
        fixed (char* clsName = ValueSupport.ToNullArray(_className))
        {
          if (DatabaseManager._nonClient)
            ULNET_SSW_DestroyWindow(key, clsName);
          else
            ULNETC_SSW_DestroyWindow(key, clsName);
        }
        MakeReady(false); // No longer ready to listen...
      }
    }

    private bool IsOK 
    {
      get 
      {
        return _wndKey != 0;
      }
    }

    public void RemoveAll()
    {
      // Posts done once, then, unless called on Run's own thread, waits for Run to clear the ready flag.
      while (0 != _wndKey)
      {
        if (DatabaseManager._nonClient)
          ULNET_SSW_PostDone(_wndKey);
        else
          ULNETC_SSW_PostDone(_wndKey);
        _wndKey = 0;
      }
      // Skipping the wait on Run's own thread matters when a listener calls Remove from its
      // callback, because Run cannot clear the flag while it is stuck in this loop.
      while (this.IsReady && Thread.CurrentThread != _thread)
      {
        Thread.Sleep(0);
      }
    }

    private void MakeReady(bool state)
    {
      lock (this)
      {
        _ready = state;
      }
    }

    private bool IsReady
    {
      get
      {
        bool state;
        lock (this)
        {
          state = _ready;
        }
        return state;
      }
    }

    internal string AppClassName
    {
      get { return _className; }
    }

    /// <summary>
    /// Find the index of the requested message ID.  Could return -1.
    /// </summary>
    private int Find(int msgID)
    {
      // Called with 0, this finds the first free slot.
      for (int i = 0; i < MAX_MESSAGES; i++)
      {
        if (_messageIDs[i] == msgID)
           return i;
      }
      return -1;
    }

    /// <summary>
    /// Find the index of the requested message name.  Could return -1.
    /// </summary>
    private int Find(string messageName)
    {
      for (int i = 0; i < MAX_MESSAGES; i++)
      {
        if (messageName.Equals(_messageNames[i]))
           return i;
      }
      return -1;
    }
}
}
