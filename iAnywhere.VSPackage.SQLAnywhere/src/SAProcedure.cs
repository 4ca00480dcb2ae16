/*
 * Represents a SQL Anywhere stored procedure, asking its connection for the parameter list and
 * handing drag-and-drop code generation to SADragDropSupport.
 */
using iAnywhere.Data.SQLAnywhere;
using EnvDTE;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    internal class SAProcedure : Procedure
    {
        public SAProcedure(string name, string owner, SAConnection conn) : base(name, owner, conn)
        {
        }

        public override object[] GetParameters()
        {
            // The cast relies on the constructor accepting only an SAConnection.
            return ((SAConnection)Connection).EnumerateParameters(Name, Owner);
        }

        public override DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, System.ComponentModel.Design.IDesignerHost host)
        {
            return new SADragDropSupport(lang, options, dte, host, this);
        }

    }
}
