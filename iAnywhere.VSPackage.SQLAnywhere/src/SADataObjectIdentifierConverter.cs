using System;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataObjectIdentifierConverter : AdoDotNetObjectIdentifierConverter {
		private DataConnection connection;
		public SADataObjectIdentifierConverter(DataConnection connection) : base(connection) {
			this.connection = connection;
		}

		/// <summary>
		/// A null part yields an empty string, and so does a non-string part, because it is
		/// replaced by empty before trimming. Whitespace is trimmed before quoting, so " t1 "
		/// becomes "t1" and, with quotes, "\"t1\"".
		/// </summary>
		protected override string FormatPart(string typeName, object identifierPart, bool withQuotes)	{
			if (identifierPart == null) {
				return string.Empty;
			}
			else {
				// need to check open/close quote individually
				String openQuote = (String)connection.SourceInformation["IdentifierOpenQuote"];
				String closeQuote = (String)connection.SourceInformation["IdentifierCloseQuote"];

				string id = (identifierPart is string ? ((string)identifierPart).Trim() : string.Empty);
				if (id.Equals(string.Empty)) {
					// an empty string doesn't necessarily mean we can quote it
					// it just means that the identifier is empty, so we don't add any 
					// quotes which result in an empty SQL identifier which may still refer to an object because
					// of default server behavior
					return string.Empty;
				}
				else if (withQuotes && !IsQuoted(id)) {
					// The open and close quotes are tested separately, so a half-quoted part gains
					// only the missing side. For example "\"t1" becomes "\"t1\"" and is never
					// double-quoted.
					if (!id.StartsWith(openQuote)) {
						id = openQuote + id;
					}

					if (!id.EndsWith(closeQuote)) {
						id = id + closeQuote;
					}
				}

				return id;
			}
		}

		/// <summary>
		/// This reads the quote characters from the connection's source information each time, so
		/// it follows whatever SADataSourceInformation registered.
		/// </summary>
		private bool IsQuoted(string value) {
			string openQuote = (String)connection.SourceInformation["IdentifierOpenQuote"];
			string closeQuote = (String)connection.SourceInformation["IdentifierCloseQuote"];

			return value.StartsWith(openQuote) && value.EndsWith(closeQuote);
		}
	}
}
