namespace Backup
{
    [global::Microsoft.VisualBasic.CompilerServices.DesignerGenerated()]
    public partial class Backup : System.Windows.Forms.Form
    {

        [System.Diagnostics.DebuggerNonUserCode()]
        public Backup()
        {
            this.Load += new System.EventHandler(Backup_Load);
            __ENCList.Add(new System.WeakReference(this));
            this.InitializeComponent();
        }


        // Form overrides dispose to clean up the component list.
        [System.Diagnostics.DebuggerNonUserCode()]
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        // Required by the Windows Form Designer

        private System.ComponentModel.IContainer components;
        // NOTE: The following procedure is required by the Windows Form Designer
        // It can be modified using the Windows Form Designer.  
        // Do not modify it using the code editor.
        [System.Diagnostics.DebuggerStepThrough()]
        private void InitializeComponent()
        {
            this.ProgressBar1 = new System.Windows.Forms.ProgressBar();
            this.Label1 = new System.Windows.Forms.Label();
            this.SuspendLayout();
            // 
            // ProgressBar1
            // 
            this.ProgressBar1.Location = new System.Drawing.Point(43, 44);
            this.ProgressBar1.Maximum = 10;
            this.ProgressBar1.Name = "ProgressBar1";
            this.ProgressBar1.Size = new System.Drawing.Size(341, 20);
            this.ProgressBar1.Step = 1;
            this.ProgressBar1.Style = System.Windows.Forms.ProgressBarStyle.Continuous;
            this.ProgressBar1.TabIndex = 0;
            // 
            // Label1
            // 
            this.Label1.AutoSize = true;
            this.Label1.Location = new System.Drawing.Point(124, 80);
            this.Label1.Name = "Label1";
            this.Label1.Size = new System.Drawing.Size(186, 13);
            this.Label1.TabIndex = 1;
            this.Label1.Text = "Backing up EasyLandlord Database...";
            // 
            // Backup
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(443, 132);
            this.Controls.Add(this.Label1);
            this.Controls.Add(this.ProgressBar1);
            this.Name = "Backup";
            this.Text = "Backup EasyLandlord";
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        internal virtual System.Windows.Forms.ProgressBar ProgressBar1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _ProgressBar1;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _ProgressBar1 = value;
            }
        }
        [System.Runtime.CompilerServices.AccessedThroughProperty("ProgressBar1")]
        private System.Windows.Forms.ProgressBar _ProgressBar1;

        internal virtual System.Windows.Forms.Label Label1
        {
            [System.Diagnostics.DebuggerNonUserCode()]
            get
            {
                return _Label1;
            }
            [System.Diagnostics.DebuggerNonUserCode()]
            [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.Synchronized)]
            set
            {
                _Label1 = value;
            }
        }
        [System.Runtime.CompilerServices.AccessedThroughProperty("Label1")]
        private System.Windows.Forms.Label _Label1;
        private static System.Collections.ArrayList __ENCList = new System.Collections.ArrayList();
    }
}
