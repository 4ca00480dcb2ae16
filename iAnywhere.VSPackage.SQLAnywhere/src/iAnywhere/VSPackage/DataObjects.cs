using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;

namespace iAnywhere.VSPackage
{
	/// <summary>
	/// A database object that the explorer shows: its name and owner, and the connection it
	/// belongs to.
	/// </summary>
	public abstract class DataObject
	{
		protected DataObject(string name, string owner, Connection connection)
		{
			Name = name;
			Owner = owner;
			Connection = connection;
		}

		public string Name { get; set; }
		public string Owner { get; }
		public Connection Connection { get; }
		public string NameOwner => string.IsNullOrEmpty(Owner) ? Name : Name + " (" + Owner + ")";
		public string OwnerName => string.IsNullOrEmpty(Owner) ? Name : Owner + "." + Name;

		/// <summary>
		/// What the IDE's properties window shows of the object.
		/// </summary>
		public virtual object GetProperties() => this;
	}

	/// <summary>
	/// A connection to a database, by its connection string: what it holds and its data.
	/// </summary>
	public abstract class Connection : DataObject
	{
		protected Connection(string connectionString) : base(null, null, null)
		{
			ConnectionString = connectionString;
		}

		public string ConnectionString { get; }
		public abstract void Open();
		public abstract void Close();
		public abstract bool IsOpen();
		public abstract bool SupportDataObject(DataObjectType type);

		/// <summary>
		/// The tables, views or procedures of the owners given (all when null), sorted.
		/// </summary>
		public abstract object[] EnumerateObjects(DataObjectType type, string[] owners, SortDataObject sort);

		/// <summary>
		/// The users whose objects the explorer shows at first.
		/// </summary>
		public abstract object[] GetDefaultUsers();
		public abstract string GetServerName();
		public abstract string GetCurrentUser();

		/// <summary>
		/// The rows of a table or view, or of a procedure's result; at most maxRows when limited.
		/// </summary>
		public abstract DataSet RetrieveData(string name, string owner, DataObjectType type, bool limitRows, int maxRows);
	}

	public abstract class Table : DataObject
	{
		protected Table(string name, string owner, Connection connection) : base(name, owner, connection) { }
		public abstract object[] GetColumns();
		public abstract DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host);
	}

	public abstract class View : DataObject
	{
		protected View(string name, string owner, Connection connection) : base(name, owner, connection) { }
		public abstract object[] GetColumns();
		public abstract DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host);
	}

	public abstract class Procedure : DataObject
	{
		protected Procedure(string name, string owner, Connection connection) : base(name, owner, connection) { }
		public abstract object[] GetParameters();
		public abstract DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host);
	}

	/// <summary>
	/// A column of a table or view, with its type.
	/// </summary>
	public class Column : DataObject
	{
		public Column(string name, string owner, Connection connection, string dataType, bool nullable) : base(name, owner, connection)
		{
			DataType = dataType;
			Nullable = nullable;
		}

		public string DataType { get; }
		public bool Nullable { get; }
	}

	/// <summary>
	/// A parameter of a procedure, with its type and kind.
	/// </summary>
	public class Parameter : DataObject
	{
		public Parameter(string name, string owner, Connection connection, string dataType, ParameterType type) : base(name, owner, connection)
		{
			DataType = dataType;
			Type = type;
		}

		public string DataType { get; }
		public ParameterType Type { get; }

		/// <summary>
		/// Whether it is a column of the procedure's result rather than an argument.
		/// </summary>
		public bool IsColumn() => Type == ParameterType.ResultsetVariable;
	}

	/// <summary>
	/// A user (owner) of the database.
	/// </summary>
	public class User
	{
		public User(string id)
		{
			Id = id;
		}

		public string Id { get; }
	}

	/// <summary>
	/// Makes a data source's connections, from a string or through its connection dialog.
	/// </summary>
	public abstract class DataObjectFactory
	{
		public abstract Connection CreateConnection(string connStr);
		public abstract Connection CreateConnectionDialog(System.Windows.Forms.IWin32Window parent);
	}

	/// <summary>
	/// What dropping a data object on a form generates: which parts the options ask for.
	/// </summary>
	public class CodeGenerationOptions
	{
		public CodeGenerationOptions(bool generateTableMappings, bool generateAdapterCommands, bool generateUserInterface)
		{
			GenerateTableMappings = generateTableMappings;
			GenerateAdapterCommands = generateAdapterCommands;
			GenerateUserInterface = generateUserInterface;
		}

		public bool GenerateTableMappings { get; }
		public bool GenerateAdapterCommands { get; }
		public bool GenerateUserInterface { get; }
	}

	/// <summary>
	/// Dropping a data object on a designer: the components it adds to the designer's host.
	/// </summary>
	public abstract class DragDropSupport
	{
		protected DragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host, DataObject dataObject)
		{
			Language = lang;
			Options = options;
			DTE = dte;
			Host = host;
			DataObject = dataObject;
		}

		public Language Language { get; }
		public CodeGenerationOptions Options { get; }
		public EnvDTE.DTE DTE { get; }
		public IDesignerHost Host { get; }
		public DataObject DataObject { get; }

		public abstract IComponent[] CreateComponents();
	}
}
