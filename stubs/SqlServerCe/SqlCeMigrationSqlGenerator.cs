// Stand-in for SQL Server Compact 4.0's migration SQL generator (EntityFramework.SqlServerCompact:
// SqlCeMigrationSqlGenerator), for the operations that CaltaVia.Migrations uses. It writes SQL CE's SQL, which
// SqlCeCommand carries over to SQLite. What SQLite can't do, and what is done instead:
//   AlterColumn: SQLite can't change a column in place; the table's stored definition is rewritten, and as
//     SQLite enforces neither lengths nor precision, the rows stay as they are.
//   AddForeignKey on a table that exists: SQLite takes foreign keys only in CREATE TABLE; the key is written
//     into the table's stored definition, and the rows already there are not checked against it.
//   DropColumn fails while an index or a foreign key uses the column (SQL CE's does too).
// Schemas ("dbo.") are dropped from table names, as SQL CE has none.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Migrations.Model;
using System.Data.Entity.Migrations.Sql;
using System.Globalization;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
	sealed class SqlCeMigrationSqlGenerator : MigrationSqlGenerator
	{
		public override IEnumerable<MigrationStatement> Generate(IEnumerable<MigrationOperation> migrationOperations, string providerManifestToken)
		{
			ProviderManifest = SqlCeProviderServices.Instance.GetProviderManifest(providerManifestToken);
			var statements = new List<MigrationStatement>();
			foreach (MigrationOperation operation in migrationOperations)
				foreach (string sql in Generate(operation))
					statements.Add(new MigrationStatement { Sql = sql, SuppressTransaction = operation is SqlOperation && ((SqlOperation)operation).SuppressTransaction });
			return statements;
		}

		IEnumerable<string> Generate(MigrationOperation operation)
		{
			switch (operation)
			{
				case CreateTableOperation o:
					yield return "CREATE TABLE " + Name(o.Name) + " (" + String.Join(", ", o.Columns.Select(Column))
						+ (o.PrimaryKey == null ? "" : ", CONSTRAINT [" + o.PrimaryKey.Name + "] PRIMARY KEY (" + Columns(o.PrimaryKey.Columns) + ")") + ")";
					break;
				case AddColumnOperation o:
					// As in SQL CE, the rows already there get the type's default in a new NOT NULL column.
					yield return "ALTER TABLE " + Name(o.Table) + " ADD COLUMN " + Column(o.Column)
						+ (o.Column.IsNullable == false && o.Column.DefaultValue == null && o.Column.DefaultValueSql == null ? " DEFAULT " + Literal(o.Column.ClrDefaultValue) : "");
					break;
				case DropColumnOperation o:
					yield return "ALTER TABLE " + Name(o.Table) + " DROP COLUMN [" + o.Name + "]";
					break;
				case AlterColumnOperation o:
					yield return "ALTER TABLE " + Name(o.Table) + " ALTER COLUMN " + Column(o.Column);
					break;
				case AddForeignKeyOperation o:
					yield return "ALTER TABLE " + Name(o.DependentTable) + " ADD CONSTRAINT [" + o.Name + "] FOREIGN KEY (" + Columns(o.DependentColumns) + ") REFERENCES " + Name(o.PrincipalTable)
						+ (o.PrincipalColumns.Any() ? " (" + Columns(o.PrincipalColumns) + ")" : "") + (o.CascadeDelete ? " ON DELETE CASCADE" : "");
					break;
				case CreateIndexOperation o:
					yield return "CREATE " + (o.IsUnique ? "UNIQUE " : "") + "INDEX [" + o.Name + "] ON " + Name(o.Table) + " (" + Columns(o.Columns) + ")";
					break;
				case DropIndexOperation o:
					yield return "DROP INDEX " + Name(o.Table) + ".[" + o.Name + "]";
					break;
				case DropTableOperation o:
					yield return "DROP TABLE " + Name(o.Name);
					break;
				case SqlOperation o:
					yield return o.Sql;
					break;
				case HistoryOperation o:
					// The rows of __MigrationHistory: the provider's SQL with its parameters written in.
					foreach (var tree in o.CommandTrees)
						using (DbCommand command = SqlCeProviderServices.Instance.CreateCommandDefinition(ProviderManifest, tree).CreateCommand())
						{
							string sql = command.CommandText;
							foreach (DbParameter parameter in command.Parameters.Cast<DbParameter>().OrderByDescending(p => p.ParameterName.Length))
								sql = sql.Replace(parameter.ParameterName, Literal(parameter.Value));
							yield return sql;
						}
					break;
				default:
					throw new NotSupportedException(operation.GetType().Name);
			}
		}

		string Column(ColumnModel column)
		{
			return "[" + column.Name + "] " + SqlCeProviderServices.StoreType(ProviderManifest.GetStoreType(column.TypeUsage)) + (column.IsNullable == false ? " NOT NULL" : "")
				+ (column.DefaultValue != null ? " DEFAULT " + Literal(column.DefaultValue) : column.DefaultValueSql != null ? " DEFAULT (" + column.DefaultValueSql + ")" : "");
		}

		static string Name(string table) { return "[" + table.Substring(table.LastIndexOf('.') + 1) + "]"; }

		static string Columns(IEnumerable<string> columns) { return String.Join(", ", columns.Select(c => "[" + c + "]")); }

		static string Literal(object value)
		{
			if (value == null || value is DBNull) return "NULL";
			if (value is string) return "'" + ((string)value).Replace("'", "''") + "'";
			if (value is byte[]) return "X'" + BitConverter.ToString((byte[])value).Replace("-", "") + "'";
			if (value is bool) return (bool)value ? "1" : "0";
			if (value is DateTime) return "'" + ((DateTime)value).ToString("yyyy-MM-dd HH:mm:ss.FFFFFFF", CultureInfo.InvariantCulture) + "'";
			return Convert.ToString(value, CultureInfo.InvariantCulture);
		}
	}
}
