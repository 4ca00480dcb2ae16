using System;
using System.Timers;
using System.Threading;

namespace iAnywhere.Data.UltraLite
{
	// entire class declared internal
	internal class ULAsyncSyncResult: System.IAsyncResult
	{
		private bool _done;
		private Object _state;

		// We have to do our event handling with an mutex object because
		// mutex is the only Win32 waitable object that Wait on an ARM
		// device.
		// The parent thread calls waitone
		// The new thread calls set
		private System.Threading.Mutex _handle;

		// To get around an issue with GetOverlappedResult()
		// erroring when the Execute thread has already completed
		// by the time that the AsyncWaitHandle has been retrieved.
		// The user can call EndExecute on another thread as
		// long as AsyncWaitHandle is safe to be retrieved multiple
		// times - which it is with the mutex object.
		private bool 				_mutexAquired = false;

		public Object AsyncState
		{
			get
			{
				return _state;
			}
		}

		public System.Threading.WaitHandle AsyncWaitHandle
		{
			get
			{
				// Spins until Start has taken the mutex, so a waiter never gets the handle before
				// it is owned and released by Complete.
				while (!_mutexAquired)
				{
					System.Threading.Thread.Sleep(0);
				}
				return _handle;
			}
		}

		public bool CompletedSynchronously
		{
			get
			{
				// Always reported as asynchronous, even if the work already finished.
				return false;
			}
		}

		public bool IsCompleted
		{
			get
			{
				return _done;
			}
		}

		internal ULAsyncSyncResult(object state)
		{
			_state = state;
			_handle = new Mutex(false);
		}

		/// <summary>
		/// Must run on the executing thread before Complete. ReleaseMutex is only valid on the
		/// thread that acquired the mutex.
		/// </summary>
		internal void Start()
		{
		    _handle.WaitOne();
		    _mutexAquired = true;
		}

		internal void Complete()
		{
			_done = true;
            _handle.ReleaseMutex();
		}
	}
}
