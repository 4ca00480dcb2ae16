namespace iAnywhere.VSIntegration.SQLAnywhere
{
	/// <summary>
	/// The designers' helpers for data adapters, commands and connections, which 003 holds for
	/// both providers.
	/// </summary>
	public class Utility : iAnywhere.VSPackage.UltraLite.Utility
	{
		/// <summary>
		/// A new file name in the temporary folder, without extension.
		/// </summary>
		public static string BuildTempFileName()
		{
			return System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N"));
		}
	}
}
