/*
 * Static helpers that classify database domain names, find data source and connection entries in
 * the registry, load resources as streams, icons and OLE pictures, locate the dbisql and scjview
 * executables, and build the options property page. The registry helpers share one path:
 * GetPackageRegistryKey builds the package key under HKLM, the Open*SubKey methods open keys below
 * it, and both public data source lookups go through the private FindDataSource overload. That
 * overload returns an entry only when both its CodeBase and DataObjectFactory values are nonempty.
 */
using System;
using System.Data;
using EnvDTE;
using System.Windows.Forms;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Drawing;
using Microsoft.Win32;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using iAnywhere.VSIntegration.AsaClient;

namespace iAnywhere.VSPackage.AsaClient
{
    internal class Utility
    {
		public Utility()
		{
		}

		public static bool IsBlob(string domainName)
		{
			// Matched through IsDataType, so a spaced name such as "Long Binary" still counts as a
			// blob.
			string[] blobs = { "LongBinary", "LongVarchar", "LongNVarchar",
                                 "Image", "Text", "NText", "Xml" };
			return IsDataType(domainName, blobs);
		}

		public static bool IsDecimal(string domainName)
		{
			string[] decimalTypes = { "Decimal", "Money", "Numeric", "SmallMoney" };
			return IsDataType(domainName, decimalTypes);
		}

		public static bool IsDataType(string domainName, string[] dataTypes)
		{
			// Spaces are stripped only from the input, not from the list, and the comparison
			// ignores case: "long varchar" becomes "longvarchar" and matches "LongVarchar".
			string name = domainName.Replace(" ", "");
			foreach (string type in dataTypes)
			{
				if (String.Compare(name, type, true/*ignoreCase*/) == 0)
					return true;
			}
			return false;
		}

		public static int ReviseDataTypeSize (string domainName, int size)
		{
			// The int overload round-trips through the string overload. Only UniqueIdentifier
			// changes the size: ("uniqueidentifier", 0) returns 16, and any other type returns its
			// size unchanged.
			return Convert.ToInt32(ReviseDataTypeSize(domainName, size.ToString()));
		}

		public static string ReviseDataTypeSize(string domainName, string size)
		{
			// Unlike IsDataType, this comparison does not strip spaces, so "Unique Identifier"
			// keeps its size.
			if (String.Compare(domainName, "UniqueIdentifier", true) == 0)
				return "16";
			return size;
		}

		public static string EscapeQuotationMarks(char quotationMark, string str)
		{
			// Doubles every occurrence of the mark: with ' the text O'Brien becomes O''Brien.
			return str.Replace(new String(quotationMark, 1), new String(quotationMark, 2));
		}

		public static Language GetLanguage(Document doc)
		{
			// The result stays Unsupported unless a check matches, and C# is tested before VB.
			Language language = Language.Unsupported;
			if (EnvDTEUtility.IsCS(doc))
				language = Language.CS;
			else if (EnvDTEUtility.IsVB(doc))
				language = Language.VB;
			return language;
		}

		public static object GetEnumValueFromName(Type type, string name)
		{
			// GetNames and GetValues return their entries in the same order, so index i pairs each
			// name with its value.
			string[] names = Enum.GetNames(type);
			Array val = Enum.GetValues(type);
			for (int i = 0; i < names.Length; i++)
			{
				if (String.Compare(name, names[i], true) == 0)
					return val.GetValue(i);
			}
			// An unmatched name returns the first value of the enum rather than failing.
			return val.GetValue(0);
		}

		public static DataObjectFactory CreateDataObjectFactory(DataSourceInfo dataSourceInfo)
		{
			// CodeBase is used as an assembly name for Assembly.Load. The "as" cast yields null
			// when the created object is not a DataObjectFactory.
			Assembly assembly = Assembly.Load(dataSourceInfo.CodeBase);
			DataObjectFactory dataObjectFactory =
				assembly.CreateInstance(dataSourceInfo.DataObjectFactory) as DataObjectFactory;	
			return dataObjectFactory;
		}

		public static string GetPackageRegistryKey(DTE dte)
		{
			// The "B" format wraps the GUID in braces. The resulting path is opened relative to
			// HKLM by the Open*SubKey methods.
			return string.Format(@"{0}\Packages\{1}",
                dte.RegistryRoot, 
				GuidList.guidVSPackagePkg.ToString("B"));
		}

		public static string GetRegistryKeyStringValue(RegistryKey regKey, string name)
		{
			// A missing value or a value that is not a string, such as a DWORD, yields an empty
			// string, so callers test only Length.
			object obj = regKey.GetValue(name);
			if (obj != null && obj is string)
			{
				return ((string)obj).Trim();
			}
			return string.Empty;
		}

		public static RegistryKey OpenConnectionsSubKey(DTE dte)
		{
			string pkgRegKey = Utility.GetPackageRegistryKey(dte);
			// The key is opened writable. If the package key is absent, the method returns null
			// and creates nothing.
			RegistryKey pkgRegKeyHandle = Registry.LocalMachine.OpenSubKey(pkgRegKey, true);
			if (pkgRegKeyHandle != null)
			{
				RegistryKey dataSourceKeyHandle = pkgRegKeyHandle.OpenSubKey("Connections", true);
				if (dataSourceKeyHandle == null)
				{
					// Connections is created on demand, so callers get a non-null key whenever the
					// package key exists.
					dataSourceKeyHandle = pkgRegKeyHandle.CreateSubKey("Connections");
				}
                return dataSourceKeyHandle;
			}
			return null;
		}

        public static RegistryKey OpenConnectionSubKey(DTE dte, string name)
        {
            RegistryKey connectionsKeyHandle = OpenConnectionsSubKey(dte);
  
            if (connectionsKeyHandle != null)
			{
                RegistryKey connectionKeyHandle = connectionsKeyHandle.OpenSubKey(name, true);
                if (connectionKeyHandle != null)
                {
                    return connectionKeyHandle;
                }
                else
                {
                    // A connection key that does not exist yet is created under Connections.
                    return connectionsKeyHandle.CreateSubKey(name);
                }  
			}
			return null;
        }

		public static RegistryKey OpenDataSourcesSubKey(DTE dte)
		{
			string pkgRegKey = Utility.GetPackageRegistryKey(dte);
			RegistryKey pkgRegKeyHandle = Registry.LocalMachine.OpenSubKey(pkgRegKey, true);
			if (pkgRegKeyHandle != null)
			{
				// Unlike Connections, DataSources is never created here, so this returns null when
				// it is absent.
				return pkgRegKeyHandle.OpenSubKey("DataSources", true);
			}
			return null;
		}

		public static DataSourceInfo FindDataSource(DTE dte, string dataSourceName)
		{
            RegistryKey dataSourceKeyHandle = Utility.OpenDataSourcesSubKey(dte);

			if (dataSourceKeyHandle != null)
			{
				string[] dataSourceKeys = dataSourceKeyHandle.GetSubKeyNames();
				foreach (string dataSourceKey in dataSourceKeys)
				{
					// The name match ignores case. The first matching subkey decides the result,
					// even when that entry lacks a required value and comes back null.
					if (String.Compare(dataSourceName, dataSourceKey, true) == 0)
					{
                        return Utility.FindDataSource(dataSourceKeyHandle, dataSourceKey);
					}
				}
			}
			return null;
		}

		public static ArrayList GetDataSources(DTE dte)
		{
			ArrayList dataSourceInfos = new ArrayList();
            RegistryKey dataSourceKeyHandle = Utility.OpenDataSourcesSubKey(dte);

			if (dataSourceKeyHandle != null)
			{
				string[] dataSourceKeys = dataSourceKeyHandle.GetSubKeyNames();
				foreach (string dataSourceKey in dataSourceKeys)
				{
					// Subkeys lacking CodeBase or DataObjectFactory come back null and are
					// skipped.
					DataSourceInfo dataSourceInfo = Utility.FindDataSource(dataSourceKeyHandle, dataSourceKey);
					if (dataSourceInfo != null)
					{
						dataSourceInfos.Add(dataSourceInfo);
					}
				}
			}
			return dataSourceInfos;
		}

		private static DataSourceInfo FindDataSource(RegistryKey dataSourcesKey, string dataSourceName)
		{
			// The data source subkey is opened read-only.
			RegistryKey dataSourceKey = dataSourcesKey.OpenSubKey(dataSourceName);
			if (dataSourceKey != null)
			{
				string codeBase = Utility.GetRegistryKeyStringValue(dataSourceKey, "CodeBase");
				string dataObjectFactory = Utility.GetRegistryKeyStringValue(dataSourceKey, "DataObjectFactory");
				if (codeBase.Length > 0 && dataObjectFactory.Length > 0)
				{
					return new DataSourceInfo(dataSourceName, codeBase, dataObjectFactory);
				}
			}
			return null;
		}

		public static Stream GetResourceStream(object owner, string resName)
		{
			Type type = owner.GetType();
			// The manifest name is the owner's namespace plus the resource name, for example
			// namespace A.B with "x.ico" gives "A.B.x.ico".
			Stream stream = type.Assembly.GetManifestResourceStream(type.Namespace + "." + resName);
            return stream;
		}

		public static void StartProcess(string fileName, string arguments)
		{
			Process prc = new Process();
			prc.StartInfo.FileName = fileName;
			prc.StartInfo.Arguments = arguments;
			// The process runs without a window, and the method returns without waiting for it.
			prc.StartInfo.CreateNoWindow = true;
			prc.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
			prc.Start();
		}

		public static stdole.IPictureDisp GetPictureFromResource(object owner, string name)
		{
			Stream stream = GetResourceStream(owner, name);
			Image image = Image.FromStream(stream);
			// The image is converted into an OLE IPictureDisp through AxHost2.
			return AxHost2.GetIPictureDispFromPicture(image);
		}

		public static stdole.IPictureDisp GetPictureFromResource(object owner, string name, bool smallIcon)
		{
			Icon icon = GetIconFromResource(owner, name, smallIcon);
			// The icon is converted to a bitmap before it becomes an OLE picture.
			return AxHost2.GetIPictureDispFromPicture(icon.ToBitmap());
		}

		public static Icon GetIconFromResource(object owner, string name, bool small)
		{
			Stream stream = GetResourceStream(owner, name);
			if (stream != null)
			{
				// If you don't set the size, Windows selects the first icon in the
				// resource as the default icon size, which is a 16x16 icon.
				// Windows doesn't scale it to -- let's say -- a 32x32 icon. This
				// means that you must explicitly ask to get the right icon size from
				// the resource.
				if (small)
					return new Icon(stream, new Size(16, 16));
				else
					return new Icon(stream, new Size(32, 32));
			}
			return null;
		}

		public static string GetISqlPath()
		{
			string exe = "dbisql.exe";
			// Major and minor version of this assembly, for example "9.0". It must equal the
			// install subkey name exactly, because Equals is case-sensitive.
			string verNum = GetAssemblyVersion();

			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Sybase\Adaptive Server Anywhere", false);
			if (regKey != null)
			{
				string[] versions = regKey.GetSubKeyNames();
				foreach (string version in versions)
				{
					if (verNum.Equals(version))
					{
						RegistryKey verKey = regKey.OpenSubKey(version);
						if (verKey != null)
						{
							object obj = verKey.GetValue("Location");
							if (obj != null && (obj is string))
							{
								// The candidate path is Location plus \win32\dbisql.exe, and it is
								// used only if the file exists.
								string path = (string)obj + @"\win32\" + exe;
								if (File.Exists(path))
								{
									return path;
								}
							}
						}
					}
				}
			}
			// Otherwise the bare file name is returned and is resolved when the process starts.
			return exe;
		}

		public static string GetSybaseCentralPath()
		{
			string exe = "scjview.exe";
			RegistryKey regKey = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Sybase\Sybase Central", false);
			if (regKey != null)
			{
				string bestPath = null;
				string[] bestVersions = null;

				string[] versions = regKey.GetSubKeyNames();
				foreach (string version in versions)
				{
					RegistryKey verKey = regKey.OpenSubKey(version);
					if (verKey != null)
					{
						object obj = verKey.GetValue("Location");
						if (obj != null && (obj is string))
						{
							string path = (string)obj + @"\win32\" + exe;
							if (File.Exists(path))
							{
								// A version named 4.3 with an existing file wins at once, whatever
								// order the subkeys come in.
								if (String.Compare(version, "4.3", true) == 0)
								{
									//we'll go with this one
									return path;
								}
								// Otherwise dot-separated parts are compared as integers from left
								// to right. For best 4.2 and candidate 4.10, the parts 4 and 4
								// tie, then 10 > 2, so the candidate wins.
								if (bestPath == null)
								{
									bestPath = path;
									bestVersions = version.Split('.');
								}
								else
								{
									try
									{
										string[] candidateVersions = version.Split('.');
										for (int i = 0; i < candidateVersions.Length; i++)
										{
											// When the candidate has more parts than the best and
											// the shared parts tie, the candidate wins: 4.2.1
											// beats 4.2. A shorter candidate with equal parts
											// keeps the current best.
											if (bestVersions.Length >= (i + 1))
											{
												// A non-numeric part throws FormatException, and the
												// catch skips that candidate. The best values change
												// only just before a break, so they are never left
												// half-updated.
												int bestVersion = Convert.ToInt32(bestVersions[i]);
												int candidateVersion = Convert.ToInt32(candidateVersions[i]);
												if  (candidateVersion < bestVersion)
												{
													//bestPath is better
													break;
												}								
												if (candidateVersion > bestVersion)
												{
													//candidatePath is better
													bestPath = path;
													bestVersions = candidateVersions;
													break;
												}
											}
											else
											{
												//candidatePath is better
												bestPath = path;
												bestVersions = candidateVersions;
												break;
											}
										}
									}
									catch(Exception)
									{
									}
								}
							}
						}
					}
				}
				if (bestPath != null)
				{
					return bestPath;
				}
			}
			return exe;
		}

		private static string GetAssemblyVersion()
		{
			Version ver = Assembly.GetExecutingAssembly().GetName().Version;
			return ver.Major + "." + ver.Minor;
		}

		public static VSPROPSHEETPAGE GetPropertyPage(SAPackage package, ref Guid guidPage)
		{
			// Only the General options page is supported, and any other GUID throws
			// NotSupportedException.
			if (guidPage.Equals(GuidList.guidOptionsPageGeneral))
			{
				VSPROPSHEETPAGE propPage = new VSPROPSHEETPAGE(); 
				OptionsPageGeneral page = new OptionsPageGeneral(package);
                propPage.dwSize = (uint)Marshal.SizeOf(typeof(VSPROPSHEETPAGE));
				// Reading Handle creates the page's window if it does not exist yet. The page is
				// supplied as that window, and every template and callback field is zeroed.
				propPage.hwndDlg = page.Handle;
				propPage.dwFlags = 0;
				propPage.HINSTANCE = 0;
				propPage.dwTemplateSize = 0;
				propPage.pTemplate = IntPtr.Zero;
				propPage.pfnDlgProc = IntPtr.Zero;
				propPage.lParam = IntPtr.Zero;	
				propPage.pfnCallback = IntPtr.Zero;
				propPage.pcRefParent = IntPtr.Zero;
				propPage.dwReserved = 0;
				propPage.wTemplateId = 0;
				return propPage;
			}
			throw new NotSupportedException();
		}
	}
}
