using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.Win32;
using System.IO;

namespace iAnywhere.Data.AsaClient.Setup
{
	/// <summary>
	/// Console entry point that adds or removes the AsaClient data components on the Visual Studio
	/// toolbox's Data tab.
	/// </summary>
	class AsaClientInstaller
	{
		private DTE _dte;
		private ArgumentsParser _parser;

		[STAThread]
		static void Main(string[] args)
		{
			ArgumentsParser parser = new ArgumentsParser();
			parser.Parse(args);
			if (parser.Help) {
				HelpInfo.DisplayCopyright();
				HelpInfo.DisplayHelpInfo();
				return;
			}
			// Help is checked before Error because Parse returns as soon as it sees /? or /help,
			// so a later bad option never sets Error.
			if (parser.Error != null) {
				HelpInfo.DisplayCopyright();
				Console.WriteLine(parser.Error);
				return;
			}
			// Both versions are required here because Parse accepts any command line without /asa
			// or /vs.
			if (parser.ASAVersion == null) {
				HelpInfo.DisplayCopyright();
				Console.WriteLine("The version of ASA was not specified");
				return;
			}
			if (parser.VSVersion == null) {
				HelpInfo.DisplayCopyright();
				Console.WriteLine("The version of Visual Studio was not specified");
				return;
			}
			AsaClientInstaller installer = new AsaClientInstaller(parser);
			installer.Install();
		}

		private AsaClientInstaller(ArgumentsParser parser)
		{
			_parser = parser;
		}

		/// <summary>
		/// The main function for installing or uninstalling iAnywhere.Data.AsaClient toolbox items
		/// </summary>
		private void Install()
		{
			// Any failure, including a missing Visual Studio ProgID, is reported as "Failed" plus
			// the exception message rather than thrown.
			try {
				// get Visual Studio instance
				GetVisualStudioInstance();

				// get a reference to the toolbox item collection
				ToolBoxItems toolBoxItems = GetToolboxItems();

				// Reinstalling first removes existing items, so running install twice leaves one
				// set of items rather than duplicates.
				if (_parser.Install) {
					//remove all the existing ones first to avoid the duplicates
					RemoveToolboxItems(toolBoxItems);

					// add the new ones
					AddToolboxItems(toolBoxItems);
				}
				else {
					RemoveToolboxItems(toolBoxItems);
				}

				// output the final status
				string[] lines = {"Succeeded"};
				OutputToConsole(lines);
				OutputToLogFile(lines);
			}
			catch (Exception e) {
				string[] lines = {"Failed", e.Message};
				OutputToConsole(lines);
				OutputToLogFile(lines);
			}
		}

		/// <summary>
		/// Output the setup utility operation status to console
		/// </summary>
		/// <param name="lines">A list of lines to output</param>
		private void OutputToConsole(string[] lines)
		{
			// Silent mode suppresses the console output but never the log file.
			if (_parser.Silient == false) {
				HelpInfo.DisplayCopyright();
				foreach (string line in lines) {
					Console.WriteLine(line);
				}
			}
		}

		/// <summary>
		/// Output the setup utility operation status to log file
		/// </summary>
		/// <param name="lines">A list of lines to output</param>
		private void OutputToLogFile(string[] lines)
		{
			if (_parser.LogFile != null) {
				// File.CreateText overwrites any earlier log, so the log holds only the last run's
				// status.
				StreamWriter sw = File.CreateText(_parser.LogFile);
				foreach (string line in lines) {
					sw.WriteLine(line);
				}
				sw.Close();
			}
		}



		/// <summary>
		/// Gets the Visual Studio instance
		/// </summary>
		private void GetVisualStudioInstance()
		{
			string visualStudioVersion = "VisualStudio.DTE." + _parser.VSVersion;
			// GetActiveObject throws when no instance with this ProgID is running; that case falls
			// through to starting a new one.
			try {
				_dte = (DTE)Marshal.GetActiveObject(visualStudioVersion);
			} catch(Exception) {
			}
			
			if (_dte == null) {
				// An unknown version throws here; Install catches that exception.
				_dte = (DTE)Microsoft.VisualBasic.Interaction.CreateObject(visualStudioVersion, "");
			}

		}

		/// <summary>
		/// Returns a reference to the toolbox items
		/// </summary>
		/// <returns>toolbox item collection</returns>
		private ToolBoxItems GetToolboxItems()
		{
			//get a reference to the toolbox window
			ToolBox toolbox = (ToolBox)_dte.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object;

			// get a reference to the Data toolbox tab
			ToolBoxTabs toolboxTabs = toolbox.ToolBoxTabs;
			ToolBoxTab dataTab;

			try {
				// Item throws when the tab does not exist, and that exception is the signal to
				// create the Data tab.
				dataTab = toolboxTabs.Item("Data");
			}
			catch (Exception) {
				dataTab = toolboxTabs.Add("Data");
			}

			// select the data tab
			_dte.ExecuteCommand("View.PropertiesWindow", "");

			dataTab.Activate();

			// return a reference to toolbox item collection
			ToolBoxItems toolBoxItems = dataTab.ToolBoxItems;
			return toolBoxItems;
		}

		/// <summary>
		/// Adds the toolbox items
		/// </summary>
		/// <param name="toolBoxItems">A reference to the toolbox item collection</param>
		private void AddToolboxItems(ToolBoxItems toolBoxItems)
		{
			// toolbox item classes
			string[] classes = new string[] {
												"AsaDataAdapter",
												"AsaConnection", 
												"AsaCommand"
											};

			// add these toolbox items' class
			foreach (string classname in classes) {
				// Builds a full assembly-qualified name; the version comes straight from /asa, so
				// it must match the installed assembly's version exactly.
				string clazz = string.Format("iAnywhere.Data.AsaClient.{0}, iAnywhere.Data.AsaClient, Version={1}, Culture=neutral, PublicKeyToken=f222fc4333e0d400", classname, _parser.ASAVersion);
				toolBoxItems.Add(classname, clazz, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);
			}
		}

		/// <summary>
		/// Removes the AsaClient toolbox items if they exist
		/// </summary>
		/// <param name="toolBoxItems">A reference to toolbox items</param>
		private void RemoveToolboxItems(ToolBoxItems toolBoxItems)
		{
			// Walks backwards from Count down to 1, as the collection is 1-based; deleting an item
			// then leaves the lower indexes unchanged.
			for (int i = toolBoxItems.Count; i >= 1; i--) {
				string name = toolBoxItems.Item(i).Name;
				// Names are compared case-insensitively, so differently cased copies are removed
				// as well.
				if (string.Compare(name, "AsaDataAdapter", true) == 0 ||
					string.Compare(name, "AsaCommand", true) == 0 ||
					string.Compare(name, "AsaConnection", true) == 0
				) {
					// Delete acts on the selected item, so the item has to be selected first.
					toolBoxItems.Item(i).Select();
					toolBoxItems.SelectedItem.Delete();
				}
			}
		}
	}
}
