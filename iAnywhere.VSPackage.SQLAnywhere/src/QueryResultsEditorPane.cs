/*
 * Shows, in a read-only grid inside a Visual Studio document window, the rows of a database object
 * described by a small XML file. QueryFile.CreateQueryFile writes that file to a temp path with
 * the data source and data object settings. Load then calls QueryFile.RetrieveData, which rebuilds
 * a data object factory, opens a connection and returns a DataSet that is bound to the grid, and
 * finally deletes the file. After loading, NotifyDocChanged renames the running document to
 * owner.name and marks it as not saveable. A file-change subscription, identified by a cookie, is
 * released before the file name changes and again on dispose. Most command, find and view-state
 * members do nothing or report not supported.
 */
using System;
using System.Data;
using System.Reflection;
using System.Runtime.InteropServices;
using System.IO;
using System.Windows.Forms;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using iAnywhere.VSIntegration.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere 
{
	/// <summary>
	/// One object serves as both the document data and the view: the shell calls the persistence
	/// members to load the file and the window-pane members to host the grid.
	/// </summary>
	public class QueryResultsEditorPane : System.Windows.Forms.UserControl,
		IVsPersistDocData,
		IPersistFileFormat,
		IPersist,
		IOleCommandTarget,
		IVsWindowPane,
		Microsoft.VisualStudio.TextManager.Interop.IVsFindTarget,
		IVsDocDataFileChangeControl,
		IVsFileChangeEvents
	{
		/// <summary>
		/// Used for the temp files made by CreateQueryFile, in the format list, and appended on
		/// SaveAs when missing.
		/// </summary>
		public const string Extension = ".saqr";
		/// <summary>
		/// The only format index InitNew accepts; GetCurFile always reports index 0.
		/// </summary>
		private const uint c_format = 0;
		private const char c_endLine = '\n';
		/// <summary>
		/// Cleared by Load and InitNew; only NotifyDataChanged sets it, and only after CanEditFile
		/// succeeds.
		/// </summary>
		private bool _isDirty = false;
		private string _fileName;
		private string _dataObjectName;
		private string _dataObjectOwner;
		/// <summary>
		/// True for the duration of Load, so that NotifyDataChanged does not mark the document
		/// dirty while data is being bound.
		/// </summary>
		private bool _loading = false;
		/// <summary>
		/// Guards CanEditFile against reentry while QueryEditFiles is running.
		/// </summary>
		private bool _gettingCheckoutStatus = false;
		/// <summary>
		/// Nesting counter driven by IgnoreFileChanges; FilesChanged inspects names only while it
		/// is zero.
		/// </summary>
		private int _changesToIgnore = 0;
		/// <summary>
		/// Zero means no file-change subscription is active, and AdviseFileChange(false) then
		/// returns without calling the service.
		/// </summary>
		private UInt32 _fileChangeNotifyCookie = 0;
		private bool _isFileReloading = false;
		/// <summary>
		/// Fetched lazily on the first NotifyDocChanged call and reused afterwards.
		/// </summary>
		private IVsRunningDocumentTable _runningDocTable;
		private SAPackage _package = null;
		/// <summary>
		/// Set by SetSite; every GetVsService call depends on it, so SetSite must run before Load,
		/// Dispose or any save.
		/// </summary>
		private Microsoft.VisualStudio.OLE.Interop.IServiceProvider _vsServiceProvider = null;
		private System.Windows.Forms.DataGrid dataGrid;
		private System.ComponentModel.IContainer components = null;

		#region Initialization
		/// <summary>
		/// The UI culture is changed before InitializeComponent so that the grid's resource strings
		/// load in that culture.
		/// </summary>
		public QueryResultsEditorPane(SAPackage package)
		{
			// Change resource culture before initializing related Windows Controls
			iAnywhere.VSIntegration.SQLAnywhere.Resource.ChangeCurrentUICulture();

			PrivateInit(package);
			InitializeComponent();
		}

		private void PrivateInit(SAPackage package)
		{
			_package = package;
			_loading = false;
			_gettingCheckoutStatus = false;
			_isFileReloading = false;
			_fileChangeNotifyCookie = 0;
			_changesToIgnore = 0;
		}
		#endregion Initialization

		#region Helpers
		/// <summary>
		/// For example, owner "DBA" and name "Items" give "DBA.Items", which is the base of the
		/// window caption.
		/// </summary>
		private string DataObjectFullName
		{
			get
			{
				return string.Format("{0}.{1}", _dataObjectOwner, _dataObjectName);
			}
		}

		/// <summary>
		/// Assumes the grid is bound to a DataSet with at least one table; any other data source
		/// makes the cast or the index throw.
		/// </summary>
		private DataTable GetDataTable()
		{
			DataSet ds = (DataSet)dataGrid.DataSource;
			DataTable dt = ds.Tables[0];
			return dt;
		}
		#endregion Helpers

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				// Drops the file-change subscription, which needs the service provider and so
				// requires that SetSite has run.
				AdviseFileChange(false);

				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// This may get called on a non-ui thread by the automation model.
		/// We end up making some cross-apartment calls, which can block
		/// the main thread and eventually throw a RPCee.
		/// </summary>
		public object GetVsService(Type serviceType)
		{
			// Asks the site for the IUnknown of the service whose GUID is that of serviceType; a
			// failing HRESULT becomes a COMException carrying the service name.
			Guid span = serviceType.GUID;
			Guid sid = InteropUtility.IID_IUnknown;
			IntPtr ptr = IntPtr.Zero;
			int hr = _vsServiceProvider.QueryService(ref span, ref sid, out ptr);
			if (InteropUtility.Failed(hr))
				throw new COMException(
					string.Format(Strings.GetString("FailedToGetService"), serviceType.Name),
					hr);
			return Marshal.GetObjectForIUnknown(ptr);
		}

		private void NotifyDocChanged(bool isReload)
		{
			if (null == _runningDocTable)
				_runningDocTable = (IVsRunningDocumentTable)GetVsService(typeof(SVsRunningDocumentTable));

			uint docCookie, grfRDTFlags, itemid;
			IntPtr ptr;
			IVsHierarchy hierarchy;
			// The read lock supplies the cookie and hierarchy used below; UnlockDocument at the
			// end releases it.
			int hr = _runningDocTable.FindAndLockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, _fileName, out hierarchy, out itemid, out ptr, out docCookie);
			InteropUtility.ThrowOnFailure(hr);

			hr = _runningDocTable.NotifyDocumentChanged(docCookie, (uint)__VSRDTATTRIB.RDTA_DocDataReloaded);
			InteropUtility.ThrowOnFailure(hr);

			// The final argument 1 sets these flags on the document, so it stays out of the recent
			// list and cannot be saved.
			grfRDTFlags = (uint)_VSRDTFLAGS.RDT_DontAddToMRU | (uint)_VSRDTFLAGS.RDT_CantSave;

			hr = _runningDocTable.ModifyDocumentFlags(docCookie, grfRDTFlags, 1);
			InteropUtility.ThrowOnFailure(hr);

			// Now we actually change it in the "Frame" title bar
			IntPtr pHier = Marshal.GetIUnknownForObject(hierarchy);
			Guid guid = typeof(IVsHierarchy).GUID;
			IntPtr pNewHier;
			// Obtains the IVsHierarchy interface pointer that RenameDocument expects.
			Marshal.QueryInterface(pHier, ref guid, out pNewHier);
			string newName = null;
			// Picks the first caption not already used by an open window, compared
			// case-insensitively. If "DBA.Items" and "DBA.Items2" are both open, the loop tries 1,
			// 2 and 3 and returns "DBA.Items3".
			int num = 1;
			bool flag;
			do
			{
				flag = false;
				newName = (num < 2) ? DataObjectFullName : DataObjectFullName + num.ToString();
				foreach (EnvDTE.Window window in _package.DTE.Windows)
				{
					if (string.Compare(window.Caption, newName, true) == 0)
					{
						flag = true;
						break;
					}
				}
				num++;
			} while (flag);

			// Replaces the temp file path, the document moniker, with the caption name chosen
			// above.
			hr = _runningDocTable.RenameDocument(_fileName, newName, pNewHier, itemid);
			InteropUtility.ThrowOnFailure(hr);

			IVsWindowFrame windowFrame = (IVsWindowFrame)GetVsService(typeof(SVsWindowFrame));
			// Shows the chosen name in the owner part of the frame title.
			windowFrame.SetProperty((int)__VSFPROPID.VSFPROPID_OwnerCaption, newName);

			hr = _runningDocTable.UnlockDocument((uint)_VSRDTFLAGS.RDT_ReadLock, docCookie);
			InteropUtility.ThrowOnFailure(hr);
		}

		#region Windows Form Designer generated code
		/// <summary> 
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			System.Resources.ResourceManager resources = new System.Resources.ResourceManager(typeof(QueryResultsEditorPane));
			this.dataGrid = new System.Windows.Forms.DataGrid();
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).BeginInit();
			this.SuspendLayout();
			// 
			// dataGrid
			// 
			this.dataGrid.AccessibleDescription = resources.GetString("dataGrid.AccessibleDescription");
			this.dataGrid.AccessibleName = resources.GetString("dataGrid.AccessibleName");
			this.dataGrid.Anchor = ((System.Windows.Forms.AnchorStyles)(resources.GetObject("dataGrid.Anchor")));
			this.dataGrid.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("dataGrid.BackgroundImage")));
			this.dataGrid.CaptionFont = ((System.Drawing.Font)(resources.GetObject("dataGrid.CaptionFont")));
			this.dataGrid.CaptionText = resources.GetString("dataGrid.CaptionText");
			this.dataGrid.CaptionVisible = false;
			this.dataGrid.DataMember = "";
			this.dataGrid.Dock = ((System.Windows.Forms.DockStyle)(resources.GetObject("dataGrid.Dock")));
			this.dataGrid.Enabled = ((bool)(resources.GetObject("dataGrid.Enabled")));
			this.dataGrid.Font = ((System.Drawing.Font)(resources.GetObject("dataGrid.Font")));
			this.dataGrid.HeaderForeColor = System.Drawing.SystemColors.ControlText;
			this.dataGrid.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("dataGrid.ImeMode")));
			this.dataGrid.Location = ((System.Drawing.Point)(resources.GetObject("dataGrid.Location")));
			this.dataGrid.Name = "dataGrid";
			this.dataGrid.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("dataGrid.RightToLeft")));
			this.dataGrid.Size = ((System.Drawing.Size)(resources.GetObject("dataGrid.Size")));
			this.dataGrid.TabIndex = ((int)(resources.GetObject("dataGrid.TabIndex")));
			this.dataGrid.Visible = ((bool)(resources.GetObject("dataGrid.Visible")));
			// 
			// QueryResultsEditorPane
			// 
			this.AccessibleDescription = resources.GetString("$this.AccessibleDescription");
			this.AccessibleName = resources.GetString("$this.AccessibleName");
			this.AutoScroll = ((bool)(resources.GetObject("$this.AutoScroll")));
			this.AutoScrollMargin = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMargin")));
			this.AutoScrollMinSize = ((System.Drawing.Size)(resources.GetObject("$this.AutoScrollMinSize")));
			this.BackgroundImage = ((System.Drawing.Image)(resources.GetObject("$this.BackgroundImage")));
			this.Controls.Add(this.dataGrid);
			this.Enabled = ((bool)(resources.GetObject("$this.Enabled")));
			this.Font = ((System.Drawing.Font)(resources.GetObject("$this.Font")));
			this.ImeMode = ((System.Windows.Forms.ImeMode)(resources.GetObject("$this.ImeMode")));
			this.Location = ((System.Drawing.Point)(resources.GetObject("$this.Location")));
			this.Name = "QueryResultsEditorPane";
			this.RightToLeft = ((System.Windows.Forms.RightToLeft)(resources.GetObject("$this.RightToLeft")));
			this.Size = ((System.Drawing.Size)(resources.GetObject("$this.Size")));
			((System.ComponentModel.ISupportInitialize)(this.dataGrid)).EndInit();
			this.ResumeLayout(false);
		}
		#endregion

		public int QueryStatus(ref Guid guidCmdGroup, uint cCmds, 
			OLECMD[] prgCmds, IntPtr pCmdText)
		{
			// No command is ever supported; a null command array is rejected first.
			if (prgCmds == null)
				return VSConstants.E_INVALIDARG;

			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}

		public int Exec(ref Guid guidCmdGroup, uint nCmdID, 
			uint nCmdexecopt, IntPtr pvaIn, IntPtr pvaOut)
		{
			return (int)Microsoft.VisualStudio.OLE.Interop.Constants.OLECMDERR_E_NOTSUPPORTED;
		}

		public int SetSite(Microsoft.VisualStudio.OLE.Interop.IServiceProvider psp)
		{
			// Keeps the provider that GetVsService queries.
			_vsServiceProvider = psp;
			return VSConstants.S_OK;
		}

		int IVsWindowPane.TranslateAccelerator(MSG[] lpmsg)
		{
			return VSConstants.S_FALSE;
		}
		int IVsWindowPane.SaveViewState(IStream pStream)
		{
			return VSConstants.S_OK;
		}

		int IVsWindowPane.LoadViewState(IStream pStream)
		{
			return VSConstants.S_OK;
		}

		int IVsWindowPane.GetDefaultSize(SIZE[] size)
		{
			// An empty array is left untouched; otherwise the first entry receives the control's
			// current size.
			if (size.Length >= 1)
			{
				size[0].cx = Size.Width;
				size[0].cy = Size.Height;
			}
			return VSConstants.S_OK;
		}

		int IVsWindowPane.CreatePaneWindow(IntPtr hwndParent, int x, int y,
			int cx, int cy, out IntPtr hwnd)
		{
			// If the hwndParent is null, VS asks the control to create its
			// own peer window, completely containing the editor.
			// If the hwndParent is non-null, it is up to us to set it using
			// the appropriate parenting scheme as "host my window in a
			// child of your own window".
			iAnywhere.VSIntegration.SQLAnywhere.PInvokeMethods.SetParent(new
				System.Runtime.InteropServices.HandleRef(this, this.Handle),
				new System.Runtime.InteropServices.HandleRef(this, hwndParent));

			hwnd = this.Handle;
			// The size is taken as the difference of the coordinates, so x=10 and cx=500 give a
			// width of 490.
			this.Size = new System.Drawing.Size(cx - x, cy - y);
			return VSConstants.S_OK;
		}

		// Overriding UserControl.Show() to make the control visible
		// does not seem to work. Instead, implement ClosePane and Dispose.
		public int ClosePane()
		{
			// Disposing also unadvises file changes through Dispose.
			Dispose(true);
			return VSConstants.S_OK;
		}

		int IPersist.GetClassID(out Guid pClassID)
		{
			// The editor factory GUID; IPersistFileFormat.GetClassID and GetGuidEditorType both
			// forward here.
			pClassID = GuidList.guidEditorFactory;
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.SaveCompleted(string pszFilename)
		{
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.GetCurFile(out string ppszFilename,
			out uint pnFormatIndex)
		{
			pnFormatIndex = 0;
			ppszFilename = _fileName;
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.InitNew(uint nFormatIndex)
		{
			// Only format 0 is accepted; new documents start clean.
			if (nFormatIndex != c_format)
				return VSConstants.E_INVALIDARG;

			_isDirty = false;
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.GetClassID(out Guid pClassID)
		{
			return (this as IPersist).GetClassID(out pClassID);
		}

		int IPersistFileFormat.GetFormatList(out string ppszFormatList)
		{
			// For a localized label L this yields "L (*.saqr)", a newline, "*.saqr", and then two
			// more newlines.
			string list = string.Format(Strings.GetString("QueryResults") + " (*{0}){1}*{0}{1}{1}", Extension, c_endLine);
			ppszFormatList = list;
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.Load(string pszFilename, uint grfMode, int fReadOnly)
		{
			// A null name means reload the current file, which is possible only when a name has
			// already been loaded.
			if (pszFilename == null && (this._fileName == null || this._fileName.Length == 0))
			{
				return VSConstants.E_INVALIDARG;
			}

			// If this is a reload (i.e. if file name is null), do not advise of file change.
			bool isReload = false;
			if (pszFilename == null)
			{
				isReload = true;
			}

			_loading = true;
			try
			{
				// Get a reference to VS shell
				IVsUIShell uiShell = (IVsUIShell)GetVsService(typeof(SVsUIShell));
				if (uiShell != null)
				{
					// The returned HRESULT is not checked; the wait cursor is purely cosmetic.
					int hr = uiShell.SetWaitCursor();
				}
				
				// UnAdvise first, otherwise we will get an FileChanged for ourselves.
				if (!isReload)
				{
					AdviseFileChange(false);
					// The old cookie is released before _fileName changes, so the subscription
					// below is made for the new path.
					_fileName = pszFilename;
				}
				
				// Set the data
				DataSet ds = QueryFile.RetrieveData(_fileName, out _dataObjectName, out _dataObjectOwner);
				dataGrid.DataSource = ds;
				// Binds the grid to the first table, the only one the pane displays.
				dataGrid.DataMember = ds.Tables[0].TableName;
				dataGrid.ReadOnly = true;
				_isDirty = false;

				if (!isReload)
				{
					AdviseFileChange(true);
				}
				// Runs on both first load and reload, so every load renames the document and sets
				// its flags again.
				NotifyDocChanged(isReload);
			}
			catch (Exception exception)
			{
				// Errors are shown to the user instead of being returned; Load reports S_OK even
				// when loading fails.
				iAnywhere.VSIntegration.SQLAnywhere.EnvDTEUtility.DisplayError(_package.DTE, exception);
			}
			finally
			{
				_loading = false;
				// Runs after success or failure, so the file named by _fileName is gone from disk
				// after every Load; File.Delete does not throw when the file is already missing.
				File.Delete(_fileName); // always delete temp file
			}
			return VSConstants.S_OK;
		}

		int IPersistFileFormat.IsDirty(out int pfIsDirty)
		{
			if (_isDirty)
				pfIsDirty = 1;
			else
				pfIsDirty = 0;

			return VSConstants.S_OK;
		}

		int IPersistFileFormat.Save(string pszFilename, int remember, uint nFormatIndex)
		{
			// Writes no data; it only drops and renews the file-change subscription for _fileName.
			AdviseFileChange(false);
			AdviseFileChange(true);
			return VSConstants.S_OK;
		}

		public int IsDocDataDirty(out int pfDirty)
		{
			return (this as IPersistFileFormat).IsDirty(out pfDirty);
		}

		public int SaveDocData(VSSAVEFLAGS dwSave,
			out string pbstrMkDocumentNew, out int pfSaveCanceled)
		{
			// Defaults mean nothing was renamed and nothing was cancelled, and they are returned
			// unchanged on the no-save path.
			pbstrMkDocumentNew = null;
			pfSaveCanceled = 0;
			int hr = 0;

			switch (dwSave)
			{
				case VSSAVEFLAGS.VSSAVE_Save:
				case VSSAVEFLAGS.VSSAVE_SaveCopyAs:
					// Get a reference to the SVsQueryEditQuerySave service
					IVsQueryEditQuerySave2 queryEditQuerySave =
						(IVsQueryEditQuerySave2)GetVsService(typeof(SVsQueryEditQuerySave));

					// Call QueryEdit on the file
					uint result;
					hr = queryEditQuerySave.QuerySaveFile(
						_fileName, /*flags*/0, null, out result);
					if (InteropUtility.Failed(hr)) return hr;

					// Cancel sets every bit of pfSaveCanceled; NoSave_Continue leaves hr at 0;
					// SaveOK saves under the requested mode; ForceSaveAs switches to SaveAs; any
					// other result is E_UNEXPECTED.
					if (result == (uint)tagVSQuerySaveResult.QSR_NoSave_Cancel)
					{
						// do not continue on save of dirty file
						pfSaveCanceled = ~0;
					}
					else if (result == (uint)tagVSQuerySaveResult.QSR_NoSave_Continue)
					{
						// nothing to save
						break;
					}
					else if (result == (uint)tagVSQuerySaveResult.QSR_SaveOK)
					{
						// call save when file is dirty and "QuerySaveFile" succeeded
						IVsUIShell shell = (IVsUIShell)GetVsService(typeof(SVsUIShell));
						hr = shell.SaveDocDataToFile(dwSave, this, _fileName, out pbstrMkDocumentNew, out pfSaveCanceled);
					}
					else if (result == (uint)tagVSQuerySaveResult.QSR_ForceSaveAs)
					{
						// call save when file is dirty and "QuerySaveFile" succeeded
						IVsUIShell shell = (IVsUIShell)GetVsService(typeof(SVsUIShell));
						hr = shell.SaveDocDataToFile(VSSAVEFLAGS.VSSAVE_SaveAs, this, _fileName, out pbstrMkDocumentNew, out pfSaveCanceled);
					}
					else
					{
						return VSConstants.E_UNEXPECTED;
					}
					break;

				case VSSAVEFLAGS.VSSAVE_SaveAs:
				case VSSAVEFLAGS.VSSAVE_SilentSave:
					// Make sure the file name as the right extension.
					if (!_fileName.EndsWith(Extension))
					{
						// For example, "q.tmp" becomes "q.tmp.saqr", while "q.saqr" is left as it
						// is.
						_fileName += Extension;
					}
					
					// Call the shell to do the save for us
					IVsUIShell uiShell = (IVsUIShell)GetVsService(typeof(SVsUIShell));
					// The shell writes the data through this object's IPersistFileFormat.Save.
					hr = uiShell.SaveDocDataToFile(dwSave, this, _fileName, out pbstrMkDocumentNew, out pfSaveCanceled);
					break;

				default:
					return  VSConstants.E_UNEXPECTED;
			}

			return hr;
		}

		public int LoadDocData(string pszMkDocument)
		{
			// Forwards to Load with mode and read-only flag both zero.
			return (this as IPersistFileFormat).Load(pszMkDocument, 0, 0);
		}

		public int SetUntitledDocPath(string pszDocDataPath)
		{
			// The path is ignored; the document simply starts as a new, clean format-0 document.
			return (this as IPersistFileFormat).InitNew(/*format*/0);
		}

		public int GetGuidEditorType(out Guid pClassID)
		{
			return (this as IPersistFileFormat).GetClassID(out pClassID);
		}

		public int Close()
		{
			// Only the grid is released here; the file-change subscription stays until Dispose.
			if (dataGrid != null)
			{
				// release any support for DataBinding here.
				dataGrid.Dispose();
			}
			return VSConstants.S_OK;
		}

		public int IsDocDataReloadable(out int pfReloadable)
		{
			// Always reloadable; ReloadDocData performs the reload as Load(null).
			pfReloadable = 1;
			return VSConstants.S_OK;
		}

		public int RenameDocData(uint grfAttribs,
			IVsHierarchy pHierNew, uint itemidNew, string pszMkDocumentNew)
		{
			return VSConstants.S_OK;
		}

		public int ReloadDocData(uint grfFlags)
		{
			// grfFlags is passed as the open mode, which Load does not read.
			return (this as IPersistFileFormat).Load(null, grfFlags, 0);
		}

		public int OnRegisterDocData(uint docCookie,
			IVsHierarchy pHierNew, uint itemidNew)
		{
			return VSConstants.S_OK;
		}

		public int GetProperty(uint propid, out object pvar)
		{
			pvar = null;

			switch (propid)
			{
				case (uint)Microsoft.VisualStudio.TextManager.Interop.__VSFTPROPID.VSFTPROPID_DocName:
					// Reports the current moniker, which is the temp path until NotifyDocChanged
					// renames the document.
					pvar = _fileName;
					break;

				case (uint)Microsoft.VisualStudio.TextManager.Interop.__VSFTPROPID.VSFTPROPID_WindowFrame:
					pvar =(IVsWindowFrame)GetVsService(typeof(SVsWindowFrame));
					break;

				case (uint)Microsoft.VisualStudio.TextManager.Interop.__VSFTPROPID.VSFTPROPID_IsDiskFile:
					// Reported as not a disk file, in line with Load deleting the file it read.
					pvar = false;
					break;

				default:
					return VSConstants.E_NOTIMPL;
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// The pane supports no find or replace; every IVsFindTarget member below returns
		/// E_NOTIMPL.
		/// </summary>
		public int GetSearchImage(uint grfOptions,
			Microsoft.VisualStudio.TextManager.Interop.IVsTextSpanSet[] ppSpans,
			out Microsoft.VisualStudio.TextManager.Interop.IVsTextImage ppTextImage)
		{
			ppTextImage = null;
			return VSConstants.E_NOTIMPL;
		}

		public int GetFindState(out object state)
		{
			state = null;
			return VSConstants.E_NOTIMPL;
		}

		public int Find(string pszSearch, uint grfOptions, int fResetStartPoint, Microsoft.VisualStudio.TextManager.Interop.IVsFindHelper pHelper, out uint pResult)
		{
			pResult = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int NavigateTo(Microsoft.VisualStudio.TextManager.Interop.TextSpan[] pts)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int GetCurrentSpan(Microsoft.VisualStudio.TextManager.Interop.TextSpan[] pts)
		{
			// Zeroes the first span before returning E_NOTIMPL, so pts must hold at least one
			// element.
			pts[0].iStartIndex = 0;
			pts[0].iEndIndex = 0;
			pts[0].iStartLine  = 0;
			pts[0].iEndLine    = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int MarkSpan(Microsoft.VisualStudio.TextManager.Interop.TextSpan[] pts)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int Replace(string pszSearch, string pszReplace, uint grfOptions, int fResetStartPoint, Microsoft.VisualStudio.TextManager.Interop.IVsFindHelper pHelper, out int pfReplaced)
		{
			pfReplaced = 0;
			return VSConstants.E_NOTIMPL;
		}

		public int SetFindState(object pUnk)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int NotifyFindTarget(uint notification)
		{
			return VSConstants.E_NOTIMPL;
		}

		public int GetCapabilities(bool[] pfImage, uint[] pgrfOptions)
		{
			return VSConstants.E_NOTIMPL;
		}

		int Microsoft.VisualStudio.TextManager.Interop.IVsFindTarget.GetMatchRect(RECT[] prc)
		{
			return VSConstants.E_NOTIMPL;
		}

		int IVsDocDataFileChangeControl.IgnoreFileChanges(int fIgnore)
		{
			// Calls may nest: two "ignore" calls need two "stop ignoring" calls, and the count
			// never drops below zero.
			if (0 != fIgnore)
			{
				_changesToIgnore++;
			}
			else
			{
				if (_changesToIgnore > 0)
					_changesToIgnore--;
			}
			return VSConstants.S_OK;
		}
		
		/// <summary>
		/// The IVsFileChangeEvents.DirectoryChanged method.
		/// </summary>
		/// <param name="pszDirectory">Directory name to notify about.</param>
		/// <returns>Returns S_OK if successful, or an error code otherwise.</returns>
		int IVsFileChangeEvents.DirectoryChanged(string pszDirectory)
		{
			return VSConstants.S_OK;
		}
		
		/// <summary>
		/// The IVsFileChangeEvents.FilesChanged method.
		/// </summary>
		/// <param name="cChanges">Number of changes within the list of file names.</param>
		/// <param name="rgpszFile">Pointer to the file names array, containing file names with changes.</param>
		/// <param name="rggrfChange">Pointer to the types of file changes.</param>
		/// <returns>Returns S_OK if successful, or an error code otherwise.</returns>
		int IVsFileChangeEvents.FilesChanged(uint cChanges, string[] rgpszFile,
			uint[] rggrfChange)
		{
			// An empty batch is rejected; every other path returns S_OK.
			if (0 == cChanges)
				return VSConstants.E_UNEXPECTED;

			if (0 == _changesToIgnore)
			{
				for (int i = 0; i < cChanges; i++)
				{
					// The path comparison ignores case, and only size or time changes to this
					// document's own file are examined.
					if (_fileName.ToLower() == rgpszFile[i].ToLower())
					{
						const uint fileChanges = (uint)_VSFILECHANGEFLAGS.VSFILECHG_Size
							| (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time;

						if ((rggrfChange[i] & fileChanges) != 0)
						{
							// If we're already reloading this file, then we don't have to.
							if (_isFileReloading)
							{
								return VSConstants.S_OK;
							}
						}
					}
				}
			}
			return VSConstants.S_OK;
		}

		/// <summary>
		/// Advise the file change listening.
		/// </summary>
		private void AdviseFileChange(bool subscribe)
		{
			// The service is looked up before the early return, so even a no-op unsubscribe needs
			// a site.
			IVsFileChangeEx fileChangeEx =
				(IVsFileChangeEx)GetVsService(typeof(SVsFileChangeEx));
			int hr = 0;

			if (!subscribe)
			{
				// The object may never have been subscribed. Check it.
				if (_fileChangeNotifyCookie == 0)
					return;

				hr = fileChangeEx.UnadviseFileChange(_fileChangeNotifyCookie);
				// The cookie is cleared before the HRESULT is checked, so a failed unadvise is not
				// attempted again.
				_fileChangeNotifyCookie = 0;
				InteropUtility.ThrowOnFailure(hr);
			}
			else
			{
				const uint fileChanges = (uint)_VSFILECHANGEFLAGS.VSFILECHG_Size           
							| (uint)_VSFILECHANGEFLAGS.VSFILECHG_Time;

				// Subscribes to size and time changes of _fileName; the shell returns the new
				// cookie straight into the field.
				hr = fileChangeEx.AdviseFileChange(_fileName, fileChanges,
					this, out _fileChangeNotifyCookie);
				InteropUtility.ThrowOnFailure(hr);
			}
		}

		/// <summary>
		/// Call QueryEditFiles to see if this file is allowed to move into the editable state
		/// </summary>
		/// <returns>Whether or not this file is editable.</returns>
		private bool CanEditFile()
		{
			// Prevent reentrant calls, since QueryEditFiles may cause file
			// changed notifications.
			if (_gettingCheckoutStatus)
				return false;

			try
			{
				// Set inside the try so the finally always clears it, even when the service lookup
				// throws.
				_gettingCheckoutStatus = true;
				IVsQueryEditQuerySave2 queryEditQuerySave =
					(IVsQueryEditQuerySave2)GetVsService(typeof(SVsQueryEditQuerySave));

				string[] files = new string[]
					{
						_fileName
					};

				uint result;
				uint outFlags;

				// Queries a single file with no per-file flags or verdicts; only the overall
				// result is used.
				int hr = queryEditQuerySave.QueryEditFiles(
					/*flags*/0, files.Length, files,
					/*flagCollection*/null,  /* We don't need this info */
					/*editVerdicts*/null,  /* We don't do per-file verdicts*/
					out result, out outFlags);
				if (InteropUtility.Failed(hr))
					return false;

				// Only QER_EditOK counts as editable; any other verdict or a failed HRESULT yields
				// false.
				if (result == (uint)tagVSQueryEditResult.QER_EditOK)
				{
					return true;
				}
			}
			finally
			{
				_gettingCheckoutStatus = false;
			}

			// The checkout either failed or was canceled.
			return false;
		}

		private void NotifyDataChanged()
		{
			// While Load is running the document stays clean; otherwise it turns dirty only when
			// QueryEditFiles allows editing.
			if (!_isDirty)
			{
				// We are not dirty, but we are about to get dirty. If we are not loading, check out the file.
				if (!_loading)
				{
					if (!CanEditFile())
					{
						// If the file can't be checked out, the data stays unchanged and not dirty.
						return;
					}

					_isDirty = true;
				}
			}
		}
	}

	#region QueryFile utility class
	/// <summary>
	/// Writes and reads the XML description of a query, which holds the data source settings and
	/// the object to fetch.
	/// </summary>
	class QueryFile
	{
		/// <summary>
		/// The layout is Configuration/DataSource/{Name, CodeBase, DataObjectFactory,
		/// ConnectionString} and Configuration/DataObject/{Name, Owner, Type}, and each leaf keeps
		/// its text in a Value attribute.
		/// </summary>
		private const string c_xmlTagConfig = "Configuration";
		private const string c_xmlTagDataSrc = "DataSource";
		private const string c_xmlTagName = "Name";
		private const string c_xmlTagCodeBase = "CodeBase";
		private const string c_xmlTagFactory = "DataObjectFactory";
		private const string c_xmlTagConnStr = "ConnectionString";
		private const string c_xmlTagDataObject = "DataObject";
		private const string c_xmlTagOwner = "Owner";
		private const string c_xmlTagType = "Type";

		/// <summary>
		/// Create a Query Results file
		/// </summary>
		public static string CreateQueryFile(
			string connStr, DataSourceInfo dataSourceInfo,
			string dataObjectName, string dataObjectOwner, string dataObjectType)
		{
			// Create file
			string resultsFileName = iAnywhere.VSIntegration.SQLAnywhere.Utility.BuildTempFileName() + QueryResultsEditorPane.Extension;
			// A null encoding makes XmlTextWriter write UTF-8; an existing file at this path is
			// overwritten.
			System.Xml.XmlTextWriter xmlWriter = new System.Xml.XmlTextWriter(resultsFileName, null);
			xmlWriter.Formatting = System.Xml.Formatting.Indented;
			xmlWriter.Indentation = 1;
			xmlWriter.IndentChar = '\t';

			// Write it
			xmlWriter.WriteStartDocument();
			xmlWriter.WriteStartElement(c_xmlTagConfig);

			// Data Source
			xmlWriter.WriteStartElement(c_xmlTagDataSrc);
			// Name
			xmlWriter.WriteStartElement(c_xmlTagName);
			xmlWriter.WriteAttributeString("Value", dataSourceInfo.Name);
			xmlWriter.WriteEndElement();
			// CodeBase
			xmlWriter.WriteStartElement(c_xmlTagCodeBase);
			xmlWriter.WriteAttributeString("Value", dataSourceInfo.CodeBase);
			xmlWriter.WriteEndElement();
			// DataObjectFactory
			xmlWriter.WriteStartElement(c_xmlTagFactory);
			xmlWriter.WriteAttributeString("Value", dataSourceInfo.DataObjectFactory);
			xmlWriter.WriteEndElement();
			// ConnectionString
			xmlWriter.WriteStartElement(c_xmlTagConnStr);
			xmlWriter.WriteAttributeString("Value", connStr);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			// Data Object
			xmlWriter.WriteStartElement(c_xmlTagDataObject);
			// Name
			xmlWriter.WriteStartElement(c_xmlTagName);
			xmlWriter.WriteAttributeString("Value", dataObjectName);
			xmlWriter.WriteEndElement();
			// Owner
			xmlWriter.WriteStartElement(c_xmlTagOwner);
			xmlWriter.WriteAttributeString("Value", dataObjectOwner);
			xmlWriter.WriteEndElement();
			// Type
			xmlWriter.WriteStartElement(c_xmlTagType);
			xmlWriter.WriteAttributeString("Value", dataObjectType);
			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndElement();

			xmlWriter.WriteEndElement();
			xmlWriter.WriteEndDocument();
			// Close flushes the document; the returned path is what the pane later loads and then
			// deletes.
			xmlWriter.Close();
			return resultsFileName;
		}

		/// <summary>
		/// Parse Query Results file and return in the form of a dataset
		/// </summary>
		public static System.Data.DataSet RetrieveData(string fileName, out string name, out string owner)
		{
			// Parse the file
			System.Xml.XmlDocument xmlDoc = new System.Xml.XmlDocument();
			// With no resolver, external references in the file are not fetched during parsing.
			xmlDoc.XmlResolver = null;
			xmlDoc.Load(fileName);

			// Get connection information
			string dataSourceName = GetXmlNodeValue(xmlDoc, c_xmlTagDataSrc, c_xmlTagName);
			string codeBase       = GetXmlNodeValue(xmlDoc, c_xmlTagDataSrc, c_xmlTagCodeBase);
			string factoryClass   = GetXmlNodeValue(xmlDoc, c_xmlTagDataSrc, c_xmlTagFactory);
			string connStr        = GetXmlNodeValue(xmlDoc, c_xmlTagDataSrc, c_xmlTagConnStr);

			// Get query information
			string dataObjectName  = GetXmlNodeValue(xmlDoc, c_xmlTagDataObject, c_xmlTagName);
			string dataObjectOwner = GetXmlNodeValue(xmlDoc, c_xmlTagDataObject, c_xmlTagOwner);
			string dataObjectType  = GetXmlNodeValue(xmlDoc, c_xmlTagDataObject, c_xmlTagType);
			// The name and owner go back to the pane for the window caption.
			name  = dataObjectName;
			owner = dataObjectOwner;

			// Create the data object factory
			DataObjectFactory factory = Utility.CreateDataObjectFactory(
				new DataSourceInfo(dataSourceName, codeBase, factoryClass));

			// Open the connection
			Connection conn = factory.CreateConnection(connStr);

			// Return the data set
			return conn.RetrieveData(dataObjectName, dataObjectOwner,
				(DataObjectType)Utility.GetEnumValueFromName(
				typeof(DataObjectType), dataObjectType),
				PackageOptions.LimitQueryResults, PackageOptions.MaxRows);
		}

		/// <summary>
		/// Helper function for parsing query results temp file.
		/// </summary>
		private static string GetXmlNodeValue(
			System.Xml.XmlDocument xmlDoc, string xmlTag1, string xmlTag2)
		{
			// For example, the DataSource and Name tags give "/Configuration/DataSource/Name". A
			// missing node or attribute throws NullReferenceException, which reaches the catch
			// block in Load.
			string path = string.Format("/{0}/{1}/{2}", c_xmlTagConfig, xmlTag1, xmlTag2);
			return xmlDoc.SelectSingleNode(path).Attributes["Value"].Value;
		}
	}
	#endregion QueryFile utility class
}
