/*
 * Supplies data view support described by the resource named DDEXDataViewSupport in this assembly.
 */
using System.Reflection;

using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.UltraLite {
	internal class ULDataViewSupport : DataViewSupport {
		public ULDataViewSupport() : base("iAnywhere.VSPackage.UltraLite.DDEXDataViewSupport", 
										typeof(ULDataViewSupport).Assembly) {
		}
	}
}
