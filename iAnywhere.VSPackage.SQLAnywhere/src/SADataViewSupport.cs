/*
 * Loads DDEX data view support from the named resource in this assembly.
 */
using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataViewSupport : DataViewSupport {
		public SADataViewSupport() : base("iAnywhere.VSPackage.SQLAnywhere.DDEXDataViewSupport", typeof(SADataViewSupport).Assembly) {
		}
	}
}
