/*
 * Formats one identifier part for the UltraLite connection, reading the open and close quote
 * strings from the connection's SourceInformation on each call. Null, non-string or blank parts
 * become an empty string. Otherwise the part is trimmed and, when quotes are requested, given a
 * quote on whichever side lacks one.
 */
using System;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.UltraLite {

	internal class ULDataObjectIdentifierConverter : AdoDotNetObjectIdentifierConverter {
		private DataConnection connection;

		public ULDataObjectIdentifierConverter( DataConnection connection )
			: base( connection ) {
			this.connection = connection;
		}

		protected override string FormatPart( string typeName,
			object identifierPart,
			bool withQuotes ) {
			if ( identifierPart == null ) {
				return string.Empty;
			}
			string openQuote = ( string ) connection.SourceInformation[ "IdentifierOpenQuote" ];
			string closeQuote = ( string ) connection.SourceInformation[ "IdentifierCloseQuote" ];

			string part = ( identifierPart is string ) ? ( ( string ) identifierPart ).Trim() : string.Empty;
			if ( part.Equals( string.Empty ) ) {
				return string.Empty;
			}

			// With double quotes, Orders becomes "Orders" and "Orders becomes "Orders"; a part
			// that is already quoted is returned trimmed.
			if ( withQuotes && ( !IsQuoted( part ) ) ) {
				if ( !part.StartsWith( openQuote ) ) {
					part = openQuote + part;
				}
				if ( !part.EndsWith( closeQuote ) ) {
					part += closeQuote;
				}
			}
			return part;
		}

		private bool IsQuoted( string value ) {
			string openQuote = ( string ) connection.SourceInformation[ "IdentifierOpenQuote" ];
			string closeQuote = ( string ) connection.SourceInformation[ "IdentifierCloseQuote" ];

			return value.StartsWith( openQuote ) && value.EndsWith( closeQuote );
		}
	}

}
