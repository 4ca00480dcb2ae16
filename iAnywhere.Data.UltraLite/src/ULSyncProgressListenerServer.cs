using System;
using System.Text;
using System.Windows.Forms;

namespace iAnywhere.Data.UltraLite
{
internal sealed class ULSyncProgressListenerServer
{
	private IntPtr _callback;
	private ULSyncProgressListener _listener;
	private ULNativeIface _iface;

	public ULSyncProgressListenerServer(IntPtr callback, ULSyncProgressListener listener, ULNativeIface iface)
	{
		_callback = callback;
		_listener = listener;
		_iface = iface;
	}

	/// <summary>
	/// Loops on this thread until the native callback reports failure, relaying each report to the
	/// listener.
	/// </summary>
	public unsafe void Run()
	{
		ULSyncStatus s;
		// One data object is refilled for every report, so listeners must copy it to keep it.
		ULSyncProgressData data = new ULSyncProgressData();
		// Reused buffer for the table name; its capacity is passed as the native limit.
		StringBuilder nameChar = new StringBuilder(129);
			
		while (true) {
			// This call is a blocking call that waits until we have something to report
			// (or the sync completes)
			bool success = _iface.SyncCallback(_callback, &s, nameChar, nameChar.Capacity);
			if (!success) return;
			String name = nameChar.ToString();
			data.SetValues(s.state, s.tableID, s.tableCount, s.tableIndex, s.sentBytes, s.sentInserts,
				s.sentUpdates, s.sentDeletes, s.recvBytes, s.recvInserts, s.recvUpdates, s.ignoredUpdates,
				s.recvDeletes, s.ignoredDeletes, s.truncateDeletes, s.flags, name, s.currentDownloadRowCount,
				s.totalDownloadRowCount);
			// The listener's return value becomes the cancel request sent back to the engine.
			bool cancel = _listener.SyncProgressed(data);
			// We now allow the native thread perform its blocking call so it can watch all its
			// messages come in (which is acheived when it "returns")
			_iface.SyncCallbackDone(_callback, cancel);
		}
	}
}

}
