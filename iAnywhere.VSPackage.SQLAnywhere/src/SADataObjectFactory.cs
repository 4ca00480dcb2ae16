/*
 * Creates SQL Anywhere connections for the shared integration layer, either straight from a
 * connection string or from one the user builds in a connection dialog.
 */
using EnvDTE;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    using iAnywhere.VSIntegration.SQLAnywhere;

    internal class SADataObjectFactory : DataObjectFactory
    {
        public override Connection CreateConnection(string connStr)
        {
            return new SAConnection(connStr);
        }

        public override Connection CreateConnectionDialog(System.Windows.Forms.IWin32Window parent)
        {
            // Passes null so the dialog opens with no connection string filled in.
            return CreateConnectionDialog2(parent, null);
        }
        
        
        public Connection CreateConnectionDialog2(System.Windows.Forms.IWin32Window parent, string connStr)
        {
            // When the caller gives no parent window, the IDE main window owns the dialog.
            System.Windows.Forms.IWin32Window owner = (parent != null)? parent : VSMainWin.CreateInstance();
            
            ConnectionStringForm form = new ConnectionStringForm();
            form.InitConnectionProperties(connStr);
            if(form.ShowDialog(owner) == System.Windows.Forms.DialogResult.OK)
            {
                return new SAConnection(form.ConnectionStringValue);
            }

            // Returns null on Cancel or any result other than OK, so callers must check for it.
            return null;    
        }
    }
}
