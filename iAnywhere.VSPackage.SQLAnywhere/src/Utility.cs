/*
 * Static helpers for the package: they match column domain names against type families, escape
 * quotes, and read settings under Visual Studio's registry root. Per-user connection keys live
 * under HKCU and are created on demand, while data-source entries under HKLM are only read. The
 * helpers also locate installed executables by choosing the highest dotted-version registry entry
 * that has the file, load embedded resources as icons or pictures, and build the native
 * property-sheet page for the Tools Options pages. Registry lookups chain upward:
 * OpenConnectionSubKey uses OpenConnectionsSubKey, and both public FindDataSource and
 * GetDataSources use OpenDataSourcesSubKey plus a private reader that needs both CodeBase and
 * DataObjectFactory values. GetPropertyPage is reached from SAPackage's IVsPackage.GetPropertyPage
 * and stores each page it creates on the package.
 */
using System;
using System.Collections;
using System.IO;
using System.Diagnostics;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using EnvDTE;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.TextManager.Interop;
using Microsoft.VisualStudio.OLE.Interop;
using iAnywhere.VSPackage;

namespace iAnywhere.VSPackage.SQLAnywhere
{
	/// <summary>
	/// Every member is static; the class acts as a bag of helpers rather than an object with state.
	/// </summary>
	internal class Utility
	{
        public static bool IsBlob(string domainName)
        {
			// Names are written without spaces because IsDataType strips spaces from the input, so
			// "long binary" or "Long Varchar" still match.
			string[] dataTypes = {   "LongBinary", 
									 "LongVarchar",
									 "LongNVarchar",
									 "Image",
									 "Text",
									 "NText",
									 "Xml"
								 };
			return IsDataType(domainName, dataTypes);
        }

        public static bool IsDecimal(string domainName)
        {
			// Fixed-point type family; matching follows the same space-stripped, case-insensitive
			// rule as IsBlob.
			string[] dataTypes = {   "Decimal", "Money", "Numeric", "SmallMoney"};
			return IsDataType(domainName, dataTypes);
        }

        public static bool IsDataType(string domainName, string[] dataTypes)
        {
            // Removing every space and comparing case-insensitively makes "small money",
            // "SmallMoney" and "SMALLMONEY" all equal; a null domainName throws here before any
            // comparison.
            string name = domainName.Replace(" ", "");
            foreach (string dataType in dataTypes)
			{
                if (String.Compare(name, dataType, true) == 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Round-trips through the string overload, so (uniqueidentifier, 0) becomes "16" and then
        /// 16, while any other domain returns size unchanged.
        /// </summary>
        public static int ReviseDataTypeSize(string domainName, int size)
        {
            return Convert.ToInt32(ReviseDataTypeSize(domainName, size.ToString()));
        }

        /// <summary>
        /// Unlike IsDataType this compares the whole name case-insensitively without stripping
        /// spaces, so only "UniqueIdentifier" in any letter case gets the fixed size.
        /// </summary>
        public static string ReviseDataTypeSize(string domainName, string size)
        {
            // UniqueIdentier is alias for BINARY
            if (String.Compare(domainName, "UniqueIdentifier", true) == 0)
                return "16";

            return size;
        }

        public static string EscapeQuotationMarks(char quotationMark, string str)
        {
			// Doubles every occurrence of the mark, e.g. with a single quote "it's" becomes
			// "it''s"; a null str throws.
			return str.Replace(new string(quotationMark, 1), new string(quotationMark, 2));
        }

        public static Language GetLanguage(Document doc)
        {
            // Starts as Unsupported and tests C# before VB, so a document passing both tests is
            // reported as CS.
            Language lang = Language.Unsupported;
            if (iAnywhere.VSIntegration.SQLAnywhere.EnvDTEUtility.IsCS(doc))
                lang = Language.CS;
            else if (iAnywhere.VSIntegration.SQLAnywhere.EnvDTEUtility.IsVB(doc))
                lang = Language.VB;

			return lang;
        }

        public static object GetEnumValueFromName(Type type, string name)
        {
            // Enum.GetNames and Enum.GetValues return members in the same order, so index i pairs
            // a name with its value; the match ignores case.
            string[] names = Enum.GetNames(type);
            Array values = Enum.GetValues(type);
            for (int i = 0; i < names.Length; i++)
            {
                if (String.Compare(name, names[i], true) == 0)
                    return values.GetValue(i);
            }
            // An unknown name falls back to the first value, e.g. "xyz" for Language gives
            // Language.CS; an enum with no members would throw here.
            return values.GetValue(0);
        }

        public static DataObjectFactory CreateDataObjectFactory(DataSourceInfo dataSourceInfo)
        {
            // CodeBase is passed to Assembly.Load, so it must be an assembly name; a load failure
            // throws, and the `as` cast yields null when the type is absent or is not a
            // DataObjectFactory.
            Assembly assembly = Assembly.Load(dataSourceInfo.CodeBase);
            DataObjectFactory factory = assembly.CreateInstance(dataSourceInfo.DataObjectFactory) as DataObjectFactory;
            return factory;
        }

        public static string GetPackagesRegistryKey(DTE dte)
        {
            // Produces "<RegistryRoot>\Packages", the per-user parent that OpenConnectionsSubKey
            // extends.
            return string.Format(@"{0}\Packages", ((_DTE)dte).RegistryRoot); 
        }

        public static string GetPackageRegistryKey(DTE dte)
        {
            // The "B" format writes the package GUID in braces, the same form
            // OpenConnectionsSubKey uses for its subkey.
            return string.Format(@"{0}\Packages\{1}", 
                ((_DTE)dte).RegistryRoot, GuidList.guidVSPackagePkg.ToString("B")); 
        }

        public static string GetRegistryKeyStringValue(RegistryKey regKey, string name)
        {
            // A missing value and a non-string value (such as a DWORD) both yield an empty string;
            // string values are trimmed.
            object obj = regKey.GetValue(name);
            if (obj != null && obj is string)
            {
                return ((string)obj).Trim();
            }
            return string.Empty;
        }

        public static RegistryKey OpenConnectionsSubKey(DTE dte)
        {
            // CreateSubKey at each level opens the key for writing and creates it if absent, so
            // the HKCU chain Packages, then the package GUID, then Connections exists after this
            // call; the null checks cover a null return at any level.
            string pkgKey = GetPackagesRegistryKey(dte);
            RegistryKey regKeyPkgs = Registry.CurrentUser.CreateSubKey(pkgKey);
            if (regKeyPkgs != null)
            {
                String pkgGuid = GuidList.guidVSPackagePkg.ToString("B");
                RegistryKey regKeyPkg = regKeyPkgs.CreateSubKey(pkgGuid);
                if (regKeyPkg != null)
                {
                    return regKeyPkg.CreateSubKey("Connections");
                }
            }
            return null;
        }

        public static RegistryKey OpenConnectionSubKey(DTE dte, string name)
        {
            // Opens the named connection key writable, creating it when missing, so callers get a
            // writable key unless the Connections key itself could not be obtained.
            RegistryKey connsKey = OpenConnectionsSubKey(dte);
            if (connsKey != null)
            {
                RegistryKey regKeyConn = connsKey.OpenSubKey(name, true);
                if (regKeyConn != null)
                    return regKeyConn;
                else
                    return connsKey.CreateSubKey(name);
            }
            return null;
        }

        public static RegistryKey OpenDataSourcesSubKey(DTE dte)
        {
            // Reads HKLM read-only and creates nothing, so a missing package key or DataSources
            // subkey simply yields null.
            string pkgKey = GetPackageRegistryKey(dte);
            RegistryKey pkgKeyPkgs = Registry.LocalMachine.OpenSubKey(pkgKey, false);
            if (pkgKeyPkgs != null)
            {
                return pkgKeyPkgs.OpenSubKey("DataSources", false);
            }
            return null;
        }

        public static DataSourceInfo FindDataSource(DTE dte, string dataSourceName)
        {
            RegistryKey regKeyDataSources = OpenDataSourcesSubKey(dte);
            if (regKeyDataSources != null)
            {
                // Subkey names are matched case-insensitively, but the stored name is the one
                // passed on, so the returned DataSourceInfo keeps the registry's spelling; no
                // match, or an incomplete entry, gives null.
                string[] dataSourceNames = regKeyDataSources.GetSubKeyNames();
                foreach (string name in dataSourceNames)
                {
                    if (String.Compare(dataSourceName, name, true) == 0)
                        return FindDataSource(regKeyDataSources, name);
                }
            }
            return null;
        }

        public static ArrayList GetDataSources(DTE dte)
        {
            // Never returns null: a missing DataSources key gives an empty list, and entries
            // lacking either value are skipped.
            ArrayList list = new ArrayList();
            RegistryKey regKeyDataSources = OpenDataSourcesSubKey(dte);
            if (regKeyDataSources != null)
            {
                string[] dataSourceNames = regKeyDataSources.GetSubKeyNames();
                foreach (string name in dataSourceNames)
                {
                    DataSourceInfo info = FindDataSource(regKeyDataSources, name);
                    if (info != null)
                        list.Add(info);
                }
            }
            return list;
        }

        private static DataSourceInfo FindDataSource(RegistryKey dataSourcesKey, string dataSourceName)
        {
            RegistryKey regKeyDataSource = dataSourcesKey.OpenSubKey(dataSourceName);
            if (regKeyDataSource != null)
            {
                string cb = GetRegistryKeyStringValue(regKeyDataSource, "CodeBase");
                string df = GetRegistryKeyStringValue(regKeyDataSource, "DataObjectFactory");
                // Both values must be non-empty after trimming; an entry with only one of them is
                // treated as absent.
                if (cb.Length > 0 && df.Length > 0)
                {
                    return new DataSourceInfo(dataSourceName, cb, df);
                }
            }
            return null;
        }

        public static Stream GetResourceStream(object owner, string resName)
        {
            Type t = owner.GetType();
            // The resource name is the owner type's namespace, a dot, and resName, e.g. namespace
            // iAnywhere.VSPackage.SQLAnywhere with "x.ico" gives
            // "iAnywhere.VSPackage.SQLAnywhere.x.ico"; a missing resource returns null.
            Stream s = t.Assembly.GetManifestResourceStream(t.Namespace + "." + resName);
            return s;
        }

        public static void StartProcess(string fileName, string arguments)
        {
            // The process is started and not waited on, so no exit code or output reaches the
            // caller; Process.Start throws if the file cannot be launched.
            System.Diagnostics.Process process = new System.Diagnostics.Process();
            process.StartInfo.FileName = fileName; 
            process.StartInfo.Arguments = arguments;
            process.StartInfo.CreateNoWindow = true;
            process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;
            process.Start();
        }

        public static stdole.IPictureDisp GetPictureFromResource(object owner, string name)
        {
            Stream stream = Utility.GetResourceStream(owner, name);
            Image image = Image.FromStream(stream);
            return AxHost2.GetIPictureDispFromPicture(image);
        }

        public static stdole.IPictureDisp GetPictureFromResource(object owner, string name, bool smallIcon)
        {
            Icon icon = GetIconFromResource(owner, name, smallIcon);
            return AxHost2.GetIPictureDispFromPicture(icon.ToBitmap());
        }

        public static Icon GetIconFromResource(object owner, string name, bool small)
        {
            Stream stream = Utility.GetResourceStream(owner, name);
            if (null != stream)
            {
                // Requests a 16x16 or 32x32 image from the icon stream; a missing resource returns
                // null instead of throwing.
                if (small)
                    return new Icon(stream, 16, 16);
                else
                    return new Icon(stream, 32, 32);
            }
            return null;
        }

        public static string GetISqlPath()
        {
            // Looks for each registry entry's "Location" value followed by \Bin32\dbisql.exe.
            return GetExePath(@"dbisql.exe", "Location", @"\Bin32\");
        }

        public static string GetSybaseCentralPath()
        {
            string exe = "scjview.exe";
            string path = GetExePath(exe, "Location", @"\Bin32\");
            // GetExePath returns the bare exe name when nothing is found, so equality with exe
            // signals failure and triggers a second search using the "Shared Location" value and a
            // different subdirectory.
            if (path == exe)
            {
                path = GetExePath(exe, "Shared Location", @"\Sybase Central 6.0.0\win32\");
            }
            return path;
        }

        public static string GetExePath(String exeName, string regValue, string subDir)
        {
            // Each subkey name is treated as a dotted version; of all entries whose value plus
            // subDir plus exeName is an existing file, the highest version wins.
            RegistryKey regKeySaPackages = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Sybase\SQL Anywhere", false);
            if (regKeySaPackages != null)
            {
                // path and version hold the best candidate found so far; both stay null until the
                // first existing file is seen.
                String path = null;
                String[] version = null;
                string[] pkgs = regKeySaPackages.GetSubKeyNames();
                foreach (string pkg in pkgs)
                {
                    RegistryKey regKeySaPkg = regKeySaPackages.OpenSubKey(pkg);
                    if (regKeySaPkg != null)
                    {
                        Object objVerPath = regKeySaPkg.GetValue(regValue);
                        if (objVerPath != null && objVerPath is string)
                        {
                            // The registry value is concatenated as-is with subDir and exeName, so
                            // only its exact text decides the candidate path.
                            string exePathTemp = (string)objVerPath + subDir + exeName;
                            if (System.IO.File.Exists(exePathTemp))
                            {
                                // The first existing file is taken without comparison; later ones
                                // must beat its version.
                                if(path == null)
                                {
                                    path = exePathTemp;
                                    version = pkg.Split('.');
                                }
                                else // Chose the newer one
                                {
                                    try
                                    {
                                        // Compares part by part: current "11.0" vs new "12.0.1"
                                        // switches at part 0; current "12.0" vs new "12.0.1"
                                        // matches two parts, then the longer new name wins at i =
                                        // 2; current "12.0.1" vs new "12.0" ends the loop with no
                                        // switch, so ties keep the earlier entry.
                                        string[] pkgVer = pkg.Split('.');

                                        for (int i = 0; i < pkgVer.Length; i++)
                                        {
                                            if (version.Length < i + 1)
                                            {
                                                path = exePathTemp;
                                                version = pkgVer;
                                                break;
                                            }

                                            // A non-numeric part throws FormatException, caught
                                            // below; since path changes only after a successful
                                            // comparison, such an entry never replaces the current
                                            // candidate.
                                            int orgVerPart = Convert.ToInt32(version[i]);
                                            int newVerPart = Convert.ToInt32(pkgVer[i]);

                                            if (newVerPart < orgVerPart) // orginal is newer, stop checking
                                                break;
                                            else if (newVerPart == orgVerPart) // version is same, keep check the following part
                                                continue;
                                            else // new one is newer, change to use it
                                            {
                                                path = exePathTemp;
                                                version = pkgVer;
                                                break;
                                            }
                                        }
                                    }
                                    catch(Exception)
                                    {
                                        // some package name is invaild for checking version, just ignore it
                                    }
                                }
                            }
                        }
                    }
                }

                if(path != null)
                    return path;
            }
            // Reached when the registry key is absent or no entry had the file; callers receive
            // the bare file name.
            return exeName;
        }

        private static string GetAssemblyVersion()
        {
            Version version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version;
            return version.Major + "." + version.Minor;
        }

        public static VSPROPSHEETPAGE GetPropertyPage(SAPackage package, ref Guid guidPage)
        {
            // Only the General and UltraLite options page GUIDs are accepted; any other GUID
            // throws NotSupportedException.
            if (guidPage.Equals(GuidList.guidOptionsPageGeneral) || guidPage.Equals(GuidList.guidOptionsPageUltraLite))
            {
                VSPROPSHEETPAGE page = new VSPROPSHEETPAGE();
                UserControl createdPage = null;

                if (guidPage.Equals(GuidList.guidOptionsPageGeneral))
                {
                    // The page is stored on the package, which keeps the created control reachable
                    // through OptionsPageGeneral.
                    createdPage = new OptionsPageGeneral(package);
                    package.OptionsPageGeneral = createdPage;
                }
                else if (guidPage.Equals(GuidList.guidOptionsPageUltraLite))
                {
                    ArrayList dataSources = GetDataSources(package.DTE);
                    foreach (DataSourceInfo info in dataSources)
                    {
                        // Case-sensitive substring test on CodeBase; the first matching data
                        // source wins and the loop stops.
                        if (info.CodeBase.IndexOf(@"UltraLite") != -1)
                        {
                            Assembly assembly = Assembly.Load(info.CodeBase);
                            // CreateInstance returns null when the type is missing, which leads to
                            // NotSupportedException below; a type that is not a UserControl throws
                            // InvalidCastException.
                            createdPage = (UserControl)assembly.CreateInstance("iAnywhere.VSPackage.UltraLite.OptionsPageUltraLite");
                            package.OptionsPageUltraLite = createdPage;
                            break;
                        }
                    }
                }
                
                // dwSize must equal the marshalled size of the structure for the native side to
                // read it.
                page.dwSize = (uint)Marshal.SizeOf(typeof(VSPROPSHEETPAGE));
                if (createdPage != null)
                {
                    // Reading Handle creates the control's native window if it does not exist yet;
                    // this window is what the page supplies.
                    page.hwndDlg = createdPage.Handle;
                }
                else
                    throw new NotSupportedException();
                // No dialog template, procedure or callback is given, so these fields are zeroed
                // and the window handle alone defines the page.
                page.dwFlags = 0;
                page.HINSTANCE = IntPtr.Zero;
                page.dwTemplateSize = 0;
                page.pTemplate = IntPtr.Zero;
                page.pfnDlgProc = IntPtr.Zero;
                page.lParam = IntPtr.Zero;
                page.pfnCallback = IntPtr.Zero;
                page.pcRefParent = IntPtr.Zero;
                page.dwReserved = 0;
                page.wTemplateId = 0;
                return page;
            }
            else
            {
                throw new NotSupportedException();
            }
        }
	}
}
