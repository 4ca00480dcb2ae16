using System;
using System.Windows.Forms;

namespace iAnywhere.Data.UltraLite
{
/// <summary>
/// Forwards native progress reports to the UI thread through BeginInvoke on _control; with no
/// control it only reports the cancel flag back.
/// </summary>
internal class ULInternalSyncProgressListener : ULSyncProgressListener
{
	private Control _control;

	private ULSyncProgressedDlg _dlg;

	private IAsyncResult	_asyncResult;

	internal bool _cancel;

	private ULSyncProgressData _lastData;

	public ULInternalSyncProgressListener(Control control, ULSyncProgressedDlg dlg, IAsyncResult asyncResult)
	{
		_control = control;
		_dlg = dlg;
		_asyncResult = asyncResult;
		_cancel = false;
	}

	public bool SyncProgressed(ULSyncProgressData data)
	{
		if (_control != null)
		{
		// Copies the data because the caller reuses one instance for every report, and BeginInvoke
		// runs the delegate later.
		ULSyncProgressData sentData = new ULSyncProgressData(data);
		// Do not call the wrapped ULSyncProgressListener again if we have already told it we're done or if we have already
		// told it to cancel
		if (data.State != ULSyncProgressState.STATE_DONE && data.State != ULSyncProgressState.STATE_ERROR && !_cancel) {
				_control.BeginInvoke(_dlg, _asyncResult, sentData);
		}
			// Kept even when not forwarded, so LastProgress can tell whether a final state was
			// already seen.
			_lastData = sentData;
		}
		// True asks the native engine to cancel the sync.
		return _cancel;
	}

	internal void LastProgress()
	{
			if (_control != null)
			{
				// Some wrappers (the open client driver in particular) will tell us the sync is done after BeginSynchronize
				// is called, but BeginSynchronize is non-blocking and will continue on synchronizing.  If we don't already
				// have a definitive answer about whether we were cancelled or not, this will force that answer.
				if (_lastData.State != ULSyncProgressState.STATE_DONE && _lastData.State != ULSyncProgressState.STATE_ERROR) {
					_lastData._state = ULSyncProgressState.STATE_CANCELLED;
					// Clears bit 1 of the flags on the forced cancelled report.
					_lastData._flags &= ~1;
				}
				_control.BeginInvoke(_dlg, _asyncResult, _lastData);
			}
		}
	}

}
