/*
 * Represents a SQL Anywhere table, taking its column list from the owning connection and its
 * drag-and-drop code generation from SADragDropSupport.
 */
using EnvDTE;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal class SATable : Table
    {
        public SATable(string name, string owner, SAConnection conn) : base(name, owner, conn)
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
