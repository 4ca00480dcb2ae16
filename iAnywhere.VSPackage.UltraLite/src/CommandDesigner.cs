/*
 * Design-time designer for an UltraLite command component. When disposed, it clears every data
 * adapter slot in the same container that still holds this command. It hides the command from the
 * design surface in three cases: when the shared setting asks for invisible commands, when the
 * command is already marked not visible, or when its site name starts with one of the adapter
 * command prefixes.
 */
using System;
using System.Data.Common;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Collections;
using iAnywhere.Data.UltraLite;

namespace iAnywhere.VSPackage.UltraLite
{
	public class CommandDesigner : ComponentDesigner
	{
		public CommandDesigner()
		{
		}

		protected override void Dispose( bool disposing )
		{
			if (disposing)
			{
                string[] cmdNames = Utility.GetAllAdapterCommandNames();
				foreach (object comp in this.Component.Site.Container.Components)
				{
					if (Utility.IsDataAdapter(comp) == true)
					{
						foreach (string cmdName in cmdNames)
						{
							// Only slots holding this exact instance are set to null, so no
							// adapter keeps a disposed command while its other commands stay
							// attached.
							if (Utility.GetAdapterCommand(comp, cmdName) == this.Component)
							{
								Utility.SetAdapterCommand(comp, null, cmdName);
							}
						}
					}
				}
			}
			base.Dispose(disposing);
		}

		protected override void PostFilterAttributes(System.Collections.IDictionary attributes)
		{
			if (Utility.CreateInvisibleCommand == true
				|| Utility.GetDesignTimeVisible(this.Component) == false
				|| this.IsInvisibleCommand() == true)
			{
				attributes[typeof(DesignTimeVisibleAttribute)]
					= new DesignTimeVisibleAttribute(false);
				// Refresh clears cached descriptor data so later lookups see the changed
				// visibility.
				TypeDescriptor.Refresh(this.Component);
			}

			base.PostFilterAttributes (attributes);
		}

		private bool IsInvisibleCommand()
		{
			string siteName = this.Component.Site.Name;

			// An index of 0 means a case-sensitive prefix match, so a site named ulSelectCommand1
			// also counts as invisible.
			if (siteName.IndexOf("ulSelectCommand") == 0
				|| siteName.IndexOf("ulInsertCommand") == 0
				|| siteName.IndexOf("ulUpdateCommand") == 0
				|| siteName.IndexOf("ulDeleteCommand") == 0)
			{
				return true;
			}

			return false;
		}
	}
}
