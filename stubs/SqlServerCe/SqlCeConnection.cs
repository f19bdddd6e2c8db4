// Stand-in for SQL Server Compact 4.0's SqlCeConnection and SqlCeTransaction (System.Data.SqlServerCe):
// wraps System.Data.SQLite's sealed classes. The .sdf file that "Data Source" names is an SQLite database.
// Closing the connection ends the readers opened on it, as SQL CE's does: SQLite keeps the file locked while one is open.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.SQLite;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeConnection : DbConnection
	{
		internal readonly SQLiteConnection Inner = new SQLiteConnection();
		readonly List<SqlCeDataReader> readers = new List<SqlCeDataReader>();
		string connectionString;

		public SqlCeConnection() { Inner.StateChange += (s, e) => OnStateChange(e); }

		public SqlCeConnection(string connectionString) : this() { ConnectionString = connectionString; }

		public override string ConnectionString
		{
			get { return connectionString; }
			set
			{
				connectionString = value;
				// SQL CE keeps foreign keys always; SQLite only when asked.
				Inner.ConnectionString = String.IsNullOrEmpty(DataSource) ? "" : new SQLiteConnectionStringBuilder { DataSource = DataSource, ForeignKeys = true }.ConnectionString;
			}
		}

		public override string DataSource
		{
			get
			{
				object value;
				return new DbConnectionStringBuilder { ConnectionString = connectionString }.TryGetValue("Data Source", out value) ? (string)value : null;
			}
		}

		public override string Database { get { return ""; } }
		public override string ServerVersion { get { return Inner.ServerVersion; } }
		public override ConnectionState State { get { return Inner.State; } }
		public override void Open() { Inner.Open(); }
		public override void Close()
		{
			EndReaders();
			Inner.Close();
		}

		internal void Opened(SqlCeDataReader reader)
		{
			readers.RemoveAll(r => r.IsClosed);
			readers.Add(reader);
		}

		void EndReaders()
		{
			foreach (SqlCeDataReader reader in readers) reader.Close();
			readers.Clear();
		}
		public override void ChangeDatabase(string databaseName) { Inner.ChangeDatabase(databaseName); }
		protected override DbProviderFactory DbProviderFactory { get { return SqlCeProviderFactory.Instance; } }

		protected override DbTransaction BeginDbTransaction(IsolationLevel isolationLevel)
		{
			return new SqlCeTransaction(this, Inner.BeginTransaction(isolationLevel));
		}

		protected override DbCommand CreateDbCommand() { return new SqlCeCommand { Connection = this }; }

		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				EndReaders();
				Inner.Dispose();
			}
			base.Dispose(disposing);
		}
	}

	public sealed class SqlCeTransaction : DbTransaction
	{
		readonly SqlCeConnection connection;
		internal readonly SQLiteTransaction Inner;

		internal SqlCeTransaction(SqlCeConnection connection, SQLiteTransaction inner) { this.connection = connection; Inner = inner; }

		// Null once committed or rolled back, as SQL CE's is: EF reads that as "transaction over".
		protected override DbConnection DbConnection { get { return Inner.Connection == null ? null : connection; } }
		public override IsolationLevel IsolationLevel { get { return Inner.IsolationLevel; } }
		public override void Commit() { Inner.Commit(); }
		public override void Rollback() { Inner.Rollback(); }

		protected override void Dispose(bool disposing)
		{
			if (disposing) Inner.Dispose();
			base.Dispose(disposing);
		}
	}
}
