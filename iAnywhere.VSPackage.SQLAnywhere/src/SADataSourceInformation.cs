/*
 * Describes SQL Anywhere syntax and capabilities to the Visual Studio data tools by registering
 * property values at construction. SADataObjectIdentifierConverter reads the quote properties back
 * from the connection's source information when it wraps identifier parts.
 */
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataSourceInformation : AdoDotNetDataSourceInformation {
		internal const string Catalog = "";
		/// <summary>
		/// Both quotes are a double quote character, so the converter turns a part such as Orders
		/// into "Orders".
		/// </summary>
		internal const string OpenQuote = "\"";
		internal const string CloseQuote = "\"";

		public SADataSourceInformation(DataConnection connection) : base(connection) {
			base.AddProperty(DataSourceInformation.DefaultSchema);
			base.AddProperty(DataSourceInformation.DefaultCatalog, Catalog);
			base.AddProperty(DataSourceInformation.DefaultSchema, null);
			base.AddProperty(DataSourceInformation.SupportsAnsi92Sql, true);
			base.AddProperty(DataSourceInformation.SupportsQuotedIdentifierParts, true);
			base.AddProperty(DataSourceInformation.IdentifierOpenQuote, OpenQuote);
			base.AddProperty(DataSourceInformation.IdentifierCloseQuote, CloseQuote);
			base.AddProperty(DataSourceInformation.ServerSeparator, ".");
			// Catalogs are reported as unsupported while schemas are supported, both using a dot
			// separator.
			base.AddProperty(DataSourceInformation.CatalogSupported, false);
			base.AddProperty(DataSourceInformation.CatalogSupportedInDml, false);
			base.AddProperty(DataSourceInformation.SchemaSupported, true);
			base.AddProperty(DataSourceInformation.SchemaSupportedInDml, true);
			base.AddProperty(DataSourceInformation.SchemaSeparator, ".");
			// Parameters carry a colon prefix that counts as part of the parameter name itself.
			base.AddProperty(DataSourceInformation.ParameterPrefix, ":");
			base.AddProperty(DataSourceInformation.ParameterPrefixInName, true);

			base.AddProperty(DataSourceInformation.SupportsCommandTimeout, false);
			base.AddProperty(DataSourceInformation.CommandDeriveParametersSupport, 7);
			base.AddProperty(DataSourceInformation.CommandDeriveSchemaSupport, 7);
			base.AddProperty(DataSourceInformation.CommandExecuteSupport, 7);
			// Input, output and return-value parameter directions are combined as flags.
			base.AddProperty(DataSourceInformation.CommandParameterSupport, DataParameterDirection.In | DataParameterDirection.Out | DataParameterDirection.ReturnValue);
		}
	}
}
