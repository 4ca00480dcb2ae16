/*
 * Looks up localized messages from per-language resources embedded in the executing assembly.
 * Language selects the resource set, and each lookup builds a new ResourceManager for it.
 */
using System;
using System.Resources;
using System.Reflection;

namespace iAnywhere.VSPackage.SQLAnywhere {
    /// <summary>
    /// Provides access to a collection of multilingual
    /// messages.
    /// </summary>
    internal sealed class Strings
    {
        private static string s_language = "";

        static Strings()
        {
        }

        // The default language should be English.
        public static string Language {
            get {
                return s_language;
            }

            set {
                s_language = value;
            }
        }

		public static String GetString(string key) {
            return Strings.StringResourceManager.GetString(key);
        }

        /// <summary>
        /// Returns only the first character of the resource string.
        /// </summary>
        public static char GetChar(string key) {
            return Strings.StringResourceManager.GetString(key)[0];
        }

        /// <summary>
        /// An empty or null language becomes "en" on the first lookup, so Language reads "" until
        /// then. The base name is the assembly name plus ".Strings." plus the language, for example
        /// "X.Strings.en" for an assembly named X.
        /// </summary>
        public static ResourceManager StringResourceManager {
            get {
                if (s_language == null || s_language.Length == 0) {
                    s_language = "en";
                }

                return new System.Resources.ResourceManager(
                    Assembly.GetExecutingAssembly().GetName().Name + ".Strings." + s_language,
                    System.Reflection.Assembly.GetExecutingAssembly()
                    );
            }
        }
    }// of class Strings...
}
