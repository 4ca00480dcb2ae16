using System;
using System.ComponentModel;
using System.Data;

namespace iAnywhere.VSPackage.UltraLite
{
	/// <summary>
	/// What the designers ask of the provider's components: a data adapter's commands, a
	/// command's connection and whether it shows at design time.
	/// </summary>
	public class Utility
	{
		private static readonly string[] s_adapterCommandNames = { "SelectCommand", "InsertCommand", "UpdateCommand", "DeleteCommand" };

		/// <summary>
		/// Whether the designers hide the commands they make for a data adapter.
		/// </summary>
		public static bool CreateInvisibleCommand { get; set; }

		public static string[] GetAllAdapterCommandNames()
		{
			return (string[])s_adapterCommandNames.Clone();
		}

		public static bool IsDataAdapter(object component)
		{
			return component is IDbDataAdapter;
		}

		// By the component's property descriptor: an adapter's typed command properties (ULDataAdapter's)
		// hide the base class's of the same name.
		public static object GetAdapterCommand(object adapter, string commandName)
		{
			return TypeDescriptor.GetProperties(adapter)[commandName].GetValue(adapter);
		}

		public static void SetAdapterCommand(object adapter, object command, string commandName)
		{
			TypeDescriptor.GetProperties(adapter)[commandName].SetValue(adapter, command);
		}

		public static bool IsCommand(object component)
		{
			return component is IDbCommand;
		}

		public static object GetConnection(object command)
		{
			return ((IDbCommand)command).Connection;
		}

		public static void SetConnection(object command, object connection)
		{
			((IDbCommand)command).Connection = (IDbConnection)connection;
		}

		public static bool GetDesignTimeVisible(object component)
		{
			PropertyDescriptor visible = TypeDescriptor.GetProperties(component)["DesignTimeVisible"];
			return visible == null || (bool)visible.GetValue(component);
		}

		/// <summary>
		/// Whether the path names a file on a Windows CE device: rooted at the device's "\", with
		/// no drive or server.
		/// </summary>
		public static bool IsWCEPath(string path)
		{
			return path != null && path.StartsWith("\\") && !path.StartsWith("\\\\");
		}
	}
}
