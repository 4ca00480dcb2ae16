/*
 * Supplies the SQL Anywhere parts of a data connection: source information, identifier conversion
 * and resolution, and object and view support. Each is built on demand from the connection this
 * support object is sited on, and any other service request falls through to the ADO.NET base.
 */
using System;
using Microsoft.VisualStudio.Data;
using Microsoft.VisualStudio.Data.AdoDotNet;
using iAnywhere.Data.SQLAnywhere;

namespace iAnywhere.VSPackage.SQLAnywhere {
	internal class SADataConnectionSupport : AdoDotNetConnectionSupport  {
		public SADataConnectionSupport() : base("iAnywhere.Data.SQLAnywhere") {
		}

		protected override DataSourceInformation CreateDataSourceInformation() {
			// The as cast passes null if the site is not a DataConnection.
			return new SADataSourceInformation(this.Site as DataConnection);
		}

		protected override DataObjectIdentifierConverter CreateObjectIdentifierConverter() {
			return new SADataObjectIdentifierConverter(this.Site as DataConnection);
		}

		protected override object GetServiceImpl(Type serviceType) {
			if (serviceType == typeof(DataViewSupport))	{
				return new SADataViewSupport();
			}
			else if (serviceType == typeof(DataObjectSupport))	{
				return new SADataObjectSupport();
			}
			else if (serviceType == typeof(DataObjectIdentifierResolver)) {
				return new SADataObjectIdentifierResolver(this.Site as DataConnection);
			}
			else if (serviceType == typeof(DataObjectIdentifierConverter)) {
				return new SADataObjectIdentifierConverter(this.Site as DataConnection);
			}

			return base.GetServiceImpl(serviceType);
		}
	}
}
