// Stand-in for the data-access classes of the older provider generation (iAnywhere.Data.AsaClient),
// whose client can't be had: thin over the iAnywhere.Data.SQLAnywhere stand-in, with only the
// members that 013 calls. GetSchema answers through 013's AsaMetaDataCollections, as the
// provider's own connection does.
using System.Data;
using System.Data.Common;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.Data.AsaClient
{
	public enum AsaDbType
	{
		BigInt, Binary, Bit, Char, Date, DateTime, Decimal, Double, Float, Image, Integer,
		LongBinary, LongVarchar, Money, NChar, NText, Numeric, NVarChar, Real, SmallDateTime,
		SmallInt, SmallMoney, Text, Time, TimeStamp, TinyInt, UniqueIdentifier, UnsignedBigInt,
		UnsignedInt, UnsignedSmallInt, VarBinary, VarChar, Xml
	}

	public sealed class AsaConnection : DbConnection
	{
		internal readonly SAConnection Inner;

		public AsaConnection(string connectionString)
		{
			Inner = new SAConnection(connectionString);
		}

		public override string ConnectionString { get => Inner.ConnectionString; set => Inner.ConnectionString = value; }
		public override ConnectionState State => Inner.State;
		public override void Open() => Inner.Open();
		public override void Close() => Inner.Close();
		public override string Database => Inner.Database;
		public override string DataSource => Inner.DataSource;
		public override string ServerVersion => Inner.ServerVersion;
		public override void ChangeDatabase(string databaseName) => Inner.ChangeDatabase(databaseName);
		/// <summary>
		/// The isolation level is ignored in this stub, unlike the provider's connection, which
		/// begins the transaction at the level asked for.
		/// </summary>
		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel) => Inner.BeginTransaction();
		/// <summary>
		/// This stub returns the SACommand of the newer provider, where the provider's
		/// AsaConnection returns an AsaCommand.
		/// </summary>
		protected override DbCommand CreateDbCommand() => Inner.CreateCommand();

		public override DataTable GetSchema() => GetSchema("MetaDataCollections", null);
		public override DataTable GetSchema(string collectionName) => GetSchema(collectionName, null);
		public override DataTable GetSchema(string collectionName, string[] restrictionValues)
		{
			return new AsaMetaDataCollections(this).GetSchema(collectionName, restrictionValues);
		}
	}

	public sealed class AsaCommand
	{
		readonly SACommand inner;

		public AsaCommand(string commandText, AsaConnection connection)
		{
			inner = new SACommand(commandText, connection.Inner);
		}

		public object ExecuteScalar() => inner.ExecuteScalar();
		public AsaDataReader ExecuteReader() => new AsaDataReader(inner.ExecuteReader());
	}

	public sealed class AsaDataReader : System.IDisposable
	{
		readonly SADataReader inner;

		internal AsaDataReader(SADataReader inner)
		{
			this.inner = inner;
		}

		public bool Read() => inner.Read();
		public int GetValues(object[] values) => inner.GetValues(values);
		public void Close() => inner.Close();
		public void Dispose() => inner.Dispose();
	}
}
