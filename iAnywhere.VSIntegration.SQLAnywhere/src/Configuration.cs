using System.Collections.Generic;
using Microsoft.Win32;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	public class Configuration
	{
		/// <summary>
		/// The ODBC data sources of the user and of the machine, by name, as the ODBC administrator
		/// lists them under SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources.
		/// </summary>
		public static string[] GetODBCDataSources()
		{
			var names = new List<string>();
			foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
			{
				using (RegistryKey sources = root.OpenSubKey(@"SOFTWARE\ODBC\ODBC.INI\ODBC Data Sources"))
				{
					if (sources == null)
						continue;
					foreach (string name in sources.GetValueNames())
						if (!names.Contains(name)) names.Add(name);
				}
			}
			names.Sort();
			return names.ToArray();
		}
	}
}
