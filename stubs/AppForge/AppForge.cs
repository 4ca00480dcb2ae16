// Stand-in for the interfaces of the ActiveX host framework that 017's generated interop names
// (its windows, canvases, fonts, text streams, timers, shell and menus), which can't be had: the
// interfaces only, with none of their members, since 017 only passes them on; and the custom
// marshaler its byte-array parameters name, which copies an array to native memory behind a
// 4-byte length and back.
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	public interface IWindow { }
	public interface ICanvas { }
	public interface ICanvas2 : ICanvas { }
	public interface IFontList { }
	public interface IFontFoundry2 { }
	public interface IReadable { }
	public interface ITextReader : IReadable { }
	public interface ITextWriter { }
	public interface ITimer { }
	public interface IShell2 { }
	public interface IMenu2 { }
	public interface IPalette { }
	public interface IPersistable { }
}

namespace GenericMarshaler
{
	public class GenericInOutMarshaler : ICustomMarshaler
	{
		public static ICustomMarshaler GetInstance(string cookie) => new GenericInOutMarshaler();

		public IntPtr MarshalManagedToNative(object managed)
		{
			var bytes = (byte[])managed;
			IntPtr native = Marshal.AllocHGlobal(4 + bytes.Length);
			Marshal.WriteInt32(native, bytes.Length);
			Marshal.Copy(bytes, 0, native + 4, bytes.Length);
			return native;
		}

		public object MarshalNativeToManaged(IntPtr native)
		{
			var bytes = new byte[Marshal.ReadInt32(native)];
			Marshal.Copy(native + 4, bytes, 0, bytes.Length);
			return bytes;
		}

		public void CleanUpNativeData(IntPtr native) => Marshal.FreeHGlobal(native);
		public void CleanUpManagedData(object managed) { }
		public int GetNativeDataSize() => -1;
	}
}
