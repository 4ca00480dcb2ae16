/*
 * Looks up the Visual Studio 8.0 install directory under the local-machine registry and, when
 * found, creates or deletes the UltraLite registry keys depending on the inherited install flag,
 * then logs a timing mark. A missing install ends with a verbose "Aborted" message, and any
 * exception raised during the work is shown in a message box instead of reaching the caller.
 */
using System;
using Microsoft.Win32;
using System.Windows.Forms;

namespace fennoMex
{
	public class VS2005DesignerInstall
		:
		InstallerCommon
	{

		private static string _vstudioPath = "";

		internal static void Go()
		{
			try
			{
				Verbose( "Installing integration with Visual Studio 2005" );

				// A missing VisualStudio key also leads to null here, because tryInstallPath
				// swallows the failure of opening a subkey of a null key, so that case aborts
				// rather than fails.
				_vstudioPath = getInstallPath();
				if (_vstudioPath != null) 
				{
					if ( _doInstall )
						CreateRegistryKeys();
					else
						DeleteRegistryKeys();

					// The number only tags the line written to the time log.
					LogTime(277);
					Verbose( "Completed integration with Visual Studio 2005" );
				}
				else
				{
					Verbose( "Aborted integration with Visual Studio 2005" );
				}
			}
			catch( Exception )
			{
				Verbose( "Integration with Visual Studio 2005 failed" );
				System.Windows.Forms.MessageBox.Show("Integration with Visual Studio 2005 failed");
			}
		}

		private static string getInstallPath() 
		{
			try {
				RegistryKey rsk;
				rsk = Registry.LocalMachine;
				rsk = rsk.OpenSubKey(@"SOFTWARE\Microsoft\VisualStudio");
				string ret = tryInstallPath(rsk, "8.0");
				if (ret != null) 
				{
					Verbose("--- Located Visual Studio 8.0");
					return ret;
				}
				Verbose("--- Could not locate Visual Studio 8.0");
				return null;
			} catch (Exception ex) {
				Verbose("ERROR: Could not locate Visual Studio 8.0 install path using registry!");
				throw ex;
			}
		}
	}
}
