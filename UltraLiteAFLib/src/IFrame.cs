/*
 * Declares the COM frame contracts. IFrame exposes a frame's title, menu, shell, window, canvas,
 * visibility, enabled state, system window value and paint suppression as properties, plus
 * painting and bounds methods. IFrameEvents and IFrameEvents2 are callback interfaces that receive
 * the IFrame concerned, and IGetStream hands out an IAFStream. Bounds travel as 16-bit shorts,
 * read back through ref parameters and set by value.
 */
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib {
	#region Interface UltraLiteAFLib.IFrame
	[Guid("190BF4CF-D157-49FD-9C73-F4A3E08958AA")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFrame {
		#region Interface Members

		/// <summary>
		/// Each property carries its DispId on the property and on every accessor, with get and set
		/// sharing one number as a COM property get/put pair. Menu, Shell, window and canvas have
		/// only getters.
		/// </summary>
		[DispId(1)]
		string Title {
			[DispId(1)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.BStr)] get;
			[DispId(1)] [MethodImpl(MethodImplOptions.InternalCall)] [param: MarshalAs(UnmanagedType.BStr), In] set;
		}

		[DispId(2)]
		IMenu2 Menu {
			[DispId(2)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
		}

		[DispId(3)]
		IShell2 Shell {
			[DispId(3)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
		}

		[DispId(4)]
		IWindow window {
			[DispId(4)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
		}

		[DispId(5)]
		ICanvas2 canvas {
			[DispId(5)] [MethodImpl(MethodImplOptions.InternalCall)] [return: MarshalAs(UnmanagedType.Interface)] get;
		}

		[DispId(6)]
		bool visible {
			[DispId(6)] [MethodImpl(MethodImplOptions.InternalCall)] get;
			[DispId(6)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set;
		}

		[DispId(7)]
		bool Enabled {
			[DispId(7)] [MethodImpl(MethodImplOptions.InternalCall)] get;
			[DispId(7)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set;
		}

		/// <summary>
		/// Paint takes the rectangle and a target IWindow as arguments, separate from the frame's
		/// window property.
		/// </summary>
		[DispId(8)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void Paint(
			[In] short Left, [In] short Top, [In] short Width, [In] short Height, 
			[MarshalAs(UnmanagedType.Interface), In] IWindow window);

		/// <summary>
		/// GetBounds and GetClientBounds fill all four values through ref parameters, so callers
		/// must pass initialised short variables; SetBounds takes the same four as plain values.
		/// </summary>
		[DispId(9)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetBounds([In, Out] ref short Left, [In, Out] ref short Top, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(10)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void SetBounds([In] short Left, [In] short Top, [In] short Width, [In] short Height);

		[DispId(11)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void GetClientBounds([In, Out] ref short Left, [In, Out] ref short Top, [In, Out] ref short Width, [In, Out] ref short Height);

		[DispId(12)]
		int SystemWindow {
			[DispId(12)] [MethodImpl(MethodImplOptions.InternalCall)] get;
			[DispId(12)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set;
		}

		[DispId(13)]
		bool SuppressPaint {
			[DispId(13)] [MethodImpl(MethodImplOptions.InternalCall)] get;
			[DispId(13)] [MethodImpl(MethodImplOptions.InternalCall)] [param: In] set;
		}

		#endregion
	}
	#endregion

	#region Interface UltraLiteAFLib.IFrameEvents
	[Guid("28AE3BAC-A37F-4BD6-9BB5-BAE51B99C3B5")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFrameEvents {
		#region Interface Members

		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void CloseRequest([MarshalAs(UnmanagedType.Interface), In] IFrame frame);

		#endregion
	}
	#endregion

	#region Interface UltraLiteAFLib.IFrameEvents2
	[Guid("6C87D99E-8775-4B17-9945-A5FEB7C00840")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IFrameEvents2 : IFrameEvents {
		#region Interface Members

		/// <summary>
		/// CloseRequest is restated first with its base DispId so the slot order of IFrameEvents is
		/// kept. Only then is FrameFocusChanged added, which carries the frame and its gotFocus
		/// flag.
		/// </summary>
		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		new void CloseRequest([MarshalAs(UnmanagedType.Interface), In] IFrame frame);

		[DispId(2)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		void FrameFocusChanged([MarshalAs(UnmanagedType.Interface), In] IFrame frame, [In] bool gotFocus);

		#endregion
	}
	#endregion

	#region Interface UltraLiteAFLib.IGetStream
	[Guid("12C55F56-21C5-4193-8222-828B96590E98")]
	[TypeLibType(4160)]
	[ComImport]
	public interface IGetStream {
		#region Interface Members

		[DispId(1)]
		[MethodImpl(MethodImplOptions.InternalCall)]
		[return: MarshalAs(UnmanagedType.Interface)]
		IAFStream GetStream();

		#endregion
	}
	#endregion
}
