// Stand-in for the IDE's data tools (Microsoft.VisualStudio.Data), which can't be had: the base
// classes a data provider derives from, with only the members the providers here call. The IDE
// creates the provider's registered classes, joins the connection support to a DataConnection and
// asks it for its services; these bases do that part, and the AdoDotNet ones (AdoDotNet.cs) do
// their ADO.NET work for real over the provider that DbProviderFactories names.
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml;

namespace Microsoft.VisualStudio.Data
{
	// The properties of a connection, as the connection dialog edits them.
	public abstract class DataConnectionProperties
	{
		public abstract object this[string propertyName] { get; set; }
		public abstract void Reset();
		public abstract void Reset(string propertyName);
		public abstract void Parse(string s);
		public abstract string ToFullString();
		public virtual bool IsComplete => true;
		public virtual bool IsSensitive(string propertyName) => false;
	}

	// The connection dialog's page: it shows and edits a DataConnectionProperties.
	public class DataConnectionUIControl : UserControl
	{
		public DataConnectionProperties ConnectionProperties { get; private set; }

		public virtual void Initialize(object connectionProperties)
		{
			ConnectionProperties = (DataConnectionProperties)connectionProperties;
		}

		public virtual void LoadProperties()
		{
		}
	}

	[Flags]
	public enum DataParameterDirection { In = 1, Out = 2, InOut = 3, ReturnValue = 4 }

	public class DataParameter
	{
		public string Name { get; set; }
		public object Value { get; set; }
		public string Type { get; set; }
		public int Size { get; set; }
		public DataParameterDirection Direction { get; set; } = DataParameterDirection.In;
	}

	// Rows of a command's or an enumeration's result, item by item.
	public abstract class DataReader : IDisposable
	{
		public abstract bool Read();
		public abstract int ItemCount { get; }
		public abstract string GetItemName(int index);
		public abstract object GetItem(int index);
		public abstract bool IsNullItem(int index);
		public abstract void Close();

		public virtual object GetItem(string name)
		{
			for (int i = 0; i < ItemCount; i++)
				if (string.Equals(GetItemName(i), name, StringComparison.OrdinalIgnoreCase)) return GetItem(i);
			throw new ArgumentException(name);
		}

		public void Dispose() => Close();
	}

	// What the IDE knows of the data source: named values such as IdentifierOpenQuote.
	public class DataSourceInformation
	{
		public const string DefaultSchema = "DefaultSchema";
		public const string DefaultCatalog = "DefaultCatalog";
		public const string IdentifierOpenQuote = "IdentifierOpenQuote";
		public const string IdentifierCloseQuote = "IdentifierCloseQuote";
		public const string SupportsAnsi92Sql = "SupportsAnsi92Sql";
		public const string SupportsQuotedIdentifierParts = "SupportsQuotedIdentifierParts";
		public const string ServerSeparator = "ServerSeparator";
		public const string CatalogSupported = "CatalogSupported";
		public const string CatalogSupportedInDml = "CatalogSupportedInDml";
		public const string SchemaSupported = "SchemaSupported";
		public const string SchemaSupportedInDml = "SchemaSupportedInDml";
		public const string SchemaSeparator = "SchemaSeparator";
		public const string ParameterPrefix = "ParameterPrefix";
		public const string ParameterPrefixInName = "ParameterPrefixInName";
		public const string SupportsCommandTimeout = "SupportsCommandTimeout";
		public const string CommandDeriveParametersSupport = "CommandDeriveParametersSupport";
		public const string CommandDeriveSchemaSupport = "CommandDeriveSchemaSupport";
		public const string CommandExecuteSupport = "CommandExecuteSupport";
		public const string CommandParameterSupport = "CommandParameterSupport";

		readonly Dictionary<string, object> properties = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

		public virtual object this[string propertyName] => properties.TryGetValue(propertyName, out object value) ? value : null;

		public bool Contains(string propertyName) => properties.ContainsKey(propertyName);

		protected void AddProperty(string propertyName) => AddProperty(propertyName, null);

		protected void AddProperty(string propertyName, object value) => properties[propertyName] = value;
	}

	// The provider's side of one connection; the IDE sets Site to the DataConnection it belongs to.
	public abstract class DataConnectionSupport
	{
		public object Site { get; set; }
		public abstract string ConnectionString { get; set; }
		public abstract object ProviderObject { get; }
		public abstract bool Open(bool doPromptCheck);
		public abstract void Close();
		public abstract DataReader Execute(string command, int commandType, DataParameter[] parameters, int commandTimeout);
		public abstract int ExecuteWithoutResults(string command, int commandType, DataParameter[] parameters, int commandTimeout);
		public virtual int BeginTransaction() => throw new NotSupportedException();
		public virtual int CommitTransaction() => throw new NotSupportedException();
		public virtual int RollbackTransaction() => throw new NotSupportedException();

		public object GetService(Type serviceType) => GetServiceImpl(serviceType);

		protected virtual DataSourceInformation CreateDataSourceInformation() => new DataSourceInformation();

		protected virtual DataObjectIdentifierConverter CreateObjectIdentifierConverter() => new DataObjectIdentifierConverter();

		protected virtual object GetServiceImpl(Type serviceType) =>
			serviceType == typeof(DataSourceInformation) ? CreateDataSourceInformation()
			: serviceType == typeof(DataObjectIdentifierConverter) ? CreateObjectIdentifierConverter() : (object)null;
	}

	// A connection as the IDE holds it: the provider's support, its services and its lock.
	public class DataConnection
	{
		DataSourceInformation sourceInformation;

		public DataConnection(DataConnectionSupport connectionSupport)
		{
			ConnectionSupport = connectionSupport;
			connectionSupport.Site = this;
		}

		public DataConnectionSupport ConnectionSupport { get; }

		public DataSourceInformation SourceInformation =>
			sourceInformation ?? (sourceInformation = (DataSourceInformation)ConnectionSupport.GetService(typeof(DataSourceInformation)));

		public object GetService(Type serviceType) => ConnectionSupport.GetService(serviceType);

		public object GetLockedProviderObject()
		{
			Monitor.Enter(this);
			return ConnectionSupport.ProviderObject;
		}

		public void UnlockProviderObject() => Monitor.Exit(this);
	}

	// Identifiers in full (catalog, schema, name, ...) and as a user writes them.
	public class DataObjectIdentifierResolver
	{
		public object[] ContractIdentifier(string typeName, object[] fullIdentifier) => QuickContractIdentifier(typeName, fullIdentifier);

		public object[] ExpandIdentifier(string typeName, object[] partialIdentifier) => QuickExpandIdentifier(typeName, partialIdentifier);

		protected virtual object[] QuickContractIdentifier(string typeName, object[] fullIdentifier) => (object[])fullIdentifier?.Clone();

		protected virtual object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier) => (object[])partialIdentifier?.Clone();
	}

	public class DataObjectIdentifierConverter
	{
		// The identifier's non-empty parts, formatted and joined with dots.
		public string ConvertToString(string typeName, object[] identifier, bool withQuotes = true)
		{
			var parts = new List<string>();
			foreach (object part in identifier ?? new object[0])
			{
				string text = FormatPart(typeName, part, withQuotes);
				if (!string.IsNullOrEmpty(text)) parts.Add(text);
			}
			return string.Join(".", parts);
		}

		protected virtual string FormatPart(string typeName, object identifierPart, bool withQuotes) => identifierPart?.ToString();
	}

	// Enumerates a type's objects (tables, columns, ...) for the IDE's explorer.
	public abstract class DataObjectEnumerator
	{
		public abstract DataReader EnumerateObjects(string typeName, object[] items, object[] restrictions, string sort, object[] parameters);
	}

	// A command of the IDE's menus: its group and id.
	public class OleCommand
	{
		public OleCommand(Guid groupGuid, int commandId)
		{
			GroupGuid = groupGuid;
			CommandId = commandId;
		}

		public Guid GroupGuid { get; }
		public int CommandId { get; }
	}

	public class OleCommandStatus
	{
		public bool Supported { get; set; }
		public bool Visible { get; set; }
		public bool Enabled { get; set; }
	}

	public enum OleCommandTextType { None, Name, Status }

	public enum OleCommandExecutionOption { DoDefault, PromptUser, DoNotPromptUser, ShowHelp }

	// The explorer's nodes of a connection: which are selected and the objects they stand for.
	public abstract class DataViewHierarchyAccessor
	{
		public abstract DataConnection Connection { get; }
		public abstract IServiceProvider ServiceProvider { get; }
		public abstract int[] GetSelectedItems();
		public abstract object[] GetObjectIdentifier(int itemId);
	}

	// Handles the explorer's commands on a provider's nodes; without an override a command is not
	// the provider's.
	public class DataViewCommandHandler
	{
		public DataViewHierarchyAccessor DataViewHierarchyAccessor { get; set; }

		public virtual OleCommandStatus GetCommandStatus(int[] itemIds, OleCommand command, OleCommandTextType textType, OleCommandStatus status) => status;

		public virtual object ExecuteCommand(int itemId, OleCommand command, OleCommandExecutionOption executionOption, object arguments) =>
			throw new NotSupportedException("command " + command.CommandId + " of " + command.GroupGuid);
	}

	// The provider's XML description, an embedded resource <name>.xml of its assembly.
	public class DataSupport
	{
		public DataSupport(string resourceName, Assembly assembly)
		{
			using (Stream xml = assembly.GetManifestResourceStream(resourceName + ".xml"))
			{
				if (xml == null)
					throw new ArgumentException("no resource " + resourceName + ".xml in " + assembly.GetName().Name);
				Document = new XmlDocument();
				Document.Load(xml);
			}
		}

		public XmlDocument Document { get; }
	}

	// The object types, their identifiers and how they are enumerated.
	public class DataObjectSupport : DataSupport
	{
		public DataObjectSupport(string resourceName, Assembly assembly) : base(resourceName, assembly) { }
	}

	// How the IDE's explorer shows the objects.
	public class DataViewSupport : DataSupport
	{
		public DataViewSupport(string resourceName, Assembly assembly) : base(resourceName, assembly) { }
	}
}
