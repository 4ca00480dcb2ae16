using System;
using System.Data;
using System.Data.Common;
using iAnywhere.Data.SQLAnywhere;

using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Data.AdoDotNet;
using Microsoft.VisualStudio.Shell.Interop;
using Microsoft.VisualStudio.Data;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SAObjectConceptMapper : AdoDotNetObjectConceptMapper {
		public SAObjectConceptMapper() {
		}

		/// <summary>
		/// Only single-string value arrays are accepted, and any other shape throws
		/// ArgumentNullException. Only the three concepts below are handled, and others throw
		/// NotImplementedException.
		/// </summary>
		public override object MapValuesToConcept(string typeName, string conceptName, object[] values) {
			if (typeName == null) {
				throw new ArgumentNullException("typeName");
			}
			
			if (conceptName == null) {
				throw new ArgumentNullException("conceptName");
			}

			if (values == null || values.Length != 1 || !(values[0] is string)) {
				throw new ArgumentNullException("values");
			}
			
			// A StoredProcedureParameter node has provider data, but no length, precision, nor
			// scale. Those must be inferred from the NativeDataType.

			if (string.Compare(conceptName, "ProviderDataType", StringComparison.InvariantCultureIgnoreCase) == 0) {
				// The provider type is returned as the integer value of the SADbType enum.
				return GetProviderTypeFromNativeType((string)values[0]);
			}
			else if (string.Compare(conceptName, "ProviderDbType", StringComparison.InvariantCultureIgnoreCase) == 0) {
				return GetDbTypeFromNativeType((string)values[0]);
			}
			else if (string.Compare(conceptName, "FrameworkDataType", StringComparison.InvariantCultureIgnoreCase) == 0) {
				// For some reason this must be the fully qualified type.  No one is really sure
				// why, but we have not been able to make it work without it.
				return GetFrameworkTypeFromNativeType((string)values[0]).ToString();
			}
			else {
				throw new NotImplementedException();
			}

		}

		protected override int GetProviderTypeFromNativeType(string nativeType) {
			return (int)SADataTypeMapper.GetProviderTypeFromNativeType(nativeType);
		}

		protected override Type GetFrameworkTypeFromNativeType(string nativeType) {
			return SADataTypeMapper.GetFrameworkTypeFromNativeType(nativeType);
		}

		protected override DbType GetDbTypeFromNativeType(string nativeType)	{
			return SADataTypeMapper.GetDbTypeFromNativeType(nativeType);
		}
	}
}
