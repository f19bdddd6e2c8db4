/*
 * Holds the database name constants and the MainContext connection string, and helpers that locate
 * the database and read its version. The version readers take Release and Build from the VERSION
 * table and report 0.0 when the version is above 1.8 and Valid is 0, so an interrupted update is
 * treated as needing a full run. The migration-history helpers ignore any exception, so a failed
 * command changes nothing and reports nothing.
 */
using System;
using System.Data.SqlClient;
using System.Data.SqlServerCe;
using System.Diagnostics;
using System.IO;
using System.Security.Principal;

namespace NordaVio
{
	public static class Common
	{
		public const string DbName = "PelveRel";
		public const string NewDBName = "PelveRel_new";
		public const string BackUpName = "Backup";

		/// <summary>
		/// Read once when the class is first used; a missing MainContext entry makes the type
		/// initializer fail.
		/// </summary>
		public static string ConnectionString = System.Configuration.ConfigurationManager.ConnectionStrings["MainContext"].ConnectionString;

		/// <summary>
		/// Вычисление фактического местоположения БД
		/// </summary>
		public static string GetDBPath()
		{
			// A DataSource that is a bare file name gives an empty directory, so the executable's
			// folder is used instead. For example, "PelveRel.sdf" gives "", which becomes the
			// exe folder.
			var dbPath = Path.GetDirectoryName(new SqlConnectionStringBuilder(ConnectionString).DataSource);
			if (String.IsNullOrEmpty(dbPath))
			{
				dbPath = Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName);
			}
			return dbPath;
		}

		/// <summary>
		/// Returns null when the file named in the connection string is missing, or when the
		/// version is invalid and ORGANIZATION is empty. Returns 0.0 when the version is invalid
		/// and above 1.8, and Release.Build otherwise.
		/// </summary>
		public static Version GetCurrentVersionCE()
		{
			Version result = null;

			// Takes the text between the first and second '=' as the file path, so "Data Source =
			// C:\db\PelveRel.sdf" gives C:\db\PelveRel.sdf.
			if (!File.Exists(ConnectionString.Split('=')[1].Trim()))
			{
				return null;
			}

			SqlCeDataReader rdr = null;
			using (var conn = new SqlCeConnection(ConnectionString))
			{
				try
				{
					var cmd = new SqlCeCommand("SELECT Release, Build, Valid FROM VERSION", conn);
					conn.Open();
					rdr = cmd.ExecuteReader();
					rdr.Read();

					// Only the first row is read; the casts throw unless Release and Build are int
					// columns.
					result = new Version((int)rdr[0], (int)rdr[1]);
					if (!(bool)rdr[2])
					{
						// An empty ORGANIZATION table together with an invalid version is reported
						// as no database, that is, null.
						rdr = new SqlCeCommand("SELECT COUNT(*) FROM ORGANIZATION", conn).ExecuteReader();
						rdr.Read();
						if ((int)rdr[0] == 0)
						{
							return null; //Отсутствует таблица VERSION
						}

						// Versions compare part by part, so 1.9 and 5.0 are above 1.8, while 1.8
						// itself is not.
						if (result > new Version(1, 8))
						{
							return new Version(0, 0); //Под невалидной версией - прежняя
						}
					}
				}
				finally
				{
					if (rdr != null)
					{
						rdr.Close();
					}
					conn.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Вычисление текущей версии БД
		/// </summary>
		public static Version GetCurrentVersion()
		{
			// Any failure to open or read, such as a missing VERSION table, leaves result null, so
			// callers get null instead of an exception.
			Version result = null;
			using (SqlConnection conn = new SqlConnection(ConnectionString))
			{
				SqlDataReader rdr = null;
				try
				{
					var cmd = new SqlCommand("SELECT Release, Build, Valid FROM VERSION", conn);
					conn.Open();
					rdr = cmd.ExecuteReader();
					rdr.Read();

					result = new Version((int)rdr[0], (int)rdr[1]);
                    // For example, Release 4, Build 9 and Valid 0 give 0.0; at 1.8 or below, the
                    // Valid flag is ignored.
                    if (result > new Version(1, 8) && !(bool)rdr[2])
					{
						return new Version(0, 0); //Под невалидной версией - прежняя
					}
				}
				catch (Exception)
				{
					//не удалось прочитать версию
				}
				finally
				{
					if (rdr != null)
					{
						rdr.Close();
					}
					conn.Close();
				}
			}

			return result;
		}

		/// <summary>
		/// Drops __MigrationHistory unless it holds exactly one row; any error, including a missing
		/// table, is ignored.
		/// </summary>
		public static void DropMigrationHistory()
		{
			using (SqlConnection conn = new SqlConnection(ConnectionString))
			{
				try
				{
					conn.Open();

					int countTableMigretion = (int)new SqlCommand("SELECT Count(0) FROM __MigrationHistory", conn).ExecuteScalar();

					if (countTableMigretion != 1)
					{
						new SqlCommand("DROP TABLE __MigrationHistory", conn).ExecuteNonQuery();
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// This variant drops the table only when it holds exactly one row.
		/// </summary>
		public static void DropMigrationHistoryCE()
		{
			using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
			{
				try
				{
					conn.Open();

					int countTableMigretion = (int)new SqlCeCommand("SELECT Count(0) FROM __MigrationHistory", conn).ExecuteScalar();

					if (countTableMigretion == 1)
					{
						new SqlCeCommand("DROP TABLE __MigrationHistory", conn).ExecuteNonQuery();
					}
				}
				catch (Exception ex)
				{
				}
				finally
				{
					conn.Close();
				}
			}
		}

		/// <summary>
		/// Replaces the primary key constraint named PK_dbo.__MigrationHistory with one named
		/// PK___MigrationHistory on MigrationId. If the first command fails, the second does not
		/// run.
		/// </summary>
		public static void MigrationHistoryBugWorkaroundCE()
		{
			using (SqlCeConnection conn = new SqlCeConnection(ConnectionString))
			{
				try
				{
					conn.Open();

					var cmd = new SqlCeCommand("ALTER TABLE __MigrationHistory DROP CONSTRAINT [PK_dbo.__MigrationHistory]", conn);
					cmd.ExecuteNonQuery();

					cmd.CommandText = "ALTER TABLE __MigrationHistory ADD CONSTRAINT [PK___MigrationHistory] PRIMARY KEY (MigrationId)";
					cmd.ExecuteNonQuery();
				}
				catch (Exception ex)
				{
				}
				finally
				{
					conn.Close();
				}
			}
		}
	}
}
