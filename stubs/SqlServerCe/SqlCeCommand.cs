// Stand-in for SQL Server Compact 4.0's SqlCeCommand (System.Data.SqlServerCe): wraps SQLiteCommand.
// SQL that comes from the EF provider (SQLite's generator) runs as it is. The SQL CE forms that the
// program sends and SQLite lacks are translated first:
//   ALTER TABLE t ADD CONSTRAINT n UNIQUE (...)   -> CREATE UNIQUE INDEX [t.n] ON [t] (...)
//   CREATE [UNIQUE] INDEX n ON t (...)             -> the same, named [t.n] (SQL CE names indexes per table, SQLite per file)
//   DROP INDEX t.n                                 -> DROP INDEX [t.n]
//   ALTER TABLE t DROP CONSTRAINT n                -> DROP INDEX [t.n] for a unique constraint; a foreign key is cut out of t
//   ALTER TABLE t ADD CONSTRAINT n FOREIGN KEY ... -> the foreign key is added to t
//   ALTER TABLE t ADD DEFAULT v FOR c              -> column c of t gets DEFAULT v
//   ALTER TABLE t ALTER COLUMN c type [NOT NULL]   -> column c of t gets the new definition
//   LEN(...)                                       -> length(...)
// SQLite can't change a table's columns or constraints in place: the table's stored CREATE TABLE is
// rewritten (PRAGMA writable_schema, as SQLite's ALTER TABLE documentation gives for such changes); the
// rows already there are not checked against it, and a primary key can be neither dropped nor added.
// SQL CE's unique indexes take NULLs as equal, SQLite's as distinct: a unique index is made over IFNULL(c, X'')
// for each column c (a blob, which no text or number equals); SQLite names such an index in its message.
// SQLite's "FOREIGN KEY constraint failed" names no key: the statement is run again with the keys deferred,
// PRAGMA foreign_key_check finds the broken key, and the message names it as SQL CE's does.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;
using System.Linq;
using System.Text.RegularExpressions;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeCommand : DbCommand
	{
		const RegexOptions Options = RegexOptions.IgnoreCase | RegexOptions.Singleline;
		static readonly Regex addUnique = new Regex(@"^\s*ALTER\s+TABLE\s+\[?(\w+)\]?\s+ADD\s+CONSTRAINT\s+\[?([\w.]+)\]?\s+UNIQUE\s*(\(.*\))\s*$", Options);
		static readonly Regex createIndex = new Regex(@"^\s*CREATE\s+(UNIQUE\s+)?INDEX\s+\[?(\w+)\]?\s+ON\s+\[?(\w+)\]?\s*(\(.*\))\s*$", Options);
		static readonly Regex dropIndex = new Regex(@"^\s*DROP\s+INDEX\s+\[?(\w+)\]?\.\[?(\w+)\]?\s*$", Options);
		static readonly Regex len = new Regex(@"\bLEN\s*\(", Options);
		static readonly Regex alterTable = new Regex(@"^\s*ALTER\s+TABLE\s+\[?(\w+)\]?\s+(?:DROP\s+CONSTRAINT\s+\[?([\w.]+)\]?|ADD\s+(CONSTRAINT\s+\[?[\w.]+\]?\s+FOREIGN\s+KEY\s.*?)|ADD\s+DEFAULT\s+(.+?)\s+FOR\s+\[?(\w+)\]?|ALTER\s+COLUMN\s+\[?(\w+)\]?\s+(.*?))\s*$", Options);

		internal readonly SQLiteCommand Inner;
		readonly bool generated;
		SqlCeConnection connection;
		SqlCeTransaction transaction;
		string text;

		public SqlCeCommand() : this(new SQLiteCommand(), false) { }

		public SqlCeCommand(string commandText) : this() { text = commandText; }

		public SqlCeCommand(string commandText, SqlCeConnection connection) : this(commandText) { Connection = connection; }

		internal SqlCeCommand(SQLiteCommand inner, bool generated) { Inner = inner; this.generated = generated; text = inner.CommandText; }

		public override string CommandText { get { return text; } set { text = value; } }
		public override int CommandTimeout { get { return Inner.CommandTimeout; } set { Inner.CommandTimeout = value; } }
		public override CommandType CommandType { get { return Inner.CommandType; } set { Inner.CommandType = value; } }
		public override bool DesignTimeVisible { get { return Inner.DesignTimeVisible; } set { Inner.DesignTimeVisible = value; } }
		public override UpdateRowSource UpdatedRowSource { get { return Inner.UpdatedRowSource; } set { Inner.UpdatedRowSource = value; } }

		public new SqlCeConnection Connection
		{
			get { return connection; }
			set { connection = value; Inner.Connection = value == null ? null : value.Inner; }
		}

		protected override DbConnection DbConnection { get { return Connection; } set { Connection = (SqlCeConnection)value; } }

		protected override DbTransaction DbTransaction
		{
			get { return transaction; }
			set { transaction = (SqlCeTransaction)value; Inner.Transaction = transaction == null ? null : transaction.Inner; }
		}

		protected override DbParameterCollection DbParameterCollection { get { return Inner.Parameters; } }
		protected override DbParameter CreateDbParameter() { return Inner.CreateParameter(); }
		public override void Cancel() { Inner.Cancel(); }
		public override void Prepare() { }

		public override int ExecuteNonQuery()
		{
			Match alter = generated ? Match.Empty : alterTable.Match(text);
			if (alter.Success)
			{
				AlterTable(alter.Groups);
				return 0;
			}
			Inner.CommandText = generated ? text : Rewrite(text);
			return Run(Inner.ExecuteNonQuery);
		}

		public override object ExecuteScalar()
		{
			using (var reader = ExecuteReader())
				return reader.Read() ? reader.GetValue(0) : null;
		}

		public new SqlCeDataReader ExecuteReader() { return (SqlCeDataReader)ExecuteDbDataReader(CommandBehavior.Default); }

		protected override DbDataReader ExecuteDbDataReader(CommandBehavior behavior)
		{
			Inner.CommandText = generated ? text : Rewrite(text);
			var reader = new SqlCeDataReader(Run(() => Inner.ExecuteReader(behavior)));
			if (connection != null) connection.Opened(reader);
			return reader;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner.Dispose();
			base.Dispose(disposing);
		}

		T Run<T>(Func<T> execute)
		{
			try
			{
				return execute();
			}
			catch (SQLiteException e) when (e.ResultCode == SQLiteErrorCode.Constraint && e.Message.Contains("FOREIGN KEY"))
			{
				string name = ForeignKey();
				if (name == null) throw;
				throw new SQLiteException(e.ResultCode, "FOREIGN KEY constraint failed [ Foreign key constraint name = " + name + " ]");
			}
		}

		// The foreign key that the statement breaks: run again in a savepoint with the keys deferred, the rows
		// it leaves without a parent are looked up, and all is rolled back.
		string ForeignKey()
		{
			Scalar("SAVEPOINT ForeignKey");
			try
			{
				HashSet<string> before = Violations();
				Scalar("PRAGMA defer_foreign_keys = ON");
				Inner.ExecuteNonQuery();
				foreach (string violation in Violations())
					if (!before.Contains(violation))
					{
						string[] v = violation.Split('|');
						var columns = new List<string>();
						using (var command = new SQLiteCommand("PRAGMA foreign_key_list([" + v[0] + "])", Inner.Connection))
						using (SQLiteDataReader reader = command.ExecuteReader())
							while (reader.Read())
								if (reader["id"].ToString() == v[2]) columns.Add(reader["from"].ToString());
						string sql = (string)Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0", v[0]);
						foreach (string item in Split(sql.Substring(sql.IndexOf('(') + 1, sql.LastIndexOf(')') - sql.IndexOf('(') - 1)))
						{
							Match m = Regex.Match(item, @"^CONSTRAINT\s+[\[""`]?([\w.]+)[\]""`]?\s+FOREIGN\s+KEY\s*\(([^)]*)\)\s*REFERENCES\s+[\[""`]?(\w+)", RegexOptions.IgnoreCase);
							if (m.Success && m.Groups[3].Value.Equals(v[1], StringComparison.OrdinalIgnoreCase) && m.Groups[2].Value.Replace("[", "").Replace("]", "").Split(',').Select(c => c.Trim()).SequenceEqual(columns, StringComparer.OrdinalIgnoreCase))
								return m.Groups[1].Value;
						}
					}
				return null;
			}
			finally
			{
				Scalar("ROLLBACK TO ForeignKey");
				Scalar("RELEASE ForeignKey");
				Scalar("PRAGMA defer_foreign_keys = OFF");
			}
		}

		// Rows without their parent: "table|parent|key id|rowid".
		HashSet<string> Violations()
		{
			var rows = new HashSet<string>();
			using (var command = new SQLiteCommand("PRAGMA foreign_key_check", Inner.Connection))
			using (SQLiteDataReader reader = command.ExecuteReader())
				while (reader.Read()) rows.Add(reader["table"] + "|" + reader["parent"] + "|" + reader["fkid"] + "|" + reader["rowid"]);
			return rows;
		}

		static string Rewrite(string sql)
		{
			Match m = addUnique.Match(sql);
			if (m.Success) return "CREATE UNIQUE INDEX [" + m.Groups[1].Value + "." + m.Groups[2].Value + "] ON [" + m.Groups[1].Value + "] " + NullsEqual(m.Groups[3].Value);
			m = createIndex.Match(sql);
			if (m.Success) return "CREATE " + m.Groups[1].Value + "INDEX [" + m.Groups[3].Value + "." + m.Groups[2].Value + "] ON [" + m.Groups[3].Value + "] " + (m.Groups[1].Success ? NullsEqual(m.Groups[4].Value) : m.Groups[4].Value);
			m = dropIndex.Match(sql);
			if (m.Success) return "DROP INDEX [" + m.Groups[1].Value + "." + m.Groups[2].Value + "]";
			return len.Replace(sql, "length(");
		}

		static string NullsEqual(string columns)
		{
			return "(" + String.Join(", ", Split(columns.Substring(1, columns.Length - 2)).Select(c => Regex.Replace(c, @"^[\[""`]?(\w+)[\]""`]?", "IFNULL([$1], X'')"))) + ")";
		}

		void AlterTable(GroupCollection g)
		{
			string table = g[1].Value;
			if (g[2].Success && Scalar("SELECT name FROM sqlite_master WHERE type = 'index' AND name = @p0", table + "." + g[2].Value) != null)
			{
				Scalar("DROP INDEX [" + table + "." + g[2].Value + "]");
				return;
			}
			string sql = (string)Scalar("SELECT sql FROM sqlite_master WHERE type = 'table' AND name = @p0 COLLATE NOCASE", table);
			if (sql == null) throw new InvalidOperationException("The table " + table + " does not exist.");
			int open = sql.IndexOf('('), close = sql.LastIndexOf(')');
			List<string> items = Split(sql.Substring(open + 1, close - open - 1));
			string name = g[2].Success ? g[2].Value : g[5].Success ? g[5].Value : g[6].Value;
			int column = items.FindIndex(i => Regex.IsMatch(i, @"^[\[""`]?" + Regex.Escape(name) + @"[\]""`]?\s", RegexOptions.IgnoreCase));
			if (g[3].Success)
				items.Add(g[3].Value);
			else if (g[2].Success)
			{
				if (items.RemoveAll(i => Regex.IsMatch(i, @"^CONSTRAINT\s+[\[""`]?" + Regex.Escape(name) + @"[\]""`]?\s+FOREIGN\s+KEY\b", RegexOptions.IgnoreCase)) == 0)
					throw new InvalidOperationException("The foreign key " + name + " does not exist on " + table + ".");
			}
			else if (column < 0)
				throw new InvalidOperationException("The column " + name + " does not exist on " + table + ".");
			else if (g[4].Success)
				items[column] += " DEFAULT " + g[4].Value;
			else
				items[column] = "[" + name + "] " + g[7].Value + Regex.Match(items[column], @"\sDEFAULT\s.*$", RegexOptions.IgnoreCase | RegexOptions.Singleline).Value;

			using (SQLiteTransaction own = Inner.Connection.AutoCommit ? Inner.Connection.BeginTransaction() : null)
			{
				long version = (long)Scalar("PRAGMA schema_version");
				Scalar("PRAGMA writable_schema = ON");
				Scalar("UPDATE sqlite_master SET sql = @p0 WHERE type = 'table' AND name = @p1 COLLATE NOCASE", sql.Substring(0, open + 1) + String.Join(", ", items) + sql.Substring(close), table);
				Scalar("PRAGMA schema_version = " + (version + 1));
				Scalar("PRAGMA writable_schema = OFF");
				if (own != null) own.Commit();
			}
		}

		object Scalar(string sql, params object[] args)
		{
			using (var command = new SQLiteCommand(sql, Inner.Connection))
			{
				for (int i = 0; i < args.Length; i++) command.Parameters.AddWithValue("@p" + i, args[i]);
				return command.ExecuteScalar();
			}
		}

		// The column and constraint definitions of a CREATE TABLE: its commas outside brackets and quotes.
		static List<string> Split(string body)
		{
			var items = new List<string>();
			int depth = 0, start = 0;
			char quote = '\0';
			for (int i = 0; i < body.Length; i++)
			{
				char c = body[i];
				if (quote != '\0') { if (c == quote) quote = '\0'; }
				else if (c == '[') quote = ']';
				else if (c == '\'' || c == '"' || c == '`') quote = c;
				else if (c == '(') depth++;
				else if (c == ')') depth--;
				else if (c == ',' && depth == 0) { items.Add(body.Substring(start, i - start).Trim()); start = i + 1; }
			}
			items.Add(body.Substring(start).Trim());
			return items;
		}
	}
}
