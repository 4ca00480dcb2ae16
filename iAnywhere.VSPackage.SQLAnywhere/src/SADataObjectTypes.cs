/*
 * Names the data object types the SQL Anywhere DDEX provider knows, as string constants the
 * identifier resolver switches on to choose part counts, and tests whether a given string is one
 * of them.
 */
using System;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal static class SADataObjectTypes {
		/// <summary>
		/// Root.
		/// </summary>
		public const string Root = "";
		/// <summary>
		/// Catalog.
		/// </summary>
		public const string Catalog = "Catalog";
		/// <summary>
		/// Domain.
		/// </summary>
		public const string Domain = "Domain";
		/// <summary>
		/// Table.
		/// </summary>
		public const string Table = "Table";
		/// <summary>
		/// View.
		/// </summary>
		public const string View = "View";
		/// <summary>
		/// TableColumn.
		/// </summary>
		public const string TableColumn = "TableColumn";
		/// <summary>
		/// Procedure.
		/// </summary>
		public const string Procedure = "Procedure";
		/// <summary>
		/// Function.
		/// </summary>
		public const string Function = "Function";
		/// <summary>
		/// ProcedureParameter.
		/// </summary>
		public const string ProcedureParameter = "ProcedureParameter";
		/// <summary>
		/// ProcedureColumn.
		/// </summary>
		public const string ProcedureColumn = "ProcedureColumn";

		/// <summary>
		/// Compares case-insensitively against each of the ten constants, so "table" matches Table;
		/// a null argument matches none of them and gives false.
		/// </summary>
		public static bool Contains(string type) {
			return 
				Root.Equals(type, StringComparison.InvariantCultureIgnoreCase) ||
				Catalog.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				Domain.Equals(type, StringComparison.InvariantCultureIgnoreCase) ||
				Table.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				View.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				TableColumn.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				Procedure.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				Function.Equals(type, StringComparison.InvariantCultureIgnoreCase) || 
				ProcedureParameter.Equals(type, StringComparison.InvariantCultureIgnoreCase) ||
				ProcedureColumn.Equals(type, StringComparison.InvariantCultureIgnoreCase) ;
		}
	}
}
