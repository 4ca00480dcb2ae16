using System;
using System.Data.Common;
using System.Data.SqlClient;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using iAnywhere.VSIntegration.SQLAnywhere;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Shell.Interop;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    /// <summary>
    /// Factory class for creating editor instances.
    /// </summary>
    [Guid("fb6eb6a4-673f-4ba4-bfa6-161b1ea35c93")]
    public class EditorFactory : IVsEditorFactory
    {
        /// <summary>
        /// This class needs a handle to the Package object.
        /// </summary>
        private SAPackage _package;

        /// <summary>
        /// Used to obtain services from Visual Studio, such as opening files in editors.
        /// </summary>
        private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _vsServiceProvider;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="package">our package object</param>
        public EditorFactory(SAPackage package)
        {
            // The package is passed to every query results pane this factory creates.
            _package = package;
        }

        #region IVsEditorFactory Members

        /// <summary>
        /// Used by Microsoft Visual Studio to communicate with an editor factory.
        /// </summary>
        /// <param name="psp">Pointer to an IOleServiceProvider interface.</param>
        /// <returns></returns>
        /// <remarks>
        /// Microsoft Visual Studio calls the SetSite method to communicate with an editor factory. 
        /// Editor factories can use the Microsoft.VisualStudio.EditorFactoryNotify property of t
        /// he Microsoft.VisualStudio.OLE.Interop.IServiceProvider parameter (you can query for 
        /// them by calling QueryService) to notify the environment about the 
        /// IVsTransactionManager and editor events instead of advising these objects individually.
        /// </remarks>
        public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
        {
            // To use any services we need to keep a reference to the service provider
            _vsServiceProvider = psp;
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Called by the environment to map between a logical view 
        /// and a physical view.
        /// </summary>
        /// <param name="rguidLogicalView"></param>
        /// <param name="pbstrPhysicalView"></param>
        /// <returns></returns>
        /// <remarks>
        /// This is called on the UI thread
        /// </remarks>
        public int MapLogicalView(ref Guid rguidLogicalView, out string pbstrPhysicalView)
        {
            // A null physical view means only the primary view is supported.
            pbstrPhysicalView = null; // use NULL as the default value
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Releases unmanaged resources.
        /// </summary>
        /// <returns>HRESULT</returns>
        /// <remarks>
        /// If you create the editor factory object by using Marshal.CreateWrapperOfType(Object, Type),
        /// VSTIP clients must call the IVsEditorFactory.Close method when the editor factory object 
        /// is destroyed. Client code should use try/finally block symantics when working with the 
        /// Close method as shown below:   
        /// <example>
        /// <code>
        /// 
        /// MyEditorFactory efwrapper = (MyEditorFactory)Marshal.CreateWrapperOfType((MyEditorFactory) ef, typeof(MyEditorFactory));
        /// object extender;
        /// try {
        /// doc = new MyEditorDocument(efwrapper);
        /// doc.Load(documentPath, Guid.Empty);
        /// IVsWindowFrame pFrame;
        /// Guid rguidTypeReserved = Guid.Empty;
        /// Guid editorType = myEditorFactory.GetType().GUID; 
        /// int hr = windowManager.CreateDocumentWindow(0, documentMoniker, ref editorType, 
        /// null, 0, null, rguidTypeReserved, myEditorFactory.PhysicalView, index,
        /// new IntPtr[] { Marshal.GetComInterfaceForObject(doc, typeof(IVsPersistDocData)) },
        /// new List<string>() { WindowFrameMode.Tabbed }.ToArray(), null, null, out extender, out pFrame);
        /// if (!ErrorHandler.Succeeded(hr)) 
        /// throw Marshal.GetExceptionForHR(hr);
        /// }
        /// finally {
        /// efwrapper.Close();
        /// }
        /// </code>
        /// </example>        
        /// 
        /// </remarks>    ///
        public int Close()
        {
            return VSConstants.S_OK;
        }

        /// <summary>
        /// Creates an instance of the document data, view, COM component, and so forth associated with an editor type, and is called by the environment. See more information on IVsEditorFactory.CreateEditorInstance
        /// </summary>
        /// <param name="grfCreateDoc">See the grfCreateDoc parameter in the IVsEditorFactory.CreateEditorInstance method.</param>
        /// <param name="pszMkDocument">See the pszMkDocument parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="pszPhysicalView">See the pszPhysicalView parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="pvHier">See the pvHier parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="itemid">See the itemid parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="punkDocDataExisting">See the PunkDocDataExisting parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="ppunkDocView">See the ppunkDocView parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="ppunkDocData">See the ppunkDocData parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="pbstrEditorCaption">See the pbstrEditorCaption parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="pguidCmdUI">See the pguidCmdUI parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <param name="pgrfCDW">See the pgrfCDW parameter in the IVsEditorFactory.CreateEditorInstance method</param>
        /// <returns>If the method succeeds, it returns S_OK. If it fails, it returns an error code.</returns>
        public int CreateEditorInstance(uint grfCreateDoc, string pszMkDocument, string pszPhysicalView, IVsHierarchy pvHier, uint itemid, IntPtr punkDocDataExisting, out IntPtr ppunkDocView, out IntPtr ppunkDocData, out string pbstrEditorCaption, out Guid pguidCmdUI, out int pgrfCDW)
        {
            // Initialize out parameters
            ppunkDocView = IntPtr.Zero;
            ppunkDocData = IntPtr.Zero;
            pguidCmdUI = Guid.Empty;
            pgrfCDW = 0;
            pbstrEditorCaption = null;

            // Validate inputs
            if ((grfCreateDoc & (VSConstants.CEF_OPENFILE | VSConstants.CEF_SILENT)) == 0)
            {
                return VSConstants.E_INVALIDARG;
            }
            // Existing document data is never reused, because the pane acts as its own document
            // data.
            if (punkDocDataExisting != IntPtr.Zero)
            {
                return VSConstants.VS_E_INCOMPATIBLEDOCDATA;
            }

            // Create the editor pane object
            QueryResultsEditorPane newEditor = new QueryResultsEditorPane(
                _package);

            // Return the correct COM pointers to the Visual Studio environment
            ppunkDocView = Marshal.GetIUnknownForObject(newEditor);
            ppunkDocData = Marshal.GetIUnknownForObject(newEditor);
            // An empty caption adds no suffix to the window title.
            pbstrEditorCaption = "";
            return VSConstants.S_OK;
        }

        #endregion
    }
}
