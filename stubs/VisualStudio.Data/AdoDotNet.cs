// Part of the data tools' stand-in (see DataTools.cs): the bases for an ADO.NET provider, over the
// provider's DbProviderFactory.
using System;
using System.Data;
using System.Data.Common;

namespace Microsoft.VisualStudio.Data.AdoDotNet
{
	// The properties in the provider's DbConnectionStringBuilder.
	public class AdoDotNetConnectionProperties : DataConnectionProperties
	{
		protected readonly DbConnectionStringBuilder ConnectionStringBuilder;

		public AdoDotNetConnectionProperties(string providerInvariantName)
		{
			ProviderInvariantName = providerInvariantName;
			ConnectionStringBuilder = DbProviderFactories.GetFactory(providerInvariantName).CreateConnectionStringBuilder();
		}

		public AdoDotNetConnectionProperties(string providerInvariantName, string connectionString) : this(providerInvariantName)
		{
			Parse(connectionString);
		}

		public string ProviderInvariantName { get; }

		public override object this[string propertyName]
		{
			get => ConnectionStringBuilder.TryGetValue(propertyName, out object value) ? value : null;
			set => ConnectionStringBuilder[propertyName] = value;
		}

		public override void Reset() => ConnectionStringBuilder.Clear();
		public override void Reset(string propertyName) => ConnectionStringBuilder.Remove(propertyName);
		public override void Parse(string s) => ConnectionStringBuilder.ConnectionString = s;
		public override string ToFullString() => ConnectionStringBuilder.ConnectionString;

		public override bool IsSensitive(string propertyName) =>
			propertyName.IndexOf("password", StringComparison.OrdinalIgnoreCase) >= 0 || string.Equals(propertyName, "pwd", StringComparison.OrdinalIgnoreCase);
	}

	// A connection of the provider and one command on it.
	public class AdoDotNetConnectionSupport : DataConnectionSupport
	{
		IDbCommand command;

		public AdoDotNetConnectionSupport(string providerInvariantName)
		{
			Factory = DbProviderFactories.GetFactory(providerInvariantName);
			Connection = Factory.CreateConnection();
		}

		protected DbProviderFactory Factory { get; }
		public IDbConnection Connection { get; }
		protected IDbCommand BaseCommand => command ?? (command = Connection.CreateCommand());

		public override string ConnectionString
		{
			get => Connection.ConnectionString;
			set => Connection.ConnectionString = value;
		}

		public override object ProviderObject => Connection;

		/// <summary>
		/// In this stub doPromptCheck is ignored and true is always returned; the IDE class returns
		/// false when the connection lacks required information and a prompt is needed.
		/// </summary>
		public override bool Open(bool doPromptCheck)
		{
			if (Connection.State != ConnectionState.Open)
				Connection.Open();
			return true;
		}

		public override void Close() => Connection.Close();

		/// <summary>
		/// commandTimeout is ignored in this stub, so the command keeps the provider's default
		/// timeout; the IDE class applies it to the command it runs.
		/// </summary>
		public override DataReader Execute(string command, int commandType, DataParameter[] parameters, int commandTimeout)
		{
			Prepare(command, commandType, parameters);
			return new AdoDotNetDataReader(BaseCommand.ExecuteReader());
		}

		public override int ExecuteWithoutResults(string command, int commandType, DataParameter[] parameters, int commandTimeout)
		{
			Prepare(command, commandType, parameters);
			return BaseCommand.ExecuteNonQuery();
		}

		void Prepare(string text, int commandType, DataParameter[] parameters)
		{
			BaseCommand.CommandText = text;
			BaseCommand.CommandType = (CommandType)commandType;
			BaseCommand.Parameters.Clear();
			foreach (DataParameter p in parameters ?? new DataParameter[0])
			{
				IDbDataParameter parameter = BaseCommand.CreateParameter();
				parameter.ParameterName = p.Name;
				parameter.Value = p.Value ?? DBNull.Value;
				BaseCommand.Parameters.Add(parameter);
			}
		}
	}

	public class AdoDotNetDataReader : DataReader
	{
		readonly IDataReader reader;

		public AdoDotNetDataReader(IDataReader reader)
		{
			this.reader = reader;
		}

		public override bool Read() => reader.Read();
		public override int ItemCount => reader.FieldCount;
		public override string GetItemName(int index) => reader.GetName(index);
		public override object GetItem(int index) => reader.GetValue(index);
		public override bool IsNullItem(int index) => reader.IsDBNull(index);
		public override void Close() => reader.Close();
	}

	public class AdoDotNetDataTableReader : AdoDotNetDataReader
	{
		public AdoDotNetDataTableReader(DataTable table) : base(table.CreateDataReader()) { }
	}

	// Without an override, a type's objects are the provider's GetSchema collection of that name.
	public class AdoDotNetObjectEnumerator : DataObjectEnumerator
	{
		public DataConnection Connection { get; set; }

		public override DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters)
		{
			var conn = (DbConnection)Connection.GetLockedProviderObject();
			try
			{
				string[] values = restrictions == null ? null : Array.ConvertAll(restrictions, r => r?.ToString());
				DataTable table = conn.GetSchema(typeName, values);
				if (!string.IsNullOrEmpty(sort))
					table.DefaultView.Sort = sort;
				return new AdoDotNetDataTableReader(table.DefaultView.ToTable());
			}
			finally
			{
				Connection.UnlockProviderObject();
			}
		}
	}

	// The provider's registered classes, as the IDE asks for them by base type.
	public class AdoDotNetProviderObjectFactory
	{
		public virtual object CreateObject(Type objectType) => null;
	}

	// What the IDE knows of an ADO.NET data source, joined to its connection.
	public class AdoDotNetDataSourceInformation : DataSourceInformation
	{
		public AdoDotNetDataSourceInformation(DataConnection connection)
		{
			Connection = connection;
		}

		protected DataConnection Connection { get; }
	}

	// Maps a provider's native type names to the IDE's concepts.
	public abstract class AdoDotNetObjectConceptMapper
	{
		public abstract object MapValuesToConcept(string typeName, string conceptName, object[] values);
		protected abstract int GetProviderTypeFromNativeType(string nativeType);
		protected abstract Type GetFrameworkTypeFromNativeType(string nativeType);
		protected abstract DbType GetDbTypeFromNativeType(string nativeType);
	}

	public class AdoDotNetObjectIdentifierConverter : DataObjectIdentifierConverter
	{
		public AdoDotNetObjectIdentifierConverter(DataConnection connection)
		{
			Connection = connection;
		}

		protected DataConnection Connection { get; }
	}
}
