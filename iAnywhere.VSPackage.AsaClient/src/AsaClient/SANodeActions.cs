/*
 * Defines table, view and procedure nodes that specialise the generic node types. Each answers
 * metadata requests by casting its connection to SAConnection and asking it to enumerate columns
 * or parameters for the node's name and owner. For drag-and-drop code generation, each node passes
 * itself, with the caller's language, options and host, to a new SADragDropSupport.
 */
using System;
using System.CodeDom;
using System.ComponentModel.Design;

namespace iAnywhere.VSPackage.AsaClient
{
	//------------------------------------------
	// Node for a Table
	//------------------------------------------
	class SATable : Table
	{
		public SATable(String name, String owner, SAConnection conn) : base(name, owner, conn) { }

		public override Object[] GetColumns()
		{
			// Casting through object compiles whatever the declared type of Connection is; the
			// check happens at run time, so a connection that is not an SAConnection throws
			// InvalidCastException here.
			SAConnection saConn = (SAConnection)(object)this.Connection;
			return saConn.EnumerateColumns(this.Name, this.Owner);
		}

        public override DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host)
        {
            return new SADragDropSupport(lang, options, dte, host, this);
        }
	} // End of SATable class

	//------------------------------------------
	// Node for a View
	//------------------------------------------
	class SAView : View
	{
		public SAView(String name, String owner, SAConnection conn) : base(name, owner, conn) { }

		public override Object[] GetColumns()
		{
			// The cast is checked at run time, as in SATable.
			SAConnection saConn = (SAConnection)(object)this.Connection;
			return saConn.EnumerateColumns(this.Name, this.Owner);
		}

        public override DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host)
        {
            return new SADragDropSupport(lang, options, dte, host, this);
        }
	} // End of SAView class

	//------------------------------------------
	// Node for a Procedure
	//------------------------------------------
	class SAProcedure : Procedure
	{
		public SAProcedure(String name, String owner, SAConnection conn) : base(name, owner, conn) { }

		public override Object[] GetParameters()
		{
			SAConnection saConn = (SAConnection)(object)this.Connection;
			// Procedures enumerate parameters rather than columns, with the same name and owner
			// pair.
			return saConn.EnumerateParameters(this.Name, this.Owner);
		}

        public override DragDropSupport GetDragDropSupport(Language lang, CodeGenerationOptions options, EnvDTE.DTE dte, IDesignerHost host)
        {
            return new SADragDropSupport(lang, options, dte, host, this);
        }
	}
}
