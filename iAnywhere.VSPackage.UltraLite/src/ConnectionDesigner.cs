using System.ComponentModel;
using System.ComponentModel.Design;
using System.Resources;
using System.Windows.Forms.Design;

namespace iAnywhere.VSPackage.UltraLite
{
	/// <summary>
	/// Summary description for ConnectionDesigner.
	/// </summary>
	public class ConnectionDesigner : System.ComponentModel.Design.ComponentDesigner
	{
		public ConnectionDesigner()
		{
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				//
				// Remove the connection from all the command objects in this container.
				//
				foreach (object component in Component.Site.Container.Components)
				{
					if (!Utility.IsCommand(component))
					{
						continue;
					}

					// Only commands bound to this connection are cleared, so commands using other
					// connections keep theirs.
					if (Utility.GetConnection(component) == (object)Component)
					{
						Utility.SetConnection(component, null);
					}
				}
			}

			// Runs last because the loop above still needs Component and its Site.
			base.Dispose (disposing);
		}
	}
}
