/*
 * Declares a COM dual interface on an unmanaged timer manager that hands out ITimer objects, each
 * built from an int period and a running flag, and exposes an int count property.
 */
using System;
using System.Runtime.InteropServices;

namespace UltraLiteAFLib
{
	#region ITimerManager
	[ComImport]
	[TypeLibType(TypeLibTypeFlags.FDual | TypeLibTypeFlags.FDispatchable)]
	[Guid("492C8011-D7DC-4D71-9A5B-917C78A8FBC9")]
	public interface ITimerManager
	{
		[DispId(1)]
		[return: MarshalAs(UnmanagedType.Interface)]
		ITimer CreateTimer([In] int Period, [In] bool Running);

		[DispId(2)]
		int TimerCount
		{
			[DispId(2)]
			get;
		}
	}
	#endregion ITimerManager
}
