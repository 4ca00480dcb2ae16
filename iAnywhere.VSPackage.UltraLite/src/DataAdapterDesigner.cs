using System;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Data;
using System.Resources;
using System.Reflection;
using System.Windows.Forms.Design;

namespace iAnywhere.VSPackage.UltraLite
{
    /// <summary>
    /// Summary description for DataAdapterDesigner.
    /// </summary>
    public class DataAdapterDesigner : System.ComponentModel.Design.ComponentDesigner
    {
        public DataAdapterDesigner()
        {
        }

        /// <summary>
        /// Fires a ComponentChanged event for the specified property. It looks up the value of the specified property
        /// using reflection and then calls ComponentChanged.
        /// </summary>
        public void RaiseComponentChanged(string propName)
        {
            // propName must name a public property of the component, or the lookups below return
            // null.
            Type type = Component.GetType();
            PropertyInfo pi = type.GetProperty( propName );
            object oldValue = pi.GetValue( Component, null );
            PropertyDescriptorCollection pds = TypeDescriptor.GetProperties( Component );
            PropertyDescriptor pd = pds.Find( propName, false );
            object newValue = pi.GetValue( Component, null );
            
            // Passing the property descriptor lets the designer record which property changed, not
            // just that the component did.
            base.RaiseComponentChanged( pd, oldValue, newValue );
        }

        /// <summary>
        /// Convenience routine to dispose of a data adapter's sub-commands
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if ( disposing )
            {
                string[]            commandNames = Utility.GetAllAdapterCommandNames();

                for ( int i = 0; i < commandNames.Length; i++ )
                {
                    string          name = commandNames[ i ];
                    // The adapter may leave any of these command slots empty, so a null result is
                    // skipped.
                    object          command = Utility.GetAdapterCommand( Component, name );
                
                    if ( command == null ) { continue; }
                    // Commands visible at design time were placed by the user and stay in the
                    // container; only hidden ones go.
                    if ( Utility.GetDesignTimeVisible( command ) ) { continue; }

                    // sub-commands are private implementation details of the data adapter; they
                    // have no value once the data adapter has been disposed
                    Component.Site.Container.Remove( (IComponent)command );
                }
            }
            
            // Called after the loop because removing the sub-commands still needs Component and
            // its Site.
            base.Dispose( disposing );
        }
    }
}
