/*
 * A dialog control that edits SQL Anywhere connection properties. It has two radio groups: a data
 * source mode (none, ODBC DSN, or host/server/database) and a login mode (integrated or user ID
 * and password). The constructor builds the controls, fills the DSN combo from the ODBC data
 * source list and sets which fields are enabled. LoadProperties copies ConnectionProperties into
 * the controls while _loading is set. After that, every TextChanged or CheckedChanged event goes
 * to SetProperty, which writes trimmed text back, resets keys that do not belong to the chosen
 * mode, and calls UpdateUI to re-enable the matching fields.
 */
using System;
using System.Windows.Forms;
 
namespace iAnywhere.VSPackage.SQLAnywhere {
	/// <summary>
	/// This class provides the UI for the SA data connection dialog.
	/// </summary>
	internal class SADataConnectionUIControl : Microsoft.VisualStudio.Data.DataConnectionUIControl
	{
        private iAnywhere.VSIntegration.SQLAnywhere.Configuration _config;
        private System.Windows.Forms.GroupBox groupBoxDataSource;
        private System.Windows.Forms.RadioButton radioButtonHost;
        private System.Windows.Forms.RadioButton radioButtonDSN;
        private System.Windows.Forms.ComboBox comboBoxDSN;
        private System.Windows.Forms.RadioButton radioButtonNone;
        private System.Windows.Forms.GroupBox groupBoxLogin;
        private System.Windows.Forms.RadioButton radioButtonUserPwd;
        private System.Windows.Forms.TextBox textBoxPwd;
        private System.Windows.Forms.TextBox textBoxUserID;
        private System.Windows.Forms.Label labelPwd;
        private System.Windows.Forms.Label labelUID;
        private System.Windows.Forms.RadioButton radioButtonIntegrated;
        private System.Windows.Forms.Label labelDB;
        private System.Windows.Forms.Label labelServer;
        private System.Windows.Forms.TextBox textBoxHost;
        private System.Windows.Forms.TextBox textBoxDBN;
        private System.Windows.Forms.TextBox textBoxServer;
        /// <summary>
        /// True only while LoadProperties fills the controls. The assignments there raise
        /// TextChanged and CheckedChanged, and SetProperty checks this flag so those events do not
        /// write values back into ConnectionProperties.
        /// </summary>
        private bool _loading;
        private System.ComponentModel.IContainer components;

		public SADataConnectionUIControl()
		{
            // Runs before InitializeComponent, whose ApplyResources calls read resources for the
            // current UI culture.
            VSIntegration.SQLAnywhere.Resource.ChangeCurrentUICulture();
			InitializeComponent();

			_config = new VSIntegration.SQLAnywhere.Configuration();
            // The combo is Sorted, so names appear alphabetically whatever order they are
            // enumerated in.
            foreach (string odbcDataSource in VSIntegration.SQLAnywhere.Configuration.GetODBCDataSources())
			{
				comboBoxDSN.Items.Add(odbcDataSource);
			}
			
			// With the designer defaults (None and User/Password checked), this leaves the DSN,
			// host, server and database fields disabled and the login boxes enabled.
			UpdateUI();
		}

        public override void LoadProperties() 
        {
			_loading = true;
			try
			{
				string dataSource = ConnectionProperties[SADataConnectionProperties.DataSourceNameKey] as string;
				string host = ConnectionProperties[SADataConnectionProperties.HostNameKey] as string;
				string server = ConnectionProperties[SADataConnectionProperties.ServerNameKey] as string;
				string db = ConnectionProperties[SADataConnectionProperties.DatabaseNameKey] as string;
				string uid = ConnectionProperties[SADataConnectionProperties.UserIDKey] as string;
				string pwd = ConnectionProperties[SADataConnectionProperties.PasswordKey] as string;

				// The DSN takes precedence over the host fields: if DataSourceName is "x" and Host
				// is "h", DSN mode is selected. Whitespace-only values count as empty.
				if (dataSource != null && dataSource.ToString().Trim().Length > 0)
					radioButtonDSN.Checked = true;
				else if (host != null && host.ToString().Trim().Length > 0 || 
					     server != null && server.ToString().Trim().Length > 0 || 
						 db != null && db.ToString().Trim().Length > 0  
						)
					radioButtonHost.Checked = true;
				else // none
					radioButtonNone.Checked = true;

				// The Integrated value is compared to "Yes", ignoring case. Any other value,
				// including null or "No", selects user ID and password.
				object intVal = ConnectionProperties[SADataConnectionProperties.IntegratedKey];
				if (intVal != null && intVal.ToString().Equals("Yes", StringComparison.InvariantCultureIgnoreCase))
				{
					radioButtonIntegrated.Checked = true;
					radioButtonUserPwd.Checked = false;
				}
				else
				{
					radioButtonIntegrated.Checked = false;
					radioButtonUserPwd.Checked = true;
				}

				comboBoxDSN.Text = (string) dataSource;
				textBoxHost.Text = (string) host;
				textBoxServer.Text = (string) server;
				textBoxDBN.Text = (string) db;
				textBoxUserID.Text = (string) uid;
				textBoxPwd.Text = (string) pwd;

				// Needed because SetProperty skipped its own UpdateUI call while _loading was
				// true.
				UpdateUI();
			}
			finally
			{
				// Clearing the flag in finally matters: if it stayed set after an exception, every
				// later edit would be ignored.
				_loading = false;
			}
        }

		// save to properties.
		private void SetProperty(object sender, System.EventArgs e) 
		{
			if(!_loading)
			{
				// SetProperty dispatches on the sender. Each text field writes only its own key,
				// trimmed, so "  myhost " is stored as "myhost".
				if(sender == comboBoxDSN)
					ConnectionProperties[SADataConnectionProperties.DataSourceNameKey] = comboBoxDSN.Text.Trim();
				else if(sender == textBoxHost) 
					ConnectionProperties[SADataConnectionProperties.HostNameKey] = textBoxHost.Text.Trim();
				else if(sender == textBoxServer) 
                    ConnectionProperties[SADataConnectionProperties.ServerNameKey] = textBoxServer.Text.Trim();
				else if(sender == textBoxDBN) 
                    ConnectionProperties[SADataConnectionProperties.DatabaseNameKey] = textBoxDBN.Text.Trim();
				else if(sender == textBoxUserID) 
                    ConnectionProperties[SADataConnectionProperties.UserIDKey] = textBoxUserID.Text.Trim();
				else if(sender == textBoxPwd) 
                    ConnectionProperties[SADataConnectionProperties.PasswordKey] = textBoxPwd.Text.Trim();
				else if (sender == radioButtonHost || sender == radioButtonDSN || sender == radioButtonNone)
				{
					// This reads which button is checked rather than the sender, because the
					// button being unchecked also raises CheckedChanged.
					if(radioButtonNone.Checked) 
					{
						// None clears all four data source keys.
						ConnectionProperties.Reset(SADataConnectionProperties.DataSourceNameKey);
						ConnectionProperties.Reset(SADataConnectionProperties.HostNameKey);
						ConnectionProperties.Reset(SADataConnectionProperties.ServerNameKey);
						ConnectionProperties.Reset(SADataConnectionProperties.DatabaseNameKey);
					}
					else if(radioButtonDSN.Checked)
					{
						ConnectionProperties.Reset(SADataConnectionProperties.HostNameKey);
						ConnectionProperties.Reset(SADataConnectionProperties.ServerNameKey);
						ConnectionProperties.Reset(SADataConnectionProperties.DatabaseNameKey);
						// Copies the current combo text, so a DSN typed before switching modes is
						// kept.
						ConnectionProperties[SADataConnectionProperties.DataSourceNameKey] = comboBoxDSN.Text.Trim();
					}
					else if(radioButtonHost.Checked)
					{
						ConnectionProperties.Reset(SADataConnectionProperties.DataSourceNameKey);
						// The text boxes keep their text while disabled, so switching back to host
						// mode restores the earlier values from them.
						ConnectionProperties[SADataConnectionProperties.HostNameKey] = textBoxHost.Text.Trim();
						ConnectionProperties[SADataConnectionProperties.ServerNameKey] = textBoxServer.Text.Trim();
						ConnectionProperties[SADataConnectionProperties.DatabaseNameKey] = textBoxDBN.Text.Trim();
						
					}

				}
				else if(sender == radioButtonUserPwd || sender == radioButtonIntegrated)
				{
					if(radioButtonIntegrated.Checked) 
					{
						// Stored as "Yes" or "No", the same strings LoadProperties tests.
						ConnectionProperties[SADataConnectionProperties.IntegratedKey] = "Yes";
						//when switching to integrated, reset userid and pwd
						ConnectionProperties.Reset(SADataConnectionProperties.UserIDKey);
						ConnectionProperties.Reset(SADataConnectionProperties.PasswordKey);
					}
					else
					{
						ConnectionProperties[SADataConnectionProperties.IntegratedKey] = "No";
						// Re-copies the values still held in the disabled boxes, since switching
						// to integrated cleared these keys.
						ConnectionProperties[SADataConnectionProperties.UserIDKey] = textBoxUserID.Text.Trim();
						ConnectionProperties[SADataConnectionProperties.PasswordKey] = textBoxPwd.Text.Trim();
					}
				}
				
				// Keeps the enabled state in step with the mode that has just been saved.
				UpdateUI();
			}

        }

		/// <summary>
		/// Sets enabled state from the radio buttons alone. If no button in a group is checked,
		/// that group's fields keep their current state.
		/// </summary>
		private void UpdateUI()
		{
            if (radioButtonNone.Checked)
			{
				comboBoxDSN.Enabled = false;
				textBoxHost.Enabled = false;
				textBoxServer.Enabled = false;
				textBoxDBN.Enabled = false;
			}
			else if (radioButtonDSN.Checked)
			{
				comboBoxDSN.Enabled = true;
				textBoxHost.Enabled = false;
				textBoxServer.Enabled = false;
				textBoxDBN.Enabled = false;
			}
			else if (radioButtonHost.Checked)
			{
				comboBoxDSN.Enabled = false;
				textBoxHost.Enabled = true;
				textBoxServer.Enabled = true;
				textBoxDBN.Enabled = true;
			}

			if(radioButtonUserPwd.Checked)
			{
				textBoxUserID.Enabled = true;
				textBoxPwd.Enabled = true;
			}
			else if (radioButtonIntegrated.Checked )
			{
				textBoxUserID.Enabled = false;
				textBoxPwd.Enabled = false;
			}
		}

		/// <summary>
		/// Disposes the designer component container, if there is one, before the base control
		/// cleans up.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// Builds the controls and applies their layout and text from resources. It wires the three
		/// text boxes, the DSN combo, the login boxes and all five radio buttons to SetProperty;
		/// the labels and group boxes have no handlers. None and User/Password start checked.
		/// </summary>
		private void InitializeComponent()
		{
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SADataConnectionUIControl));
			this.groupBoxDataSource = new System.Windows.Forms.GroupBox();
			this.textBoxHost = new System.Windows.Forms.TextBox();
			this.textBoxDBN = new System.Windows.Forms.TextBox();
			this.textBoxServer = new System.Windows.Forms.TextBox();
			this.labelDB = new System.Windows.Forms.Label();
			this.labelServer = new System.Windows.Forms.Label();
			this.radioButtonHost = new System.Windows.Forms.RadioButton();
			this.radioButtonDSN = new System.Windows.Forms.RadioButton();
			this.comboBoxDSN = new System.Windows.Forms.ComboBox();
			this.radioButtonNone = new System.Windows.Forms.RadioButton();
			this.groupBoxLogin = new System.Windows.Forms.GroupBox();
			this.radioButtonIntegrated = new System.Windows.Forms.RadioButton();
			this.radioButtonUserPwd = new System.Windows.Forms.RadioButton();
			this.textBoxPwd = new System.Windows.Forms.TextBox();
			this.textBoxUserID = new System.Windows.Forms.TextBox();
			this.labelPwd = new System.Windows.Forms.Label();
			this.labelUID = new System.Windows.Forms.Label();
			this.groupBoxDataSource.SuspendLayout();
			this.groupBoxLogin.SuspendLayout();
			this.SuspendLayout();
			// 
			// groupBoxDataSource
			// 
			this.groupBoxDataSource.Controls.Add(this.textBoxHost);
			this.groupBoxDataSource.Controls.Add(this.textBoxDBN);
			this.groupBoxDataSource.Controls.Add(this.textBoxServer);
			this.groupBoxDataSource.Controls.Add(this.labelDB);
			this.groupBoxDataSource.Controls.Add(this.labelServer);
			this.groupBoxDataSource.Controls.Add(this.radioButtonHost);
			this.groupBoxDataSource.Controls.Add(this.radioButtonDSN);
			this.groupBoxDataSource.Controls.Add(this.comboBoxDSN);
			this.groupBoxDataSource.Controls.Add(this.radioButtonNone);
			resources.ApplyResources(this.groupBoxDataSource, "groupBoxDataSource");
			this.groupBoxDataSource.Name = "groupBoxDataSource";
			this.groupBoxDataSource.TabStop = false;
			// 
			// textBoxHost
			// 
			resources.ApplyResources(this.textBoxHost, "textBoxHost");
			this.textBoxHost.Name = "textBoxHost";
			this.textBoxHost.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// textBoxDBN
			// 
			resources.ApplyResources(this.textBoxDBN, "textBoxDBN");
			this.textBoxDBN.Name = "textBoxDBN";
			this.textBoxDBN.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// textBoxServer
			// 
			resources.ApplyResources(this.textBoxServer, "textBoxServer");
			this.textBoxServer.Name = "textBoxServer";
			this.textBoxServer.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// labelDB
			// 
			resources.ApplyResources(this.labelDB, "labelDB");
			this.labelDB.Name = "labelDB";
			// 
			// labelServer
			// 
			resources.ApplyResources(this.labelServer, "labelServer");
			this.labelServer.Name = "labelServer";
			// 
			// radioButtonHost
			// 
			resources.ApplyResources(this.radioButtonHost, "radioButtonHost");
			this.radioButtonHost.Name = "radioButtonHost";
			this.radioButtonHost.CheckedChanged += new System.EventHandler(this.SetProperty);
			// 
			// radioButtonDSN
			// 
			resources.ApplyResources(this.radioButtonDSN, "radioButtonDSN");
			this.radioButtonDSN.Name = "radioButtonDSN";
			this.radioButtonDSN.CheckedChanged += new System.EventHandler(this.SetProperty);
			// 
			// comboBoxDSN
			// 
			resources.ApplyResources(this.comboBoxDSN, "comboBoxDSN");
			this.comboBoxDSN.Name = "comboBoxDSN";
			this.comboBoxDSN.Sorted = true;
			this.comboBoxDSN.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// radioButtonNone
			// 
			this.radioButtonNone.Checked = true;
			resources.ApplyResources(this.radioButtonNone, "radioButtonNone");
			this.radioButtonNone.Name = "radioButtonNone";
			this.radioButtonNone.TabStop = true;
			this.radioButtonNone.CheckedChanged += new System.EventHandler(this.SetProperty);
			// 
			// groupBoxLogin
			// 
			this.groupBoxLogin.Controls.Add(this.radioButtonIntegrated);
			this.groupBoxLogin.Controls.Add(this.radioButtonUserPwd);
			this.groupBoxLogin.Controls.Add(this.textBoxPwd);
			this.groupBoxLogin.Controls.Add(this.textBoxUserID);
			this.groupBoxLogin.Controls.Add(this.labelPwd);
			this.groupBoxLogin.Controls.Add(this.labelUID);
			resources.ApplyResources(this.groupBoxLogin, "groupBoxLogin");
			this.groupBoxLogin.Name = "groupBoxLogin";
			this.groupBoxLogin.TabStop = false;
			// 
			// radioButtonIntegrated
			// 
			resources.ApplyResources(this.radioButtonIntegrated, "radioButtonIntegrated");
			this.radioButtonIntegrated.Name = "radioButtonIntegrated";
			this.radioButtonIntegrated.CheckedChanged += new System.EventHandler(this.SetProperty);
			// 
			// radioButtonUserPwd
			// 
			this.radioButtonUserPwd.Checked = true;
			resources.ApplyResources(this.radioButtonUserPwd, "radioButtonUserPwd");
			this.radioButtonUserPwd.Name = "radioButtonUserPwd";
			this.radioButtonUserPwd.TabStop = true;
			this.radioButtonUserPwd.CheckedChanged += new System.EventHandler(this.SetProperty);
			// 
			// textBoxPwd
			// 
			resources.ApplyResources(this.textBoxPwd, "textBoxPwd");
			this.textBoxPwd.Name = "textBoxPwd";
			this.textBoxPwd.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// textBoxUserID
			// 
			resources.ApplyResources(this.textBoxUserID, "textBoxUserID");
			this.textBoxUserID.Name = "textBoxUserID";
			this.textBoxUserID.TextChanged += new System.EventHandler(this.SetProperty);
			// 
			// labelPwd
			// 
			resources.ApplyResources(this.labelPwd, "labelPwd");
			this.labelPwd.Name = "labelPwd";
			// 
			// labelUID
			// 
			resources.ApplyResources(this.labelUID, "labelUID");
			this.labelUID.Name = "labelUID";
			// 
			// SADataConnectionUIControl
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.groupBoxLogin);
			this.Controls.Add(this.groupBoxDataSource);
			this.Name = "SADataConnectionUIControl";
			this.groupBoxDataSource.ResumeLayout(false);
			this.groupBoxDataSource.PerformLayout();
			this.groupBoxLogin.ResumeLayout(false);
			this.groupBoxLogin.PerformLayout();
			this.ResumeLayout(false);

		}
	}
} // end namespace
