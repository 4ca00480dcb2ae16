namespace Backup.My {
    using System;
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("MyTemplate", "8.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Never)]
    internal class MyApplication : global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase {
        private static System.Collections.ArrayList __ENCList = new System.Collections.ArrayList();
        
        [System.Diagnostics.DebuggerHidden()]
        [System.STAThreadAttribute()]
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static void Main(string[] Args) {
            try {
                global::System.Windows.Forms.Application.SetCompatibleTextRenderingDefault(global::Microsoft.VisualBasic.ApplicationServices.WindowsFormsApplicationBase.UseCompatibleTextRendering);
            }
            finally {
            }
            MyProject.Application.Run(Args);
        }

        [System.Diagnostics.DebuggerStepThrough()]
        public MyApplication() : 
                base(global::Microsoft.VisualBasic.ApplicationServices.AuthenticationMode.Windows) {
            __ENCList.Add(new System.WeakReference(this));
            // Inserted by Application Framework support due to Application Type Setting
            this.IsSingleInstance = false;
            this.EnableVisualStyles = true;
            this.SaveMySettingsOnExit = true;
            this.ShutdownStyle = global::Microsoft.VisualBasic.ApplicationServices.ShutdownMode.AfterMainFormCloses;
        }
        
        [System.Diagnostics.DebuggerStepThrough()]
        protected override void OnCreateMainForm() {
            this.MainForm = global::Backup.My.MyProject.Forms.Backup;
        }
    }
}
