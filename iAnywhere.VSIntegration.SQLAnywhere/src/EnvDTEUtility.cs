using System;
using System.IO;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	/// <summary>
	/// What the IDE's package asks of the automation object: the running IDE (003's), a
	/// document's language, and an error shown to the user.
	/// </summary>
	public class EnvDTEUtility : iAnywhere.VSPackage.UltraLite.EnvDTEUtility
	{
		public static bool IsCS(EnvDTE.Document doc)
		{
			return doc != null && (doc.Language == "CSharp" || ".cs".Equals(Path.GetExtension(doc.Name), StringComparison.OrdinalIgnoreCase));
		}

		public static bool IsVB(EnvDTE.Document doc)
		{
			return doc != null && (doc.Language == "Basic" || ".vb".Equals(Path.GetExtension(doc.Name), StringComparison.OrdinalIgnoreCase));
		}

		/// <summary>
		/// The error in the IDE's status bar when there is an IDE, else on standard error.
		/// </summary>
		public static void DisplayError(EnvDTE.DTE dte, Exception ex)
		{
			if (dte != null && dte.StatusBar != null)
				dte.StatusBar.Text = ex.Message;
			else
				Console.Error.WriteLine(ex.Message);
		}
	}

	/// <summary>
	/// HRESULT helpers for the IDE's COM interfaces.
	/// </summary>
	public class InteropUtility
	{
		public static readonly Guid IID_IUnknown = new Guid("00000000-0000-0000-C000-000000000046");

		public static bool Failed(int hr)
		{
			return hr < 0;
		}

		public static int ThrowOnFailure(int hr)
		{
			if (Failed(hr))
				System.Runtime.InteropServices.Marshal.ThrowExceptionForHR(hr);
			return hr;
		}
	}

	/// <summary>
	/// The IDE's main window as a dialog's owner (003's).
	/// </summary>
	public class VSMainWin : iAnywhere.VSPackage.UltraLite.VSMainWin
	{
		public VSMainWin(EnvDTE._DTE dte) : base(dte)
		{
		}
	}

	/// <summary>
	/// The Win32 calls the package makes (003's).
	/// </summary>
	public class PInvokeMethods : iAnywhere.VSPackage.UltraLite.PInvokeMethods
	{
	}
}
