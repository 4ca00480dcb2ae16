/*
 * Connection dialog page where the user picks a database file and enters a key, a user ID and a
 * password. On construction it selects the standalone runtime, builds the controls, fills the file
 * list from the saved configuration and, if a recent file is stored, initializes itself with
 * properties naming that file. LoadProperties copies the properties into the controls. Each
 * control's TextChanged event goes to SetProperty, which writes the text back to the matching
 * property. The _loading flag stops those writes while the controls are being filled. Picking a
 * file through the browse button adds it to the configuration and saves the configuration at once.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using iAnywhere.Data.UltraLite;
    using Microsoft.VisualStudio.Data;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Windows.Forms;

    public class ULDataConnectionUIControl : DataConnectionUIControl
    {
        /// <summary>
        /// Holds the list of known database files and the most recent one, persisted by Save.
        /// </summary>
        private Configuration _config;

        IContainer components = null;
        private GroupBox groupBox1;
        private GroupBox groupBox2;
        private Button buttonSearchDBF;
        private ComboBox comboBoxDBF;
        private Label label2;
        private Label label1;
        private TextBox textBoxKey;
        private TextBox textBoxPwd;
        private Label label4;
        private Label label3;
        private TextBox textBoxUserID;
        /// <summary>
        /// Set only inside LoadProperties so that control changes it causes are not written back as
        /// edits.
        /// </summary>
        private bool _loading = false;

        public ULDataConnectionUIControl()
        {
            iAnywhere.Data.UltraLite.ULDatabaseManager.RuntimeType = iAnywhere.Data.UltraLite.ULRuntimeType.STANDALONE_UL;
            Resource.CheckCultureChange();

            // Controls must exist before InitIdentificationTab adds items to comboBoxDBF.
            InitializeComponent();
            _config = new Configuration();
            InitIdentificationTab();
        }

        private void InitIdentificationTab()
        {
            foreach (string file in _config.GetDatabaseFiles())
            {
                comboBoxDBF.Items.Add(file);
            }

            // An empty recent-file string means no earlier choice, and the page starts blank.
            if (_config.RecentDatabaseFile.Length > 0)
            {
                ULDataConnectionProperties prop = new ULDataConnectionProperties();
                prop[ULDataConnectionProperties.DatabaseOnDesktopKey] = _config.RecentDatabaseFile;
                this.Initialize(prop);
            }
        }

        private void buttonSearchDBF_Click(object sender, EventArgs e)
        {
            // Open the file dialog
            OpenFileDialog dlgOpenFile = new OpenFileDialog();
            dlgOpenFile.Multiselect = false;
            dlgOpenFile.CheckFileExists = true;
            dlgOpenFile.CheckPathExists = true;
            dlgOpenFile.Filter = Strings.GetString(StringsID.DatabaseFiles);
            dlgOpenFile.FilterIndex = 1;
            dlgOpenFile.RestoreDirectory = true;

            if (dlgOpenFile.ShowDialog() == DialogResult.OK)
            {
                string strFileName = dlgOpenFile.FileName;
                comboBoxDBF.Text = strFileName;
                // The pick is recorded as the recent file and saved right away, so a later dialog
                // offers it first.
                _config.AddDatabaseFile(strFileName);
                _config.RecentDatabaseFile = strFileName;
                _config.Save();
                // Keeps the combo free of duplicate entries when a listed file is picked again.
                if (!comboBoxDBF.Items.Contains(strFileName))
                {
                    comboBoxDBF.Items.Add(strFileName);
                }
            }
        }

        public override void LoadProperties()
        {
            _loading = true;
            try
            {
                // populate from Connection Properties
                string db = this.ConnectionProperties[ULDataConnectionProperties.DatabaseOnDesktopKey] as string;
                string key = this.ConnectionProperties[ULDataConnectionProperties.DatabaseKeyKey] as string;
                string uid = this.ConnectionProperties[ULDataConnectionProperties.UserIDKey] as string;
                string pwd = this.ConnectionProperties[ULDataConnectionProperties.PasswordKey] as string;
                comboBoxDBF.Text = db;
                textBoxKey.Text = key;
                textBoxUserID.Text = uid;
                textBoxPwd.Text = pwd;
            }
            finally
            {
                // Clearing the flag in finally keeps later user edits flowing to the properties
                // even if a read throws.
                _loading = false;
            }
        }

        private void SetProperty(object sender, EventArgs e)
        {
            if (!_loading)
            {
                if (sender == textBoxKey)
                {
                    this.ConnectionProperties[ULDataConnectionProperties.DatabaseKeyKey] = textBoxKey.Text;
                }
                else if (sender == comboBoxDBF)
                {
                    // The key box is enabled only while a database file name is entered.
                    this.ConnectionProperties[ULDataConnectionProperties.DatabaseOnDesktopKey] = comboBoxDBF.Text;
                    textBoxKey.Enabled = comboBoxDBF.Text.Length > 0;
                }
                else if (sender == textBoxUserID)
                {
                    this.ConnectionProperties[ULDataConnectionProperties.UserIDKey] = textBoxUserID.Text;
                }
                else if (sender == textBoxPwd)
                {
                    this.ConnectionProperties[ULDataConnectionProperties.PasswordKey] = textBoxPwd.Text;
                }
            }
        }

        #region Component Designer generated code
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Disposes the designer container only on an explicit Dispose, not from a finalizer.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ULDataConnectionUIControl));
            this.groupBox1 = new System.Windows.Forms.GroupBox();
            this.label2 = new System.Windows.Forms.Label();
            this.label1 = new System.Windows.Forms.Label();
            this.textBoxKey = new System.Windows.Forms.TextBox();
            this.buttonSearchDBF = new System.Windows.Forms.Button();
            this.comboBoxDBF = new System.Windows.Forms.ComboBox();
            this.groupBox2 = new System.Windows.Forms.GroupBox();
            this.textBoxPwd = new System.Windows.Forms.TextBox();
            this.label4 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.textBoxUserID = new System.Windows.Forms.TextBox();
            this.groupBox1.SuspendLayout();
            this.groupBox2.SuspendLayout();
            this.SuspendLayout();
            this.groupBox1.Controls.Add(this.label2);
            this.groupBox1.Controls.Add(this.label1);
            this.groupBox1.Controls.Add(this.textBoxKey);
            this.groupBox1.Controls.Add(this.buttonSearchDBF);
            this.groupBox1.Controls.Add(this.comboBoxDBF);
            resources.ApplyResources(this.groupBox1, "groupBox1");
            this.groupBox1.Name = "groupBox1";
            this.groupBox1.TabStop = false;
            resources.ApplyResources(this.label2, "label2");
            this.label2.Name = "label2";
            resources.ApplyResources(this.label1, "label1");
            this.label1.Name = "label1";
            resources.ApplyResources(this.textBoxKey, "textBoxKey");
            this.textBoxKey.Name = "textBoxKey";
            this.textBoxKey.TextChanged += new System.EventHandler(this.SetProperty);
            resources.ApplyResources(this.buttonSearchDBF, "buttonSearchDBF");
            this.buttonSearchDBF.Name = "buttonSearchDBF";
            this.buttonSearchDBF.UseVisualStyleBackColor = true;
            this.buttonSearchDBF.Click += new System.EventHandler(this.buttonSearchDBF_Click);
            this.comboBoxDBF.FormattingEnabled = true;
            resources.ApplyResources(this.comboBoxDBF, "comboBoxDBF");
            this.comboBoxDBF.Name = "comboBoxDBF";
            this.comboBoxDBF.TextChanged += new System.EventHandler(this.SetProperty);
            this.groupBox2.Controls.Add(this.textBoxPwd);
            this.groupBox2.Controls.Add(this.label4);
            this.groupBox2.Controls.Add(this.label3);
            this.groupBox2.Controls.Add(this.textBoxUserID);
            resources.ApplyResources(this.groupBox2, "groupBox2");
            this.groupBox2.Name = "groupBox2";
            this.groupBox2.TabStop = false;
            resources.ApplyResources(this.textBoxPwd, "textBoxPwd");
            this.textBoxPwd.Name = "textBoxPwd";
            this.textBoxPwd.TextChanged += new System.EventHandler(this.SetProperty);
            resources.ApplyResources(this.label4, "label4");
            this.label4.Name = "label4";
            resources.ApplyResources(this.label3, "label3");
            this.label3.Name = "label3";
            resources.ApplyResources(this.textBoxUserID, "textBoxUserID");
            this.textBoxUserID.Name = "textBoxUserID";
            this.textBoxUserID.TextChanged += new System.EventHandler(this.SetProperty);
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.groupBox2);
            this.Controls.Add(this.groupBox1);
            this.Name = "ULDataConnectionUIControl";
            this.groupBox1.ResumeLayout(false);
            this.groupBox1.PerformLayout();
            this.groupBox2.ResumeLayout(false);
            this.groupBox2.PerformLayout();
            this.ResumeLayout(false);
        }
        #endregion
    }
}
