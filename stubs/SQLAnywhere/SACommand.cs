// Part of the stand-in for the database client (see SAConnection.cs): commands. The callers' SQL
// is sent as written, but for what PostgreSQL can't read as sent: '?' markers become numbered
// parameters, "current timestamp" (date, time, user) loses its space, "set option ..." is a
// no-op, @@version is the server's version, a join without ON or USING is a key join over the
// catalog views (which share their key columns' names), an alias may be quoted as a string, and a
// SELECT without FROM may name its own aliases in WHERE. A stored procedure is called by name with
// its parameters in named notation; its result columns named like output parameters fill them.
// Every result is read into memory, so a reader outlives the server's cursor.
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.Common;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Npgsql;

namespace iAnywhere.Data.SQLAnywhere
{
	public sealed class SACommand : DbCommand
	{
		readonly SAParameterCollection parameters = new SAParameterCollection();

		public SACommand() { }

		public SACommand(string commandText, SAConnection connection)
		{
			CommandText = commandText;
			Connection = connection;
		}

		public override string CommandText { get; set; }
		public override int CommandTimeout { get; set; } = 30;
		public override CommandType CommandType { get; set; } = CommandType.Text;
		public override bool DesignTimeVisible { get; set; }
		public override UpdateRowSource UpdatedRowSource { get; set; }
		public new SAConnection Connection { get; set; }
		protected override DbConnection DbConnection { get => Connection; set => Connection = (SAConnection)value; }
		public new SATransaction Transaction { get; set; }
		protected override DbTransaction DbTransaction { get => Transaction; set => Transaction = (SATransaction)value; }
		public new SAParameterCollection Parameters => parameters;
		protected override DbParameterCollection DbParameterCollection => parameters;
		public override void Cancel() { }
		public override void Prepare() { }
		protected override DbParameter CreateDbParameter() => new SAParameter();

		public new SADataReader ExecuteReader() => ExecuteReader(CommandBehavior.Default);
		public new SADataReader ExecuteReader(CommandBehavior behavior) => (SADataReader)ExecuteDbDataReader(behavior);
		public override int ExecuteNonQuery() => ((SADataReader)ExecuteDbDataReader(CommandBehavior.Default)).RecordsAffected;

		public override object ExecuteScalar()
		{
			using (var reader = ExecuteReader())
				return reader.Read() && reader.FieldCount > 0 ? reader.GetValue(0) : null;
		}

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			var inputs = parameters.Cast<SAParameter>().Where(p => p.Direction == ParameterDirection.Input || p.Direction == ParameterDirection.InputOutput).ToList();
			string sql;
			int markers = 0;
			if (CommandType == CommandType.StoredProcedure)
				sql = "SELECT * FROM " + CommandText + "(" + string.Join(", ", inputs.Select(p => p.ServerName + " => @" + p.ServerName)) + ")";
			else
			{
				sql = Rewrite(CommandText, out bool noOp, out markers);
				if (noOp)
					return new SADataReader(new List<SADataReader.Result>(), 0);
			}
			try
			{
				using (var command = new NpgsqlCommand(sql, Connection.Inner, Transaction?.Inner) { CommandTimeout = CommandTimeout })
				{
					// '?' markers take the parameters in order; otherwise they go by name.
					for (int i = 0; i < inputs.Count; i++)
						command.Parameters.Add(new NpgsqlParameter(markers > 0 ? "p" + (i + 1) : inputs[i].ServerName, inputs[i].ServerType) { Value = inputs[i].ServerValue });
					// Asked for the schema, the server tells its columns' keys, nullability and base tables.
					bool keyInfo = (behavior & (CommandBehavior.SchemaOnly | CommandBehavior.KeyInfo)) != 0;
					SADataReader reader;
					using (var inner = command.ExecuteReader(keyInfo ? CommandBehavior.KeyInfo : CommandBehavior.Default))
						reader = SADataReader.Read(inner, keyInfo);
					reader.FillOutputs(parameters);
					return reader;
				}
			}
			catch (Exception e)
			{
				throw SAException.From(e);
			}
		}

		static readonly Regex setOption = new Regex(@"^\s*set\s+(temporary\s+)?option\b", RegexOptions.IgnoreCase);
		static readonly Regex currentSpecial = new Regex(@"\bcurrent\s+(timestamp|date|time|user)\b", RegexOptions.IgnoreCase);
		static readonly Regex beforeAlias = new Regex(@"\bas\s+$", RegexOptions.IgnoreCase);
		// A join, and what follows it up to the next join or clause: a key join when that has no ON or USING.
		static readonly Regex joinSpan = new Regex(@"\bjoin\b(?<rest>(?:(?!\bjoin\b|\bwhere\b|\bgroup\s+by\b|\border\s+by\b|\bunion\b).)*)", RegexOptions.IgnoreCase | RegexOptions.Singleline);
		static readonly Regex keyJoinAfter = new Regex(@"\b(natural|cross)\s+$", RegexOptions.IgnoreCase);
		static readonly Regex onOrUsing = new Regex(@"\b(on|using)\b", RegexOptions.IgnoreCase);
		static readonly Regex fromLessSelect = new Regex(@"^\s*select\s+(?<list>.*?)\s+where\s+(?<cond>.*)$", RegexOptions.IgnoreCase | RegexOptions.Singleline);

		// Rewrites the parts of the statement outside quotes, numbering '?' markers @p1, @p2, ...
		internal static string Rewrite(string sql, out bool noOp, out int marker)
		{
			noOp = setOption.IsMatch(sql);
			var parts = Regex.Split(sql, @"('(?:[^']|'')*'|""[^""]*"")");
			string unquoted = string.Concat(parts.Where((part, i) => i % 2 == 0));
			bool withoutFrom = !Regex.IsMatch(unquoted, @"\bfrom\b", RegexOptions.IgnoreCase) && fromLessSelect.IsMatch(unquoted);
			int count = 0;
			var result = new StringBuilder();
			for (int i = 0; i < parts.Length; i++)
			{
				string part = parts[i];
				if (i % 2 == 0)
				{
					part = Regex.Replace(part, @"\?", m => "@p" + ++count);
					part = currentSpecial.Replace(part, m => "current_" + m.Groups[1].Value);
					part = Regex.Replace(part, @"@@version\b", "sys.sa_version()", RegexOptions.IgnoreCase);
					string text = part;
					part = joinSpan.Replace(part, m => !keyJoinAfter.IsMatch(text.Substring(0, m.Index)) && !onOrUsing.IsMatch(m.Groups["rest"].Value)
						? "NATURAL JOIN" + m.Value.Substring(4) : m.Value);
				}
				else if (part[0] == '\'' && beforeAlias.IsMatch(parts[i - 1]))
					part = "\"" + part.Substring(1, part.Length - 2).Replace("''", "'") + "\"";
				result.Append(part);
			}
			marker = count;
			sql = result.ToString();
			if (withoutFrom)
			{
				var m = fromLessSelect.Match(sql);
				sql = "SELECT * FROM (SELECT " + m.Groups["list"].Value + ") AS sa_row WHERE " + m.Groups["cond"].Value;
			}
			return sql;
		}
	}

	public sealed class SACommandBuilder
	{
		public string QuotePrefix { get; set; } = "\"";
		public string QuoteSuffix { get; set; } = "\"";

		// "x""y" → x"y; an identifier that isn't quoted stays as it is.
		public string UnquoteIdentifier(string quotedIdentifier)
		{
			if (quotedIdentifier.Length >= QuotePrefix.Length + QuoteSuffix.Length && quotedIdentifier.StartsWith(QuotePrefix) && quotedIdentifier.EndsWith(QuoteSuffix))
				return quotedIdentifier.Substring(QuotePrefix.Length, quotedIdentifier.Length - QuotePrefix.Length - QuoteSuffix.Length).Replace(QuoteSuffix + QuoteSuffix, QuoteSuffix);
			return quotedIdentifier;
		}
	}
}
