// Part of the stand-in for the database client (see SAConnection.cs): a reader over the rows of
// each result, read into memory when the command ran.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using System.Linq;

namespace iAnywhere.Data.SQLAnywhere
{
	public sealed class SADataReader : DbDataReader
	{
		internal sealed class Result
		{
			public string[] Names;
			public Type[] Types;
			public string[] TypeNames;
			public DataTable Schema;
			public List<object[]> Rows = new List<object[]>();
		}

		readonly List<Result> results;
		int current, row = -1;
		bool closed;

		internal SADataReader(List<Result> results, int recordsAffected)
		{
			this.results = results;
			RecordsAffected = recordsAffected;
		}

		internal static SADataReader Read(DbDataReader inner, bool keyInfo)
		{
			var results = new List<Result>();
			do
			{
				if (inner.FieldCount == 0)
					continue;
				var result = new Result
				{
					Names = Enumerable.Range(0, inner.FieldCount).Select(inner.GetName).ToArray(),
					Types = Enumerable.Range(0, inner.FieldCount).Select(inner.GetFieldType).ToArray(),
					TypeNames = Enumerable.Range(0, inner.FieldCount).Select(inner.GetDataTypeName).ToArray(),
					Schema = keyInfo ? inner.GetSchemaTable() : null,
				};
				while (inner.Read())
				{
					var values = new object[inner.FieldCount];
					inner.GetValues(values);
					result.Rows.Add(values);
				}
				results.Add(result);
			} while (inner.NextResult());
			return new SADataReader(results, inner.RecordsAffected);
		}

		// Output parameters take the value of the first row's column of the same name.
		internal void FillOutputs(SAParameterCollection parameters)
		{
			if (results.Count == 0 || results[0].Rows.Count == 0)
				return;
			foreach (SAParameter p in parameters)
			{
				if (p.Direction == ParameterDirection.Input)
					continue;
				int i = Array.FindIndex(results[0].Names, n => string.Equals(n, p.ServerName, StringComparison.OrdinalIgnoreCase));
				if (i >= 0)
					p.Value = results[0].Rows[0][i];
			}
		}

		Result Current => current < results.Count ? results[current] : null;
		object[] Row => Current != null && row >= 0 && row < Current.Rows.Count ? Current.Rows[row] : throw new InvalidOperationException("No current row");

		/// <summary>
		/// Read keeps returning rows after Close in this stub, unlike the provider's reader, which
		/// throws InvalidOperationException once it is closed.
		/// </summary>
		public override bool Read() => Current != null && ++row < Current.Rows.Count;
		public override bool NextResult()
		{
			row = -1;
			return ++current < results.Count;
		}
		public override void Close() => closed = true;
		public override bool IsClosed => closed;
		public override int RecordsAffected { get; }
		public override bool HasRows => Current != null && Current.Rows.Count > 0;
		public override int Depth => 0;
		public override int FieldCount => Current?.Names.Length ?? 0;
		public override string GetName(int ordinal) => Current.Names[ordinal];
		/// <summary>
		/// An unknown name gives -1 in this stub, unlike the provider's reader, which throws
		/// IndexOutOfRangeException.
		/// </summary>
		public override int GetOrdinal(string name) => Array.FindIndex(Current.Names, n => string.Equals(n, name, StringComparison.OrdinalIgnoreCase));
		public override Type GetFieldType(int ordinal) => Current.Types[ordinal];
		public override string GetDataTypeName(int ordinal) => Current.TypeNames[ordinal];
		public override object GetValue(int ordinal) => Row[ordinal];
		public override int GetValues(object[] values)
		{
			int n = Math.Min(values.Length, FieldCount);
			Array.Copy(Row, values, n);
			return n;
		}
		public override bool IsDBNull(int ordinal) => Row[ordinal] is DBNull;
		public override object this[int ordinal] => GetValue(ordinal);
		public override object this[string name] => GetValue(GetOrdinal(name));
		T Get<T>(int ordinal) => (T)Convert.ChangeType(Row[ordinal], typeof(T), CultureInfo.InvariantCulture);
		public override bool GetBoolean(int ordinal) => Get<bool>(ordinal);
		public override byte GetByte(int ordinal) => Get<byte>(ordinal);
		public override char GetChar(int ordinal) => Get<char>(ordinal);
		public override DateTime GetDateTime(int ordinal) => Get<DateTime>(ordinal);
		public override decimal GetDecimal(int ordinal) => Get<decimal>(ordinal);
		public override double GetDouble(int ordinal) => Get<double>(ordinal);
		public override float GetFloat(int ordinal) => Get<float>(ordinal);
		public override Guid GetGuid(int ordinal) => Row[ordinal] is Guid g ? g : new Guid(Row[ordinal].ToString());
		public override short GetInt16(int ordinal) => Get<short>(ordinal);
		public override int GetInt32(int ordinal) => Get<int>(ordinal);
		public override long GetInt64(int ordinal) => Get<long>(ordinal);
		public override string GetString(int ordinal) => Get<string>(ordinal);
		public override long GetBytes(int ordinal, long dataOffset, byte[] buffer, int bufferOffset, int length) => Copy((byte[])Row[ordinal], dataOffset, buffer, bufferOffset, length);
		public override long GetChars(int ordinal, long dataOffset, char[] buffer, int bufferOffset, int length) => Copy(GetString(ordinal).ToCharArray(), dataOffset, buffer, bufferOffset, length);
		public override IEnumerator GetEnumerator() => new DbEnumerator(this);

		// A row per column, with the columns an adapter's FillSchema reads: its name, ordinal, .NET
		// type and type name; its key, nullability and base table where the command asked the server
		// for its schema (SchemaOnly or KeyInfo).
		public override DataTable GetSchemaTable()
		{
			var table = new DataTable("SchemaTable");
			foreach (string name in new[] { "ColumnName", "BaseColumnName", "BaseTableName", "BaseSchemaName", "BaseCatalogName", "DataTypeName" })
				table.Columns.Add(name, typeof(string));
			foreach (string name in new[] { "ColumnOrdinal", "ColumnSize", "NumericPrecision", "NumericScale", "ProviderType" })
				table.Columns.Add(name, typeof(int));
			table.Columns.Add("DataType", typeof(Type));
			foreach (string name in new[] { "AllowDBNull", "IsKey", "IsUnique", "IsReadOnly", "IsRowVersion", "IsAutoIncrement", "IsLong", "IsAliased", "IsExpression", "IsHidden", "IsIdentity" })
				table.Columns.Add(name, typeof(bool));
			for (int i = 0; i < FieldCount; i++)
			{
				DataRow row = table.NewRow();
				row["ColumnName"] = row["BaseColumnName"] = GetName(i);
				row["DataTypeName"] = GetDataTypeName(i);
				row["ColumnOrdinal"] = i;
				// ColumnSize is always -1 in this stub, and the flags other than IsKey and
				// AllowDBNull are always false, unlike the provider, which reports the server's
				// values for them.
				row["ColumnSize"] = -1;
				row["DataType"] = GetFieldType(i);
				foreach (string flag in new[] { "IsKey", "IsUnique", "IsReadOnly", "IsRowVersion", "IsAutoIncrement", "IsLong", "IsAliased", "IsExpression", "IsHidden", "IsIdentity" })
					row[flag] = false;
				row["AllowDBNull"] = true;
				DataRow server = Current.Schema?.Rows[i];
				if (server != null)
					foreach (string name in new[] { "IsKey", "AllowDBNull", "BaseColumnName", "BaseTableName", "BaseSchemaName" })
						if (!(server[name] is DBNull))
							row[name] = server[name];
				table.Rows.Add(row);
			}
			return table;
		}

		// Copies a chunk of a long value; with no buffer, the value's whole length.
		static long Copy<T>(T[] data, long offset, T[] buffer, int bufferOffset, int length)
		{
			if (buffer == null)
				return data.Length;
			int n = (int)Math.Max(0, Math.Min(length, data.Length - offset));
			Array.Copy(data, offset, buffer, bufferOffset, n);
			return n;
		}
	}
}
