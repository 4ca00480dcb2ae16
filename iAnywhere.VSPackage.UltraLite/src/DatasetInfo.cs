/*
 * Describes a dataset by its name, schema file, namespace and project, and finds one in a list by
 * its namespace-qualified display name; the foreach casts each list item, so the list must hold
 * only DatasetInfo objects.
 */
using System.Collections;

namespace iAnywhere.VSPackage.UltraLite {
	internal class DatasetInfo {
		public string DatasetName;
		public string XSDFileName;
		public string SourceCodeNamespace;
		public string ProjectName;

		public DatasetInfo( string datasetName, string xsdFileName, string sourceCodeNamespace, string projName ) {
			this.DatasetName = datasetName;
			this.XSDFileName = xsdFileName;
			this.SourceCodeNamespace = sourceCodeNamespace;
			this.ProjectName = projName;
		}

		public string GetTypeName() {
			return this.SourceCodeNamespace + "." + this.DatasetName;
		}

		public string GetDisplayName() {
			return this.SourceCodeNamespace + "." + this.DatasetName;
		}

		/// <summary>
		/// Linear, case-sensitive search that returns the first match or null; e.g. "App.Orders"
		/// matches a dataset named Orders in namespace App.
		/// </summary>
		public static DatasetInfo FindDatasetInfo( ArrayList datasetInfos, string displayName ) {
			DatasetInfo datasetInfoFound = null;
			foreach ( DatasetInfo datasetInfoCandidate in datasetInfos )
			{
				if ( displayName.Equals( datasetInfoCandidate.GetDisplayName() ) )
				{
					datasetInfoFound = datasetInfoCandidate;
					break;
				}
			}
			return datasetInfoFound;
		}
	}
}
