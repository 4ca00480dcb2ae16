/*
 * Design-time support for a command component. When the designer is disposed, it clears the
 * command from every command slot of every data adapter in the same container that refers to it.
 * It also hides the command from the design surface in three cases: when invisible creation is on,
 * when the command is already not design-time visible, or when its site name has one of the
 * adapter command prefixes.
 */
using System;
using System.Collections;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	public class CommandDesigner : ComponentDesigner
	{
		public CommandDesigner()
		{
		}

		protected override void Dispose( bool disposing )
		{			
			if(disposing)
			{
				// if it's one of the adapter commands, then unhook it from the adapter.
				String[] commandNames = Utility.GetAllAdapterCommandNames();
				// The test is by reference, so only adapter slots that hold this exact command are
				// set to null.
				foreach(object designComponent in Component.Site.Container.Components)
				{
					if(Utility.IsDataAdapter(designComponent))
					{
						foreach(string cmdName in commandNames)
						{
							if(Utility.GetAdapterCommand(designComponent, cmdName) == Component)
								Utility.SetAdapterCommand(designComponent, null, cmdName);
						}
					}
				}
			}
			base.Dispose (disposing);
		}
		
		protected override void PostFilterAttributes(IDictionary attributes)
		{
			if(Utility.CreateInvisibleCommand || 
			    !Utility.GetDesignTimeVisible(Component) || 
			    IsInvisibleCommand())
			{
				// Overwriting the DesignTimeVisibleAttribute entry with false keeps the command
				// off the component tray. Refreshing the TypeDescriptor drops cached descriptors
				// so the new attribute is used.
				object attrKey = typeof(DesignTimeVisibleAttribute);
				object attrValue = new DesignTimeVisibleAttribute(false);
				attributes[attrKey] = attrValue;
				
				TypeDescriptor.Refresh(Component);
			}
			
			base.PostFilterAttributes (attributes);
		}
		
		private bool IsInvisibleCommand()
		{
			string name = Component.Site.Name;
			// This only matches a prefix. For example, "saSelectCommand1" gives index 0 and
			// matches, while "mySaSelectCommand" gives 2 and does not.
			if(name.IndexOf("saSelectCommand") == 0 || 
		 	   name.IndexOf("saInsertCommand") == 0 || 
		 	   name.IndexOf("saUpdateCommand") == 0 || 
		 	   name.IndexOf("saDeleteCommand") == 0)
				return true;
				
			return false;
		}
	}
}
