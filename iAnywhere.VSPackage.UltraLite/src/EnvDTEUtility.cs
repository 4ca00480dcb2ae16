using System.Runtime.InteropServices;

namespace iAnywhere.VSPackage.UltraLite
{
	public class EnvDTEUtility
	{
		/// <summary>
		/// The automation object of the running IDE.
		/// </summary>
		public static EnvDTE._DTE GetCurrentDTEObject()
		{
			return (EnvDTE._DTE)Marshal.GetActiveObject("VisualStudio.DTE");
		}
	}
}
