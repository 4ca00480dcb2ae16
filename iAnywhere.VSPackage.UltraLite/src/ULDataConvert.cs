using System;
using System.Data;
using System.Reflection;

using iAnywhere.Data.UltraLite;

namespace iAnywhere.VSPackage.UltraLite {
	internal static class ULDataConvert {
		private static Type type;
		/// <summary>
		/// The provider's own ULDataConvert, in the provider assembly this one is built against; a
		/// type lookup failure here makes every later use of this class throw.
		/// </summary>
		static ULDataConvert()
		{
			Assembly load = typeof( ULConnection ).Assembly;
			type = load.GetType( @"iAnywhere.Data.UltraLite.ULDataConvert" );
		}

		/// <summary>
		/// Static public members only; any exception thrown by the target arrives wrapped in
		/// TargetInvocationException.
		/// </summary>
		private static Object InvokeMember( string methodName, Object[] args )
		{
			return type.InvokeMember( methodName, BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public, null, null, args );
		}

		internal static DbType MapToDbType( iAnywhere.Data.UltraLite.ULDbType type )
		{
			string methodName = "MapToDbType";
			Object[] args = { type };
			return ( DbType ) InvokeMember( methodName, args );
		}

		internal static Type MapToDotNetType( iAnywhere.Data.UltraLite.ULDbType type )
		{
			string methodName = "MapToDotNetType";
			Object[] args = { type };
			return ( Type ) InvokeMember( methodName, args );
		}
	}
}
