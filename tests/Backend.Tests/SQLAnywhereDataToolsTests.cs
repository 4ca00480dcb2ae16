/*
 * Drives the IDE data-tools provider as the IDE would: the provider's object factory creates the
 * connection support, the connection properties and the connection dialog, and an enumerator lists
 * database objects over an open data connection. The static constructor makes the package sited
 * and its data source registered before any test here runs. Enumeration tests first rebuild
 * schemas on the live database, then compare the names the enumerator returns, with and without
 * the show-system-objects option.
 */
using System;
using System.Data;
using System.Linq;
using System.Windows.Forms;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.VSPackage.SQLAnywhere;
using Microsoft.VisualStudio.Data;
using SAConnection = iAnywhere.Data.SQLAnywhere.SAConnection;
using Xunit;

namespace Backend.Tests
{
	// 007's data-tools provider on the README's database, driven as the IDE's data tools drive it
	// (stubs/VisualStudio.Data), with the package sited on the IDE stand-in.
	public class SQLAnywhereDataToolsTests
	{
		/// <summary>
		/// Running an empty action triggers SitedPackage's static constructor, which sites the
		/// package; the action itself does nothing.
		/// </summary>
		static SQLAnywhereDataToolsTests() => SitedPackage.Run(() => { });

		/// <summary>
		/// The DataConnection is built over the support before it opens, and both are returned so
		/// the caller can close the support when done.
		/// </summary>
		static (DataConnectionSupport, DataConnection) Open(string connectionString)
		{
			var factory = new SAProviderObjectFactory();
			var support = (DataConnectionSupport)factory.CreateObject(typeof(DataConnectionSupport));
			support.ConnectionString = connectionString;
			var connection = new DataConnection(support);
			support.Open(false);
			return (support, connection);
		}

		/// <summary>
		/// Drains the reader, reading the named item of each row as a string, and closes it before
		/// returning.
		/// </summary>
		static string[] Names(DataReader reader, string item)
		{
			var names = new System.Collections.Generic.List<string>();
			while (reader.Read())
				names.Add((string)reader.GetItem(item));
			reader.Close();
			return names.ToArray();
		}

		[Fact]
		public void ConnectionPropertiesAreCompleteWithATargetOrALogin()
		{
			var properties = (DataConnectionProperties)new SAProviderObjectFactory().CreateObject(typeof(DataConnectionProperties));
			// Empty properties are incomplete, and a blank database name with only a user id still
			// is; a password completes the login, while after Reset either Integrated (even padded
			// with spaces) or Host alone is enough.
			Assert.False(properties.IsComplete);
			properties["DatabaseName"] = "  ";
			properties["UserID"] = "dba";
			Assert.False(properties.IsComplete);
			properties["Password"] = "sql";
			Assert.True(properties.IsComplete);
			properties.Reset();
			properties["Integrated"] = " yes ";
			Assert.True(properties.IsComplete);
			properties.Reset();
			properties["Host"] = "localhost";
			Assert.True(properties.IsComplete);
		}

		[Fact]
		public void EnumeratorListsTablesViewsProceduresColumnsAndParametersAndHidesSystemOwners()
		{
			using (var conn = new SAConnection(TestEnvironment.ConnectionString))
			{
				conn.Open();
				// The schemas are dropped and recreated so reruns start empty; dbo holds the table
				// that should count as a system object, and tenant has a two-column key for the
				// unique-key checks.
				foreach (string sql in new[] { "DROP SCHEMA IF EXISTS dt_tests CASCADE", "DROP SCHEMA IF EXISTS dbo CASCADE", "CREATE SCHEMA dt_tests", "CREATE SCHEMA dbo",
						"CREATE TABLE dbo.dt_system (id INTEGER)",
						"CREATE TABLE dt_tests.tenant (id INTEGER, region CHAR(2), name VARCHAR(40) NOT NULL, PRIMARY KEY (id, region))",
						"CREATE VIEW dt_tests.names AS SELECT name FROM dt_tests.tenant",
						"CREATE PROCEDURE dt_tests.rename(who integer, newname varchar) AS $$ UPDATE dt_tests.tenant SET name = newname WHERE id = who $$ LANGUAGE sql" })
					new SACommand(sql, conn).ExecuteNonQuery();
			}
			var (support, connection) = Open(TestEnvironment.ConnectionString);
			var enumerator = new SADataObjectEnumerator { Connection = connection };
			// Restrictions are positional: null first, then the owner, then the parent object name
			// for child items such as columns and parameters.
			Assert.Equal(new[] { "tenant" }, Names(enumerator.EnumerateObjects("Table", null, new object[] { null, "dt_tests" }, null, null), "Name"));
			Assert.Equal(new[] { "names" }, Names(enumerator.EnumerateObjects("View", null, new object[] { null, "dt_tests" }, null, null), "Name"));
			Assert.Equal(new[] { "rename" }, Names(enumerator.EnumerateObjects("Procedure", null, new object[] { null, "dt_tests" }, null, null), "Name"));
			Assert.Equal(new[] { "id", "region", "name" }, Names(enumerator.EnumerateObjects("TableColumn", null, new object[] { null, "dt_tests", "tenant" }, null, null), "Name"));
			// The composite key appears as one unique key whose columns are listed in declared
			// order.
			Assert.Single(Names(enumerator.EnumerateObjects("TableUniqueKey", null, new object[] { null, "dt_tests", "tenant" }, null, null), "Name"));
			Assert.Equal(new[] { "id", "region" }, Names(enumerator.EnumerateObjects("TableUniqueKeyColumn", null, new object[] { null, "dt_tests", "tenant" }, null, null), "Name"));
			Assert.Equal(new[] { "who", "newname" }, Names(enumerator.EnumerateObjects("ProcedureParameter", null, new object[] { null, "dt_tests", "rename" }, null, null), "Name"));

			// The option page's "show system objects", kept under the IDE's registry root.
			Assert.DoesNotContain("dt_system", Names(enumerator.EnumerateObjects("Table", null, new object[] { null, null }, null, null), "Name"));
			// Without an owner restriction, dt_system is hidden by default and listed once the
			// option is on; finally restores the default so other tests see it.
			PackageOptions.ShowSystemObjects = true;
			try { Assert.Contains("dt_system", Names(enumerator.EnumerateObjects("Table", null, new object[] { null, null }, null, null), "Name")); }
			finally { PackageOptions.ShowSystemObjects = false; }
			support.Close();
		}

		[Fact]
		public void ConceptMapperMapsNativeTypesAndRefusesOthers()
		{
			var mapper = new SAObjectConceptMapper();
			// Native type names map to the SADbType value as an int, to a DbType, or to a
			// framework type name; a non-string value throws ArgumentNullException, and an
			// unsupported concept such as Length throws NotImplementedException.
			Assert.Equal((int)SADbType.Integer, mapper.MapValuesToConcept("TableColumn", "ProviderDataType", new object[] { "integer" }));
			Assert.Equal(DbType.Decimal, mapper.MapValuesToConcept("TableColumn", "ProviderDbType", new object[] { "numeric" }));
			Assert.Equal("System.String", mapper.MapValuesToConcept("TableColumn", "FrameworkDataType", new object[] { "varchar" }));
			Assert.Throws<ArgumentNullException>(() => mapper.MapValuesToConcept("TableColumn", "ProviderDataType", new object[] { 1 }));
			Assert.Throws<NotImplementedException>(() => mapper.MapValuesToConcept("TableColumn", "Length", new object[] { "integer" }));
		}

		[Fact]
		public void OpenWithAWrongPasswordFails()
		{
			// Only the password is changed, so the failure comes from the login, and Open lets the
			// SAException through.
			Assert.Throws<SAException>(() => Open(TestEnvironment.ConnectionString.Replace("PWD=sql", "PWD=wrong")));
		}

		[Fact]
		public void ConnectionDialogLoadsAndSavesItsFields()
		{
			var properties = new SADataConnectionProperties(TestEnvironment.ConnectionString);
			var dialog = (SADataConnectionUIControl)new SAProviderObjectFactory().CreateObject(typeof(DataConnectionUIControl));
			// LoadProperties fills the text boxes from the connection string, and editing a box
			// writes back to the properties at once, without any save call.
			dialog.Initialize(properties);
			dialog.LoadProperties();
			Control user = dialog.Controls.Find("textBoxUserID", true)[0];
			Assert.Equal("dba", user.Text);
			Assert.Equal("localhost", dialog.Controls.Find("textBoxHost", true)[0].Text);
			user.Text = "admin";
			Assert.Equal("admin", properties["UID"]);
		}
	}
}
