/*
 * Tracks the completion of one asynchronous command for callers that use the IAsyncResult pattern.
 * The wait handle is made only when first requested, and it starts in the current completion
 * state. Complete signals any existing handle, starts the callback on a new thread and marks the
 * result done. Complete and AsyncWaitHandle share a lock on this instance. CheckCommandType lets
 * an End call reject a result that was begun by a different command type.
 */
using System;
using System.Threading;


namespace iAnywhere.Data.UltraLite
{
    /// <summary>
    /// Class to implement the IAsyncResult interface for
    /// asynchronous database operations
    /// </summary>
    internal sealed class AsyncCommandResult : System.IAsyncResult
    {
        private ManualResetEvent _waitHandle;
        private object _state;
        private bool _isCompleted;
        private AsyncCallback _callback;
        private AsyncCommandType _cmdType;

        internal AsyncCommandResult(AsyncCallback callback, object state, AsyncCommandType type)
        {
            _waitHandle = null;
            _state = state;
            _isCompleted = false;
            _callback = callback;
            _cmdType = type;
        }

        ~AsyncCommandResult()
        {
            if (_waitHandle != null)
            {
                _waitHandle.Close();
            }
        }

        public object AsyncState
        {
            get { return _state; }
        }

        public WaitHandle AsyncWaitHandle
        {
            get 
            {
                WaitHandle waitHandle;
                
                // Sharing this lock with Complete means a handle made before completion gets Set,
                // and a handle made after it starts signaled, so no waiter misses the signal.
                lock (this)
                {
                    if (_waitHandle == null)
                    {
                        _waitHandle = new ManualResetEvent(_isCompleted);
                    }
                    waitHandle = _waitHandle;
                } 
                return waitHandle;
            }
        }

        public AsyncCommandType AsyncCommandType
        {
            get { return _cmdType; }
        }

        public bool CompletedSynchronously
        {
            get { return false; }
        }

        public bool IsCompleted
        {
            get { return _isCompleted; }
        }

        internal void Complete()
        {
            lock (this)
            {
                if (_waitHandle != null)
                {
                    _waitHandle.Set();
                }
                if (_callback != null)
                {
                    // The callback runs on its own thread. If it reads AsyncWaitHandle, it blocks
                    // on this lock until Complete returns.
                    ThreadStart startCallback = new ThreadStart(StartCallback);
                    Thread callee = new Thread(startCallback);
                    callee.Start();
                } 
                _isCompleted = true;
            }
        }

        private void StartCallback()
        {
            _callback(this);
        }

        internal void CheckCommandType(AsyncCommandType type)
        {
            if (_cmdType != type)
            {
                // The message names the End method expected for the given type and the one that
                // matches this result.
                throw new InvalidOperationException(ULRes.GetString(ULResID.IDS_AMP_MISMATCHED_ASYNC_COMMAND, FindCommandName(type), FindCommandName(_cmdType)));
            }
        }

        private string FindCommandName(AsyncCommandType type)
        {
            switch (type)
            {
                case AsyncCommandType.ExecuteReader:
                    return "EndExecuteReader";
                case AsyncCommandType.ExecuteNonQuery:
                    return "EndExecuteNonQuery";
                default:
                    // Any other command type has no End method name, so it yields null.
                    return null;
            }
        }
    }
}
