using System.Globalization;
using System.Resources;

namespace iAnywhere.VSPackage.UltraLite
{
	internal enum StringsID
	{
		DatabaseFiles,
		UltraLiteName
	}

	/// <summary>
	/// The part's texts: the resource iAnywhere.VSPackage.UltraLite.Strings (Strings.restext), by
	/// StringsID name, in the current UI culture.
	/// </summary>
	internal class Strings
	{
		private static readonly ResourceManager s_resources = new ResourceManager("iAnywhere.VSPackage.UltraLite.Strings", typeof(Strings).Assembly);

		public static string GetString(StringsID id)
		{
			return s_resources.GetString(id.ToString(), CultureInfo.CurrentUICulture);
		}
	}
}
