// Stand-in for the database client and server of namespace iAnywhere.Data.SQLAnywhere, which
// can't be had here. The data-access classes hand the work on to PostgreSQL through Npgsql: a
// connection string in the callers' style (UID, PWD, DBN or ENG, Host) is read with 014's
// SAConnectionStringBuilder and points at this machine by default; SQL is sent as written but
// for what the server can't read (see SACommand.cs), and the catalog tables that callers query
// are views that the stand-in creates (Catalog.sql). Only the members that the parts call.
using System;
using System.Data;
using System.Data.Common;
using System.IO;
using System.Linq;
using Npgsql;

namespace iAnywhere.Data.SQLAnywhere
{
	public delegate void SAInfoMessageEventHandler(object obj, SAInfoMessageEventArgs args);

	public sealed class SAInfoMessageEventArgs : EventArgs
	{
		internal SAInfoMessageEventArgs(string message) { Message = message; }
		public string Message { get; }
		public override string ToString() => Message;
	}

	public sealed class SAException : DbException
	{
		internal SAException(string message, int nativeError, Exception inner) : base(message, inner)
		{
			NativeError = nativeError;
		}

		public int NativeError { get; }

		// The server's errors, as the client's error codes where a caller may tell them apart.
		internal static SAException From(Exception e)
		{
			if (e is SAException sa)
				return sa;
			switch ((e as PostgresException)?.SqlState)
			{
				case "28P01": case "28000": return new SAException("Invalid user ID or password", -103, e);
				case "3D000": return new SAException("Specified database not found", -83, e);
				case "42P01": return new SAException("Table not found: " + e.Message, -141, e);
				case "42703": return new SAException("Column not found: " + e.Message, -143, e);
				case "42601": return new SAException("Syntax error: " + e.Message, -131, e);
				case "23505": return new SAException("Index not unique: " + e.Message, -196, e);
				case null: return new SAException("Database server not found: " + e.Message, -100, e);
				default: return new SAException(e.Message, -300, e);
			}
		}
	}

	public sealed class SAConnection : DbConnection
	{
		static readonly object catalogLock = new object();
		static bool catalogReady;
		readonly NpgsqlConnection inner = new NpgsqlConnection();
		string connectionString;

		public SAConnection()
		{
			inner.Notice += (sender, args) => InfoMessage?.Invoke(this, new SAInfoMessageEventArgs(args.Notice.MessageText));
		}

		public SAConnection(string connectionString) : this()
		{
			ConnectionString = connectionString;
		}

		public event SAInfoMessageEventHandler InfoMessage;

		internal NpgsqlConnection Inner => inner;

		public override string ConnectionString
		{
			get => connectionString;
			set
			{
				connectionString = value;
				var sa = new SAConnectionStringBuilder(value);
				string host = (string)sa["Host"];
				var pg = new NpgsqlConnectionStringBuilder
				{
					Host = host.Length > 0 ? host.Split(':')[0] : "localhost",
					Username = (string)sa["UserID"],
					Password = (string)sa["Password"],
					Database = new[] { (string)sa["DatabaseName"], (string)sa["ServerName"], (string)sa["UserID"] }.First(s => s.Length > 0),
					SearchPath = "public,sys",
				};
				if (host.Contains(":"))
					pg.Port = int.Parse(host.Split(':')[1]);
				inner.ConnectionString = pg.ConnectionString;
			}
		}

		public override void Open()
		{
			try
			{
				inner.Open();
				CreateCatalog();
			}
			catch (Exception e) when (!(e is SAException))
			{
				throw SAException.From(e);
			}
		}

		// The catalog views and functions that callers query, made once per process.
		void CreateCatalog()
		{
			lock (catalogLock)
			{
				if (catalogReady)
					return;
				using (var sql = new StreamReader(typeof(SAConnection).Assembly.GetManifestResourceStream("Catalog.sql")))
				using (var command = new NpgsqlCommand("select pg_advisory_xact_lock(5143); " + sql.ReadToEnd(), inner))
				using (var transaction = inner.BeginTransaction())
				{
					command.Transaction = transaction;
					command.ExecuteNonQuery();
					transaction.Commit();
				}
				catalogReady = true;
			}
		}

		public override void Close() => inner.Close();
		public override ConnectionState State => inner.State;
		public override string Database => inner.Database;
		public override string DataSource => inner.DataSource;
		public override string ServerVersion => inner.ServerVersion;
		public override void ChangeDatabase(string databaseName) => inner.ChangeDatabase(databaseName);
		public new SATransaction BeginTransaction() => (SATransaction)BeginDbTransaction(IsolationLevel.Unspecified);
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => new SATransaction(this, inner.BeginTransaction());
		public new SACommand CreateCommand() => new SACommand(null, this);
		protected override DbCommand CreateDbCommand() => CreateCommand();

		protected override void Dispose(bool disposing)
		{
			if (disposing)
				inner.Dispose();
			base.Dispose(disposing);
		}
	}

	public sealed class SATransaction : DbTransaction
	{
		readonly SAConnection connection;
		internal readonly NpgsqlTransaction Inner;

		internal SATransaction(SAConnection connection, NpgsqlTransaction inner)
		{
			this.connection = connection;
			Inner = inner;
		}

		public override void Commit() => Inner.Commit();
		public override void Rollback() => Inner.Rollback();
		public override IsolationLevel IsolationLevel => Inner.IsolationLevel;
		protected override DbConnection DbConnection => connection;
	}
}

namespace iAnywhere.Data.SQLAnywhere
{
	// The provider's factory, as DbProviderFactories hands it out by the invariant name
	// "iAnywhere.Data.SQLAnywhere".
	public sealed class SAFactory : System.Data.Common.DbProviderFactory
	{
		public static readonly SAFactory Instance = new SAFactory();

		public override System.Data.Common.DbConnection CreateConnection() => new SAConnection();
		public override System.Data.Common.DbCommand CreateCommand() => new SACommand();
		public override System.Data.Common.DbParameter CreateParameter() => new SAParameter();
		public override System.Data.Common.DbConnectionStringBuilder CreateConnectionStringBuilder() => new SAConnectionStringBuilder();
	}
}
