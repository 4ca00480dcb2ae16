using System;
using System.Windows.Forms;
using Microsoft.Win32;

namespace iAnywhere.VSPackage.UltraLite
{
	/// <summary>
	/// Get Window Handle and its parent, for the main Visual Studio window.
	/// Used as the parent window for any dialogs.
	/// </summary>
	public class VSMainWin : IWin32Window
	{
		private EnvDTE._DTE _dte;

		public VSMainWin( EnvDTE._DTE dte ) {
			this._dte = dte;
		}

		/// <summary>
		/// Gets the handle of the main Visual Studio window.
		/// </summary>
		/// <returns>The window handle.</returns>
		public IntPtr Handle {
			// Reads the main window handle on every access, so it follows the current main window.
			get { return _dte.MainWindow.HWnd; }
		}

		public string Caption {
			get { return _dte.MainWindow.Caption; }
		}

		/// <summary>
		/// This method 'props up' the creation of instances of VSMainWin.
		/// This is done to aid in testing.  By having this method create the instances
		/// of VSMainWin, we can allow tests to override this behavior and provide a
		/// mock implementation of VSMainWin that doesn't display UIs which could block
		/// a test run.
		/// </summary>		
		public static IWin32Window CreateInstance() {
			// Uses whatever DTE object EnvDTEUtility reports as current at call time.
			return new VSMainWin( EnvDTEUtility.GetCurrentDTEObject() );
		}

		/// <summary>
		/// This method 'props up' the creation of instances of VSMainWin. This version
		/// takes a 'know' instance of EnvDTE._DTE.
		/// </summary>		
		public static IWin32Window CreateInstance( EnvDTE.DTE dte ) {
			// Lets callers that already hold a DTE skip the lookup.
			return new VSMainWin( (EnvDTE._DTE) dte );
		}
	}
}
