/*
 * Represents a SQL Anywhere view, listing its columns through the owning connection and building
 * drag-and-drop support with SADragDropSupport.
 */
using EnvDTE;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal class SAView : View
    {
        public SAView(string name, string owner, SAConnection conn) : base(name, owner, conn)
        {
        }

        public override object[] GetColumns()
        {
            // The cast holds because the constructor accepts only an SAConnection.
            return ((SAConnection)Connection).EnumerateColumns(Name, Owner);
        }

        public override DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, System.ComponentModel.Design.IDesignerHost host)
        {
            return new SADragDropSupport(lang, options, dte, host, this);
        }

    }
}
