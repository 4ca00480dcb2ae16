// Stand-in for the IDE's automation object EnvDTE.DTE, which can't be had here. The installers
// create it through Interaction.CreateObject with the ProgId of an IDE version; it keeps that
// version's toolbox in a small state file (ToolBoxState.cs) so that a later run sees what an
// earlier one did. As a program, this assembly stands in for the IDE's executable (FileName): it prints the
// arguments it was started with. It serves both automation interfaces (DTE, _DTE) and names the
// registry root under which packages keep their options, its main window (no handle) and the
// opening of files. Members that no program calls throw
// NotSupportedException.
using System;
using System.Runtime.InteropServices;
using EnvDTE;

namespace VisualStudio
{
	[ProgId("VisualStudio.DTE.8.0")]
	public class DTE80 : Ide { public DTE80() : base("8.0") { } }

	[ProgId("VisualStudio.DTE.9.0")]
	public class DTE90 : Ide { public DTE90() : base("9.0") { } }

	// Each version has its own registry root and toolbox.
	public abstract class Ide : DTE, _DTE
	{
		public const string ToolBoxWindow = "{B1E99781-AB81-11D0-B683-00AA00A3EE26}";
		readonly string version;
		readonly ToolBoxState toolBox;

		protected Ide(string version)
		{
			this.version = version;
			toolBox = new ToolBoxState(version);
		}

		static int Main(string[] args)
		{
			Console.WriteLine("devenv " + string.Join(" ", args));
			return 0;
		}

		public string FileName => typeof(Ide).Assembly.Location;
		// The captions of the open tool and document windows (see Host).
		public readonly System.Collections.Generic.List<string> Captions = new System.Collections.Generic.List<string>();
		public EnvDTE.Windows Windows => (EnvDTE.Windows)new Automation(typeof(EnvDTE.Windows), (name, args) =>
		{
			if (name == "GetEnumerator")
				return Captions.ConvertAll(caption => (Window)new Automation(typeof(Window), (member, _) =>
					member == "get_Caption" ? caption : Automation.Unknown(member)).GetTransparentProxy()).GetEnumerator();
			if (name == "Item" && ToolBoxWindow.Equals(args[0] as string, StringComparison.OrdinalIgnoreCase))
				return new Automation(typeof(Window), (member, _) => member == "get_Object" ? toolBox : Automation.Unknown(member)).GetTransparentProxy();
			throw new ArgumentException("No such window: " + args[0]);
		}).GetTransparentProxy();
		public void Quit() { }
		public void ExecuteCommand(string CommandName, string CommandArgs) { }

		static Exception Unsupported => new NotSupportedException("Not part of the IDE stand-in");
		public string Name => throw Unsupported;
		public string Version => throw Unsupported;
		public object CommandBars => throw Unsupported;
		public Events Events => throw Unsupported;
		public AddIns AddIns => throw Unsupported;
		// The IDE's main window has no handle here, so dialogs owned by it have no owner.
		public Window MainWindow => (Window)new Automation(typeof(Window), (member, _) =>
			member == "get_HWnd" ? IntPtr.Zero : member == "get_Caption" ? (object)"IDE" : Automation.Unknown(member)).GetTransparentProxy();
		public Window ActiveWindow => throw Unsupported;
		public vsDisplay DisplayMode { get => throw Unsupported; set => throw Unsupported; }
		public Solution Solution => throw Unsupported;
		public Commands Commands => throw Unsupported;
		public object GetObject(string Name) => throw Unsupported;
		public Properties get_Properties(string Category, string Page) => throw Unsupported;
		public SelectedItems SelectedItems => throw Unsupported;
		public string CommandLineArguments => throw Unsupported;
		public Window OpenFile(string ViewKind, string FileName) => throw Unsupported;
		public bool get_IsOpenFile(string ViewKind, string FileName) => throw Unsupported;
		public DTE DTE => this;
		public int LocaleID => throw Unsupported;
		public WindowConfigurations WindowConfigurations => throw Unsupported;
		public Documents Documents => throw Unsupported;
		public Document ActiveDocument => throw Unsupported;
		public Globals Globals => throw Unsupported;
		// The status bar's text goes to standard error.
		public StatusBar StatusBar => (StatusBar)new Automation(typeof(StatusBar), (member, args) =>
		{
			if (member != "set_Text")
				return Automation.Unknown(member);
			Console.Error.WriteLine(args[0]);
			return null;
		}).GetTransparentProxy();
		public string FullName => throw Unsupported;
		public bool UserControl { get => throw Unsupported; set => throw Unsupported; }
		public ObjectExtenders ObjectExtenders => throw Unsupported;
		public Find Find => throw Unsupported;
		public vsIDEMode Mode => throw Unsupported;
		public wizardResult LaunchWizard(string VSZFile, ref object[] ContextParams) => throw Unsupported;
		// Opens a file in the editor that the host finds for it (see Host).
		public Func<string, Window> Opener;
		public ItemOperations ItemOperations => (ItemOperations)new Automation(typeof(ItemOperations), (member, args) =>
			member == "OpenFile" && Opener != null ? Opener((string)args[0]) : Automation.Unknown(member)).GetTransparentProxy();
		public UndoContext UndoContext => throw Unsupported;
		public Macros Macros => throw Unsupported;
		public object ActiveSolutionProjects => throw Unsupported;
		public DTE MacrosIDE => throw Unsupported;
		public string RegistryRoot => @"Software\Microsoft\VisualStudio\" + version;
		public DTE Application => this;
		public ContextAttributes ContextAttributes => throw Unsupported;
		public SourceControl SourceControl => throw Unsupported;
		public bool SuppressUI { get => throw Unsupported; set => throw Unsupported; }
		public Debugger Debugger => throw Unsupported;
		public string SatelliteDllPath(string Path, string Name) => throw Unsupported;
		public string Edition => throw Unsupported;
	}
}
