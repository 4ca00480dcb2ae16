/*
 * Connection properties for the provider, created from its invariant name and an optional
 * connection string. A connection counts as complete once a database is named through either of
 * two keys. The database key value is marked sensitive so it can be masked. Static key names give
 * the connection UI control one set of names for reading and writing these properties.
 */
namespace iAnywhere.VSPackage.UltraLite
{
    using System;
    using System.Windows.Forms.Design;
    using Microsoft.VisualStudio.Data;
    using Microsoft.Win32;
    using iAnywhere.Data.UltraLite;
    using Microsoft.VisualStudio.Data.AdoDotNet;

    internal class ULDataConnectionProperties : AdoDotNetConnectionProperties
    {
        public ULDataConnectionProperties() 
            : base(Constants.ProviderName)
        {
        }

        public ULDataConnectionProperties(string connectionString) 
            : base(Constants.ProviderName, connectionString) 
        {
        }

        //**********************************************************************
        // This is required by AdoDotNetConnectionProperties
        //**********************************************************************
        public override bool IsComplete
        {
            get
            {
                // The two properties are checked in order, and the first non-blank string ends the
                // search.
                foreach (string propertyName in new string[] { "nt_file" ,
                                                               "dbn" })
                {
                    object val = this[propertyName];

                    // Null, non-string and whitespace-only values do not count; for example "  "
                    // trims to length 0 and is skipped.
                    if ( val is String && (val as string).Trim().Length > 0)
                    {
                       return true;
                    }
                }
                return false;
            }
        }

        //**********************************************************************
        // This is required by AdoDotNetConnectionProperties
        //**********************************************************************
        public override bool IsSensitive(string propertyName)
        {
            // Matches the name the connection string builder maps "dbkey" to; all other names fall
            // back to the base rules.
            if (propertyName.Equals(ULConnectionStringBuilder.GetShortName("dbkey")))
            {
                return true;
            }
            return base.IsSensitive(propertyName);
        }

        
        // Strings related to UI controls and ConnectionProperties
        public static string DatabaseOnDesktopKey
        {
            get
            {
                return "DatabaseOnDesktop";
            }
        }

        public static string DatabaseKeyKey
        {
            get
            {
                return "DatabaseKey";
            }
        }

        public static string UserIDKey
        {
            get
            {
                return "UserID";
            }
        }

        public static string PasswordKey
        {
            get
            {
                return "Password";
            }
        }
    }
}
