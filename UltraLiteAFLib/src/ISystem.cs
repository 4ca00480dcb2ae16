/*
 * Asks the native host to minimize or maximize the application through two parameterless COM
 * calls.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("A61AD2A9-AA7F-4805-8096-7A019270DA32"), TypeLibType((short) (4096 | 64)), ComImport]
	public interface ISystem
	{
		[MethodImpl(MethodImplOptions.InternalCall), DispId(1)]
		void MinimizeApplication();
		[DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
		void MaximizeApplication();
	}
}
