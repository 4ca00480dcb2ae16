/*
 * Chooses a UI culture from a language code in the registry and loads localized strings in it.
 * Before each lookup, GetString calls ChangeCurrentUICulture, so every fetch rereads the registry
 * and resets the current thread's UI culture. GetLanguage maps the stored code to the private
 * Language enum and falls back to English.
 */
using System;
using System.Resources;
using System.Globalization;
using System.Threading;
using System.Reflection;
using Microsoft.Win32;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
    /// <summary>
    /// Resource
    /// </summary>
    public class Resource
    {
		private enum Language {English, Chinese, French, German, Japanese};
		
		/// <summary>
		/// Change CurrentUICulture according to trace language stored in
		/// registry.
		/// </summary>
		public static void ChangeCurrentUICulture()
		{
			Language lang = GetLanguage();
			CultureInfo culture = null;
			switch (lang) {
				case Language.English:
					Thread.CurrentThread.CurrentUICulture = new CultureInfo(1033);
					return;
				case Language.Chinese:
					culture = new CultureInfo("zh-CHS");
					break;
				case Language.French:
					culture = new CultureInfo("fr");
					break;
				case Language.German:
					culture = new CultureInfo("de");
					break;
				case Language.Japanese:
					culture = new CultureInfo("ja");
					break;
			}
			try	{
				Thread.CurrentThread.CurrentUICulture = culture;
			} catch (Exception) {
				// If assigning the chosen culture throws, the thread falls back to culture 1033,
				// the one the English case sets directly.
				Thread.CurrentThread.CurrentUICulture = new CultureInfo(1033);
			}
		}

		/// <summary>
		/// Retrieve the localized string.
		/// @param name the string identifier in resource file.
		/// @param assembly the assembly executing currently.
		/// </summary>
		public static string GetString( string name, Assembly assembly )
		{
			ChangeCurrentUICulture();
        	// Create a resource manager
        	ResourceManager resource = new ResourceManager( assembly.GetName().Name + ".Strings", assembly );
        	return resource.GetString(name, Thread.CurrentThread.CurrentUICulture);			
		}
		
		private static Language GetLanguage()
		{
			Version version = Assembly.GetExecutingAssembly().GetName().Version;
			
			string key = version.Major + "." + version.Minor; 
			// Despite the variable names, the current-user hive is searched first, so a recognized
			// Language value there wins over the local-machine one.
			RegistryKey patLocalMachine = Registry.CurrentUser.OpenSubKey(
					"SOFTWARE\\Sybase\\SQL Anywhere", false);
			
			RegistryKey patCurrentUser = Registry.LocalMachine.OpenSubKey(
					"SOFTWARE\\Sybase\\SQL Anywhere", false);
			
			RegistryKey[] patsArray = {patLocalMachine, patCurrentUser};
			
			for (int i = 0; i < patsArray.Length; i++)
			{
				RegistryKey pat = patsArray[i];
				if (null != pat) {
					string[] subKeyNames = pat.GetSubKeyNames();
					for (int j = 0; j < subKeyNames.Length; j++) {
						String subKeyName = subKeyNames[j];
						if (key.Equals(subKeyName)) {
							RegistryKey subKey = pat.OpenSubKey(subKeyName);
							if (null != subKey) {
								object obj = subKey.GetValue("Language");
								// A non-string value or an unknown code moves on to the next hive;
								// codes compare ignoring case, so "fr" and "FR" both give French.
								if (null != obj && (obj is String)) {
									string lang = (string)obj;
									if (0 == String.Compare("EN", lang, true)) {
										return Language.English;
									} else if (0 == String.Compare("ZH", lang, true)) {
										return Language.Chinese;
									} else if (0 == String.Compare("FR", lang, true)) {
										return Language.French;
									} else if (0 == String.Compare("DE", lang, true)) {
										return Language.German;
									} else if (0 == String.Compare("JA", lang, true)) {
										return Language.Japanese;
									}										
								}
							}
						}
					}
				}
			}
			
			// Reached when neither hive has the versioned subkey with a recognized Language value.
			return Language.English;
		}
    }
}
