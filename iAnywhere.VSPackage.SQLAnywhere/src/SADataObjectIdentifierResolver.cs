/*
 * Converts object identifiers between full and partial forms for the types named in
 * SADataObjectTypes. Contraction drops the leading part, and expansion pads on the left with empty
 * strings up to the part count GetIdentifierLength gives for the type. The protected overrides
 * delegate to the public static methods.
 */
using System;
using System.Data.Common;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataObjectIdentifierResolver : DataObjectIdentifierResolver {
		private DataConnection connection;
		public SADataObjectIdentifierResolver(DataConnection connection) {
			this.connection = connection;
		}

		protected override object[] QuickContractIdentifier(string typeName, object[] fullIdentifier) {
			return ContractIdentifier(typeName, fullIdentifier);
		}

		public static object[] ContractIdentifier(string typeName, object[] fullIdentifier) {
			if (typeName == null) {
				throw new ArgumentNullException("typeName");
			}

			if (typeName.Equals(SADataObjectTypes.Root, StringComparison.InvariantCultureIgnoreCase))	{
				return fullIdentifier;
			}

			// Any type other than the root drops the first part, e.g. {"a", "owner", "T"} becomes
			// {"owner", "T"}.
			object[] partialIdentifier = new object[fullIdentifier.Length - 1];
			for(int i = 1; i < fullIdentifier.Length; i++) {
				partialIdentifier[i-1] = fullIdentifier[i];
			}

			return partialIdentifier;
		}

		protected override object[] QuickExpandIdentifier(string typeName, object[] partialIdentifier) {
			return ExpandIdentifier(typeName, partialIdentifier);
		}

		public static object[] ExpandIdentifier(string typeName, object[] partialIdentifier) {
			if (typeName == null) {
				throw new ArgumentNullException("typeName");
			}

			int length = GetIdentifierLength(typeName);
			object[] fullIdentifier = new object[length];

			for(int i = 0; i < fullIdentifier.Length; i++) {
				fullIdentifier[i] = "";
			}

			if (partialIdentifier != null) {
				if (partialIdentifier.Length > length) {
					throw new InvalidOperationException();
				}

				// Parts are right-aligned, so a Table partial {"T"} gives {"", "", "T"}; a partial
				// longer than the type's count has already thrown above.
				partialIdentifier.CopyTo(fullIdentifier, length - partialIdentifier.Length);
			}

			return fullIdentifier;
		}

		public static int GetIdentifierLength(string typeName) {
			// Matching is exact and case-sensitive, and types without a case, Domain among them,
			// throw NotSupportedException.
			switch (typeName) {
				case "":
				case SADataObjectTypes.Catalog:
					return 1;
				case SADataObjectTypes.Table:
				case SADataObjectTypes.View:
				case SADataObjectTypes.Procedure:
				case SADataObjectTypes.Function:
					return 3;
				case SADataObjectTypes.TableColumn:
					return 4;
				case SADataObjectTypes.ProcedureParameter:
				case SADataObjectTypes.ProcedureColumn:
					return 4;
				default:
					throw new NotSupportedException();
			}
		}
	}
}
