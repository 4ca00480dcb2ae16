/*
 * Registers or removes a Visual Studio package for each supported Visual Studio version from a
 * console tool. Main parses the arguments and either prints help or an error, or hands the parser
 * to an Installer, whose Setup loops over s_supportedVSVers. For each version, _vsVer selects both
 * the DTE ProgID and the HKLM registry root, and _dte holds the automation object attached to or
 * started for that version. _vsFileName keeps the executable path so Visual Studio can be
 * relaunched with /setup after that object quits. Registry writes are guarded by a check of the
 * package's current Assembly registration, and results go to the console and the optional log
 * file.
 */
using System;
using System.IO;
using System.Reflection;
using System.Diagnostics;
using System.Runtime.InteropServices;
using Microsoft.Win32;
using System.Windows.Forms;
using EnvDTE;
using Process = System.Diagnostics.Process;

namespace iAnywhere.VSPackage.AsaClient
{
    internal class Installer
    {
        /// <summary>
        /// Registry and COM identifiers that are written into or removed from the Visual Studio
        /// key; the code uses them only as key names and data.
        /// </summary>
        private const string   c_guidPkg            = "{1F93BF0F-7607-4D92-9B6D-E2FF485D91CA}";
        private const string   c_guidSAExplorer     = "{21BD65E6-36B4-4A04-9CD9-1A0F5BEBFED5}";
        private const string   c_guidQueryResultEditor
                                                    = "{FB6EB6A4-673F-4BA4-BFA6-161B1EA35C93}";
        private const string   c_guidOptionsPageGeneral
                                                    = "{F3F2231D-48C2-4E97-BFA9-32A1FF79FF0C}";
        private const string   c_guidSADataSource        = "{09D1894F-6EB9-40ad-BFE4-22E5FEA51F8C}";
        private const string   c_guidSADataProvider      = "{5E7430FA-4826-44e4-BD56-B73F500BF4FD}";
        private const string   c_guidSAFactoryService    = "{20924FFE-B9CB-4725-8C00-BE0088D7424C}";
        private const string   c_guidTechnology          = "{77AB9A9D-78B9-4ba7-91AC-873F5338F1D2}";
        private const string   c_pkgResource             = "iAnywhere.VSPackage.AsaClient.DDEXResource";

        private const string   c_providerName       = ".NET Framework Data Provider for SQL Anywhere 9";
        private const string   c_sqlAnywhere        = "SQL Anywhere";
        /// <summary>
        /// Filled by OpenLMVSKey with the version and the root suffix: "9.0" and "Exp" give
        /// SOFTWARE\Microsoft\VisualStudio\9.0Exp\, and a null suffix formats as empty, giving
        /// ...\9.0\.
        /// </summary>
        private const string   c_LMVSKey            = "SOFTWARE\\Microsoft\\VisualStudio\\{0}{1}\\";
        /// <summary>
        /// Filled with the Major.Minor string from GetSAVersion to find the install Location.
        /// </summary>
        private const string   c_LMSAKey            = "SOFTWARE\\Sybase\\Adaptive Server Anywhere\\{0}\\";
        private const string   c_templateDirsKey    = "Projects\\{A2FE74E1-B743-11D0-AE1A-00A0C90FFFC3}\\AddItemTemplates\\TemplateDirs";
        private const string   c_assemblyDll        = "iAnywhere.VSPackage.AsaClient.DLL";
        private const string   c_satelliteDll       = "iAnywhere.VSPackage.AsaClientUI.DLL";
        private const string   c_prodName           = "SQL Anywhere Explorer";
        private const string   c_pkgClsFullName     = "iAnywhere.VSPackage.AsaClient.SAPackage";
        private const string   c_factoryClsFullName = "iAnywhere.VSPackage.AsaClient.SADataObjectFactory";
        private const string   c_companyName        = "Sybase";
        /// <summary>
        /// Written as the package ID value, the editor DisplayName ("#106") and part of the Menus
        /// entry (", 1000, 1").
        /// </summary>
        private const int      c_idPLK              = 1;
        private const int      c_idEditorName       = 106;
        private const int      c_idMenu             = 1000;

        private const string   c_saClientDll        = "iAnywhere.Data.AsaClient.DLL";
        private const string   c_msgVSRunning       = "A running instance of Visual Studio .NET was found.\n\nPlease close all copies of Visual Studio .NET, then press OK.";

        /// <summary>
        /// Type names matched against the client assembly's types when adding toolbox items, and
        /// against toolbox item names when removing them.
        /// </summary>
        private readonly string[]   c_toolboxItems  = new string[] 
                                                      {
                                                        "AsaConnection", 
                                                        "AsaCommand", 
                                                        "AsaDataAdapter"
                                                      };
        
        /// <summary>
        /// Processed in this order; s_configToolbox is indexed in step with this array.
        /// </summary>
        private static string[]   s_supportedVSVers  = new string[] { "8.0", "9.0" };
        
        private EnvDTE.DTE              _dte;
        private string                  _vsVer;
        private string                  _vsFileName;
        private ArgumentsParser         _parser;

        /// <summary>
        /// Single-threaded apartment, as used by the DTE COM automation calls and MessageBox.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            ArgumentsParser parser = new ArgumentsParser();

            // The return value is not needed: a failed parse always leaves Error non-null, and
            // Help is tested first because a help request returns before any error is set.
            parser.Parse(args);

            if (parser.Help)
            {
                HelpInfo.DisplayCopyright();
                HelpInfo.DisplayHelpInfo();
            }
            else if (parser.Error != null)
            {
                HelpInfo.DisplayCopyright();
                Console.WriteLine(parser.Error);
            } 
            else
            {
                Installer   installer = new Installer(parser);
    
                installer.Setup();
            }
        }

        private Installer(ArgumentsParser parser)
        {
            _parser = parser;
        }
        
        /// <summary>
        /// For each supported version it waits until no instance of that version is running (if
        /// checking is on), attaches to or starts one, applies the install or uninstall, reports,
        /// quits it and relaunches it with /setup. A failure for one version is reported, and the
        /// loop goes on to the next version.
        /// </summary>
        private void Setup()
        {
            for(int i=0; i < s_supportedVSVers.Length; i++)
            {
                _vsVer = s_supportedVSVers[i];

                // loop until the user closes all copies of VS.NET
                if (_parser.CheckRunningInstance)
                {
                    // GetActiveVisualStudioInstance looks only for the version in _vsVer; the
                    // modal message box blocks each pass, so the check repeats only after the user
                    // presses OK.
                    while (GetActiveVisualStudioInstance() != null)
                    {
                        // we don't want to loop too fast, this can make debugging hard
                        MessageBox.Show(c_msgVSRunning, "Install...", MessageBoxButtons.OK);
                    }
                }

                try
                {
                    try
                    {
                        // Sets _dte, which stays null when this version's ProgID is not
                        // registered; in that case nothing is done for this version.
                        GetVisualStudioInstance();

                        if (_dte != null)
                        {
                            // Saved before Quit, because SetupVisualStudio needs the executable
                            // path after _dte is released.
                            _vsFileName = _dte.FileName;

                            if (_parser.Install)
                            {
                                try
                                {
                                    if (s_configToolbox[i])
                                    {
                                        // Old items are removed before new ones are added, so
                                        // running the install again does not leave duplicate
                                        // entries.
                                        EnvDTE.ToolBoxItems toolBoxItems = GetToolboxItems();

                                        RemoveToolboxItems(toolBoxItems);
                                        AddToolboxItems(toolBoxItems);
                                    }

                                    // Registry work is skipped when the registered Assembly
                                    // already contains "=10.0."; otherwise existing keys are
                                    // deleted first, so values left by an earlier registration do
                                    // not survive the rewrite.
                                    if (AllowInstallRegistryKeys())
                                    {
                                        DeleteRegistryKeys();
                                        CreateRegistryKeys();
                                    }

                                    // Reached only when every step above finished; an exception
                                    // goes to OutputError instead and skips "Succeeded".
                                    OutputText(new string[] { "Succeeded" });
                                }
                                catch (Exception e)
                                {
                                    OutputError(e);
                                }
                            }
                            else
                            {
                                try
                                {
                                    if (s_configToolbox[i])
                                    {
                                        EnvDTE.ToolBoxItems toolBoxItems = GetToolboxItems();

                                        RemoveToolboxItems(toolBoxItems);
                                    }

                                    // Removes keys only when the registered Assembly contains this
                                    // package's current full name, leaving a registration with a
                                    // different Assembly string untouched.
                                    if (AllowUninstallRegistryKeys())
                                    {
                                        DeleteRegistryKeys();
                                    }

                                    OutputText(new string[] { "Succeeded" });
                                }
                                catch (Exception e)
                                {
                                    OutputError(e);
                                }
                            }

                            if (_parser.SetupVisualStudio)
                            {
                                _dte.Quit();
                            }
                            // Clearing _dte leaves the finally block's Quit for the paths where an
                            // exception skipped this point.
                            _dte = null;
                            SetupVisualStudio();
                        }
                    }
                    catch (Exception ex)
                    {
                        // Catches failures outside the install and uninstall blocks, such as
                        // reading FileName, Quit or starting the setup process.
                        OutputError(ex);
                    }
                }
                finally
                {
                    if (_dte != null)
                    {
                        _dte.Quit();
                    }
                }
            }
        }
        
        /// <summary>
        /// Starts the saved devenv executable hidden with /setup, adding /rootsuffix and the parsed
        /// suffix when one was given, for example "/setup /rootsuffix Exp". Process.Start returns
        /// without waiting for the process to finish.
        /// </summary>
        private void SetupVisualStudio()
        {
            if (_parser.SetupVisualStudio)
            {
                Process         process = new Process();

                process.StartInfo.FileName = _vsFileName;
                process.StartInfo.CreateNoWindow = true;
                process.StartInfo.WindowStyle = ProcessWindowStyle.Hidden;

                if (_parser.RootSuffix != null && _parser.RootSuffix.Length > 0)
                {
                    process.StartInfo.Arguments = "/setup /rootsuffix " + _parser.RootSuffix;
                }
                else
                {
                    process.StartInfo.Arguments = "/setup";
                }

                process.Start();
            }
        }

        /// <summary>
        /// Loads the package DLL from the install folder on every call and returns its full display
        /// name, which is both written as the Assembly value and compared against it.
        /// </summary>
        private string GetPackageFullName()
        {
            Assembly    assembly = Assembly.LoadFrom(GetSALocation() + c_assemblyDll);

            return assembly.FullName;
        }

        /// <summary>
        /// Reads the Assembly value under Packages\c_guidPkg and returns true if it contains any of
        /// the given strings as a case-sensitive substring; a missing package key or value gives
        /// false.
        /// </summary>
        private bool PackageVersionIsInstalled(string[] versions)
        {
            bool            bPackageVersionIsInstalled = false;
            RegistryKey     regKeyLMVS  = OpenLMVSKey();
            RegistryKey     regKeyPackages;
            RegistryKey     regKeyPackage;

            regKeyPackages = regKeyLMVS.OpenSubKey("Packages");
            regKeyPackage  = regKeyPackages.OpenSubKey(c_guidPkg);
            if (regKeyPackage != null)
            {
                object      obj = regKeyPackage.GetValue("Assembly");
                if (obj != null)
                {
                    string      assembly = (string)obj;
                    for (int i = 0; i < versions.Length; i++)
                    {
                        if (assembly.IndexOf(versions[i]) != -1)
                        {
                            bPackageVersionIsInstalled = true;
                        }
                    }
                }
            }

            return bPackageVersionIsInstalled;
        }

        private bool AllowUninstallRegistryKeys()
        {
            string[]    versions = new string[] { GetPackageFullName() };

            return PackageVersionIsInstalled(versions);
        }

        /// <summary>
        /// With no registration at all, PackageVersionIsInstalled is false, so the install is
        /// allowed.
        /// </summary>
        private bool AllowInstallRegistryKeys()
        {
            string[]    versions = new string[] { "=10.0." };

            return !PackageVersionIsInstalled(versions);
        }

        /// <summary>
        /// Writes the package registration under the version key: the package entry with its
        /// satellite DLL, default options and data source, plus entries under InstalledProducts,
        /// ToolsOptionsPages, ToolWindows, Menus and Editors. CreateSubKey also opens keys that
        /// already exist, and SetValue overwrites existing values.
        /// </summary>
        private void CreateRegistryKeys()
        {
            int         regValueImageIndex = 32;
            string      satPath            = GetSALocation();
            RegistryKey regKeyLMVS         = OpenLMVSKey();
            RegistryKey regKeyPackages     = regKeyLMVS.OpenSubKey("Packages", true);
            RegistryKey regKeyMain         = regKeyPackages.CreateSubKey(c_guidPkg);

            regKeyMain.SetValue("", c_prodName);
            regKeyMain.SetValue("Assembly", GetPackageFullName());
            regKeyMain.SetValue("Class", c_pkgClsFullName);
            regKeyMain.SetValue("CompanyName", c_companyName);
            regKeyMain.SetValue("ID", c_idPLK);
            regKeyMain.SetValue("InprocServer32", Environment.GetFolderPath(Environment.SpecialFolder.System) + "\\mscoree.dll");
            regKeyMain.SetValue("MinEdition", "Standard");
            regKeyMain.SetValue("ProductName", c_prodName);
            regKeyMain.SetValue("ProductVersion", "10.0");

            RegistryKey regKeySat = regKeyMain.CreateSubKey("SatelliteDll");
            regKeySat.SetValue("DllName", c_satelliteDll);
            regKeySat.SetValue("Path", satPath);

            RegistryKey regKeyOptions = regKeyMain.CreateSubKey("Options");
            regKeyOptions.SetValue("LimitQueryResults", 0);
            regKeyOptions.SetValue("MaxRows", 500);
            regKeyOptions.SetValue("SortByObject", 1);
            regKeyOptions.SetValue("SortByOwner", 0);
            regKeyOptions.SetValue("GenerateUserInterface", 1);
            regKeyOptions.SetValue("GenerateCommands", 1);
            regKeyOptions.SetValue("GenerateTableMappings", 1);

            RegistryKey regKeyDS = regKeyMain.CreateSubKey("DataSources");
            RegistryKey regKeyDataSat = regKeyDS.CreateSubKey(c_sqlAnywhere);
            regKeyDataSat.SetValue("CodeBase", GetPackageFullName());
            regKeyDataSat.SetValue("DataObjectFactory", c_factoryClsFullName);

            RegistryKey regKeyProducts = regKeyLMVS.OpenSubKey("InstalledProducts", true);
            RegistryKey regKeyProduct  = regKeyProducts.CreateSubKey(c_sqlAnywhere);
            regKeyProduct.SetValue("Package", c_guidPkg);
            regKeyProduct.SetValue("UseInterface", 1);
            
            RegistryKey regKeystools = regKeyLMVS.OpenSubKey("ToolsOptionsPages", true);
            RegistryKey regKeyTool   = regKeystools.CreateSubKey(c_sqlAnywhere);
            regKeyTool.SetValue("Package", c_guidPkg);
            RegistryKey regKeyToolGeneral = regKeyTool.CreateSubKey("General");
            regKeyToolGeneral.SetValue("Package", c_guidPkg);
            regKeyToolGeneral.SetValue("Page", c_guidOptionsPageGeneral);

            RegistryKey regKeyTools     = regKeyLMVS.OpenSubKey("ToolWindows", true);
            RegistryKey regKeyTool2     = regKeyTools.CreateSubKey(c_guidSAExplorer);
            regKeyTool2.SetValue("", c_guidPkg);
            regKeyTool2.SetValue("Name", c_prodName);

            RegistryKey regKeyMenus     = regKeyLMVS.OpenSubKey("Menus", true);
            // Built by concatenation: c_idMenu 1000 gives ", 1000, 1".
            regKeyMenus.SetValue(c_guidPkg, ", "  + c_idMenu.ToString() + ", 1");

            RegistryKey regKeyEditors   = regKeyLMVS.OpenSubKey("Editors", true);
            RegistryKey regKeyEditor    = regKeyEditors.CreateSubKey(c_guidQueryResultEditor);
            regKeyEditor.SetValue("", "SQL Anywhere Query Results Editor");
            regKeyEditor.SetValue("DisplayName", "#" + c_idEditorName.ToString());
            regKeyEditor.SetValue("Package", c_guidPkg);
            
            RegistryKey regKeyExts      = regKeyEditor.CreateSubKey("Extensions");
            // Maps the saqr extension under the editor key to regValueImageIndex, 32.
            regKeyExts.SetValue("saqr", regValueImageIndex);
        }

        /// <summary>
        /// Registers the data source, the provider and its factory service under regKeyLMVS,
        /// reusing the data source and SupportingProviders keys when they already exist. Display
        /// strings are resource references built by GetResourceIDString, and the SupportedObjects
        /// subkeys are created with no values.
        /// </summary>
        private void CreateDDEXRegistryKeys(RegistryKey regKeyLMVS)
        {
            RegistryKey regKeyDataSources = regKeyLMVS.OpenSubKey("DataSources", true);
            RegistryKey regKeyDataSource = regKeyDataSources.OpenSubKey(c_guidSADataSource, true);
            if (regKeyDataSource == null)
            {
                regKeyDataSource = regKeyDataSources.CreateSubKey(c_guidSADataSource);
            }
            regKeyDataSource.SetValue(String.Empty, c_sqlAnywhere);
            regKeyDataSource.SetValue("DefaultProvider", c_guidSADataProvider);
            RegistryKey regKeyProviders = regKeyDataSource.OpenSubKey("SupportingProviders", true);
            if (regKeyProviders == null)
            {
                regKeyProviders = regKeyDataSource.CreateSubKey("SupportingProviders");
            }
            RegistryKey regKeyProvider = regKeyProviders.CreateSubKey(c_guidSADataProvider);
            regKeyProvider.SetValue("Description", GetResourceIDString("Provider_Description"));
            regKeyProvider.SetValue("DisplayName", GetResourceIDString("Provider_DisplayName"));

            RegistryKey regKeyDataProviders = regKeyLMVS.OpenSubKey("DataProviders", true);
            RegistryKey regKeySADataProvider = regKeyDataProviders.CreateSubKey(c_guidSADataProvider);

            RegistryKey regKeySupportedObjects = regKeySADataProvider.CreateSubKey("SupportedObjects");
            regKeySADataProvider.SetValue(String.Empty, c_providerName);
            regKeySADataProvider.SetValue("Description", GetResourceIDString("Provider_Description"));
            regKeySADataProvider.SetValue("DisplayName", GetResourceIDString("Provider_DisplayName"));
            regKeySADataProvider.SetValue("FactoryService", c_guidSAFactoryService);
            regKeySADataProvider.SetValue("InvariantName", "iAnywhere.Data.SQLAnywhere");
            regKeySADataProvider.SetValue("ShortDisplayName", GetResourceIDString("Provider_ShortDisplayName"));
            regKeySADataProvider.SetValue("Technology", c_guidTechnology);

            regKeySupportedObjects.CreateSubKey("DataConnectionPromptDialog");
            regKeySupportedObjects.CreateSubKey("DataConnectionProperties");
            regKeySupportedObjects.CreateSubKey("DataConnectionSupport");
            regKeySupportedObjects.CreateSubKey("DataConnectionUIControl");
            regKeySupportedObjects.CreateSubKey("DataObjectSupport");
            regKeySupportedObjects.CreateSubKey("DataSourceSpecializer");
            regKeySupportedObjects.CreateSubKey("DataViewSupport");

            RegistryKey regKeyServices = regKeyLMVS.OpenSubKey("Services", true);
            RegistryKey regKeyFactoryService = regKeyServices.CreateSubKey(c_guidSAFactoryService);
            regKeyFactoryService.SetValue(string.Empty, c_guidPkg);
            regKeyFactoryService.SetValue("Name", "SQL Anywhere Provider Object Factory");
        }

        /// <summary>
        /// Builds "name, resource, assembly": "Provider_Description" gives "Provider_Description, "
        /// followed by c_pkgResource, ", " and the package's full name.
        /// </summary>
        private string GetResourceIDString(string stringName)
        {
            return string.Format("{0}, {1}, {2}",
                stringName,
                c_pkgResource,
                GetPackageFullName());
        }

        /// <summary>
        /// Removes what CreateRegistryKeys wrote, plus any template directory entry for the
        /// package. Each subtree is deleted only after OpenSubKey finds it, since DeleteSubKeyTree
        /// throws for a missing key; the Menus value is removed with throwOnMissingValue false for
        /// the same reason.
        /// </summary>
        private void DeleteRegistryKeys()
        {
            RegistryKey     regKeyLMVS  = OpenLMVSKey();

            RegistryKey     regKeyPackages = regKeyLMVS.OpenSubKey("Packages", true);
            if (regKeyPackages.OpenSubKey(c_guidPkg, false) != null)
            {
                regKeyPackages.DeleteSubKeyTree(c_guidPkg);
            }

            RegistryKey     regKeyProducts = regKeyLMVS.OpenSubKey("InstalledProducts", true);
            if (regKeyProducts.OpenSubKey(c_sqlAnywhere, false) != null)
            {
                regKeyProducts.DeleteSubKeyTree(c_sqlAnywhere);
            }

            RegistryKey     regKeystools = regKeyLMVS.OpenSubKey("ToolsOptionsPages", true);
            if (regKeystools.OpenSubKey(c_sqlAnywhere, false) != null)
            {
                regKeystools.DeleteSubKeyTree(c_sqlAnywhere);
            }

            RegistryKey     regKeyTools = regKeyLMVS.OpenSubKey("ToolWindows", true);
            if (regKeyTools.OpenSubKey(c_guidSAExplorer, false) != null)
            {
                regKeyTools.DeleteSubKeyTree(c_guidSAExplorer);
            }

            RegistryKey     regKeyMenus = regKeyLMVS.OpenSubKey("Menus", true);
            regKeyMenus.DeleteValue(c_guidPkg, false);

            RegistryKey     regKeyEditors = regKeyLMVS.OpenSubKey("Editors", true);
            if (regKeyEditors.OpenSubKey(c_guidQueryResultEditor, false) != null)
            {
                regKeyEditors.DeleteSubKeyTree(c_guidQueryResultEditor);
            }

            // The template directory key may not exist for this version, so it is checked for null
            // before its subkey is looked up.
            RegistryKey     regKeyTemplates = regKeyLMVS.OpenSubKey(c_templateDirsKey, true);
            if (regKeyTemplates != null && regKeyTemplates.OpenSubKey(c_guidPkg, false) != null)
            {
                regKeyTemplates.DeleteSubKeyTree(c_guidPkg);
            }
        }

        /// <summary>
        /// Undoes CreateDDEXRegistryKeys, but keeps settings that other providers still use.
        /// </summary>
        private void DeleteDDEXRegistryKeys(RegistryKey regKeyLMVS)
        {
            RegistryKey regKeyDataSources = regKeyLMVS.OpenSubKey("DataSources", true);
            RegistryKey regKeyDataSource = regKeyDataSources.OpenSubKey(c_guidSADataSource, true);
            if (regKeyDataSource != null)
            {
                // DefaultProvider is removed only while it still names this provider; the
                // comparison ignores case, so a GUID stored in other letter case still matches.
                string defaultProvider = regKeyDataSource.GetValue("DefaultProvider") as string;
                if (defaultProvider != null && String.Compare(defaultProvider, c_guidSADataProvider, true) == 0)
                {
                    regKeyDataSource.DeleteValue("DefaultProvider");
                }
                RegistryKey regKeyProviders = regKeyDataSource.OpenSubKey("SupportingProviders", true);
                if (regKeyProviders != null && regKeyProviders.OpenSubKey(c_guidSADataProvider, false) != null)
                {
                    regKeyProviders.DeleteSubKeyTree(c_guidSADataProvider);
                    regKeyProviders.Flush();
                }

                // The whole data source key is deleted only when no supporting provider is left,
                // either because none existed or because this was the last one.
                if (regKeyProviders == null || regKeyProviders.SubKeyCount < 1)
                {
                    regKeyDataSources.DeleteSubKeyTree(c_guidSADataSource);
                }
            }
            RegistryKey regKeyDataProviders = regKeyLMVS.OpenSubKey("DataProviders", true);
            if (regKeyDataProviders.OpenSubKey(c_guidSADataProvider, false) != null)
            {
                regKeyDataProviders.DeleteSubKeyTree(c_guidSADataProvider);
            }
            RegistryKey regKeyServices = regKeyLMVS.OpenSubKey("Services", true);
            if (regKeyServices.OpenSubKey(c_guidSAFactoryService, false) != null)
            {
                regKeyServices.DeleteSubKeyTree(c_guidSAFactoryService);
            }
        }

        /// <summary>
        /// Opens the version root read-only; callers that write open the child keys with writable
        /// set to true. It returns null when that version or suffix has no key.
        /// </summary>
        private RegistryKey OpenLMVSKey()
        {
            return Registry.LocalMachine.OpenSubKey(String.Format(c_LMVSKey, _vsVer, _parser.RootSuffix), false);
        }

        /// <summary>
        /// Reports a failure as two lines, "Failed" and the exception message.
        /// </summary>
        private void OutputError(Exception ex)
        {
            string[]    lines;

            lines = new string[] { "Failed", ex.Message };

            OutputText(lines);
        }

        /// <summary>
        /// Unless silent, each call prints the banner again, and each call rewrites the log file.
        /// </summary>
        private void OutputText(string[] lines)
        {
            OutputToConsole(lines);
            OutputToLogFile(lines);
        }

        private void OutputToConsole(string[] lines)
        {
            if (! _parser.Silient)
            {
                HelpInfo.DisplayCopyright();

                foreach(string s in lines)
                {
                    Console.WriteLine(s);
                }
            }
        }

        /// <summary>
        /// File.CreateText replaces any existing file, so the log holds only the lines of the most
        /// recent call.
        /// </summary>
        private void OutputToLogFile(string[] lines)
        {
            if (_parser.LogFile != null)
            {
                StreamWriter    sw = File.CreateText(_parser.LogFile);

                foreach(string s in lines)
                {
                    sw.WriteLine(s);
                }

                sw.Close();
            }
        }

        /// <summary>
        /// Picks the tab that holds the items: the first tab, in 1-based COM order, that contains
        /// any of the data components named in saversions (compared ignoring case), or a new "Data"
        /// tab when none is found. The chosen tab is activated before its items are returned.
        /// </summary>
        private EnvDTE.ToolBoxItems GetToolboxItems()
        {
            ToolBox     toolBox = (ToolBox)_dte.Windows.Item("{B1E99781-AB81-11D0-B683-00AA00A3EE26}").Object;
            ToolBoxTab  toolBoxTab = null;

            // find a proper toolbox tab first
            ToolBoxTabs toolBoxTabs = toolBox.ToolBoxTabs;

            string [] saversions = new string [] { "DataSet", "OleDbDataAdapter", "OleDbConnection", "OleDbCommand"
                                                  ,"SqlDataAdapter", "SqlConnection", "SqlCommand"
                                                  ,"OdbcDataAdapter", "OdbcConnection", "OdbcCommand"
                                                  ,"OracleDataAdapter", "OracleConnection", "OracleCommand"
                                                  ,"DataView"};
                
            
            try

            {

                // The toolBoxTab == null conditions end both loops once a match is found; the
                // break only leaves the name loop.
                for (int i = 1; toolBoxTab == null && i <= toolBoxTabs.Count; i++)
                {
                    EnvDTE.ToolBoxTab tbtab = toolBoxTabs.Item(i);
                    for (int j = 1; toolBoxTab == null && j <= tbtab.ToolBoxItems.Count; j++)
                    {
                        EnvDTE.ToolBoxItem tbitem = tbtab.ToolBoxItems.Item(j);
                        foreach (string version in saversions)
                        {
                            if (String.Compare(version, tbitem.Name, true) == 0)
                            {
                                toolBoxTab = tbtab;
                                break;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                // toolbox might not be available but it should have
                // been created on some level.
            }

            // Also reached when the search threw, so the toolbox still gets a tab.
            if (toolBoxTab == null)
            {
                toolBoxTab = toolBoxTabs.Add("Data");
            }

            _dte.ExecuteCommand("View.PropertiesWindow", "");
            toolBoxTab.Activate();

            return toolBoxTab.ToolBoxItems;
        }

        /// <summary>
        /// Loads the client assembly from the install folder and adds each type whose simple name
        /// matches an entry in c_toolboxItems exactly (case-sensitive), registered as a .NET
        /// component by assembly-qualified name.
        /// </summary>
        private void AddToolboxItems(EnvDTE.ToolBoxItems toolBoxItems)
        {
            Assembly    assembly = Assembly.LoadFrom(GetSALocation() + c_saClientDll);
            Type[]      types = assembly.GetTypes();

            foreach(Type type in types)
            {
                foreach(string name in c_toolboxItems)
                {
                    if (type.Name.Equals(name))
                    {
                        toolBoxItems.Add(type.Name, type.AssemblyQualifiedName, vsToolBoxItemFormat.vsToolBoxItemFormatDotNETComponent);

                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Walks from Count down to 1, so deleting item i does not shift the items still to be
        /// visited. Each item is deleted by selecting it and then deleting the selection.
        /// </summary>
        private void RemoveToolboxItems(EnvDTE.ToolBoxItems toolBoxItems)
        {
            for(int i=toolBoxItems.Count; i >= 1; i--)
            {

                foreach(string name in c_toolboxItems)
                {
                    if (String.Compare(name, toolBoxItems.Item(i).Name, true) == 0)
                    {
                        toolBoxItems.Item(i).Select();
                        toolBoxItems.SelectedItem.Delete();
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Reads the Location value from the key for this tool's Major.Minor version and appends
        /// the win32\VS8 subfolder: a Location of &lt;dir&gt; gives &lt;dir&gt;\win32\VS8\. Both
        /// DLLs are loaded from this folder, and it is written as the satellite Path.
        /// </summary>
        private string GetSALocation()
        {
            string      satVer = GetSAVersion();
            RegistryKey regKeySAT = Registry.LocalMachine.OpenSubKey(String.Format(c_LMSAKey, satVer));

            string      saPath = (string)regKeySAT.GetValue("Location") + "\\win32\\";

            saPath += "VS8\\";

            return saPath;
        }

        /// <summary>
        /// Uses Major and Minor of the executing assembly's version, for example 10 and 0 give
        /// "10.0".
        /// </summary>
        private string GetSAVersion()
        {
            Version     version = Assembly.GetExecutingAssembly().GetName().Version;

            return String.Format("{0}.{1}", version.Major, version.Minor);
        }

        /// <summary>
        /// Reports whether any process's main module file is devenv.exe, compared ignoring case.
        /// Reading MainModule throws for processes this one cannot inspect; the empty catch skips
        /// those.
        /// </summary>
        private static bool IsVSRunning()
        {
            Process[]   processes = Process.GetProcesses();

            foreach (Process p in processes)
            {
                try
                {
                    if (p != null && p.MainModule != null)
                    {
                        string   fileName = p.MainModule.FileName;

                        fileName = Path.GetFileName(fileName);

                        if (String.Compare(fileName, "devenv.exe", true) == 0)
                        {
                            return true;
                        }
                    }
                }
                catch(Exception)
                {
                }
            }

            return false;
        }

        /// <summary>
        /// Prefers an instance of the current version that is already running; otherwise it starts
        /// one through the ProgID, with an empty server name for a local start.
        /// </summary>
        private void GetVisualStudioInstance()
        {
            _dte = GetActiveVisualStudioInstance();

            if (_dte == null)
            {
                try
                {
                    _dte = (EnvDTE.DTE)Microsoft.VisualBasic.Interaction.CreateObject(GetVisualStudioProgId(), "");
                }
                catch (Exception)
                {
                    // the ProgID is not registered
                }
            }
        }

        /// <summary>
        /// Returns the running DTE registered under the current version's ProgID, or null when
        /// GetActiveObject throws because none is running or the ProgID is unknown.
        /// </summary>
        private EnvDTE.DTE GetActiveVisualStudioInstance()
        {
            EnvDTE.DTE       dte = null;
            
            try
            {
                dte = (EnvDTE.DTE)Marshal.GetActiveObject(GetVisualStudioProgId());
            }
            catch(Exception)
            {
            }

            return dte;
        }

        private string GetVisualStudioProgId()
        {
            // For example, _vsVer "9.0" gives "VisualStudio.DTE.9.0".
            return "VisualStudio.DTE." + _vsVer;
        }

        /// <summary>
        /// One flag per entry of s_supportedVSVers, read by index in Setup to decide whether the
        /// toolbox items are refreshed; a new bool[] starts with every element false.
        /// </summary>
        private static bool[]       s_configToolbox = new bool[2];
    }
}
