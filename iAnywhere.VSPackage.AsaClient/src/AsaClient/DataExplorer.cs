using System;
using System.Data;
using System.Text;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using System.Data.Common;
using System.Runtime.InteropServices;

// VS COM elements
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.OLE;
using Microsoft.VisualStudio.CommandBars;

using iAnywhere.Data.AsaClient;
using iAnywhere.VSIntegration.AsaClient;

namespace iAnywhere.VSPackage.AsaClient {
    internal class Constants
    {
        // data connection constants
        public const string ConnStrKey = "ConnectionString";
        public const string DataSourceKey = "DataSource";

        // connection categories
        public const string ConnectionsKey = "Connections";
        public const string DataSourcesKey = "DataSources";

        // node values
        public const string OwnersKey = "Owners";

        // properties categories
        public const string DisplayNameKey = "DisplayName";

        // data
        public const int BlobColumnSize = 0x7FFFFFFF;
    }

    internal class Strings
    {
        /// <summary>
        /// Each value equals its field name and serves as a resource key for GetString; renaming a
        /// value without renaming the resource entry breaks the lookup.
        /// </summary>
        public const string FailedToGetService = "FailedToGetService";
        public const string QueryResults = "QueryResults";
        public const string Column = "Column";
        public const string Connection = "Connection";
        public const string Parameter = "Parameter";
        public const string Procedure = "Procedure";
        public const string Procedures = "Procedures";
        public const string Table = "Table";
        public const string Tables = "Tables";
        public const string View = "View";
        public const string Views = "Views";

        public const string Opened = "Opened";
        public const string Closed = "Closed";

        // Menu commands
        public const string AddConnection = "AddConnection";
        public const string CloseConnection = "CloseConnection";
        public const string Delete = "Delete";
        public const string FilterObjectByOwner = "FilterObjectByOwner";
        public const string Properties = "Properties";
        public const string Refresh = "Refresh";
        public const string Rename = "Rename";
        public const string RetrieveData = "RetrieveData";

        public const string DataConnections = "DataConnections";

        public const string ConnectionFolder = "ConnectionFolder";
        public const string DbObjectFolder = "DbObjectFolder";

        public const string FailedToCreateToolWin = "FailedToCreateToolWin";

        public static string GetString(string name)
        {
            // The name is a resource key, not display text, and it is looked up in this assembly's
            // resources so the interface text can be localized.
            return Resource.GetString(name, System.Reflection.Assembly.GetExecutingAssembly());
        }
    }

    /// <summary>
    /// Implementation of the IVsEditorFactory interface. This interface is used by the editor
    /// factory to create an editor instance. the environment first determines the editor factory
    /// with the highest priority for opening the file and then calls
    /// IVsEditorFactory.CreateEditorInstance. If the environment is unable to instantiate the
    /// document data in that editor, it will find the editor with the next highest priority and
    /// attempt to so that same thing.
    /// </summary>
    [Guid("fb6eb6a4-673f-4ba4-bfa6-161b1ea35c93")]
    public class EditorFactory : IVsEditorFactory
    {
        private SAPackage _package = null;
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _vsServiceProvider;

        /// <summary>
        /// The package is passed into every results pane this factory creates.
        /// </summary>
        public EditorFactory(SAPackage package)
        {
            _package = package;
        }

        #region IVsEditorFactory Members

        public int SetSite(
            Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            // The site is only stored here; nothing in this class reads it again.
            _vsServiceProvider = psp;
            return VSConstants.S_OK;
        }

        // This method is called by the environment if the user chooses Reopen With... from our editor,
        // in which case the environment will ask us to map a logical view to a physical view. Since
        // our editor only has one view, we simply return the same view in all cases.
        public int MapLogicalView(
            ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            // A null physical view with S_OK maps every logical view to the one default view this
            // factory creates, whatever GUID is passed in.
            pbstrPhysicalView = null;	// initialize out parameter

            return VSConstants.S_OK;
        }

        /// <summary>
        /// Nothing is held that needs releasing, so closing the factory has no work to do.
        /// </summary>
        public int Close()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// This method is called by the Environment (inside IVsUIShellOpenDocument::
        /// OpenStandardEditor and OpenSpecificEditor) to map a physical view to a logical view, and
        /// to request a particular editor instance be created. 
        /// </summary>
        /// <param name="grfCreateDoc">Flags determining when to create the editor. 
        /// Can be a combination of  CDB_CREATEINVISIBLE and CDB_CREATETRANSIENT. 
        /// Since transient and invisible editors aren't
        /// trac	ked by the environment, it is up to the editor factory to track them if 
        /// necessary.</param>
        /// <param name="pszMkDocument">A pointer to the path to the file to be opened by this 
        /// editor factory</param>
        /// <param name="pszPhysicalView">A pointer to a string representing the physical view 
        /// that is being requested.</param>
        /// <param name="pvHier">A reference to the IVsHierarchy interface for the project 
        /// in which this editor instance will be opened.</param>
        /// <param name="itemid">The item identifier (VSITEMID) of the file to be opened as it 
        /// pertains to the hierarchy.</param>
        /// <param name="punkDocDataExisting">If the document data has been previously created 
        /// (e.g., if a another editor has been opened on this docdata), this is the existing 
        /// IUnknown document data object. If this parameter is null (and it usually is), the 
        /// editor creates a new document data object instance.</param>
        /// <param name="ppunkDocView">A pointer to the IUnknown interface for the 
        /// DocView object.</param>
        /// <param name="ppunkDocData">A pointer to the IUnknown interface for the 
        /// DocData object.</param>
        /// <param name="pbstrEditorCaption">The caption to be displayed on the document tab in 
        /// the user interface. If this parameter is null, the environment 
        /// uses the name of the file for the caption.</param>
        /// <param name="pguidCmdUI">Command UI guid for this editor type - used to determine 
        /// visibility of editor-specific menu commands.</param>
        /// <param name="pgrfCDW">Flags for cancelling the document window.</param>
        /// <returns></returns>
        public int CreateEditorInstance(
            uint grfCreateDoc,
            string pszMkDocument,
            string pszPhysicalView,
            IVsHierarchy pvHier,
            uint itemid,
            System.IntPtr punkDocDataExisting,
            out System.IntPtr ppunkDocView,
            out System.IntPtr ppunkDocData,
            out string pbstrEditorCaption,
            out Guid pguidCmdUI,
            out int pgrfCDW)
        {
            // Every out parameter must be set before any return, so these defaults are what the
            // caller sees on the early error paths.
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = Guid.Empty;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Validate inputs
            if ((grfCreateDoc & ((uint)(__VSCREATEEDITORFLAGS.CEF_OPENFILE |
                __VSCREATEEDITORFLAGS.CEF_SILENT))) == 0)
            {
                // Rejects the call unless at least one of CEF_OPENFILE or CEF_SILENT is set; any
                // other request, such as a clone, gets E_INVALIDARG before anything is created.
                return VSConstants.E_INVALIDARG;
            }

            // docData is null because we always want a new instance of the editor
            if (punkDocDataExisting != IntPtr.Zero)
            {
                // Returning VS_E_INCOMPATIBLEDOCDATA when document data already exists makes the
                // environment stop trying to share it with this editor, so every open builds its
                // own results pane.
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }

            QueryResultsEditorPane queryResultsEditor = new QueryResultsEditorPane(_package);

            // The pane is handed back as both view and data, so the environment holds two IUnknown
            // references to one object; closing the view also ends the data.
            ppunkDocView = Marshal.GetIUnknownForObject(queryResultsEditor);
            ppunkDocData = Marshal.GetIUnknownForObject(queryResultsEditor);
            // An empty caption is still a non-null value, which stops the environment from falling
            // back to the file name for the tab text.
            pbstrEditorCaption = String.Empty;

            return VSConstants.S_OK;
        }
        #endregion
    }
}
