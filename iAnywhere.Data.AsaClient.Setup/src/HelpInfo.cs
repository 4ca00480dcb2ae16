using System;
using System.Reflection;

namespace iAnywhere.Data.AsaClient.Setup
{
	internal sealed class HelpInfo
	{
		private static string s_optionKey = "'/' or '-'";

		private static string s_usage = Assembly.GetExecutingAssembly().GetName().Name + " [options] ";

		private static string s_example = Assembly.GetExecutingAssembly().GetName().Name + " /i /asa 10.0.0.1234 /vs 7.1 /log AsaClient.log";

		private static string[] s_copyright = {
												  "iAnywhere Solutions (R) AsaClient Setup Utility Version " + Assembly.GetExecutingAssembly().GetName().Version.ToString(),
												  "Copyright (C) iAnywhere Solutions 2004. All rights reserved"
											  };

		/// <summary>
		/// Printed in array order, and the longest option text sets the width of the first column.
		/// </summary>
		private static CmdLineOpt[] s_opts = {
												 new CmdLineOpt("/asa <version>", "ASA version (Short form: /a)"),
												 new CmdLineOpt("/help", "Display this usage message (Short form: /?)"),
												 new CmdLineOpt("/install", "Install (Short form: /i)"),
												 new CmdLineOpt("/log <file>", "Log file name (Short form: /l)"),
												 new CmdLineOpt("/silent", "Supress display of all output (Short form: /s)"),
												 new CmdLineOpt("/uninstall", "Uninstall (Short form: /u)"),
												 new CmdLineOpt("/vs <version>", "Visual Studio version (Short form: /v)")
											 };

		public static void DisplayCopyright()
		{
			Console.WriteLine("");
			foreach (string line in s_copyright) 
			{
				Console.WriteLine(line);
			}
			Console.WriteLine("");
		}

		public static void DisplayHelpInfo()
		{
			// find the longest command line option length
			int maxLength = 0;
			foreach (CmdLineOpt opt in s_opts) 
			{
				if (opt.Option.Length > maxLength) 
				{	
					maxLength = opt.Option.Length;
				}
			}

			// output the command line options
			Console.WriteLine("Options:");
			Console.WriteLine("");
			foreach (CmdLineOpt opt in s_opts) 
			{
				// Each option is padded to the widest one plus two spaces. The widest is "/asa
				// <version>" at 14 characters, so "/help" (5 characters) gets 14 - 5 + 2 = 11
				// spaces before its description.
				Console.WriteLine("  " + opt.Option + new String(' ', (maxLength - opt.Option.Length) + 2) + opt.Desc);
			}
			Console.WriteLine("");

			// output the command line option key
			Console.WriteLine("Option key: " + s_optionKey);
			Console.WriteLine("");

			// output usage example
			Console.WriteLine("Example: " + s_example);
		}
	}
}
