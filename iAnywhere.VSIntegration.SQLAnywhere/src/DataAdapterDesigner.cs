/*
 * Designer for a data adapter component that offers four designer verbs, each opening a modal
 * dialog built on the adapter. After the configuration wizard closes with OK, it reports a
 * property change to the designer host. When disposed, it removes from the container each command
 * the adapter holds that is not design-time visible.
 */
using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Reflection;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSIntegration.SQLAnywhere
{
	public class DataAdapterDesigner : ComponentDesigner
	{
		/// <summary>
		/// Built once in the constructor and returned unchanged by Verbs. The order of the Add
		/// calls sets the order in which the verbs appear.
		/// </summary>
		private DesignerVerbCollection _verbs;
		
		#region public DataAdapterDesigner()
		public DataAdapterDesigner()
		{
			_verbs = new DesignerVerbCollection();
			_verbs.Add( new DesignerVerb( Strings.GetString( "ConfigAdapter" ), 
				new EventHandler( this.onVerbConfigureDataAdapter ) ) );
			_verbs.Add( new DesignerVerb( Strings.GetString( "DesignDataForm" ),
				new EventHandler( this.onVerbDesignDataForm ) ) );
			_verbs.Add( new DesignerVerb( Strings.GetString( "GenerateDataSet" ), 
				new EventHandler( this.onVerbGenerateDataSet ) ) );
			_verbs.Add( new DesignerVerb( Strings.GetString( "PreviewData" ),
				new EventHandler( this.onVerbPreviewData ) ) );
		}
		#endregion
		
		public override void Initialize(IComponent component)
		{
			base.Initialize (component);
		}
		
		private void LaunchWizard()
		{
			DataAdapterWizard dlg = new DataAdapterWizard(Component);
			if(dlg.ShowDialog() == System.Windows.Forms.DialogResult.OK)
			{
				// A cancelled wizard raises no change notification.
				RaiseComponentChanged("AcceptChangesDuringFill");
			}
		}
		 
		public void RaiseComponentChanged(string propName)
		{
			// propName must name a public property of the adapter. Otherwise GetProperty returns
			// null and the GetValue call throws.
			Type comptype = Component.GetType();
			PropertyInfo propertyInfo = comptype.GetProperty(propName);
			object oldProp = propertyInfo.GetValue(Component, null);

			PropertyDescriptorCollection propertyDescriptorCollection =
			    TypeDescriptor.GetProperties(Component);
			PropertyDescriptor propertyDescriptor =
			    propertyDescriptorCollection.Find(propName, false);

			// Nothing changes the property between the two reads, so old and new hold the same
			// value. The call only notifies the component change service.
			object newProp = propertyInfo.GetValue(Component, null);
			this.RaiseComponentChanged(propertyDescriptor, oldProp, newProp);
		}

		public override void DoDefaultAction()
		{
			base.DoDefaultAction ();
		}

		public override DesignerVerbCollection Verbs
		{
			get{ return _verbs; }
		}
		
		private void onVerbConfigureDataAdapter(object sender, EventArgs e)
		{
			LaunchWizard();
		}
		
		private void onVerbGenerateDataSet(object sender, EventArgs e)
		{
			GenerateDataSetForm dlg = new GenerateDataSetForm(Component);
			dlg.ShowDialog();
		}
		
		private void onVerbPreviewData(object sender, EventArgs e)
		{
			PreviewDataForm dlg = new PreviewDataForm(Component);
			dlg.ShowDialog();
		}
		
		private void onVerbDesignDataForm(object sender, EventArgs e)
		{
			DataBindingForm dlg = new DataBindingForm(Component);
			dlg.ShowDialog();
		}
		
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				String[] commandNames = Utility.GetAllAdapterCommandNames();
				foreach(string cmdName in commandNames)
				{
					// Empty command slots are skipped. Visible commands stay in the container as
					// separate components, while hidden ones are removed along with the adapter.
					object obj = Utility.GetAdapterCommand(Component, cmdName);
					if(obj != null && !Utility.GetDesignTimeVisible(obj))
					{
						Component.Site.Container.Remove((IComponent)obj);
					}
				}
			}
			base.Dispose (disposing);
		}
	}
}
