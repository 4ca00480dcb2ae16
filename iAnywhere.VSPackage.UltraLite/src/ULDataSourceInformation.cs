/*
 * Declares the UltraLite connection properties that Visual Studio reads: no catalogs or schemas,
 * double-quote identifier quoting, colon-prefixed parameter names that include the prefix, and no
 * command timeout. ULDataObjectIdentifierConverter reads the quote values set here when it quotes
 * identifier parts.
 */
using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.UltraLite
{
	public class ULDataSourceInformation : DataSourceInformation 
	{
		public ULDataSourceInformation() : base() 
		{
			this.AddProperty( "DefaultSchema");
			this.AddProperty( "DefaultCatalog", null );
			this.AddProperty( "DefaultSchema", null );
			this.AddProperty( "SupportsAnsi92Sql", true);
			this.AddProperty( "SupportsQuotedIdentifierParts", true );
			this.AddProperty( "IdentifierOpenQuote", "\"");
			this.AddProperty( "IdentifierCloseQuote", "\"");
			this.AddProperty( "ServerSeparator", "." );
			this.AddProperty( "CatalogSupported", false);
			this.AddProperty( "CatalogSupportedInDml", false);
			this.AddProperty( "SchemaSupported", false );
			this.AddProperty( "SchemaSupportedInDml", false );
			this.AddProperty( "SchemaSeparator", "." );
			this.AddProperty( "ParameterPrefix", ":");
			this.AddProperty( "ParameterPrefixInName", true );
			this.AddProperty( "SupportsCommandTimeout", false );
		}
	}
}
