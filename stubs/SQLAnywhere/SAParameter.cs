// Part of the stand-in for the database client (see SAConnection.cs): parameters, typed by
// SADbType, or when none is set by the value's type. A value is coerced to the type's .NET type
// before it is sent, as the client does; a null of no set type goes untyped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Globalization;
using NpgsqlTypes;

namespace iAnywhere.Data.SQLAnywhere
{
	/// <summary>
	/// DbType is stored apart from SADbType here, and setting either never changes the other; in
	/// the client library the two are linked, so setting DbType also sets a matching SADbType.
	/// </summary>
	public sealed class SAParameter : DbParameter
	{
		public SAParameter() { }

		public SAParameter(string parameterName, SADbType dbType)
		{
			ParameterName = parameterName;
			SADbType = dbType;
		}

		SADbType? saDbType;
		public SADbType SADbType { get => saDbType ?? TypeOf(Value); set => saDbType = value; }
		public override DbType DbType { get; set; } = DbType.String;
		public override ParameterDirection Direction { get; set; } = ParameterDirection.Input;
		public override bool IsNullable { get; set; }
		public override string ParameterName { get; set; }
		public override int Size { get; set; }
		public override string SourceColumn { get; set; }
		public override bool SourceColumnNullMapping { get; set; }
		public override DataRowVersion SourceVersion { get; set; } = DataRowVersion.Current;
		public override object Value { get; set; }
		public override void ResetDbType() { saDbType = null; }

		static SADbType TypeOf(object value)
		{
			switch (Convert.GetTypeCode(value))
			{
				case TypeCode.Boolean: return SADbType.Bit;
				case TypeCode.Byte: return SADbType.TinyInt;
				case TypeCode.Int16: return SADbType.SmallInt;
				case TypeCode.Int32: return SADbType.Integer;
				case TypeCode.Int64: return SADbType.BigInt;
				case TypeCode.Single: return SADbType.Real;
				case TypeCode.Double: return SADbType.Double;
				case TypeCode.Decimal: return SADbType.Decimal;
				case TypeCode.DateTime: return SADbType.TimeStamp;
				default: return value is byte[] ? SADbType.LongBinary : value is Guid ? SADbType.UniqueIdentifier : SADbType.VarChar;
			}
		}

		// The server's type and the .NET type of each SADbType.
		internal NpgsqlDbType ServerType
		{
			get
			{
				if (saDbType == null && (Value == null || Value is DBNull))
					return NpgsqlDbType.Unknown;
				switch (SADbType)
				{
					case SADbType.BigInt: case SADbType.UnsignedInt: case SADbType.UnsignedBigInt: return NpgsqlDbType.Bigint;
					case SADbType.Integer: case SADbType.UnsignedSmallInt: return NpgsqlDbType.Integer;
					case SADbType.SmallInt: case SADbType.TinyInt: return NpgsqlDbType.Smallint;
					case SADbType.Bit: return NpgsqlDbType.Boolean;
					case SADbType.Decimal: case SADbType.Numeric: case SADbType.Money: case SADbType.SmallMoney: return NpgsqlDbType.Numeric;
					case SADbType.Double: case SADbType.Float: return NpgsqlDbType.Double;
					case SADbType.Real: return NpgsqlDbType.Real;
					case SADbType.Date: return NpgsqlDbType.Date;
					case SADbType.Time: return NpgsqlDbType.Time;
					case SADbType.DateTime: case SADbType.TimeStamp: case SADbType.SmallDateTime: return NpgsqlDbType.Timestamp;
					case SADbType.DateTimeOffset: return NpgsqlDbType.TimestampTz;
					case SADbType.UniqueIdentifier: return NpgsqlDbType.Uuid;
					case SADbType.Binary: case SADbType.VarBinary: case SADbType.LongBinary: case SADbType.Image: return NpgsqlDbType.Bytea;
					case SADbType.Xml: return NpgsqlDbType.Xml;
					default: return NpgsqlDbType.Text;
				}
			}
		}

		internal object ServerValue
		{
			get
			{
				if (Value == null || Value is DBNull)
					return DBNull.Value;
				switch (ServerType)
				{
					case NpgsqlDbType.Bigint: return Convert.ToInt64(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Integer: return Convert.ToInt32(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Smallint: return Convert.ToInt16(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Boolean: return Value is string s ? s == "1" || bool.Parse(s) : Convert.ToBoolean(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Numeric: return Convert.ToDecimal(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Double: return Convert.ToDouble(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Real: return Convert.ToSingle(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.Date: case NpgsqlDbType.Timestamp: return Convert.ToDateTime(Value, CultureInfo.InvariantCulture);
					case NpgsqlDbType.TimestampTz: return Value is DateTimeOffset o ? o : new DateTimeOffset(Convert.ToDateTime(Value, CultureInfo.InvariantCulture));
					case NpgsqlDbType.Time: return Value is TimeSpan t ? t : Convert.ToDateTime(Value, CultureInfo.InvariantCulture).TimeOfDay;
					case NpgsqlDbType.Uuid: return Value is Guid g ? g : new Guid(Value.ToString());
					case NpgsqlDbType.Bytea: return (byte[])Value;
					default: return Value is Guid || Value is byte[] ? Value : Convert.ToString(Value, CultureInfo.InvariantCulture);
				}
			}
		}

		// The name the server knows: without the client's '@' or ':' marker.
		internal string ServerName => ParameterName.TrimStart('@', ':');
	}

	public sealed class SAParameterCollection : DbParameterCollection
	{
		readonly List<SAParameter> items = new List<SAParameter>();

		public SAParameter Add(SAParameter value) { items.Add(value); return value; }
		public override int Add(object value) { items.Add((SAParameter)value); return items.Count - 1; }
		public override void AddRange(Array values) { foreach (SAParameter p in values) items.Add(p); }
		public override void Clear() => items.Clear();
		public override bool Contains(object value) => items.Contains((SAParameter)value);
		public override bool Contains(string value) => IndexOf(value) >= 0;
		public override void CopyTo(Array array, int index) => ((ICollection)items).CopyTo(array, index);
		public override int Count => items.Count;
		public override IEnumerator GetEnumerator() => items.GetEnumerator();
		public override int IndexOf(object value) => items.IndexOf((SAParameter)value);
		public override int IndexOf(string parameterName) => items.FindIndex(p => string.Equals(p.ParameterName, parameterName, StringComparison.OrdinalIgnoreCase));
		public override void Insert(int index, object value) => items.Insert(index, (SAParameter)value);
		public override bool IsFixedSize => false;
		public override bool IsReadOnly => false;
		public override bool IsSynchronized => false;
		public override void Remove(object value) => items.Remove((SAParameter)value);
		public override void RemoveAt(int index) => items.RemoveAt(index);
		public override void RemoveAt(string parameterName) => items.RemoveAt(IndexOf(parameterName));
		public override object SyncRoot => items;
		protected override DbParameter GetParameter(int index) => items[index];
		protected override DbParameter GetParameter(string parameterName) => items[IndexOf(parameterName)];
		protected override void SetParameter(int index, DbParameter value) => items[index] = (SAParameter)value;
		protected override void SetParameter(string parameterName, DbParameter value) => items[IndexOf(parameterName)] = (SAParameter)value;
		public new SAParameter this[int index] => items[index];
	}
}
