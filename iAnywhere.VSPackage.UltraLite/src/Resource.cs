/*
 * Writes and removes the HKLM registry keys that make this UltraLite provider known to the IDE,
 * and sets the thread's UI culture from the product's language setting. CreateRegistryKeys builds
 * every key under c_LMVSKey from the GUID and name constants, and DeleteRegistryKeys removes the
 * same four subtrees, so the two must be changed together. The SupportedObjects entries name
 * classes in this class's namespace.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using System;
    using System.Globalization;
    using System.Reflection;
    using System.Threading;
    using Microsoft.Win32;

    /// <summary>
    /// Registers this provider with the IDE (Visual Studio 2005): the data source key under the
    /// explorer package, the UltraLite options page, and the data-tools data source and provider
    /// keys that name this assembly's registered classes. The installer calls the two methods by
    /// reflection.
    /// </summary>
    internal class Resource
    {
        private const string c_LMVSKey = "SOFTWARE\\Microsoft\\VisualStudio\\8.0\\";
        private const string c_guidPkg = "{1F93BF0F-7607-4D92-9B6D-E2FF485D91CA}";
        private const string c_guidOptionsPageUltraLite = "{6C2935C0-1C83-48E6-AD9B-663F954CC7A5}";
        private const string c_guidULDataSource = "{0B5E6D84-4C8B-4A36-9E2D-7C2B1E4C51A0}";
        private const string c_guidULDataProvider = "{A3D7F1C2-58E4-4E61-B0A9-3F6D2C8E7B14}";
        private const string c_guidTechnology = "{77AB9A9D-78B9-4ba7-91AC-873F5338F1D2}";
        private const string c_ultraLite = "UltraLite";
        private const string c_sqlAnywhere = "SQL Anywhere";

        private static readonly string[,] s_supportedObjects = new string[,]
        {
            { "DataConnectionProperties", "ULDataConnectionProperties" },
            { "DataConnectionSupport", "ULDataConnectionSupport" },
            { "DataConnectionUIControl", "ULDataConnectionUIControl" },
            { "DataObjectSupport", "ULDataObjectSupport" },
            { "DataSourceInformation", "ULDataSourceInformation" },
            { "DataViewSupport", "ULDataViewSupport" }
        };

        /// <summary>
        /// Makes the thread's UI culture the product's language, as the "Language" value of
        /// SOFTWARE\Sybase\SQL Anywhere\<major.minor> (current user first) names it: EN, ZH, FR, DE or JA.
        /// </summary>
        public static void CheckCultureChange()
        {
            Version version = Assembly.GetExecutingAssembly().GetName().Version;
            // Only the major and minor parts are used: an assembly version 10.0.1.3415 reads
            // "SOFTWARE\Sybase\SQL Anywhere\10.0".
            string key = "SOFTWARE\\Sybase\\SQL Anywhere\\" + version.Major + "." + version.Minor;
            // The current user's setting is checked first, and the first key holding a string
            // Language value decides the culture.
            foreach (RegistryKey root in new RegistryKey[] { Registry.CurrentUser, Registry.LocalMachine })
            {
                using (RegistryKey product = root.OpenSubKey(key))
                {
                    // A value that is not a string counts as missing, so the search moves on to
                    // the next root.
                    string language = product == null ? null : product.GetValue("Language") as string;
                    if (language == null)
                        continue;
                    // The match ignores case, and EN or any unlisted code falls to the default:
                    // "fr" is index 1 and gives "fr", while "EN" is -1 and gives "en-US".
                    string name = Array.IndexOf(new string[] { "ZH", "FR", "DE", "JA" }, language.ToUpperInvariant()) switch
                    {
                        0 => "zh-CHS", 1 => "fr", 2 => "de", 3 => "ja", _ => "en-US"
                    };
                    if (Thread.CurrentThread.CurrentUICulture.Name != name)
                        Thread.CurrentThread.CurrentUICulture = new CultureInfo(name);
                    // If neither root has a Language value, the thread's culture is left
                    // unchanged.
                    return;
                }
            }
        }

        private static void CreateRegistryKeys()
        {
            // The assembly's full display name, not a file path, is written as both CodeBase and
            // Assembly.
            string assembly = Assembly.GetExecutingAssembly().FullName;
            // CreateSubKey opens a key that already exists, so running the registration again
            // overwrites the values instead of failing.
            RegistryKey regKeyLMVS = Registry.LocalMachine.CreateSubKey(c_LMVSKey);

            RegistryKey regKeyDataSat = regKeyLMVS.CreateSubKey("Packages\\" + c_guidPkg + "\\DataSources\\" + c_ultraLite);
            regKeyDataSat.SetValue("CodeBase", assembly);

            RegistryKey regKeyPage = regKeyLMVS.CreateSubKey("ToolsOptionsPages\\" + c_sqlAnywhere + "\\" + c_ultraLite);
            regKeyPage.SetValue("Package", c_guidPkg);
            regKeyPage.SetValue("Page", c_guidOptionsPageUltraLite);

            RegistryKey regKeyDataSource = regKeyLMVS.CreateSubKey("DataSources\\" + c_guidULDataSource);
            // The key's default value is the data source's display name.
            regKeyDataSource.SetValue(String.Empty, c_ultraLite);
            regKeyDataSource.SetValue("DefaultProvider", c_guidULDataProvider);
            // The empty subkey lists the provider as one that serves this data source.
            regKeyDataSource.CreateSubKey("SupportingProviders\\" + c_guidULDataProvider);

            RegistryKey regKeyProvider = regKeyLMVS.CreateSubKey("DataProviders\\" + c_guidULDataProvider);
            regKeyProvider.SetValue(String.Empty, ".NET Framework Data Provider for UltraLite");
            regKeyProvider.SetValue("Assembly", assembly);
            regKeyProvider.SetValue("InvariantName", Constants.ProviderName);
            regKeyProvider.SetValue("Technology", c_guidTechnology);
            RegistryKey regKeySupportedObjects = regKeyProvider.CreateSubKey("SupportedObjects");
            for (int i = 0; i < s_supportedObjects.GetLength(0); i++)
            {
                regKeySupportedObjects.CreateSubKey(s_supportedObjects[i, 0])
                    .SetValue(String.Empty, typeof(Resource).Namespace + "." + s_supportedObjects[i, 1]);
            }
        }

        /// <summary>
        /// Removes what CreateRegistryKeys writes; a key that is already gone is skipped.
        /// </summary>
        private static void DeleteRegistryKeys()
        {
            // The key is opened writable because DeleteSubKeyTree needs write access.
            RegistryKey regKeyLMVS = Registry.LocalMachine.OpenSubKey(c_LMVSKey, true);
            if (regKeyLMVS == null)
                return;
            foreach (string key in new string[] {
                "Packages\\" + c_guidPkg + "\\DataSources\\" + c_ultraLite,
                "ToolsOptionsPages\\" + c_sqlAnywhere + "\\" + c_ultraLite,
                "DataSources\\" + c_guidULDataSource,
                "DataProviders\\" + c_guidULDataProvider })
            {
                // Passing false makes a missing subtree a no-op instead of an exception; parent
                // keys such as ToolsOptionsPages\SQL Anywhere are left in place.
                regKeyLMVS.DeleteSubKeyTree(key, false);
            }
        }
    }
}
