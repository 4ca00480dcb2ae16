/*
 * Converts between full and partial identifiers for UltraLite objects. Contracting drops the first
 * two parts of any identifier that is not for the database. Expanding right-aligns a partial
 * identifier in an array sized by type and pads the leading slots with empty strings.
 */
using System;

using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.UltraLite {
	internal class ULDataObjectIdentifierResolver : DataObjectIdentifierResolver {

		private DataConnection connection;

		public ULDataObjectIdentifierResolver( DataConnection connection ) {
			this.connection = connection;
		}

		protected override object[] QuickContractIdentifier( string typeName, object[] fullIdentifier ) {
			if ( typeName == null ) {
				throw new ArgumentNullException( "typeName" );
			}

			// stay the heck away from databases.
			if ( typeName.Equals( "", StringComparison.InvariantCultureIgnoreCase ) ) {
				return base.QuickContractIdentifier( typeName, fullIdentifier );
			}

			// remove the first two identifier parts.
			object[] array = new object[ fullIdentifier.Length - 2 ];
			for ( int i = 2; i < fullIdentifier.Length; i++ ) {
				array[ i - 2 ] = fullIdentifier[ i ];
			}
			return array;
		}

		protected override object[] QuickExpandIdentifier( string typeName, 
			object[] partialIdentifier ) {
			if ( typeName == null ) {
				throw new ArgumentNullException( "typeName" );
			}

			// allocate memory
			int length = GetIdentifierLength( typeName );
			object[] array = new object[ length ];
			for ( int i = 0; i < array.Length; i++ ) {
				array[ i ] = string.Empty;
			}

			if ( partialIdentifier != null ) {
				if ( partialIdentifier.Length > length ) {
					throw new InvalidOperationException();
				}
				// Right-aligns the given parts: for Table (length 3) and {"T"}, the result is {"",
				// "", "T"}.
				partialIdentifier.CopyTo( array, ( length - partialIdentifier.Length ) );
			}

			return array;
		}

		private int GetIdentifierLength( string typeName ) {
			// Only the database (empty name), Table and TableColumn types are known; any other
			// name throws NotSupportedException, so expanding that type throws too.
			switch ( typeName ) {
				case "":
					return 1;

				case "Table":
					return 3;

				case "TableColumn":
					return 4;

			}
			throw new NotSupportedException();
		}

	} // class ULDataObjectIdentifierResolver
} // namespace iAnywhere.VSPackage.UltraLite
