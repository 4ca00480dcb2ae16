// Stand-in for the one WPF class that the IDE's package framework (Microsoft.VisualStudio.Shell.15.0)
// reaches while a package is sited; Mono has no WPF. Outside the IDE there is no WPF application.
namespace System.Windows
{
	public class Application
	{
		public static Application Current => null;
	}
}
