using System;

using EnvDTE;

namespace iAnywhere.VSPackage.SQLAnywhere {
	/// <summary>
	/// Adds a Browse Data command to the data view and passes every other command to the base
	/// handler.
	/// </summary>
	internal class DDEXDataViewCommandHandler : Microsoft.VisualStudio.Data.DataViewCommandHandler
	{
		// Data Command Set GUID  
		public static readonly Guid guidDataCmdSet = new Guid(@"501822E1-B5AF-11d0-B4DC-00A0C91506EF");

		// Browse Data Command ID (new cmdid)
		private const int cmdidDDEXBrowseData = 12384;

		/// <summary>
		/// Filter out the context information (commands) for the Data Provider's object explorer 
		/// tree structure.
		/// </summary>
		/// <param name="itemIds">Ids of currently selected items on the tree</param>
		/// <param name="command">Command that will be executed</param>
		/// <param name="textType">The type of text requested for the cmd (command name or status)</param>
		/// <param name="status"> Current on demand status</param>
		/// <returns> The final status of the command</returns>
		public override Microsoft.VisualStudio.Data.OleCommandStatus GetCommandStatus(int[] itemIds, Microsoft.VisualStudio.Data.OleCommand command, Microsoft.VisualStudio.Data.OleCommandTextType textType, Microsoft.VisualStudio.Data.OleCommandStatus status)
		{
			// Only this one command ID is claimed. Other IDs in the same group, and other groups,
			// go to the base.
			if (command.GroupGuid == guidDataCmdSet) 
			{
				switch(command.CommandId)
				{
					case cmdidDDEXBrowseData: 
						// Reported as enabled whatever the selection, so BrowseData must cope with
						// any selected node.
						status.Supported = true;
						status.Visible   = true;
						status.Enabled   = true;
						break;
					default: 
						base.GetCommandStatus(itemIds, command, textType, status);
						break;
				}
			}
			else 
				base.GetCommandStatus(itemIds, command, textType, status);
			
			return status;
		}

		/// <summary>
		/// Execute the extended command
		/// </summary>
		/// <param name="itemId">Selected item Id </param>
		/// <param name="executionOption">The execution option as defined by the VSCOMMANDEXECOPT enumeration.</param>
		/// <param name="command">Extended Command to execute</param>
		/// <param name="arguments">Any arguments passed to the command.</param>
		/// <returns>The result of the command.</returns>
		public override object ExecuteCommand(int itemId, Microsoft.VisualStudio.Data.OleCommand command, Microsoft.VisualStudio.Data.OleCommandExecutionOption executionOption, object arguments)
		{
			object obj = null;
			if(command.GroupGuid == guidDataCmdSet)
			{
				switch(command.CommandId)
				{
					case cmdidDDEXBrowseData:
						// Leaves obj null, so this command returns null.
						BrowseData();
						break;
					default:
						obj = base.ExecuteCommand(itemId, command, executionOption, arguments);
						break;
				}
			}
			else
				obj = base.ExecuteCommand(itemId, command, executionOption, arguments);

			return obj;
		}

		/// <summary>
		/// Create a query file for the selected table and open it in an editor.
		/// </summary>
		private void BrowseData()
		{
			// Uses only the first selected item and assumes at least one is selected.
			int[] objIds = DataViewHierarchyAccessor.GetSelectedItems();
			// Elements 2 and 1 of the identifier are passed to CreateQueryFile in that order.
			object[] obj = DataViewHierarchyAccessor.GetObjectIdentifier(objIds[0]);
			// The provider object is locked only long enough to read the connection string.
			System.Data.Common.DbConnection conn = DataViewHierarchyAccessor.Connection.GetLockedProviderObject() as System.Data.Common.DbConnection;
			string connString = conn.ConnectionString;
			DataViewHierarchyAccessor.Connection.UnlockProviderObject();
			string fileName = QueryFile.CreateQueryFile(connString, DataSourceInfo.GetSADataSourceInfo(), obj[2] as string, obj[1] as string, "Table"); 
			EnvDTE.DTE dte = DataViewHierarchyAccessor.ServiceProvider.GetService(typeof(EnvDTE.DTE)) as EnvDTE.DTE;
			dte.ItemOperations.OpenFile(fileName, "{00000000-0000-0000-0000-000000000000}");
		}
	}
} // end namespace
