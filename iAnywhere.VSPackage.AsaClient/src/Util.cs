/*
 * Shared enums used across the package and the connection tree, a record of a data source's name,
 * code base and object factory, and a helper that turns an image into a COM IPictureDisp.
 */
using System.Drawing;
using System.Security.Cryptography;

using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.Win32;
using EnvDTE;

using stdole;
using System.Windows.Forms;

using iAnywhere.Data.AsaClient;
using iAnywhere.VSIntegration.AsaClient;

namespace iAnywhere.VSPackage
{
    public enum Language
    {
        CS, VB, Unsupported
    }
    public enum DataObjectType
    {
        Column, Connection, Parameter, Procedure, Table, View
    }
    public enum ParameterType
    {
        FunctionReturnValue, NormalParameter, ResultsetVariable, SqlState, SqlCode
    }
    public enum SortDataObject { NameOwner, OwnerName }
}

namespace iAnywhere.VSPackage.AsaClient
{
    /// <summary>
    /// Name is the value saved as "DataSource" in a connection's registry subkey.
    /// </summary>
    internal class DataSourceInfo
    {
        public string Name = null;
        public string CodeBase = null;
        public string DataObjectFactory = null;
        public DataSourceInfo(string name, string codeBase, string dataObjectFactory)
        {
            this.Name = name;
            this.CodeBase = codeBase;
            this.DataObjectFactory = dataObjectFactory;
        }
    }
    /// <summary>
    /// Separator is a divider entry placed between real items in a node's menu array.
    /// </summary>
    internal enum SEContextMenuItem
    {
        AddConnection, CloseConnection, DeleteConnection, Filter, Properties,
        Refresh, Rename, RetrieveData, Separator
    }
    /// <summary>
    /// Members are cast to int and used as tree image indices, so their order sets each node's
    /// image index.
    /// </summary>
    internal enum SETreeNodeImage
    {
        Column, ConnectionOpen, ConnectionClosed, Connections, Parameter, Procedure, 
        Procedures, Table, Tables, View, Views
    }

    // AxHost2
    // Expose a static function from AxHost
    internal class AxHost2 : AxHost
    {
		// AxHost's constructor requires a clsid. We don't care about that because
		// we will never instantiate AxHost2 object.
        private AxHost2() : base(null) { }
        /// <summary>
        /// Gives callers access to AxHost's protected static conversion without creating a control.
        /// </summary>
        public static IPictureDisp GetIPictureDispFromPicture(System.Drawing.Image image)
        {
            return (IPictureDisp)AxHost.GetIPictureDispFromPicture(image);
        }
    }
}
