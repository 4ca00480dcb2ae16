/*
 * Builds the object-tree nodes for tables, views and procedures, plus their columns and
 * parameters, and loads children only on demand. Each collection node's Load opens the connection
 * and asks the ancestor connection node's Connection to enumerate one object type under its owners
 * filter and sort option. It then wraps each result in a child node. Table, view and procedure
 * nodes start with a hidden child and fill in columns or parameters when loaded, and
 * SETreeNodeView reuses the table logic by overriding GetColumns. DataSourceInfo carries the
 * data-source name, code base and factory type handed to QueryFile when data is retrieved.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSIntegration.SQLAnywhere;
using Marshal = System.Runtime.InteropServices.Marshal;
using TreeNode = System.Windows.Forms.TreeNode;
using Form = System.Windows.Forms.Form;
using RegistryKey = Microsoft.Win32.RegistryKey;
using Registry = Microsoft.Win32.Registry;
using ShellPackage = Microsoft.VisualStudio.Shell.Package;
using EnvDTE;
using Microsoft.VisualStudio.CommandBars;

namespace iAnywhere.VSPackage.SQLAnywhere
{
    class SETreeNodeTables : SETreeNodeDBObjectCollection
    {
        public SETreeNodeTables(SAPackage package)
            : base(Strings.GetString("Tables"), SETreeNodeImage.Tables, SETreeNodeImage.Tables, package)
        {
        }
        /// <summary>
        /// Does nothing once Loaded is true. Loaded is set only after all children are added and
        /// the hidden child is removed, so an exception leaves it false and a later Load call tries
        /// again.
        /// </summary>
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = this.GetConnectionNode();
                    // Tables come from the connection held by the ancestor connection node and are
                    // limited by its OwnersFilter. A null result adds no children but still marks
                    // the node as loaded.
                    object[] tables = connNode.Connection.EnumerateObjects(iAnywhere.VSPackage.DataObjectType.Table, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (tables != null)
                    {
                        // The foreach casts each object element to Table, so an element of another
                        // type throws InvalidCastException, which the catch below passes to
                        // DisplayLoadingError.
                        foreach (Table table in tables)
                        {
                            SETreeNodeTable tableNode = new SETreeNodeTable(Package, table);
                            Nodes.Add(tableNode);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception e)
                {
                    DisplayLoadingError(e);
                }
            }
        }
    }

    class SETreeNodeTable : SETreeNode
    {
        public SETreeNodeTable(SAPackage package, DataObject table)
            : base(table.Name, SETreeNodeImage.Table, SETreeNodeImage.Table, package, table)
        {
            // Columns are not fetched at construction; Load removes this hidden child once the
            // real column nodes have been added.
            AddHiddenChild();
            // RetrieveData is handled by this class's OnMenuClick, and every other item falls
            // through to the base class.
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.RetrieveData, SEContextMenuItem.Refresh, SEContextMenuItem.Separator, SEContextMenuItem.Properties };
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("Table"));
        }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    // GetColumns is virtual, so for an SETreeNodeView this calls the View override
                    // and the same loop builds view columns.
                    object[] columns = GetColumns();
                    if (columns != null && columns.Length > 0)
                    {
                        foreach (Column column in columns)
                        {
                            SETreeNodeColumn columnNode = new SETreeNodeColumn(Package, column);
                            Nodes.Add(columnNode);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception e)
                {
                    DisplayLoadingError(e);
                }
            }
        }
        /// <summary>
        /// SETreeNodeView overrides this. The base version casts DataObject to Table, which throws
        /// InvalidCastException for any other type.
        /// </summary>
        protected virtual object[] GetColumns()
        {
            return ((Table)this.DataObject).GetColumns();
        }
        public override void OnMenuClick(SEContextMenuItem menuItem)
        {
            if (menuItem == SEContextMenuItem.RetrieveData)
                RetrieveData();
            else
                base.OnMenuClick(menuItem);
        }
        void RetrieveData()
        {
            SETreeNodeConnection connNode = this.GetConnectionNode();
            // Chooses the object type from the runtime class name. For an SETreeNodeView the name
            // ends in "View", so View is passed, while SETreeNodeTable gives Table.
            string type = this.GetType().Name.EndsWith("View") ? DataObjectType.View.ToString() : DataObjectType.Table.ToString();
            // Writes a query file for this object from the connection string and DataSourceInfo of
            // the ancestor connection node, then opens that file in the IDE's primary view.
            string queryFilePath = QueryFile.CreateQueryFile(connNode.Connection.ConnectionString, connNode.DataSourceInfo, DataObject.Name, DataObject.Owner, type);
            ((DTE)Package.DTE).ItemOperations.OpenFile(queryFilePath, EnvDTE.Constants.vsViewKindPrimary);            
        }
    }

    class SETreeNodeColumn : SETreeNode
    {
        public SETreeNodeColumn(SAPackage package, Column column)
            : base(column.Name, SETreeNodeImage.Column, SETreeNodeImage.Column, package, column)
        {
            // Column nodes get no hidden child, so there is nothing under them to expand.
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Properties };
        }
    }

    class SETreeNodeViews : SETreeNodeDBObjectCollection
    {
        public SETreeNodeViews(SAPackage package)
            : base(Strings.GetString("Views"), SETreeNodeImage.Tables, SETreeNodeImage.Tables, package)
        {
        }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = this.GetConnectionNode();
                    // Works like the tables collection but asks for DataObjectType.View, and each
                    // element must be a View for the foreach cast to succeed.
                    object[] views = connNode.Connection.EnumerateObjects(iAnywhere.VSPackage.DataObjectType.View, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (views != null)
                    {
                        foreach (View view in views)
                        {
                            SETreeNodeView viewNode = new SETreeNodeView(Package, view);
                            Nodes.Add(viewNode);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception e)
                {
                    DisplayLoadingError(e);
                }
            }
        }
    }

    class SETreeNodeView : SETreeNodeTable
    {
        /// <summary>
        /// The base table constructor already adds the hidden child and the table menu, including
        /// RetrieveData. Only the image is replaced here, and SelectedImageIndex is copied so the
        /// icon stays the same when the node is selected.
        /// </summary>
        public SETreeNodeView(SAPackage package, DataObject view)
            : base(package, view)
        {
            this.ImageIndex = 9;
            this.SelectedImageIndex = this.ImageIndex;
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("View"));
        }
        protected override object[] GetColumns()
        {
            return ((View)this.DataObject).GetColumns();
        }
    }


    class SETreeNodeProcedures : SETreeNodeDBObjectCollection
    {
        public SETreeNodeProcedures(SAPackage package)
            : base(Strings.GetString("Procedures"), SETreeNodeImage.Procedures, SETreeNodeImage.Procedures, package)
        {
        }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    SETreeNodeConnection connNode = this.GetConnectionNode();
                    object[] procedures = connNode.Connection.EnumerateObjects(iAnywhere.VSPackage.DataObjectType.Procedure, connNode.OwnersFilter, PackageOptions.SortDataObject);
                    if (procedures != null)
                    {
                        foreach (Procedure procedure in procedures)
                        {
                            SETreeNodeProcedure procedureNode = new SETreeNodeProcedure(Package, procedure);
                            this.Nodes.Add(procedureNode);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception e)
                {
                    DisplayLoadingError(e);
                }
            }
        }
    }

    class SETreeNodeProcedure : SETreeNode
    {
        public SETreeNodeProcedure(SAPackage package, DataObject proc)
            : base(proc.Name, SETreeNodeImage.Procedure, SETreeNodeImage.Procedure, package, proc)
        {
            AddHiddenChild();
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Refresh, SEContextMenuItem.Separator, SEContextMenuItem.Properties };
        }
        public override object GetProperties()
        {
            return new DataObjectProperties(this.DataObject.Name, this.DataObject.Owner, Strings.GetString("Procedure"));
        }
        public override void Load()
        {
            if (!this.Loaded)
            {
                this.CollapseAfterExpand = false;
                try
                {
                    OpenConnection();
                    // If DataObject is not a Procedure, the as cast yields null and the next line
                    // throws, which the catch reports through DisplayLoadingError.
                    Procedure procedure = this.DataObject as Procedure;
                    object[] parameters = procedure.GetParameters();
                    // Empty and null parameter lists are treated alike: no child nodes are added,
                    // but the hidden child is still removed and the node counts as loaded.
                    if (parameters != null && parameters.Length > 0)
                    {
                        foreach (Parameter parameter in parameters)
                        {
                            SETreeNodeParameter parameterNode = new SETreeNodeParameter(Package, parameter);
                            this.Nodes.Add(parameterNode);
                        }
                    }
                    RemoveHiddenChild();
                    this.Loaded = true;
                }
                catch (Exception e)
                {
                    DisplayLoadingError(e);
                }
            }
        }
    }

    class SETreeNodeParameter : SETreeNode
    {
        /// <summary>
        /// Parameter nodes are leaves with only a Properties menu item.
        /// </summary>
        public SETreeNodeParameter(SAPackage package, Parameter parm)
            : base(parm.Name, SETreeNodeImage.Parameter, SETreeNodeImage.Parameter, package, parm)
        {
            this.MenuItems = new SEContextMenuItem[] { SEContextMenuItem.Properties };
            // Replaces the image set by the base constructor with one of two indexes, chosen by
            // whether the parameter IsColumn. The selected image is then kept equal to it.
            this.ImageIndex = parm.IsColumn() ? 0 : 4;
            this.SelectedImageIndex = this.ImageIndex;
        }
    }

    class DataSourceInfo
    {
        public DataSourceInfo(string name, string codeBase, string dataObjectFactory)
        {
            Name = name;
            CodeBase = codeBase;
            DataObjectFactory = dataObjectFactory;
        }
        /// <summary>
        /// Describes this package's own data source. The code base is the executing assembly's full
        /// name, and the factory is given as a type-name string rather than a type.
        /// </summary>
        public static DataSourceInfo GetSADataSourceInfo()
        {
            return new DataSourceInfo("SQL Anywhere", System.Reflection.Assembly.GetExecutingAssembly().FullName, "iAnywhere.VSPackage.SQLAnywhere.SADataObjectFactory");
        }
        public string Name;
        public string CodeBase;
        public string DataObjectFactory;
    }
}
