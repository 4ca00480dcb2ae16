/*
 * Generates insert, update and delete commands for a ULDataAdapter from its select command, with
 * DbCommandBuilder doing the generation. Setting DataAdapter links both sides: it clears the old
 * adapter's CommandBuilder, refreshes the schema when the adapter changes and registers this
 * builder on the new one. Parameters use positional "?" placeholders and are filled from schema
 * rows. Each Get*Command call first checks that the adapter, its select command and that command's
 * connection exist, then binds the generated command to that connection and its current
 * transaction.
 */
namespace iAnywhere.Data.UltraLite
{

	public class ULCommandBuilder  : System.Data.Common.DbCommandBuilder
	{
		public ULCommandBuilder()  : base()
		{
			Init();
		}

		public ULCommandBuilder(ULDataAdapter adapter) : this()
		{
			DataAdapter = adapter;
		}

		private void Init()
		{
			RefreshSchema();
		}

		[System.ComponentModel.DefaultValue((string)null)]
		[System.ComponentModel.Description("The data adapter for which to automatically generate commands.")]
		new public ULDataAdapter  DataAdapter
		{
			get
			{
				return (ULDataAdapter) base.DataAdapter;
			}
			// The old adapter is unhooked before the base value changes; the new adapter learns of
			// this builder only after base.DataAdapter is set.
			set
			{
				if (DataAdapter != null)
				{
					// Set the previous adapters command to have its
					// CommandBuilder to null
					DataAdapter.CommandBuilder = null;
				}

				if (DataAdapter != value)
				{
					// Refresh the schema since we changed
					// the data adapter
					RefreshSchema();
				}
				base.DataAdapter = value;

				if (DataAdapter != null)
				{
					// Now that we are the commandbuilder's dataadapter,
					// our dataadapter needs to know who we are
					value.CommandBuilder = this;
				}
			}
		}

		/// <summary>
		/// Every parameter is input only; each schema column is copied only when it is not DBNull,
		/// and NumericPrecision and NumericScale are read as short and narrowed to byte.
		/// </summary>
		override protected void ApplyParameterInfo(System.Data.Common.DbParameter parameter, System.Data.DataRow row, System.Data.StatementType statementType, bool whereClause)
		{
			ULParameter ultralite_param = (ULParameter) parameter;
			ultralite_param.Direction = System.Data.ParameterDirection.Input;

			object obj_tmp;
			obj_tmp = row["ColumnSize"];
			if (!obj_tmp.Equals(System.DBNull.Value))
			    ultralite_param.Size = System.Convert.ToInt32(obj_tmp);
			
			obj_tmp = row["NumericPrecision"];
			if (!obj_tmp.Equals(System.DBNull.Value))
			    ultralite_param.Precision = System.Convert.ToByte((short)obj_tmp);
				
			obj_tmp = row["NumericScale"];
			if (!obj_tmp.Equals(System.DBNull.Value))
			    ultralite_param.Scale = System.Convert.ToByte((short)obj_tmp);
			
			obj_tmp = row["ProviderType"];
			if (!obj_tmp.Equals(System.DBNull.Value))
			    ultralite_param.ULDbType = (ULDbType) (obj_tmp);

			obj_tmp = row["AllowDBNull"];
			if (!obj_tmp.Equals(System.DBNull.Value))
			    ultralite_param.IsNullable = System.Convert.ToBoolean(obj_tmp);
		}

		
		override protected string GetParameterName(int index)
		{
			return "@p" + System.Convert.ToString(index);
		}

		override protected string GetParameterName(string parameterName)
		{
			return "@p" + parameterName;
		}

		/// <summary>
		/// The index is ignored because SendParameters binds values by collection position.
		/// </summary>
		override protected string GetParameterPlaceholder(int index)
		{
			return "?";
		}

		private void ULRowUpdatingHandler(object sender, ULRowUpdatingEventArgs evnt)
		{
			RowUpdatingHandler(evnt);
		}
		
		/// <summary>
		/// Passing the current adapter removes the handler; any other adapter gets it added.
		/// </summary>
		override protected void SetRowUpdatingHandler(System.Data.Common.DbDataAdapter adapter)
		{
				// if same, remove it
			if (adapter == DataAdapter)
			{
				((ULDataAdapter) adapter).RowUpdating -= new ULRowUpdatingEventHandler(ULRowUpdatingHandler);
				return;
			}
			// else , add it
			((ULDataAdapter) adapter).RowUpdating += new ULRowUpdatingEventHandler(ULRowUpdatingHandler);
		}

		/// <summary>
		/// Generated commands use Text, return nothing to the row and run on the select command's
		/// connection; the transaction is left null here and set later by PrepareCommand.
		/// </summary>
		override protected System.Data.Common.DbCommand InitializeCommand(System.Data.Common.DbCommand command)
		{
			if (command == null)
				command = new ULCommand();
			command.CommandType = System.Data.CommandType.Text;
			command.UpdatedRowSource = System.Data.UpdateRowSource.None;
			command.Connection = DataAdapter.SelectCommand.Connection;
			command.Transaction = null;
			return command;
		}
	
		// Helper that consolidates the preparation of the specified command.
		private ULCommand PrepareCommand(ULCommand cmd)
		{
			cmd.Connection = DataAdapter.SelectCommand.Connection;
			// Taking the connection's open transaction lets the command pass Validate, which
			// rejects a command without a transaction while the connection has one.
			cmd.Transaction = cmd.Connection.Transaction;
			return cmd;
		}

		new public ULCommand GetInsertCommand(bool useColumnsForParameterNames)
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand)base.GetInsertCommand(useColumnsForParameterNames);
			
			return PrepareCommand(cmd);
		}

		new public ULCommand GetInsertCommand()
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand) base.GetInsertCommand();

			return PrepareCommand(cmd);
		}

		new public ULCommand GetDeleteCommand(bool useColumnsForParameterNames)
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand) base.GetDeleteCommand(useColumnsForParameterNames);

			return PrepareCommand(cmd);
		}

		new public ULCommand GetDeleteCommand()
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand) base.GetDeleteCommand();
			
			return PrepareCommand(cmd);
		}

		new public ULCommand GetUpdateCommand(bool useColumnsForParameterNames)
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand) base.GetUpdateCommand(useColumnsForParameterNames);
			
			return PrepareCommand(cmd);
		}

		new public ULCommand GetUpdateCommand()
		{
			CheckAdapter();
			ULCommand cmd = (ULCommand) base.GetUpdateCommand();
			
			return PrepareCommand(cmd);
		}

		/// <summary>
		/// Each check names the first missing piece in its error, in the order adapter, select
		/// command, connection.
		/// </summary>
		private void CheckAdapter()
		{
			if (DataAdapter == null)
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "DataAdapter"));
			if (DataAdapter.SelectCommand == null)
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "DataAdapter.SelectCommand"));
			if (DataAdapter.SelectCommand.Connection == null)
				throw new System.InvalidOperationException(
						ULRes.GetString(ULResID.IDS_AMP_PROP_NOT_INITIALIZED1, "DataAdapter.SelectCommand.Connection"));
		}
	}
}
