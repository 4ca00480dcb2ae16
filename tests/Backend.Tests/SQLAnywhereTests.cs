/*
 * Checks the connection-string builder, the SPX options builder and schema queries against a live
 * database. The two builder tests need no server: they show that a builder keeps the keyword style
 * its input used and prints options in a short or long form to match. The schema test creates its
 * table through one connection class and closes it. It then reads metadata through a second class
 * that is never opened, and afterwards checks that this connection is still Closed.
 */
using System;
using System.Data;
using System.Linq;
using iAnywhere.Data.AsaClient;
using iAnywhere.Data.SQLAnywhere;
using Xunit;

namespace Backend.Tests
{
	public class SQLAnywhereTests
	{
		[Fact]
		public void ConnectionStringBuilderKeepsOneKeywordPerOptionInTheStringsStyle()
		{
			// The input's short keywords set the style. GetKeyword answers UID for UserID, and
			// ServerName finds the Server entry.
			var builder = new SAConnectionStringBuilder("uid=dba;PWD=sql;Server=demo");
			Assert.Equal("UID", builder.GetKeyword("UserID"));
			Assert.Equal("demo", builder["ServerName"]);
			builder["ENG"] = "other";
			// Setting ENG replaces the Server entry rather than adding a second one, and every
			// keyword is printed in the short upper-case form.
			Assert.Equal("UID=dba;PWD=sql;ENG=other", builder.ConnectionString);
			// Any of an option's names finds it.
			Assert.True(builder.ContainsKey("UserID") && builder.TryGetValue("ServerName", out object server) && (string)server == "other");
			Assert.True(builder.Remove("Password"));
			Assert.False(builder.ContainsKey("PWD"));
			Assert.Equal("UID=dba;ENG=other", builder.ConnectionString);

			// Long keywords in the input set the long style, so GetKeyword now answers UserID.
			builder = new SAConnectionStringBuilder("UserID=dba;Password=sql");
			Assert.Equal("UserID", builder.GetKeyword("UserID"));
			// An option that was never set reads as empty rather than throwing, while an unknown
			// name throws.
			Assert.Equal("", builder["DatabaseName"]);
			Assert.Throws<ArgumentException>(() => builder.GetKeyword("Colour"));
		}

		[Fact]
		public void SpxOptionsPrintInShortOrLongForm()
		{
			var options = new SASpxOptionsBuilder();
			// A fresh builder starts with Timeout 5 and SearchBindery Yes, but ToString prints
			// only the options that were set.
			Assert.Equal(5, options.Timeout);
			Assert.Equal("Yes", options.SearchBindery);
			options.Host = "server1";
			options.Timeout = 10;
			// Options set through properties print with the lower-case spx prefix and short
			// keywords.
			Assert.Equal("spx(host=server1;to=10)", options.ToString());

			options = new SASpxOptionsBuilder("Timeout=7;dobroad=None");
			Assert.Equal(7, options.Timeout);
			// Text parsed with a long keyword prints with the upper-case SPX prefix and long
			// keywords, so the short dobroad comes out as DoBroadcast.
			Assert.Equal("SPX(Timeout=7;DoBroadcast=None)", options.ToString());
		}

		[Fact]
		public void GetSchemaListsTablesAndColumnsWithAndWithoutRestrictions()
		{
			using (var conn = new SAConnection(TestEnvironment.ConnectionString))
			{
				conn.Open();
				// Dropping the table first keeps a table left from an earlier run from making the
				// CREATE fail.
				new SACommand("DROP TABLE IF EXISTS schema_probe", conn).ExecuteNonQuery();
				new SACommand("CREATE TABLE schema_probe (id INTEGER PRIMARY KEY, label VARCHAR(20))", conn).ExecuteNonQuery();
			}
			var asa = new AsaConnection(TestEnvironment.ConnectionString);

			// Restrictions are positional, and null matches anything, so this asks for
			// schema_probe under any owner. The row comes back as owner, name and type.
			var tables = asa.GetSchema("Tables", new[] { null, "schema_probe", null });
			Assert.Equal(new object[] { "public", "schema_probe", "BASE" }, tables.Rows.Cast<DataRow>().Single().ItemArray);
			Assert.Contains(asa.GetSchema("Tables").Rows.Cast<DataRow>(), r => (string)r["table_name"] == "schema_probe");

			var columns = asa.GetSchema("Columns", new[] { "public", "schema_probe", null }).Rows.Cast<DataRow>().ToList();
			Assert.Equal(new[] { "id", "label" }, columns.Select(r => (string)r["column_name"]));
			Assert.Equal(new[] { "N", "Y" }, columns.Select(r => (string)r["nulls"]));
			// The width is returned as a string, not a number.
			Assert.Equal("20", columns[1]["width"]);
			// GetSchema works on a connection that was never opened and leaves it Closed.
			Assert.Equal(ConnectionState.Closed, asa.State);

			// As many restrictions as the collection advertises are taken.
			var advertised = asa.GetSchema("MetaDataCollections").Rows.Cast<DataRow>().Single(r => (string)r["CollectionName"] == "Procedures");
			// An array of the advertised length with every entry null restricts nothing, so all
			// procedures are listed.
			var procedures = asa.GetSchema("Procedures", new string[Convert.ToInt32(advertised["NumberOfRestrictions"])]);
			Assert.Contains(procedures.Rows.Cast<DataRow>(), r => (string)r["proc_name"] == "aspnet_user_make");
			// Passing one restriction where Tables takes three throws, and so does asking for a
			// collection that is not offered.
			Assert.Throws<ArgumentException>(() => asa.GetSchema("Tables", new[] { "public" }));
			Assert.Throws<ArgumentException>(() => asa.GetSchema("Sequences"));
		}
	}
}
