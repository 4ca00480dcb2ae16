using System;
using System.Collections;
using System.ComponentModel.Design;
using System.Resources;
using System.Runtime.InteropServices;
using System.Windows.Forms;

using Microsoft.Win32;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using EnvDTE;
using iAnywhere.VSIntegration.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// This is the class that implements the package exposed by this assembly.
	/// </summary>
    [ProvideToolWindow(typeof(SAExplorerToolWindow))]
    [Guid(GuidList.guidVSPackagePkgString)]
	public class SAPackage : Package, IVsInstalledProduct, IVsPackage
	{
        private IVsWindowFrame _windowFrame = null;
        private EditorFactory _editorFactory = null;
        private DTE _dte;
        private UserControl _optionsPageGeneral;
        private UserControl _optionsPageUltraLite;
		
        internal static SAPackage Package = null;
        private ArrayList _dbConns = new ArrayList();
        private SAExplorerToolWindow _winSE = null;

	    /// <summary>
		/// Default constructor of the package.
		/// Inside this method you can place any initialization code that does not require 
		/// any Visual Studio service because at this point the package object is created but 
		/// not sited yet inside Visual Studio environment. The place to do all the other 
		/// initialization is the Initialize method.
		/// </summary>
		public SAPackage()
		{
			// The static instance is set before siting so the tool window constructor and options
			// can reach the package; only one package instance is assumed.
			Package = this;
			PackageOptions.Package = this;
            Resource.ChangeCurrentUICulture();
		}

        internal void SetSAExplorerToolWindow(SAExplorerToolWindow winSE)
        {
            _winSE = winSE;
            _windowFrame = (IVsWindowFrame)winSE.Frame;
        }

	    /////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation

		#region Package Members
		/// <summary>
		/// Dispose the object and free its resources.
		/// </summary>
		/// <param name="disposing">
		/// A boolean value that if true indicates that the Dispose was called by the user and if false 
		/// indicates that this was called by the runtime inside its finalizer.
		/// </param>
		protected override void Dispose(bool disposing)
		{
			// Open connections are closed best-effort. One that throws stops the rest from
			// closing, and the exception is swallowed so base disposal always runs.
			if (disposing)
			{
                // Clean the reference if it's set
                if (null != _windowFrame)
				{
                    _windowFrame = null;
				}

                // Close All DBConnections
                try
                {
                    foreach (Connection conn in _dbConns)
                    {
                        if (conn.IsOpen()) conn.Close();
                    }
                }
                catch (Exception)
                {
                }
			}

			base.Dispose(disposing);
		}

        /// <summary>
        /// Resolved lazily because the service is unavailable until the package is sited.
        /// </summary>
        internal DTE DTE
        {
            get
            {
                if (null == _dte)
                    _dte = (DTE)GetService(typeof(DTE));
                return _dte;
            }
        }

        internal SAExplorerToolWindow SAExplorerToolWindow
        {
            get
            {
                return _winSE;
            }
        }

        internal ArrayList DBConnections
        {
            get
            {
                return _dbConns;
            }
        }

        internal object GetVSService(Type serviceType)
        {
            return GetService(serviceType);
        }

        internal UserControl OptionsPageGeneral
        {
            get
            {
                return _optionsPageGeneral;
            }
            set
            {
                _optionsPageGeneral = value;
            }
        }

        internal UserControl OptionsPageUltraLite
        {
            get
            {
                return _optionsPageUltraLite;
            }
            set
            {
                _optionsPageUltraLite = value;
            }
        }

		/////////////////////////////////////////////////////////////////////////////
		// Overriden Package Implementation
		#region Package Implementation
		/// <summary>
		/// Initialization of the package; this method is called right after the package is sited, so this is the place
		/// where you can put all the initialization code that rely on services provided by VisualStudio.
		/// </summary>
		protected override void Initialize()
		{
            // Provide Service
            ((IServiceContainer)this).AddService(typeof(SAProviderObjectFactory), new ServiceCreatorCallback(CreateService), true);

			base.Initialize();

            // Register EditorFactory
            _editorFactory = new EditorFactory(this);
            RegisterEditorFactory(_editorFactory);

            // Add our command handlers for menu (commands must exist in the .vsct file)
            OleMenuCommandService mcs = GetService(typeof(IMenuCommandService)) as OleMenuCommandService;
            // Menu and toolbar entries share handlers in pairs. Ids must match the command table
            // or the handlers never fire.
            if ( mcs != null )
            {
                // Create the command for the menu item - Tools|iSQL
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTSIsql    , new EventHandler(OnISql));
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTBBIsql   , new EventHandler(OnISql));
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTSSaExp   , new EventHandler(OnSAExplorer));
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTBBSaExp  , new EventHandler(OnSAExplorer));
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTSSyCntl  , new EventHandler(OnSybaseCentral));
                CreateCommand(mcs, PkgCmdIDList.mnuCmdTBBSyCntl , new EventHandler(OnSybaseCentral));
                CreateCommand(mcs, PkgCmdIDList.menuSAExpTBBAddCnn, new EventHandler(OnAddConnection));
                CreateCommand(mcs, PkgCmdIDList.menuSAExpTBBRF  , new EventHandler(OnRefresh));
            }
		}

        private object CreateService(IServiceContainer container, Type serviceType)
        {
            if (typeof(SAProviderObjectFactory) == serviceType)
            {
                SAProviderObjectFactory providerFactory = new SAProviderObjectFactory();
                return providerFactory;
            }

            return null;
        }
		#endregion

        private void CreateCommand(OleMenuCommandService mcs, uint id, EventHandler handler)
        {
            CommandID commid  = new CommandID(GuidList.guidVSPackageCmdSet, Convert.ToInt32(id));
            MenuCommand menuCommandID  = new MenuCommand(handler, commid);
            menuCommandID.Supported = true;
            menuCommandID.Visible = true;
            menuCommandID.Enabled = true;
            mcs.AddCommand(menuCommandID);
        }

        private void OnSybaseCentral(object sender, EventArgs e)
        {
            Utility.StartProcess(Utility.GetSybaseCentralPath(), "");
        }

        private void OnISql(object sender, EventArgs e)
        {
            Utility.StartProcess(Utility.GetISqlPath(), "");
        }

        private void OnSAExplorer(object sender, EventArgs e)
        {
            // Creating the window runs its constructor, which also registers it with the package.
            ToolWindowPane pane = this.FindToolWindow(typeof(SAExplorerToolWindow), 0, true);
            if (pane != null && pane.Frame != null)
            {
                _winSE = pane as SAExplorerToolWindow;
                _windowFrame = (IVsWindowFrame)pane.Frame;
            }

            if (null != _windowFrame)
            {
                InteropUtility.ThrowOnFailure(_windowFrame.Show());
            }
        }

        /// <summary>
        /// Assumes the explorer window has been created; otherwise _winSE is null and this throws.
        /// </summary>
        private void OnAddConnection(object sender, EventArgs e)
        {
            _winSE.SAExplorer.AddNewConnection();
        }

        private void OnRefresh(object sender, EventArgs e)
        {
            _winSE.SAExplorer.RefreshTreeView();
        }
	    #endregion

        #region IVsPackage Members
        int Microsoft.VisualStudio.Shell.Interop.IVsPackage.GetPropertyPage(ref Guid rguidPage, VSPROPSHEETPAGE[] ppage)
        {
            // Returns E_UNEXPECTED once the package is shutting down rather than building a page.
            if (Zombied)
            {
                return VSConstants.E_UNEXPECTED;
            }

		    // Unsupported page guids throw NotSupportedException out through this COM call.
		    ppage[0] = Utility.GetPropertyPage(this, ref rguidPage);

            return VSConstants.S_OK;
        }

        #endregion

        #region IVsInstalledProduct Members

        public int IdBmpSplash(out uint pIdBmp)
        {
            // These ids refer to resources in the package's resource file.
            pIdBmp = 402;
            return VSConstants.S_OK;
        }

        public int OfficialName(out string pbstrName)
        {
            pbstrName = "SQL Anywhere Explorer";
            return VSConstants.S_OK;
        }

        public int ProductID(out string pbstrPID)
        {
            pbstrPID = "";
            return VSConstants.S_OK;
        }

        public int ProductDetails(out string pbstrProductDetails)
        {
            pbstrProductDetails = "SQL Anywhere Explorer";
            return VSConstants.S_OK;
        }

        public int IdIcoLogoForAboutbox(out uint pIdIco)
        {
            pIdIco = 400;
            return VSConstants.S_OK;
        }

        #endregion
	}
}
