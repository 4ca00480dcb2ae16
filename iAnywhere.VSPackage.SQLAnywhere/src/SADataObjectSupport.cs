/*
 * Loads DDEX data object support from the named resource in this assembly.
 */
using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataObjectSupport : DataObjectSupport {
		public SADataObjectSupport() : base("iAnywhere.VSPackage.SQLAnywhere.DDEXDataObjectSupport", typeof(SADataObjectSupport).Assembly) {
		}
	}
}
