// Stand-in for the IDE's automation object EnvDTE.DTE, which can't be had here. The installers
// create it through Interaction.CreateObject with the ProgId of an IDE version; it keeps the
// toolbox in a small state file (ToolBoxState.cs) so that a later run sees what an earlier one
// did. As a program, this assembly stands in for the IDE's executable (FileName): it prints the
// arguments it was started with. Members that no program calls throw NotSupportedException.
using System;
using System.Runtime.InteropServices;
using EnvDTE;

namespace VisualStudio
{
	[ProgId("VisualStudio.DTE.8.0")]
	public class DTE80 : Ide { }

	[ProgId("VisualStudio.DTE.9.0")]
	public class DTE90 : Ide { }

	public abstract class Ide : DTE
	{
		public const string ToolBoxWindow = "{B1E99781-AB81-11D0-B683-00AA00A3EE26}";
		readonly ToolBoxState toolBox = new ToolBoxState();

		static int Main(string[] args)
		{
			Console.WriteLine("devenv " + string.Join(" ", args));
			return 0;
		}

		string DTE.FileName => typeof(Ide).Assembly.Location;
		Windows DTE.Windows => (Windows)new Automation(typeof(Windows), (name, args) =>
		{
			if (name == "Item" && ToolBoxWindow.Equals(args[0] as string, StringComparison.OrdinalIgnoreCase))
				return new Automation(typeof(Window), (member, _) => member == "get_Object" ? toolBox : Automation.Unknown(member)).GetTransparentProxy();
			throw new ArgumentException("No such window: " + args[0]);
		}).GetTransparentProxy();
		void DTE.Quit() { }
		void DTE.ExecuteCommand(string CommandName, string CommandArgs) { }

		static Exception Unsupported => new NotSupportedException("Not part of the IDE stand-in");
		string DTE.Name => throw Unsupported;
		string DTE.Version => throw Unsupported;
		object DTE.CommandBars => throw Unsupported;
		Events DTE.Events => throw Unsupported;
		AddIns DTE.AddIns => throw Unsupported;
		Window DTE.MainWindow => throw Unsupported;
		Window DTE.ActiveWindow => throw Unsupported;
		vsDisplay DTE.DisplayMode { get => throw Unsupported; set => throw Unsupported; }
		Solution DTE.Solution => throw Unsupported;
		Commands DTE.Commands => throw Unsupported;
		object DTE.GetObject(string Name) => throw Unsupported;
		Properties DTE.get_Properties(string Category, string Page) => throw Unsupported;
		SelectedItems DTE.SelectedItems => throw Unsupported;
		string DTE.CommandLineArguments => throw Unsupported;
		Window DTE.OpenFile(string ViewKind, string FileName) => throw Unsupported;
		bool DTE.get_IsOpenFile(string ViewKind, string FileName) => throw Unsupported;
		DTE DTE.DTE => this;
		int DTE.LocaleID => throw Unsupported;
		WindowConfigurations DTE.WindowConfigurations => throw Unsupported;
		Documents DTE.Documents => throw Unsupported;
		Document DTE.ActiveDocument => throw Unsupported;
		Globals DTE.Globals => throw Unsupported;
		StatusBar DTE.StatusBar => throw Unsupported;
		string DTE.FullName => throw Unsupported;
		bool DTE.UserControl { get => throw Unsupported; set => throw Unsupported; }
		ObjectExtenders DTE.ObjectExtenders => throw Unsupported;
		Find DTE.Find => throw Unsupported;
		vsIDEMode DTE.Mode => throw Unsupported;
		wizardResult DTE.LaunchWizard(string VSZFile, ref object[] ContextParams) => throw Unsupported;
		ItemOperations DTE.ItemOperations => throw Unsupported;
		UndoContext DTE.UndoContext => throw Unsupported;
		Macros DTE.Macros => throw Unsupported;
		object DTE.ActiveSolutionProjects => throw Unsupported;
		DTE DTE.MacrosIDE => throw Unsupported;
		string DTE.RegistryRoot => throw Unsupported;
		DTE DTE.Application => this;
		ContextAttributes DTE.ContextAttributes => throw Unsupported;
		SourceControl DTE.SourceControl => throw Unsupported;
		bool DTE.SuppressUI { get => throw Unsupported; set => throw Unsupported; }
		Debugger DTE.Debugger => throw Unsupported;
		string DTE.SatelliteDllPath(string Path, string Name) => throw Unsupported;
		string DTE.Edition => throw Unsupported;
	}
}
