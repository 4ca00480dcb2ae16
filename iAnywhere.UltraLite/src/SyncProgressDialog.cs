namespace iAnywhere.UltraLite
{
    using System;
    using System.Data.SqlTypes;
    using System.Data;
    using System.Reflection;
    using System.Resources;
    using System.Drawing;
    using System.Windows.Forms;

    /// <summary>
    /// A dialog that runs a synchronization and displays its progress.
    /// </summary>
    [CLSCompliant(false)]
    public class SyncProgressDialog : Form, SyncProgressListener
    {
        /// <summary>
        /// A variable indicating whether or not the dialog should be allowed to close.
        /// </summary>
        private bool _allowClose;

        /// <summary>
        /// A variable that is used to confirm whether or not the dialog is
        /// running inside its own message loop.
        /// </summary>
        private bool _doDialog;

        /// <summary>
        /// A variables indicating whether or not the sync is currently happening
        /// </summary>
        private bool _inSync;

        /// <summary>
        /// A variable indicating whether or not the sync was cancelled or dismissed
        /// </summary>
        private bool _syncCancelled;
        
        // a variable indcating whether or not the dialog should be dismissed when sync is done.
        private bool _dismiss;

        /// <summary>
        /// A reference to the connection object that is *this* dialog's client
        /// </summary>
        private Connection _conn;

        /// <summary>
        /// An array containing the names of the tables being synchronized
        /// </summary>
        private string[] _tableNames;

        /// <summary>
        /// The control that holds all of the dialog's strings
        /// </summary>
        private ResourceManager _resources;

        /// <summary>
        /// A variable coontaining the status of the dialog after sync completes or is cancelled
        /// </summary>
        private SQLCode _syncSQLCode;

        /// <summary>
        /// A variable that stores the cancelString specified in the resource
        /// </summary>
        private string _cancelString;

        /// <summary>
        /// A variable that stores the dismissString specified in the resource
        /// </summary>
        private string _dismissString;

        private System.Windows.Forms.Button _cancel;
        private System.Windows.Forms.Label _sentLabel;
        private System.Windows.Forms.Label _recLabel;
        private System.Windows.Forms.Label _insertLabel;
        private System.Windows.Forms.Label _updateLabel;
        private System.Windows.Forms.Label _deleteLabel;
        private System.Windows.Forms.Label _bytesLabel;
        private System.Windows.Forms.Label _insertsSent;
        private System.Windows.Forms.Label _updatesSent;
        private System.Windows.Forms.Label _deletesSent;
        private System.Windows.Forms.Label _bytesSent;
        private System.Windows.Forms.Label _insertsRec;
        private System.Windows.Forms.Label _updatesRec;
        private System.Windows.Forms.Label _deletesRec;
        private System.Windows.Forms.Label _bytesRec;
        private System.Windows.Forms.TextBox _message;
        private System.Windows.Forms.Timer _timer;

        /// <summary>
        /// Constructor that creates the dialog and sets up all the components
        /// </summary>
        /// <param name="dbMgr">A pointer to the database manager in your application.</param>
        /// <param name="conn">A pointer to the UltraLite Connection object in your application.</param>
        public SyncProgressDialog(DatabaseManager dbMgr, Connection conn)
        {
            _doDialog = false;
            _syncSQLCode = SQLCode.SQLE_NOERROR;
            // Strings come from a "Messages" resource in the assembly that defines the database
            // manager's type, so a custom manager subclass must ship that resource or every lookup
            // falls back to the key name.
            _resources = new ResourceManager("Messages", dbMgr.GetType().Assembly);
            InitializeComponent();
            _conn = conn;
            // Set after InitializeComponent so the dialog counts as active only once the controls
            // exist; BeginSync spins on this flag until a click, close or timer clears it.
            _doDialog = true;
        }

        /// <summary>
        /// Shows the sync dialog box. Pass it a pointer to the parent form so that it can disable
        /// it while running the sync dialog.
        /// <para>Returns OK if sync successfully completed. Cancel if sync was cancelled. 
        /// Abort if error occurred during sync and user chose to dismiss the dialog.</para>
        /// </summary>
        /// <param name="parent">Parent form object.</param>
        /// <returns>DialogResult.OK or DialogResult.Cancel or DialogResult.Abort based 
        /// on status code.</returns>
        public DialogResult ShowDialog(Form parent)
        {
            // The parent is disabled rather than made the owner because this dialog runs its own
            // DoEvents loop inside BeginSync instead of a modal loop.
            if (parent != null)
            {
                parent.Enabled = false;
            }
            _allowClose = false;
            // Show is not modal, so BeginSync blocks here, pumping messages itself, until the user
            // dismisses the dialog, cancels, or the auto-close timer fires.
            Show();
            BeginSync();
            if (parent != null)
            {
                parent.Enabled = true;
            }
            // Closing is only permitted from here; any earlier close attempt is turned into a
            // cancel or a dismiss by OnClosing.
            _allowClose = true;
            Close();
            // Dismiss is checked before cancel, so an error that was then dismissed reports Abort
            // even if a cancel was also requested.
            if (_dismiss == true)
                return DialogResult.Abort;
            if (_syncCancelled == true)
                return DialogResult.Cancel;
            return DialogResult.OK;
        }

        /// <summary>
        /// Shows the sync dialog box. Pass it a pointer to the parent form so that it can disable
        ///it while running the sync dialog.
        /// <para>Returns OK if sync successfully completed. Cancel if sync was cancelled. 
        /// Abort if error occurred during sync and user choose to dismiss the dialog.</para>
        /// </summary>
        /// <returns>DialogResult.OK or DialogResult.Cancel or DialogResult.Abort based on 
        /// status code.</returns>
        public DialogResult ShowDialog()
        {
            return ShowDialog(null);
        }

        /// <summary>
        /// A property containing the status of the dialog after sync completes or is cancelled.
        /// </summary>
        public SQLCode SQLCode { get { return _syncSQLCode; } }

        /// <summary>
        /// A function that resets the strings on all the dialog's controls. It is used in the middle
        /// of the sync process to make our dialog look a little nicer on resync.
        /// </summary>
        protected virtual void ResetValues()
        {
            // The resource key is built from the enum name, for example "SYNC_DLG_STATE_STARTING".
            _message.Text = GetString("SYNC_DLG_" + SyncProgressState.STATE_STARTING);
            // Formatted once with the current culture and reused for all eight counters.
            string tempZeroString = (0).ToString();
            _insertsSent.Text = tempZeroString;
            _updatesSent.Text = tempZeroString;
            _deletesSent.Text = tempZeroString;
            _bytesSent.Text = tempZeroString;
            _insertsRec.Text = tempZeroString;
            _updatesRec.Text = tempZeroString;
            _deletesRec.Text = tempZeroString;
            _bytesRec.Text = tempZeroString;
            _cancel.Text = _cancelString;
            _cancel.Enabled = true;
        }

        /// <summary>
        /// A function that launches the sync.
        /// </summary>
        private void BeginSync()
        {
            // All state flags are reset here, so calling ShowDialog again on the same instance
            // starts from zero counts and the Cancel caption.
            ResetValues();
            _syncSQLCode = SQLCode.SQLE_NOERROR;
            _syncCancelled = false;
            _dismiss = false;
            _inSync = true;
            try
            {
                int i;
                int tableTotal = _conn.Schema.TableCount;
                _tableNames = new string[tableTotal];
                // Schema table numbers are one-based while the array is zero-based; for three
                // tables, names 1..3 go into slots 0..2.
                for (i = 1; i <= tableTotal; ++i)
                {
                    _tableNames[i-1] = _conn.Schema.GetTableName(i);
                }
                
                // Runs synchronously and calls SyncProgressed on this thread for every state
                // change; UI updates and cancellation happen inside those callbacks.
                _conn.Synchronize(this);
            }
            catch (SQLException e)
            {
                // Only SQLException is caught; any other exception leaves _inSync set and skips
                // the wait loop.
                SyncBeginError(e);
            }
            _inSync = false;
            if (_syncCancelled == true)
            {
                // After a cancel the dialog ends at once without waiting for the user.
                _doDialog = false;
            }
            else if (_dismiss == false)
            {
                // After a successful sync the dialog closes by itself 4000 ms later; after an
                // error no timer is set, so the message stays until the user presses Dismiss.
                _timer.Interval = 4000;
                _timer.Enabled = true;
            }
            // Busy-waits while pumping messages; _doDialog is cleared only by the button,
            // OnClosing or the timer tick.
            while (_doDialog != false)
            {
                System.Windows.Forms.Application.DoEvents();
            }
        }

        /// <summary>
        /// Function inherited from the SyncProgressListsener interface that the ultralite
        /// jni calls to update the dialog.
        /// </summary>
        /// <param name="data">Structure containing information about how sync is progressing</param>
        /// <returns>A return variable indicating whether or not the sync should be cancelled</returns>
        public virtual bool SyncProgressed(SyncProgressData data)
        {
            string message = null;
            // Table-level states update only the message, row states update only their own
            // counters, and byte counts are refreshed for every state below except STATE_LAST.
            switch (data.State)
            {
                case SyncProgressState.STATE_CONNECTING:
                case SyncProgressState.STATE_SENDING_HEADER:
                case SyncProgressState.STATE_SENDING_TABLE:
                case SyncProgressState.STATE_RECEIVING_UPLOAD_ACK:
                case SyncProgressState.STATE_RECEIVING_TABLE:
                case SyncProgressState.STATE_SENDING_DOWNLOAD_ACK:
                case SyncProgressState.STATE_DISCONNECTING:
                case SyncProgressState.STATE_DONE:
                case SyncProgressState.STATE_CANCELLED:
                    // GetMessage indexes _tableNames with TableIndex-1, so every state routed here
                    // must carry a table index of at least 1.
                    message = GetMessage(data);
                    break;
                case SyncProgressState.STATE_SENDING_DATA:
                case SyncProgressState.STATE_FINISHING_UPLOAD:
                    _insertsSent.Text = data.SentInserts.ToString();
                    _updatesSent.Text = data.SentUpdates.ToString();
                    _deletesSent.Text = data.SentDeletes.ToString();
                    break;
                case SyncProgressState.STATE_RECEIVING_DATA:
                case SyncProgressState.STATE_COMMITTING_DOWNLOAD:
                    _insertsRec.Text = data.ReceivedInserts.ToString();
                    _updatesRec.Text = data.ReceivedUpdates.ToString();
                    _deletesRec.Text = data.ReceivedDeletes.ToString();
                    break;
                case SyncProgressState.STATE_ERROR:
                    // Switching the button to Dismiss and setting _dismiss keeps BeginSync from
                    // starting the auto-close timer, so the error stays on screen.
                    message = GetErrorMessage(data.SQLCode, data.ErrorMessage, data.SyncResult.UploadOK);
                    _syncSQLCode = data.SQLCode;
                    _cancel.Text = _dismissString;
                    _dismiss = true;
                    break;
                case SyncProgressState.STATE_STARTING:
                    // Since they can connect through a dll, I don't see a good way
                    // to determine whether or not dial up is necessary, so we won't
                    // print anything out when started so as not to confuse the casual user.
                    break;
            }
            if (message != null)
            {
                _message.Text = message;
            }
            // STATE_LAST is the only state whose byte counts are not shown.
            if (data.State != SyncProgressState.STATE_LAST)
            {
                _bytesSent.Text = data.SentBytes.ToString();
                _bytesRec.Text = data.ReceivedBytes.ToString();
            }
            // Lets the Cancel click run during the synchronous sync; the flag it sets is returned
            // below, and true asks the sync to stop.
            Application.DoEvents();

            return _syncCancelled;
        }

        /// <summary>
        /// Returns a string with specified 
        /// name used in many functions above
        /// </summary>
        /// <param name="name">The name of a dialog resource.</param>
        /// <returns>The string associated with the specified resource name.</returns>
        protected virtual string GetString(string name)
        {
            string returnString = null;
            // With no resource manager the key name itself is returned.
            if (_resources != null)
            {
                try
                {
                    // ResourceManager.GetString returns null when the key is missing, which
                    // reaches the caller; only an exception falls back to the key name.
                    returnString = _resources.GetString(name);
                }
                catch (Exception)
                {
                    // Ignore this, return what we were given.
                    returnString = name;
                }
            } else
            {
                return name;
            }

            return returnString;
        }

        /// <summary>
        /// Converts the SyncProgressData (states and the like) into a nice
        /// string to print out in the sync dialog.
        /// </summary>
        /// <param name="progress">Structure containing information about the progress of sync</param>
        /// <returns>A message showing the progress of the sync (used if the line
        /// isn't an error and doesn't need to be printed in red.</returns>
        protected virtual string GetMessage(SyncProgressData progress)
        {
            String dialogMsg = GetString("SYNC_DLG_" + progress.State);
            // The resource text may use {0} table name, {1} table count and {2} table total, for
            // example "Receiving {0} ({1} of {2})".
            return String.Format(dialogMsg,_tableNames[progress.TableIndex-1], 
                        progress.TableCount.ToString(), progress.TableTotal.ToString());
        }

        /// <summary>
        /// Converts a sync error into a string so that it can be printed in the
        /// sync dialog in red
        /// </summary>
        /// <param name="sqlCode">The UltraLite error code die to which this happened</param>
        /// <param name="errMsg">A string error message containing information about what is going on</param>
        /// <param name="uploadOK">A variable containing whether or not the upload in the sync suceeeded</param>
        /// <returns>A string error message to print out to the user.</returns>
        protected virtual string GetErrorMessage(SQLCode sqlCode, string errMsg, bool uploadOK)
        {
            string dialogMessage;
            // A separate message is used when the upload succeeded before the failure, so the text
            // can tell that local changes did reach the server.
            if (uploadOK == true)
                dialogMessage = "SYNC_DLG_ERR_UPLOAD_OK";
            else
                dialogMessage = "SYNC_DLG_ERR";

            dialogMessage = GetString(dialogMessage);
            // Format arguments are {0} the error code name and {1} the native error message.
            return String.Format(dialogMessage,sqlCode.ToString(), errMsg);
        }

        // if there's a SQLException trying to start the sync, this is called and the dialog
        // shows the error and offers to be dismissed
        private void SyncBeginError(SQLException e)
        {
            // Only the first failure is shown; an error already reported or a cancel in progress
            // is left as it is.
            if (_dismiss == false && _syncCancelled == false)
            {
                _message.Text = GetErrorMessage(e.ErrorCode, e.Message, false);
                _syncSQLCode = e.ErrorCode;
                _cancel.Text = _dismissString;
                _dismiss = true;
            }
        }

        // sets the bool if sync is cancelled.
        private void CancelSync()
        {
            if (_syncCancelled == false)
            {
                _syncCancelled = true;
                // Disabling the button prevents repeated requests; the cancel takes effect when
                // the next progress callback returns true.
                _cancel.Enabled = false;
            }
        }


        /// <summary>
        /// Releases the connection reference and the dialog's resources on Dispose.
        /// </summary>
        /// <param name="disposing">true to release managed resources as well</param>
        protected override void Dispose(bool disposing)
        {
            // Only the reference is dropped; the connection itself is not closed here.
            _conn = null;
            base.Dispose(disposing);
        }

        /// <summary>
        /// A function that creates all the dialog components and their default strings
        /// </summary>
        private void InitializeComponent()
        {
            //
            // Dialog UI Components
            //
            this._cancel = new System.Windows.Forms.Button();
            this._sentLabel = new Label();
            this._recLabel = new Label();
            this._insertLabel = new Label();
            this._updateLabel = new Label();
            this._deleteLabel = new Label();
            this._bytesLabel = new Label();
            this._insertsSent = new Label();
            this._updatesSent = new Label();
            this._deletesSent = new Label();
            this._bytesSent = new Label();
            this._insertsRec = new Label();
            this._updatesRec = new Label();
            this._deletesRec = new Label();
            this._bytesRec = new Label();
            this._message = new TextBox();
            this._timer = new Timer();
            this._timer.Tick += new EventHandler(_timer_Tick);
            this._cancel.Location = new System.Drawing.Point(64, 224);
            this._cancel.Size = new System.Drawing.Size(112, 24);
            this._cancel.Click += new EventHandler(_cancel_Click);
            this._sentLabel.Location = new System.Drawing.Point(112, 80);
            this._sentLabel.Size = new System.Drawing.Size(56, 20);
            this._recLabel.Location = new System.Drawing.Point(176, 80);
            this._recLabel.Size = new System.Drawing.Size(64, 20);
            this._insertLabel.Location = new System.Drawing.Point(8, 104);
            this._insertLabel.Size = new System.Drawing.Size(100, 20);
            this._updateLabel.Location = new System.Drawing.Point(8, 136);
            this._updateLabel.Size = new System.Drawing.Size(100, 20);
            this._deleteLabel.Location = new System.Drawing.Point(8, 168);
            this._deleteLabel.Size = new System.Drawing.Size(100, 20);
            this._bytesLabel.Location = new System.Drawing.Point(8, 200);
            this._bytesLabel.Size = new System.Drawing.Size(100, 20);
            this._insertsSent.Location = new System.Drawing.Point(112, 104);
            this._insertsSent.Size = new System.Drawing.Size(56, 20);
            this._updatesSent.Location = new System.Drawing.Point(112, 136);
            this._updatesSent.Size = new System.Drawing.Size(56, 20);
            this._deletesSent.Location = new System.Drawing.Point(112, 168);
            this._deletesSent.Size = new System.Drawing.Size(56, 20);
            this._bytesSent.Location = new System.Drawing.Point(112, 200);
            this._bytesSent.Size = new System.Drawing.Size(56, 20);
            this._insertsRec.Location = new System.Drawing.Point(176, 104);
            this._insertsRec.Size = new System.Drawing.Size(56, 20);
            this._updatesRec.Location = new System.Drawing.Point(176, 136);
            this._updatesRec.Size = new System.Drawing.Size(56, 20);
            this._deletesRec.Location = new System.Drawing.Point(176, 168);
            this._deletesRec.Size = new System.Drawing.Size(56, 20);
            this._bytesRec.Location = new System.Drawing.Point(176, 200);
            this._bytesRec.Size = new System.Drawing.Size(56, 20);
            this._message.Location = new System.Drawing.Point(8, 8);
            this._message.Multiline = true;
            this._message.ReadOnly = true;
            this._message.Size = new System.Drawing.Size(224, 64);
            this._message.Text = "";
            this._message.ScrollBars = ScrollBars.Vertical;
            this.ClientSize = new System.Drawing.Size(240,253);
            this.Controls.Add(this._message);
            this.Controls.Add(this._cancel);
            this.Controls.Add(this._sentLabel);
            this.Controls.Add(this._recLabel);
            this.Controls.Add(this._insertLabel);
            this.Controls.Add(this._updateLabel);
            this.Controls.Add(this._deleteLabel);
            this.Controls.Add(this._bytesLabel);
            this.Controls.Add(this._insertsSent);
            this.Controls.Add(this._updatesSent);
            this.Controls.Add(this._deletesSent);
            this.Controls.Add(this._bytesSent);
            this.Controls.Add(this._insertsRec);
            this.Controls.Add(this._updatesRec);
            this.Controls.Add(this._deletesRec);
            this.Controls.Add(this._bytesRec);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;

            this._cancelString = GetString("SYNC_DLG_CANCEL");
            this._dismissString = GetString("SYNC_DLG_DISMISS");
            this.Text = GetString("SYNC_DLG_CAPTION");
            this._sentLabel.Text = GetString("SYNC_DLG_SENT");
            this._recLabel.Text = GetString("SYNC_DLG_RECEIVED");
            this._insertLabel.Text = GetString("SYNC_DLG_INSERTS");
            this._updateLabel.Text = GetString("SYNC_DLG_UPDATES");
            this._deleteLabel.Text = GetString("SYNC_DLG_DELETES");
            this._bytesLabel.Text = GetString("SYNC_DLG_BYTES");
        }

        /// <summary>
        /// Cancels the sync while it is running; otherwise dismisses the dialog.
        /// </summary>
        /// <param name="sender">A pointer to the control which called this function</param>
        /// <param name="e">An event argment about this function call</param>
        private void _cancel_Click (object sender, System.EventArgs e)
        {
            // The same button cancels during the sync and ends the wait loop afterwards; the timer
            // is stopped so it cannot fire later.
            if(_inSync==true)
            {
                CancelSync();
            }
            else
            {
                _timer.Enabled = false;
                _doDialog = false;
            }
        }

        /// <summary>
        /// The Form.OnClosing() function. The dialog is set up to only be closed 
        /// after sync is finished or being cancelled, so if it is closed early
        /// the close is cancelled and the sync is cancelled or the dialog is dismissed instead.
        /// </summary>
        /// <param name="e">An argument passed in stating whether to cancel the normal closing
        /// of the dialog box.</param>
        protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
        {
            if (_allowClose == true)
            {
                base.OnClosing(e);
            }
            else
            {
                // A close from the title bar is always vetoed here and turned into the same action
                // as the button, so the form stays until ShowDialog closes it.
                e.Cancel = true;
                if (_inSync)
                {
                    CancelSync();
                }
                else
                {
                    _timer.Enabled = false;
                    _doDialog = false;
                }
            }
        }

        /// <summary>
        /// Timer function - dismisses the dialog automatically some time after sync has finished
        /// </summary>
        /// <param name="sender">A pointer to the control which called this function</param>
        /// <param name="e">An event argment about this function call</param>
        private void _timer_Tick (object sender, System.EventArgs e)
        {
            // Fires once; disabling the timer first stops a repeat tick while the loop exits.
            _timer.Enabled = false;
            _doDialog = false;
        }
    }
}
