/*
 * Hands Visual Studio the SQL Anywhere connection support, connection UI control and connection
 * properties objects when asked for those DDEX types, creating a new one on each request. Any
 * other type goes to the ADO.NET base factory.
 */
using System;
using Microsoft.VisualStudio.Data.AdoDotNet;

namespace iAnywhere.VSPackage.SQLAnywhere {
	[System.Runtime.InteropServices.Guid("20924FFE-B9CB-4725-8C00-BE0088D7424C")]
	internal class SAProviderObjectFactory : AdoDotNetProviderObjectFactory {
		public SAProviderObjectFactory() {
		}

		public override object CreateObject(System.Type objectType) {
			if (objectType == typeof(Microsoft.VisualStudio.Data.DataConnectionSupport)) {
				return new SADataConnectionSupport();
			}
			else if (objectType == typeof(Microsoft.VisualStudio.Data.DataConnectionUIControl)) {
				return new SADataConnectionUIControl();
			}
			else if (objectType == typeof(Microsoft.VisualStudio.Data.DataConnectionProperties)) {
				return new SADataConnectionProperties();
			}

			return base.CreateObject(objectType);
		}
	}
}
