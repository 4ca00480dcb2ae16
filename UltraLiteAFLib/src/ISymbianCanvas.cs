/*
 * Read-only COM interface with a single integer property, GC, fetched through DispId 1.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[Guid("E8C210E4-D159-46F8-A8CE-07ECD3D02734"), ComImport, TypeLibType((short) (4096 | 64))]
	public interface ISymbianCanvas
	{
		[DispId(1)]
		int GC
		{
		#region Get Accessor
			[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
			get;
		#endregion
		}
	}
}
