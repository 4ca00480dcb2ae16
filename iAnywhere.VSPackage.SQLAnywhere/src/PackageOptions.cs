/*
 * Reads and writes the package's user options as values in the current user's registry, under the
 * IDE's registry root, then Packages, the package GUID and an Options subkey. The Package setter
 * must run before any option getter or setter, because every key path is built from s_package.DTE.
 * Getters fall back to the compiled-in defaults when the key or the value is missing. Setters
 * create the key chain as needed, and booleans are stored as 0 or 1 integers. SortDataObject and
 * GetCodeGenerationOptions combine the individual flags into the types the integration layer uses.
 */
using System;
using EnvDTE;
using Microsoft.Win32;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    using Debugger = System.Diagnostics.Debugger;
    using RegistryKey = Microsoft.Win32.RegistryKey;
    using iAnywhere.VSIntegration.SQLAnywhere;

    internal class PackageOptions
    {
        private const int    c_defaultMaxRows            = 500;
        private const bool   c_defaultGenerateTMs        = true;
        private const bool   c_defaultGenerateUI         = true;
        private const bool   c_defaultGenerateCmds       = true;
        private const bool   c_defaultLimitResults       = true;
        private const bool   c_defaultSortByObject       = true;
        private const bool   c_defaultSortByOwner        = true;
        private const bool   c_defaultShowSystemObjects  = false;


        /// <summary>
        /// Stays null until Package is assigned, and both GetOption and SetOption dereference it,
        /// so reading or writing an option before that throws a NullReferenceException.
        /// </summary>
        private static SAPackage s_package = null;
        
        private static bool GetBoolOption(string option, object defaultValue)
        {
            // Setters store booleans as integers, so a stored 1 reads back as true and a stored 0
            // as false.
            return Convert.ToBoolean(GetOption(option, defaultValue));
        }

        private static int GetIntOption(string option, object defaultVal)
        {
            return Convert.ToInt32(GetOption(option, defaultVal));
        }

        private static object GetOption(string option, object defaultVal)
        {
            // The "B" format writes the GUID in braces, giving a path such as
            // RegistryRoot\Packages\{guid}\Options.
            string key = string.Format(@"{0}\Packages\{1}\Options", ((_DTE)s_package.DTE).RegistryRoot, GuidList.guidVSPackagePkg.ToString("B"));
            // The key is opened read-only and is null until some setter has created it, and in
            // that case the default is returned.
            RegistryKey packageKey = Registry.CurrentUser.OpenSubKey(key, false);
            if(packageKey != null)
            {
                // GetValue also returns defaultVal when the key exists but this value name has
                // never been written.
                return packageKey.GetValue(option, defaultVal);
            }
            else
            {
                return defaultVal;
            }
        }

        private static void SetOption(string option, object val)
        {
            // Builds the same path that GetOption reads, one level at a time, and CreateSubKey
            // opens each level if it exists or creates it if not.
            string key = string.Format(@"{0}\Packages", ((_DTE)s_package.DTE).RegistryRoot);
            RegistryKey rkKey = Registry.CurrentUser.CreateSubKey(key);
            if (rkKey != null)
            {
                string packageName = GuidList.guidVSPackagePkg.ToString("B");
                RegistryKey packageKey = rkKey.CreateSubKey(packageName);
                if (packageKey != null)
                {
                    RegistryKey optionsKey = packageKey.CreateSubKey(@"Options");
                    optionsKey.SetValue(option, val);
                }
            }
        }

        /// <summary>
        /// Write-only, and it must be set once the package is available, before any option is read
        /// or written.
        /// </summary>
        public static SAPackage Package
        {
            set
            {
                s_package = value;
            }
        }
        
        public static bool ShowSystemObjects
        {
            get
            {
                return GetBoolOption("ShowSystemObjects", c_defaultShowSystemObjects);
            }
            set
            {
                // Converting to int makes SetValue store a DWORD of 0 or 1, which GetBoolOption
                // turns back into a bool.
                SetOption("ShowSystemObjects", Convert.ToInt32(value));
            }
        }
        
        public static bool GenerateTableMappings
        {
            get
            {
                return GetBoolOption("GenerateTableMappings", c_defaultGenerateTMs);
            }
            set
            {
                SetOption("GenerateTableMappings", Convert.ToInt32(value));
            }
        }

        public static bool GenerateAdapterCommands
        {
            get
            {
                return GetBoolOption("GenerateAdapterCommands", c_defaultGenerateCmds);
            }
            set
            {
                SetOption("GenerateAdapterCommands", Convert.ToInt32(value));
            }
        }

        public static bool GenerateUserInterface
        {
            get
            {
                return GetBoolOption("GenerateUserInterface", c_defaultGenerateUI);
            }
            set
            {
                SetOption("GenerateUserInterface", Convert.ToInt32(value));
            }
        }

        public static bool LimitQueryResults
        {
            get
            {
                return GetBoolOption("LimitQueryResults", c_defaultLimitResults);
            }
            set
            {
                SetOption("LimitQueryResults", Convert.ToInt32(value));
            }
        }

        public static int MaxRows
        {
            get
            {
                // Falls back to 500 rows when nothing has been stored.
                return GetIntOption("MaxRows", c_defaultMaxRows);
            }
            set
            {
                // Already an int, so it is stored as-is with no conversion.
                SetOption("MaxRows", value);
            }
        }

        public static bool SortByObject
        {		
            get
            {
                return GetBoolOption("SortByObject", c_defaultSortByObject);
            }
            set
            {
                SetOption("SortByObject", Convert.ToInt32(value));
            }
        }

        public static bool SortByOwner
        {		
            get
            {
                return GetBoolOption("SortByOwner", c_defaultSortByOwner);
            }
            set
            {
                SetOption("SortByOwner", Convert.ToInt32(value));
            }		  
        }

        /// <summary>
        /// Only SortByObject decides the order here: true gives NameOwner and false gives
        /// OwnerName.
        /// </summary>
        public static SortDataObject SortDataObject
        {	
            get
            {
                if(SortByObject)
                {
                    return SortDataObject.NameOwner;
                }
                else
                {
                    return SortDataObject.OwnerName;
                }
            }
        }

        public static CodeGenerationOptions GetCodeGenerationOptions()
        {
            // Each flag is read from the registry at call time, so the result reflects the current
            // settings, and they are passed in the order the constructor takes them.
            return new CodeGenerationOptions(GenerateTableMappings, GenerateAdapterCommands, GenerateUserInterface);
        }
    }
}
