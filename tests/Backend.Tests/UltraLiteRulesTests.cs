/*
 * Checks rules that need no database: connection-string names, the designer's quoting of
 * parameters, type mapping and the engine code an exception carries. The designer's
 * connection-parameter class is reached through the extern alias designer as DesignerParms.
 */
extern alias designer;
using System;
using System.Data;
using iAnywhere.Data.UltraLite;
using Xunit;
using DesignerParms = designer::iAnywhere.Data.UltraLite.ULConnectionParms;

namespace Backend.Tests
{
	// 002's and 015's rules that need no engine.
	public class UltraLiteRulesTests
	{
		[Fact]
		public void ConnectionStringBuilderKeepsShortNames()
		{
			// Long names and names with spaces are stored under their short names. That is why
			// nt_file reads the DatabaseOnDesktop value and EquivalentTo ignores which spelling
			// was used.
			var builder = new ULConnectionStringBuilder("DatabaseOnDesktop=rentals.udb;User ID=dba");
			builder.Password = "sql";
			Assert.Equal("dba", builder.UserID);
			Assert.Equal("rentals.udb", builder["nt_file"]);
			Assert.Equal("nt_file", ULConnectionStringBuilder.GetShortName("databaseondesktop"));
			// An unknown name has no short name, and assigning one through the indexer throws
			// KeyNotFoundException.
			Assert.Null(ULConnectionStringBuilder.GetShortName("colour"));
			Assert.True(builder.EquivalentTo(new ULConnectionStringBuilder("nt_file=rentals.udb;uid=dba;pwd=sql")));
			Assert.Throws<System.Collections.Generic.KeyNotFoundException>(() => builder["colour"] = "blue");
		}

		[Fact]
		public void DesignerParmsQuoteValuesAndRefuseTheUnquotable()
		{
			var parms = new DesignerParms { DatabaseOnDesktop = "c:\\my data;1\\rentals.udb", UserID = "dba", SchemaOnDesktop = " rentals.usm " };
			parms.AdditionalParms = "reserve_size=64k";
			// The path holding a semicolon is single-quoted and the schema path's outer spaces are
			// trimmed. The string starts with a semicolon, and the extra parms come after the
			// named keys.
			Assert.Equal(";nt_file='c:\\my data;1\\rentals.udb';nt_schema=rentals.usm;uid=dba;reserve_size=64k", parms.ToString());
			// A value that holds both kinds of quote together with a semicolon cannot be quoted,
			// and extra parms must be key=value pairs.
			Assert.Throws<ArgumentException>(() => parms.Password = "'both\"quotes;");
			Assert.Throws<ArgumentException>(() => parms.AdditionalParms = "no pair here");
		}

		[Fact]
		public void TypeConverterMapsBetweenEngineAndFrameworkTypes()
		{
			Assert.Equal(ULDbType.Integer, ULDbTypeConverter.FromDbType(DbType.Int32));
			Assert.Equal(ULDbType.VarChar, ULDbTypeConverter.FromType(typeof(string)));
			Assert.Equal(typeof(Guid), ULDbTypeConverter.ToType(ULDbType.UniqueIdentifier));
			Assert.Equal(DbType.Int64, ULDbTypeConverter.ToDbType(ULDbType.BigInt));
			Assert.Equal(typeof(byte[]), ULDbTypeConverter.ToType(ULDbType.LongBinary));
		}

		[Fact]
		public void ExceptionCarriesTheEngineCode()
		{
			var e = new ULException(ULSQLCode.SQLE_COLUMN_NOT_FOUND, "colour");
			Assert.Equal(ULSQLCode.SQLE_COLUMN_NOT_FOUND, e.NativeError);
			Assert.Contains("colour", e.Message);
		}
	}
}
