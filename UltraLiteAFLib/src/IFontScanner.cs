/*
 * Imports a one-method COM interface whose RescanFonts call takes no arguments and returns
 * nothing, forwarded directly to the COM object.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib {
	#region Interface UltraLiteAFLib.IFontScanner
	[Guid("8D6695D3-5066-4549-A776-8B4B8A51B0CF")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFontScanner {
		#region Interface Members

		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void RescanFonts();

		#endregion
	}
	#endregion
}
