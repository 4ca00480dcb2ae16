/*
 * Relays file-transfer progress from a native callback handle to a listener, on its own thread.
 * Each status is copied into one reused data object. Each listener answer is reported back through
 * FileTransferCallbackDone. The loop ends when the native wait returns false or the listener
 * cancels.
 */
using System;

namespace iAnywhere.Data.UltraLite
{
    internal unsafe sealed class ULFileTransferProgressListenerServer
    {
        private IntPtr _callback;
        private ULFileTransferProgressListener _listener;

        public ULFileTransferProgressListenerServer(IntPtr callback, ULFileTransferProgressListener listener)
        {
            _callback = callback;
            _listener = listener;
        }

        public void Run()
        {
            ULFileTransferProgressData data = new ULFileTransferProgressData();
            ULFileTransferStatus status = new ULFileTransferStatus();

            for (;;)
            {
                if (!ULDatabaseManager._native.FileTransferCallback(_callback, &status))
                {
                    return;
                }
                data.SetValues(status);
                bool canceled = _listener.FileTransferProgressed(data);
                // The native side is told the result of every status, including a cancel, before
                // the loop exits.
                ULDatabaseManager._native.FileTransferCallbackDone(_callback, canceled);
                if (canceled == true)
                {
                    return;
                }
            }
        }
    }
}
