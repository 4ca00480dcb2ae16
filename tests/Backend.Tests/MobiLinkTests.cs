/*
 * Loads a text sync description through the native layer and wraps the table info it builds in
 * upload or download data objects. Upload tests read inserted, updated and deleted rows back
 * through data readers and check that each value arrives as its column's CLR type. Download tests
 * fill upsert and delete command parameters and compare them with the rows the native layer
 * recorded. The last test runs the sample rental scripts end to end through the host program
 * against a live database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Linq;
using iAnywhere.Data.SQLAnywhere;
using iAnywhere.MobiLink;
using iAnywhere.MobiLink.Script;
using MobiLinkHost;
using Xunit;
using RP = iAnywhere.MobiLink.MLTypeUtils.RP_TYPE;

namespace Backend.Tests
{
	// 001's bridge on the sync server's stand-in (stubs/native/mldnet and stubs/MobiLinkHost).
	public class MobiLinkTests
	{
		/// <summary>
		/// One table t with an S_LONG key and one nullable column for each other row type; row
		/// lines below give values in this column order, separated by " | ", with NULL for a null.
		/// </summary>
		const string Schema = "table t\ncolumn id S_LONG pk\ncolumn name VARCHAR null\ncolumn wide NVARCHAR null\ncolumn amount DOUBLE null\n" +
			"column at TIMESTAMP null\ncolumn day DATE null\ncolumn blob BINARY null\ncolumn uid UUID null\ncolumn small TINY null\n";

		/// <summary>
		/// Each call writes into a new folder, so tests never share a sync file; the handle it
		/// returns is what Tables and DownloadRows take.
		/// </summary>
		static IntPtr Load(string text)
		{
			string file = Path.Combine(TestEnvironment.NewFolder(), "t.sync");
			File.WriteAllText(file, text);
			return Native.mlstub_LoadSync(file);
		}

		/// <summary>
		/// For upload the sync handle is passed a second time, and for download IntPtr.Zero is
		/// passed; the row count written to n is dropped and only the data pointer is returned.
		/// </summary>
		static IntPtr Tables(IntPtr sync, bool upload)
		{
			IntPtr data = IntPtr.Zero;
			int n = 0;
			Native.native_MakeTableInfo(sync, upload ? sync : IntPtr.Zero, ref data, ref n);
			return data;
		}

		[Fact]
		public void TypesMapFromTheServersRowTypes()
		{
			Assert.NotNull(typeof(DateTimeWithTimeZone));
			// Signed and unsigned longs map to int and uint, geometry to byte arrays, and a
			// variable domain to null, while DbTypeForRPTYPE throws SystemException for a record
			// id instead of returning a type.
			Assert.Equal(typeof(int), MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_S_LONG));
			Assert.Equal(typeof(uint), MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_LONG));
			Assert.Equal(typeof(DateTime), MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_TIME));
			Assert.Equal(typeof(byte[]), MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_ST_GEOMETRY));
			Assert.Equal(typeof(DateTimeWithTimeZone), MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_TIMESTAMP_ZONE));
			Assert.Null(MLTypeUtils.TypeForRPTYPE(RP.DOMAIN_VARIABLE));
			Assert.Equal(DbType.Time, MLTypeUtils.DbTypeForRPTYPE(RP.DOMAIN_TIME));
			Assert.Equal(DbType.Object, MLTypeUtils.DbTypeForRPTYPE(RP.DOMAIN_ST_GEOMETRY));
			Assert.Equal(DbType.Guid, MLTypeUtils.DbTypeForRPTYPE(RP.DOMAIN_UUID));
			Assert.Throws<SystemException>(() => MLTypeUtils.DbTypeForRPTYPE(RP.DOMAIN_RECORD_ID));
		}

		[Fact]
		public void UploadedRowsAreReadByKindInTheirColumnsTypes()
		{
			// The update line holds the old row before "=>" and the new row after it; the delete
			// line holds a whole row, of which only the key is read back.
			IntPtr sync = Load(Schema +
				"insert 1 | Ada | Zoë | 2.5 | 2026-01-05 10:00:00.250 | 2026-01-05 | 0x00ff | 00112233-4455-6677-8899-aabbccddeeff | -5\n" +
				"insert 2 | NULL | NULL | NULL | NULL | NULL | NULL | NULL | NULL\n" +
				"update 3 | old | o | 1 | NULL | NULL | NULL | NULL | 1 => 3 | new | n | 2 | NULL | NULL | NULL | NULL | 2\n" +
				"delete 4 | gone | g | 0 | NULL | NULL | NULL | NULL | 0\n");
			var upload = new MLUploadData(1, Tables(sync, true));
			UploadedTableData table = upload.GetUploadedTableByName("t");
			DataTable schema = table.GetSchemaTable();
			Assert.Equal(new[] { "id" }, schema.PrimaryKey.Select(c => c.ColumnName));
			// TINY surfaces as sbyte, which is why -5 comes back as (sbyte)-5 in the row below.
			Assert.Equal(typeof(sbyte), schema.Columns["small"].DataType);

			IDataReader inserts = table.GetInserts();
			Assert.True(inserts.Read());
			object[] row = new object[inserts.FieldCount];
			inserts.GetValues(row);
			// GetValues fills the row in schema order: the timestamp keeps its 250 milliseconds,
			// the hex literal becomes two bytes and the UUID text becomes a Guid.
			Assert.Equal(new object[] { 1, "Ada", "Zoë", 2.5, new DateTime(2026, 1, 5, 10, 0, 0, 250), new DateTime(2026, 1, 5),
				new byte[] { 0, 255 }, new Guid("00112233-4455-6677-8899-aabbccddeeff"), (sbyte)-5 }, row);
			Assert.True(inserts.Read());
			// In the all-NULL insert, a lookup by ordinal and a lookup by name both report DBNull.
			Assert.True(inserts.IsDBNull(1));
			Assert.Equal(DBNull.Value, inserts["amount"]);
			Assert.False(inserts.Read());
			// An insert reader can be cast to UpdateDataReader, but switching it to old values
			// throws, because only update readers carry two sides.
			Assert.Throws<InvalidOperationException>(() => ((UpdateDataReader)table.GetInserts()).SetOldRowValues());

			UpdateDataReader updates = table.GetUpdates();
			Assert.True(updates.Read());
			// An update row is read one side at a time: SetOldRowValues exposes the values before
			// "=>" and SetNewRowValues those after, with ordinal 1 as name and ordinal 3 as
			// amount.
			updates.SetOldRowValues();
			Assert.Equal(("old", (sbyte)1), (updates.GetString(1), (sbyte)updates["small"]));
			updates.SetNewRowValues();
			Assert.Equal(("new", 2.0), (updates.GetString(1), updates.GetDouble(3)));

			IDataReader deletes = table.GetDeletes();
			Assert.True(deletes.Read());
			Assert.Equal(4, deletes.GetInt32(0));
			// ResetData closes the readers handed out earlier, so the deletes reader reports
			// IsClosed.
			upload.ResetData();
			Assert.True(deletes.IsClosed);
		}

		[Fact]
		public void DownloadParametersAreConvertedAndChecked()
		{
			// name becomes NOT NULL and a BIT column is added; the existing row with key 7 is
			// repeated exactly further down, and that upsert reports 0 rows.
			IntPtr sync = Load(Schema.Replace("column name VARCHAR null", "column name VARCHAR") + "column flag BIT null\n" +
				"insert 7 | kept | NULL | NULL | NULL | NULL | NULL | NULL | NULL | 1\n");
			var download = new MLDownloadData(1, Tables(sync, false));
			DownloadTableData table = download.GetDownloadTableByName("t");
			IDbCommand upsert = table.GetUpsertCommand();
			Func<string, IDataParameter> p = name => (IDataParameter)upsert.Parameters[name];
			// Values are converted when assigned: the string "42" becomes the key, the int 7
			// becomes name text and the decimal becomes 1.25, as the recorded row below shows.
			p("id").Value = "42";
			p("name").Value = 7;
			p("amount").Value = 1.25m;
			p("at").Value = new DateTime(2026, 2, 3, 4, 5, 6, 7);
			p("day").Value = new DateTime(2026, 2, 3);
			p("uid").Value = new Guid("00112233-4455-6677-8899-aabbccddeeff");
			p("small").Value = 100;
			p("flag").Value = false;
			Assert.Equal(1, upsert.ExecuteNonQuery());
			// A null for the NOT NULL column is refused at assignment, unlike range errors, which
			// only appear when the command runs.
			Assert.Throws<SystemException>(() => p("name").Value = null);
			p("name").Value = 7;
			// 300 does not fit TINY, while 100 above did; the assignment is accepted and the
			// execution fails with "out of range".
			p("small").Value = 300;
			Assert.Contains("out of range", Assert.Throws<SystemException>(() => upsert.ExecuteNonQuery()).Message);

			foreach (string name in new[] { "wide", "amount", "at", "day", "blob", "uid", "small" })
				p(name).Value = null;
			p("id").Value = 7;
			p("name").Value = "kept";
			p("flag").Value = true;
			Assert.Equal(0, upsert.ExecuteNonQuery());
			// A string isn't parsed into a DATE, nor text into S_LONG; after these failed
			// assignments the command reports a parameter that was not set.
			Assert.Throws<FormatException>(() => p("day").Value = "2026-02-03");
			Assert.Throws<FormatException>(() => p("id").Value = "forty");
			Assert.Contains("was not set", Assert.Throws<SystemException>(() => upsert.ExecuteNonQuery()).Message);

			IDbCommand delete = table.GetDeleteCommand();
			// The delete command takes only the key parameter.
			Assert.Single(delete.Parameters);
			((IDataParameter)delete.Parameters[0]).Value = 9;
			delete.ExecuteNonQuery();
			// Only the first upsert was recorded; the identical-row upsert and the failing
			// executions left no line, BIT false shows as 0, and the timestamp keeps its
			// milliseconds.
			Assert.Equal(new[] {
				"upsert t: 42 | 7 | NULL | 1.25 | 2026-02-03 04:05:06.007 | 2026-02-03 | NULL | 00112233-4455-6677-8899-aabbccddeeff | 100 | 0",
				"delete t: 9" }, Native.DownloadRows(sync, 0, "t"));
		}

		[Fact]
		public void HostRunsTheSampleScriptsUploadAndDownload()
		{
			// The sample folder is found four levels above the test output directory, and
			// rental.sql creates the data the scripts read.
			string dir = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../../../examples/MobiLink/");
			using (var conn = new SAConnection(TestEnvironment.ConnectionString))
			{
				conn.Open();
				new SACommand(File.ReadAllText(dir + "rental.sql"), conn).ExecuteNonQuery();
			}
			// Each sync event name maps to a script method given as namespace, class and method in
			// the sample assembly.
			var events = new Dictionary<string, string> {
				{ "handle_UploadData", "Landlord.RentalScript.UploadRentals" }, { "handle_DownloadData", "Landlord.RentalScript.DownloadRentals" } };
			List<string> rows = Program.Synchronize(dir + "rental.sync", typeof(Landlord.RentalScript).Assembly, events, TestEnvironment.ConnectionString);
			Assert.Equal(new[] { "upsert rental: 10 | Hopper | 900 | 2026-06-01 12:00:00.000", "delete rental: 3", "delete rental: 11" }, rows);
			// The scripts are called by reflection, so an error raised inside one arrives wrapped
			// in TargetInvocationException, with the "out of range" message on the inner
			// exception.
			Assert.Contains("out of range", Assert.Throws<System.Reflection.TargetInvocationException>(() =>
				Program.Synchronize(dir + "mismatch.sync", typeof(Landlord.RentalScript).Assembly, events, TestEnvironment.ConnectionString)).InnerException.Message);
		}
	}
}
