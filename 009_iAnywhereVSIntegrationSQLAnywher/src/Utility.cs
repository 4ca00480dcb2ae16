namespace iAnywhere.VSIntegration.SQLAnywhere
{
	/// <summary>
	/// The designers' helpers for data adapters, commands and connections, which 003 holds for
	/// both providers.
	/// </summary>
	public class Utility : iAnywhere.VSPackage.UltraLite.Utility
	{
	}
}
