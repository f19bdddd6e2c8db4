// Stand-in for SQL Server Compact 4.0's SqlCeEngine (System.Data.SqlServerCe): compacts the SQLite file in place.
namespace System.Data.SqlServerCe
{
	public sealed class SqlCeEngine
	{
		readonly string connectionString;

		public SqlCeEngine(string connectionString) { this.connectionString = connectionString; }

		// SQL CE compacts into the destination when one is given; the program gives none, and that is all this does.
		public void Compact(string destConnectionString)
		{
			if (destConnectionString != null) throw new NotSupportedException("Compacting into another database");
			using (var connection = new SqlCeConnection(connectionString))
			{
				connection.Open();
				new SqlCeCommand("VACUUM", connection).ExecuteNonQuery();
			}
		}
	}
}
