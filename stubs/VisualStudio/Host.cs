// Part of the IDE stand-in: the IDE's side of siting a package, the service provider that it
// hands to IVsPackage.SetSite. Made on the thread that is to be the IDE's UI thread. It serves the
// automation object, an activity log that keeps its entries, and the editor registry; a package
// that asks for another service gets none.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Shell.Interop;

namespace VisualStudio
{
	public class Host : Microsoft.VisualStudio.OLE.Interop.IServiceProvider, IVsActivityLog, IVsRegisterEditors
	{
		public readonly DTE Dte = new DTE80();
		public readonly List<string> Log = new List<string>();
		public readonly Dictionary<Guid, IVsEditorFactory> Editors = new Dictionary<Guid, IVsEditorFactory>();

		public Host()
		{
			Type threadHelper = Type.GetType("Microsoft.VisualStudio.Shell.ThreadHelper, Microsoft.VisualStudio.Shell.15.0", true);
			threadHelper.GetMethod("SetUIThread", BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public).Invoke(null, null);
		}

		public int QueryService(ref Guid guidService, ref Guid riid, out IntPtr ppvObject)
		{
			ppvObject = IntPtr.Zero;
			object service = guidService == typeof(DTE).GUID ? Dte
				: guidService == typeof(SVsActivityLog).GUID || guidService == typeof(SVsRegisterEditors).GUID ? this : null;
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
