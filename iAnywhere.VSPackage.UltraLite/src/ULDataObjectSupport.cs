/*
 * Supplies data object support described by the resource named DDEXDataObjectSupport in this
 * assembly.
 */
using System.Reflection;

using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.UltraLite {
	internal class ULDataObjectSupport :  DataObjectSupport {
		public ULDataObjectSupport() : base("iAnywhere.VSPackage.UltraLite.DDEXDataObjectSupport", 
										typeof(ULDataObjectSupport).Assembly) {
		}
	}

}
