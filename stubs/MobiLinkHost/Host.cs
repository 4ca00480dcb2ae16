// Stand-in for the synchronization server, which can't be had: it plays one synchronization from
// a sync file (see stubs/native/mldnet) through the .NET script bridge the way the server does.
// It loads 006, then 001, then the user's script assembly; makes the context objects the server
// hands a script (ServerContext, DBConnectionContext, and DBConnection, DBCommand, DBRowReader over
// an ADO.NET connection to the consolidated database); calls the script's handle_UploadData
// method with 001's MLUploadData and its handle_DownloadData method with 001's MLDownloadData
// behind DBConnectionContext.GetDownloadData(); commits, and prints the download rows the script
// added. A script class is made once, with its (DBConnectionContext) constructor.
// Usage: MobiLinkHost.exe <sync file> <script assembly> handle_UploadData=<Namespace.Class.Method>
//        handle_DownloadData=<Namespace.Class.Method> [connection string]
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Data;
using System.IO;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Security.Cryptography.X509Certificates;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.MobiLink;
using iAnywhere.MobiLink.Script;

namespace MobiLinkHost
{
	public static class Native
	{
		[DllImport("mldnet16.dll", CharSet = CharSet.Ansi)]
		public static extern IntPtr mlstub_LoadSync(string path);

		[DllImport("mldnet16.dll", CharSet = CharSet.Ansi)]
		public static extern int mlstub_GetDownloadRow(IntPtr sync, int table_index, bool is_delete, int row, System.Text.StringBuilder buf, int size);

		[DllImport("mldnet16.dll")]
		public static extern bool native_MakeTableInfo(IntPtr download_tables, IntPtr uploaded_transaction, ref IntPtr table_data, ref int num_tables);

		[DllImport("mldnet16.dll")]
		public static extern void native_FreeTableInfo(IntPtr table_data);

		// The download rows of a table: "upsert|delete <table>: v | v ...".
		public static IEnumerable<string> DownloadRows(IntPtr sync, int table_index, string table)
		{
			foreach (bool delete in new[] { false, true })
			{
				var buf = new System.Text.StringBuilder(8192);
				for (int i = 0; mlstub_GetDownloadRow(sync, table_index, delete, i, buf, buf.Capacity) >= 0; i++)
					yield return (delete ? "delete " : "upsert ") + table + ": " + buf;
			}
		}
	}

	public class Program
	{
		public const string DefaultConnection = "UID=dba;PWD=sql;DBN=backend;Host=localhost";

		public static int Main(string[] args)
		{
			if (args.Length < 2)
			{
				Console.Error.WriteLine("usage: MobiLinkHost.exe <sync file> <script assembly> handle_UploadData=<Class.Method> handle_DownloadData=<Class.Method> [connection string]");
				return 2;
			}
			var events = new Dictionary<string, string>();
			string connection = DefaultConnection;
			for (int i = 2; i < args.Length; i++)
			{
				int eq = args[i].IndexOf('=');
				if (args[i].StartsWith("handle_") && eq > 0) events[args[i].Substring(0, eq)] = args[i].Substring(eq + 1);
				else connection = args[i];
			}
			// The script API first: 001 finds its DateTimeWithTimeZone among the loaded assemblies.
			Console.WriteLine("loaded {0}", typeof(DBConnectionContext).Assembly.GetName().Name);
			Console.WriteLine("loaded {0}", typeof(MLUploadData).Assembly.GetName().Name);
			Assembly script = Assembly.LoadFrom(args[1]);
			Console.WriteLine("loaded {0}", script.GetName().Name);
			try
			{
				foreach (string line in Synchronize(args[0], script, events, connection))
					Console.WriteLine(line);
				return 0;
			}
			catch (Exception e)
			{
				Exception inner = e is TargetInvocationException ? e.InnerException : e;
				Console.WriteLine("E. {0}: {1}", inner.GetType().Name, inner.Message);
				return 1;
			}
		}

		// Runs the upload and download events of one sync; returns the download rows.
		public static List<string> Synchronize(string syncFile, Assembly script, IDictionary<string, string> events, string connection)
		{
			IntPtr sync = Native.mlstub_LoadSync(syncFile);
			if (sync == IntPtr.Zero)
				throw new ArgumentException("not a sync file: " + syncFile);
			var server = new HostServerContext(connection);
			var context = new HostConnectionContext(server);
			var scripts = new Dictionary<Type, object>();
			var rows = new List<string>();
			try
			{
				string method;
				if (events.TryGetValue("handle_UploadData", out method))
				{
					IntPtr data = IntPtr.Zero;
					int tables = 0;
					Native.native_MakeTableInfo(sync, sync, ref data, ref tables);
					var upload = new MLUploadData(tables, data);
					Call(script, method, context, scripts, upload);
					upload.ResetData();
					Native.native_FreeTableInfo(data);
				}
				if (events.TryGetValue("handle_DownloadData", out method))
				{
					IntPtr data = IntPtr.Zero;
					int tables = 0;
					Native.native_MakeTableInfo(sync, IntPtr.Zero, ref data, ref tables);
					var download = new MLDownloadData(tables, data);
					context.Download = download;
					Call(script, method, context, scripts);
					DownloadTableData[] all = download.GetDownloadTables();
					for (int i = 0; i < all.Length; i++)
						rows.AddRange(Native.DownloadRows(sync, i, all[i].GetName()));
					download.ResetData();
					Native.native_FreeTableInfo(data);
				}
				context.Connection.Commit();
			}
			catch
			{
				context.Connection.Rollback();
				throw;
			}
			finally
			{
				context.Connection.Close();
			}
			return rows;
		}

		static void Call(Assembly script, string method, DBConnectionContext context, Dictionary<Type, object> scripts, params object[] args)
		{
			int dot = method.LastIndexOf('.');
			Type type = script.GetType(method.Substring(0, dot), true);
			object instance;
			if (!scripts.TryGetValue(type, out instance))
				scripts[type] = instance = Activator.CreateInstance(type, context);
			type.GetMethod(method.Substring(dot + 1)).Invoke(instance, args);
		}
	}

	public class HostServerContext : ServerContext
	{
		readonly string connection;

		public HostServerContext(string connection)
		{
			this.connection = connection;
		}

		/// <summary>
		/// Nothing in this stub raises these events, unlike the MobiLink server, which passes its
		/// error, warning and info messages to the listeners.
		/// </summary>
		public event LogCallback ErrorListener;
		public event LogCallback WarningListener;
		public event LogCallback InfoListener;
		public event ShutdownCallback ShutdownListener;

		public DBConnection MakeConnection() => new HostConnection(connection);

		public void Shutdown() => ShutdownListener?.Invoke(this);

		/// <summary>
		/// Always empty in this stub, unlike the MobiLink server, which returns the instances of
		/// the start classes it was configured to create.
		/// </summary>
		public object[] GetStartClassInstances() => new object[0];

		public NameValueCollection getPropertiesByVersion(string script_version) => new NameValueCollection();

		public NameValueCollection getProperties(string component, string set) => new NameValueCollection();

		public StringCollection getPropertySetNames(string component) => new StringCollection();
	}

	public class HostConnectionContext : DBConnectionContext
	{
		readonly HostServerContext server;

		public HostConnectionContext(HostServerContext server)
		{
			this.server = server;
			Connection = (HostConnection)server.MakeConnection();
		}

		public HostConnection Connection { get; }
		public MLDownloadData Download { get; set; }

		public DBConnection GetConnection() => Connection;
		public ServerContext GetServerContext() => server;
		/// <summary>
		/// Always empty in this stub, unlike the MobiLink server, which returns the properties
		/// stored in the consolidated database.
		/// </summary>
		public NameValueCollection GetProperties() => new NameValueCollection();
		/// <summary>
		/// A fixed value in this stub, unlike the MobiLink server, which returns the script version
		/// of the current synchronization.
		/// </summary>
		public string GetVersion() => "default";
		/// <summary>
		/// A fixed value in this stub, unlike the MobiLink server, which returns the remote ID of
		/// the remote that is synchronizing.
		/// </summary>
		public string GetRemoteID() => "remote1";
		public DownloadData GetDownloadData() => Download;
		public NetworkData NetworkData => new HostNetworkData();
	}

	// A sync over a plain TCP stream: no HTTP headers, no TLS, no certificates.
	public class HostNetworkData : NetworkData
	{
		public bool IsHTTP => false;
		public bool IsTLS => false;
		public bool IsEndToEndEncrypted => false;
		public string GetHTTPHeaderValue(string name) => null;
		public IList<string> GetHTTPHeaderValues(string name) => null;
		public IDictionary<string, IList<string>> HTTPHeaders => new Dictionary<string, IList<string>>();
		public X509Certificate2Collection ClientCertificates => new X509Certificate2Collection();
	}

	// The consolidated database, in one transaction until Commit or Rollback.
	public class HostConnection : DBConnection
	{
		internal readonly SAConnection Inner;
		internal SATransaction Transaction;

		public HostConnection(string connection)
		{
			Inner = new SAConnection(connection);
			Inner.Open();
			Transaction = Inner.BeginTransaction();
		}

		public void Commit() { Transaction.Commit(); Transaction = Inner.BeginTransaction(); }
		public void Rollback() { Transaction.Rollback(); Transaction = Inner.BeginTransaction(); }
		public void Close() { Transaction.Rollback(); Inner.Close(); }
		public DBCommand CreateCommand() => new HostCommand(this);
	}

	// '?' parameters, bound from Parameters in order.
	public class HostCommand : DBCommand
	{
		readonly HostConnection connection;

		public HostCommand(HostConnection connection)
		{
			this.connection = connection;
		}

		public string CommandText { get; set; }
		public DBParameterCollection Parameters { get; } = new DBParameterCollection();
		public void Prepare() { }
		public void Close() { }

		SACommand Command()
		{
			var command = new SACommand(CommandText, connection.Inner) { Transaction = connection.Transaction };
			foreach (DBParameter p in Parameters)
				command.Parameters.Add(new SAParameter { ParameterName = p.ParameterName, Value = p.Value ?? DBNull.Value });
			return command;
		}

		public int ExecuteNonQuery() => Command().ExecuteNonQuery();
		public DBRowReader ExecuteReader() => new HostRowReader(Command().ExecuteReader());
	}

	public class HostRowReader : DBRowReader
	{
		readonly IDataReader reader;

		public HostRowReader(IDataReader reader)
		{
			this.reader = reader;
		}

		public object[] NextRow()
		{
			if (!reader.Read())
				return null;
			var row = new object[reader.FieldCount];
			reader.GetValues(row);
			for (int i = 0; i < row.Length; i++)
				if (row[i] is DBNull) row[i] = null;
			return row;
		}

		public void Close() => reader.Close();

		public string[] ColumnNames
		{
			get
			{
				var names = new string[reader.FieldCount];
				for (int i = 0; i < names.Length; i++) names[i] = reader.GetName(i);
				return names;
			}
		}

		public SQLType[] ColumnTypes
		{
			get
			{
				var types = new SQLType[reader.FieldCount];
				for (int i = 0; i < types.Length; i++)
				{
					switch (Type.GetTypeCode(reader.GetFieldType(i)))
					{
						case TypeCode.Int16: types[i] = SQLType.SQL_SMALLINT; break;
						case TypeCode.Int32: types[i] = SQLType.SQL_INTEGER; break;
						case TypeCode.Int64: types[i] = SQLType.SQL_BIGINT; break;
						case TypeCode.Single: types[i] = SQLType.SQL_REAL; break;
						case TypeCode.Double: types[i] = SQLType.SQL_DOUBLE; break;
						case TypeCode.Decimal: types[i] = SQLType.SQL_DECIMAL; break;
						case TypeCode.Boolean: types[i] = SQLType.SQL_BIT; break;
						case TypeCode.DateTime: types[i] = SQLType.SQL_TYPE_TIMESTAMP; break;
						case TypeCode.String: types[i] = SQLType.SQL_VARCHAR; break;
						default: types[i] = reader.GetFieldType(i) == typeof(byte[]) ? SQLType.SQL_VARBINARY : SQLType.SQL_UNKNOWN_TYPE; break;
					}
				}
				return types;
			}
		}
	}
}
