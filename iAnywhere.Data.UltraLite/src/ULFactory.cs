/*
 * Provider factory that hands out new UltraLite command, connection, command builder, data
 * adapter, parameter and connection-string builder objects through the DbProviderFactory API. The
 * private constructor and the static Instance field, set once by the static constructor, keep that
 * single instance the only one.
 */
using System.Data.Common;

namespace iAnywhere.Data.UltraLite {
    public sealed class ULFactory : DbProviderFactory
    {
        private ULFactory()
        {
        }

        public override DbCommand CreateCommand()
        {
            return new ULCommand();
        }

        public override DbConnection CreateConnection()
        {
            return new ULConnection();
        }

        public override DbCommandBuilder CreateCommandBuilder()
        {
            return new ULCommandBuilder();
        }

        public override DbDataAdapter CreateDataAdapter()
        {
            return new ULDataAdapter();
        }

        public override DbParameter CreateParameter()
        {
            return new ULParameter();
        }

        public override DbConnectionStringBuilder CreateConnectionStringBuilder()
        {
            return new ULConnectionStringBuilder();
        }

        /// <summary>
        /// No data-source enumerator is offered, so CreateDataSourceEnumerator keeps its base
        /// behavior.
        /// </summary>
        public override bool CanCreateDataSourceEnumerator
        {
            get { return false; }
        }

        public static readonly ULFactory Instance;

        static ULFactory()
        {
            Instance = new ULFactory();
        }
    }
}
