// Stand-in for SQL Server Compact 4.0's EF6 provider (EntityFramework.SqlServerCompact:
// System.Data.Entity.SqlServerCompact.SqlCeProviderServices). The manifest and the query and update SQL are
// System.Data.SQLite.EF6's (SQLiteProviderServices), its commands wrapped so that they run on SqlCeConnection.
// Added here, as SQLite's provider lacks them: creating the database from the EF store model (tables, primary
// keys, foreign keys with the model's cascade rules; like SQL CE's, no indexes: the model's foreign-key index
// names are the ones that FenbeZa's Initializer creates itself), telling whether it exists, deleting it, and the
// migration SQL generator (SqlCeMigrationSqlGenerator), supplied through the provider's dependency resolver.
// SQLite's provider writes no APPLY: the queries' applies are made joins first (ApplyToJoin).
// SQLite keeps decimal columns as 8-byte floats: 15 significant digits come back as they were stored.
using System.Collections.Generic;
using System.Data.Common;
using System.Data.Entity.Core.Common;
using System.Data.Entity.Core.Common.CommandTrees;
using System.Data.Entity.Core.Metadata.Edm;
using System.Data.Entity.Infrastructure.DependencyResolution;
using System.Data.Entity.Migrations.Sql;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.SqlServerCe;
using System.IO;
using System.Linq;

namespace System.Data.Entity.SqlServerCompact
{
	public sealed class SqlCeProviderServices : DbProviderServices
	{
		public const string ProviderInvariantName = "System.Data.SqlServerCe.4.0";
		static readonly DbProviderServices sqlite = (DbProviderServices)((IServiceProvider)SQLiteProviderFactory.Instance).GetService(typeof(DbProviderServices));
		static readonly SqlCeProviderServices instance = new SqlCeProviderServices();

		public static SqlCeProviderServices Instance { get { return instance; } }

		SqlCeProviderServices()
		{
			AddDependencyResolver(new SingletonDependencyResolver<Func<MigrationSqlGenerator>>(() => new SqlCeMigrationSqlGenerator(), ProviderInvariantName));
		}

		protected override DbCommandDefinition CreateDbCommandDefinition(DbProviderManifest providerManifest, DbCommandTree commandTree)
		{
			return new CommandDefinition(sqlite.CreateCommandDefinition(providerManifest, ApplyToJoin.Rewrite(commandTree)));
		}

		// SQL CE 4.0's token; the manifest for it is SQLite's.
		protected override string GetDbProviderManifestToken(DbConnection connection) { return "4.0"; }

		protected override DbProviderManifest GetDbProviderManifest(string manifestToken) { return sqlite.GetProviderManifest(manifestToken); }

		protected override bool DbDatabaseExists(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
		{
			return File.Exists(connection.DataSource);
		}

		protected override void DbDeleteDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
		{
			File.Delete(connection.DataSource);
		}

		protected override void DbCreateDatabase(DbConnection connection, int? commandTimeout, StoreItemCollection storeItemCollection)
		{
			bool closed = connection.State == ConnectionState.Closed;
			if (closed) connection.Open();
			try
			{
				using (DbTransaction transaction = connection.BeginTransaction())
				{
					foreach (string sql in CreateScript(storeItemCollection))
						using (DbCommand command = connection.CreateCommand())
						{
							command.CommandText = sql;
							command.Transaction = transaction;
							command.ExecuteNonQuery();
						}
					transaction.Commit();
				}
			}
			finally
			{
				if (closed) connection.Close();
			}
		}

		static IEnumerable<string> CreateScript(StoreItemCollection storeItemCollection)
		{
			List<EntitySetBase> sets = storeItemCollection.GetItems<EntityContainer>().SelectMany(c => c.BaseEntitySets).ToList();
			ILookup<EntitySet, AssociationSet> foreignKeys = sets.OfType<AssociationSet>().Where(a => a.ElementType.IsForeignKey)
				.ToLookup(a => a.AssociationSetEnds[a.ElementType.Constraint.ToRole.Name].EntitySet);
			foreach (EntitySet set in sets.OfType<EntitySet>())
			{
				string table = set.Table ?? set.Name;
				IList<EdmProperty> key = set.ElementType.KeyProperties;
				EdmProperty identity = key.Count == 1 && key[0].IsStoreGeneratedIdentity ? key[0] : null;
				List<string> items = set.ElementType.Properties.Select(p => Quote(p.Name) + (p == identity ? " integer NOT NULL PRIMARY KEY AUTOINCREMENT" : " " + StoreType(p.TypeUsage) + (p.Nullable ? "" : " NOT NULL"))).ToList();
				if (identity == null) items.Add("CONSTRAINT " + Quote("PK_" + table) + " PRIMARY KEY (" + Columns(key) + ")");
				foreach (AssociationSet foreignKey in foreignKeys[set])
				{
					ReferentialConstraint constraint = foreignKey.ElementType.Constraint;
					EntitySet principal = foreignKey.AssociationSetEnds[constraint.FromRole.Name].EntitySet;
					items.Add("CONSTRAINT " + Quote(foreignKey.Name) + " FOREIGN KEY (" + Columns(constraint.ToProperties) + ") REFERENCES " + Quote(principal.Table ?? principal.Name)
						+ " (" + Columns(constraint.FromProperties) + ")" + (constraint.FromRole.DeleteBehavior == OperationAction.Cascade ? " ON DELETE CASCADE" : ""));
				}
				yield return "CREATE TABLE " + Quote(table) + " (" + String.Join(", ", items) + ")";
			}
		}

		internal static string StoreType(TypeUsage usage)
		{
			Facet maxLength, precision, scale;
			if (usage.Facets.TryGetValue("MaxLength", false, out maxLength) && maxLength.Value is int)
				return usage.EdmType.Name + "(" + maxLength.Value + ")";
			if (usage.Facets.TryGetValue("Precision", false, out precision) && precision.Value is byte && usage.Facets.TryGetValue("Scale", false, out scale) && scale.Value is byte)
				return usage.EdmType.Name + "(" + precision.Value + "," + scale.Value + ")";
			return usage.EdmType.Name;
		}

		static string Columns(IEnumerable<EdmProperty> columns) { return String.Join(", ", columns.Select(c => Quote(c.Name))); }

		static string Quote(string name) { return "[" + name + "]"; }

		sealed class CommandDefinition : DbCommandDefinition
		{
			readonly DbCommandDefinition inner;

			internal CommandDefinition(DbCommandDefinition inner) { this.inner = inner; }

			public override DbCommand CreateCommand() { return new SqlCeCommand((SQLiteCommand)inner.CreateCommand(), true); }
		}
	}
}
