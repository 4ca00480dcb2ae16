using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using System.ComponentModel.Design;
using Microsoft.VisualStudio.Shell.Interop;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    /// <summary>
    /// This class defines the tool window that hosts the SQL Anywhere Explorer control.
    /// </summary>
    [Guid("21bd65e6-36b4-4a04-9cd9-1a0f5bebfed5")]
    public class SAExplorerToolWindow : ToolWindowPane
    {
        SAExplorer _control = null;

        /// <summary>
        /// Relies on SAPackage.Package already being set, which the package constructor ensures.
        /// </summary>
        public SAExplorerToolWindow()
            : base(null)
        {
            // Set the window title reading it from the resources.
            this.Caption = "SQL Anywhere Explorer";
            // Set the toolbar for this tool window
            this.ToolBar = new CommandID(GuidList.guidVSPackageCmdSet, Convert.ToInt32(PkgCmdIDList.menuSAExpTBSA));
            // Set the image that will appear on the tab of the window frame
            // when docked with an other window
            // The resource ID correspond to the one defined in the resx file
            // while the Index is the offset in the bitmap strip. Each image in
            // the strip being 16x16.
            this.BitmapResourceID = 300;
            // Index into the 16x16 strip of bitmap resource 300.
            this.BitmapIndex = 1;

            // Create the SAExplorer UIControl
            _control = new SAExplorer(SAPackage.Package);
            // Save it to SAPackage
            SAPackage.Package.SetSAExplorerToolWindow(this);
        }

        public SAExplorer SAExplorer
        {
            get
            {
                return _control;
            }
        }

        /// <summary>
        /// This property returns the handle to the user control that should
        /// be hosted in the Tool Window.
        /// </summary>
        override public System.Windows.Forms.IWin32Window Window
        {
            get
            {
                return (System.Windows.Forms.IWin32Window)_control;
            }
        }
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // Dispose the hosted control
                if (_control != null)
                {
                    try
                    {
                        // Exceptions from disposing the control are ignored so the frame still
                        // closes.
                        if (_control != null) _control.Dispose();
                    }
                    catch (Exception)
                    {
                    }
                    _control = null;
                }

                IVsWindowFrame frame = Frame as IVsWindowFrame;
                if (frame != null)
                {
                    // The result of CloseFrame is ignored.
                    int hr = frame.CloseFrame(0x10200);
                }
            }

            base.Dispose(disposing);
        }

        public object GetVSService(Type serviceType)
        {
            return base.GetService(serviceType);
        }

    }
}
