namespace Backup.My {
    // The module that the Visual Basic application framework generates: the application
    // object that Main runs and the default instance of each form.
    [global::Microsoft.VisualBasic.HideModuleName()]
    internal static class MyProject {
        private static MyApplication m_Application;
        private static MyForms m_Forms;

        internal static MyApplication Application {
            get { return m_Application ?? (m_Application = new MyApplication()); }
        }

        internal static MyForms Forms {
            get { return m_Forms ?? (m_Forms = new MyForms()); }
        }

        internal sealed class MyForms {
            private global::Backup.Backup m_Backup;

            public global::Backup.Backup Backup {
                get {
                    if (m_Backup == null || m_Backup.IsDisposed)
                        m_Backup = new global::Backup.Backup();
                    return m_Backup;
                }
            }
        }
    }
}
