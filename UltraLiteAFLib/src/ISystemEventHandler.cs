/*
 * Delivers pointer, key and focus events to a COM handler: pointer down, up and move with 16-bit
 * coordinates, key down, up and press with a state value, and a focus query and a focus change.
 */
namespace UltraLiteAFLib
{
	using System.Runtime.CompilerServices;
	using System.Runtime.InteropServices;

	[TypeLibType((short) (4096 | 64)), ComImport, Guid("11172A00-A8C4-49AD-8686-DB02D0D733B7")]
	public interface ISystemEventHandler
	{
		[DispId(1), MethodImpl(MethodImplOptions.InternalCall)]
		void HandlePointerDown([In] short x, [In] short y);
		[DispId(2), MethodImpl(MethodImplOptions.InternalCall)]
		void HandlePointerUp([In] short x, [In] short y);
		[DispId(3), MethodImpl(MethodImplOptions.InternalCall)]
		void HandlePointerMove([In] short x, [In] short y);
		/// <summary>
		/// The key code is passed in and out by reference, so whatever value the handler writes is
		/// copied back to the caller.
		/// </summary>
		[DispId(4), MethodImpl(MethodImplOptions.InternalCall)]
		void HandleKeyDown([In, Out] ref int virtualKeyCode, [In] int state);
		[DispId(5), MethodImpl(MethodImplOptions.InternalCall)]
		void HandleKeyUp([In, Out] ref int virtualKeyCode, [In] int state);
		[DispId(6), MethodImpl(MethodImplOptions.InternalCall)]
		void HandleKeyPress([In, Out] ref int keyCode, [In] int state);
		/// <summary>
		/// The handler answers the query by writing okayToLoseFocus, which is marshalled back to
		/// the caller.
		/// </summary>
		[DispId(7), MethodImpl(MethodImplOptions.InternalCall)]
		void FireCanLoseFocus([In, Out] ref bool okayToLoseFocus);
		[DispId(8), MethodImpl(MethodImplOptions.InternalCall)]
		void FireFocusChanged([In] bool gotFocus);
	}
}
