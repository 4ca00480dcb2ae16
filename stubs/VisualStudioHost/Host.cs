// Part of the IDE stand-in: the IDE's side of siting a package, the service provider that it
// hands to IVsPackage.SetSite. Made on the thread that is to be the IDE's UI thread. It serves the
// automation object, an activity log that keeps its entries, the editor registry, the task
// context, a shell that makes tool windows (a window frame is a form that shows the pane's
// control) and a file-change service that reports nothing; a package that asks for another
// service gets none.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio
{
	public class Host : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IVsActivityLog, IVsRegisterEditors, IVsTaskSchedulerService, IVsTaskSchedulerService2
	{
#pragma warning disable VSSDK005 // this is the IDE, which makes the one context that packages share
		readonly Microsoft.VisualStudio.Threading.JoinableTaskContext tasks = new Microsoft.VisualStudio.Threading.JoinableTaskContext();
#pragma warning restore VSSDK005
		readonly object shell, fileChanges, documents;
		IVsWindowFrame opening;
		public readonly DTE Dte = new DTE80();
		public readonly List<string> Log = new List<string>();
		public readonly Dictionary<Guid, IVsEditorFactory> Editors = new Dictionary<Guid, IVsEditorFactory>();

		public Host()
		{
			Type threadHelper = Type.GetType("Microsoft.VisualStudio.Shell.ThreadHelper, Microsoft.VisualStudio.Shell.15.0", true);
			threadHelper.GetMethod("SetUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
			shell = new Automation(typeof(IVsUIShell), (name, args) =>
			{
				if (name == "SetWaitCursor")
					return 0;
				if (name != "CreateToolWindow")
					return Automation.Unknown(name);
				args[9] = Frame((string)args[7], args[2]);
				return 0;
			}).GetTransparentProxy();
			// Editors ask to hear of changes to their files; none is reported.
			uint watches = 0;
			fileChanges = new Automation(typeof(IVsFileChangeEx), (name, args) =>
			{
				if (name == "AdviseFileChange")
					args[3] = ++watches;
				return name == "AdviseFileChange" || name == "UnadviseFileChange" ? (object)0 : Automation.Unknown(name);
			}).GetTransparentProxy();
			// The running documents: each one found is locked under a cookie, in no project.
			uint cookies = 0;
			documents = new Automation(typeof(IVsRunningDocumentTable), (name, args) =>
			{
				if (name == "FindAndLockDocument")
				{
					args[2] = new Automation(typeof(IVsHierarchy), (member, _) => Automation.Unknown(member)).GetTransparentProxy();
					args[3] = 0u;
					args[4] = IntPtr.Zero;
					args[5] = ++cookies;
				}
				return name == "FindAndLockDocument" || name == "NotifyDocumentChanged" || name == "ModifyDocumentFlags" || name == "RenameDocument" || name == "UnlockDocument"
					? (object)0 : Automation.Unknown(name);
			}).GetTransparentProxy();
			((Ide)Dte).Opener = Open;
		}

		// Opens a file as the IDE does: in the registered editor whose registry entry lists the
		// file's extension, which loads it, in a new window frame.
		Window Open(string path)
		{
			string extension = System.IO.Path.GetExtension(path).TrimStart('.');
			foreach (KeyValuePair<Guid, IVsEditorFactory> editor in Editors)
			{
				using (var key = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(Dte.RegistryRoot + @"\Editors\" + editor.Key.ToString("B") + @"\Extensions"))
				{
					if (key == null || key.GetValue(extension) == null)
						continue;
				}
				editor.Value.SetSite(this);
				Marshal.ThrowExceptionForHR(editor.Value.CreateEditorInstance(2 /* CEF_OPENFILE */, path, null, null, 0, IntPtr.Zero,
					out IntPtr view, out IntPtr data, out string caption, out Guid commandUI, out int flags));
				object pane = Marshal.GetObjectForIUnknown(view);
				(pane as IVsWindowPane)?.SetSite(this);
				opening = Frame(System.IO.Path.GetFileName(path) + caption, pane);
				Marshal.ThrowExceptionForHR(((IVsPersistDocData)Marshal.GetObjectForIUnknown(data)).LoadDocData(path));
				opening.Show();
				opening = null;
				return null;
			}
			throw new ArgumentException("No editor is registered for " + path);
		}

		// A window frame: a form that shows the pane's control, and the properties set on it; its
		// caption is among the IDE's window captions while it is open.
		IVsWindowFrame Frame(string caption, object pane)
		{
			var captions = ((Ide)Dte).Captions;
			var properties = new Dictionary<int, object>();
			System.Windows.Forms.Form form = null;
			return (IVsWindowFrame)new Automation(typeof(IVsWindowFrame), (name, args) =>
			{
				switch (name)
				{
					case "Show":
						if (form == null || form.IsDisposed)
						{
							var control = pane as System.Windows.Forms.Control ?? (System.Windows.Forms.Control)((Microsoft.VisualStudio.Shell.WindowPane)pane).Window;
							control.Dock = System.Windows.Forms.DockStyle.Fill;
							form = new System.Windows.Forms.Form { Text = caption };
							form.FormClosed += (sender, e) => captions.Remove(form.Text);
							form.Controls.Add(control);
						}
						form.Show();
						return 0;
					case "CloseFrame":
						form?.Close();
						return 0;
					case "Advise":
						args[1] = 1u;
						return 0;
					case "SetProperty":
						properties[(int)args[0]] = args[1];
						if ((int)args[0] == (int)__VSFPROPID.VSFPROPID_OwnerCaption || (int)args[0] == (int)__VSFPROPID.VSFPROPID_Caption)
						{
							caption = (string)args[1];
							if (form != null)
								form.Text = caption;
						}
						return 0;
					case "GetProperty":
						properties.TryGetValue((int)args[0], out object value);
						args[1] = value;
						return 0;
					default:
						return Automation.Unknown(name);
				}
			}, typeof(IVsWindowFrame2)).GetTransparentProxy();
		}

		public object GetAsyncTaskContext() => tasks;
		public object GetTaskScheduler(uint context) => System.Threading.Tasks.TaskScheduler.Default;
		IVsTask IVsTaskSchedulerService.CreateTask(uint context, IVsTaskBody body) => throw Unsupported;
		IVsTask IVsTaskSchedulerService.CreateTaskEx(uint context, uint options, IVsTaskBody body, object state) => throw Unsupported;
		IVsTask IVsTaskSchedulerService.ContinueWhenAllCompleted(uint context, uint count, IVsTask[] tasks, IVsTaskBody body) => throw Unsupported;
		IVsTask IVsTaskSchedulerService.ContinueWhenAllCompletedEx(uint context, uint count, IVsTask[] tasks, uint options, IVsTaskBody body, object state) => throw Unsupported;
		IVsTaskCompletionSource IVsTaskSchedulerService.CreateTaskCompletionSource() => throw Unsupported;
		IVsTaskCompletionSource IVsTaskSchedulerService.CreateTaskCompletionSourceEx(uint options, object state) => throw Unsupported;
		static Exception Unsupported => new NotSupportedException("Not part of the IDE stand-in");

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			object service = guidService == typeof(DTE).GUID ? Dte
				: guidService == typeof(SVsActivityLog).GUID || guidService == typeof(SVsRegisterEditors).GUID || guidService == typeof(SVsTaskSchedulerService).GUID ? this
				: guidService == typeof(SVsUIShell).GUID ? shell : guidService == typeof(SVsFileChangeEx).GUID ? fileChanges
				: guidService == typeof(SVsRunningDocumentTable).GUID ? documents : guidService == typeof(SVsWindowFrame).GUID ? opening : null;
			if (service == null)
				return unchecked((int)0x80004002); // E_NOINTERFACE
			ppvObject = Marshal.GetIUnknownForObject(service);
			return 0;
		}

		int Add(string entry)
		{
			Log.Add(entry);
			return 0;
		}

		public int LogEntry(uint type, string source, string text) => Add(source + ": " + text);
		public int LogEntryGuid(uint type, string source, string text, Guid guid) => Add(source + ": " + text + " " + guid);
		public int LogEntryHr(uint type, string source, string text, int hr) => Add(source + ": " + text + " " + hr);
		public int LogEntryGuidHr(uint type, string source, string text, Guid guid, int hr) => Add(source + ": " + text + " " + guid + " " + hr);
		public int LogEntryPath(uint type, string source, string text, string path) => Add(source + ": " + text + " " + path);
		public int LogEntryGuidPath(uint type, string source, string text, Guid guid, string path) => Add(source + ": " + text + " " + guid + " " + path);
		public int LogEntryHrPath(uint type, string source, string text, int hr, string path) => Add(source + ": " + text + " " + hr + " " + path);
		public int LogEntryGuidHrPath(uint type, string source, string text, Guid guid, int hr, string path) => Add(source + ": " + text + " " + guid + " " + hr + " " + path);

		public int RegisterEditor(ref Guid editorType, IVsEditorFactory factory, out uint cookie)
		{
			Editors[editorType] = factory;
			cookie = (uint)Editors.Count;
			return 0;
		}

		public int UnregisterEditor(uint cookie) => 0;
	}
}
