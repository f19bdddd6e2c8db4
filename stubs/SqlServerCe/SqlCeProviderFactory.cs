// Stand-in for SQL Server Compact 4.0's SqlCeProviderFactory (System.Data.SqlServerCe), registered in
// DbProviderFactories under "System.Data.SqlServerCe.4.0"; its connections and commands wrap System.Data.SQLite.
using System.Data.Common;

namespace System.Data.SqlServerCe
{
	public sealed class SqlCeProviderFactory : DbProviderFactory
	{
		public static readonly SqlCeProviderFactory Instance = new SqlCeProviderFactory();

		public override DbConnection CreateConnection() { return new SqlCeConnection(); }
		public override DbCommand CreateCommand() { return new SqlCeCommand(); }
	}
}
