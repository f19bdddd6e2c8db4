/*
 * Registers Entity Framework provider services for SQL Server Compact 4.0 and SQL Server, so a
 * context can work against either one by its provider invariant name.
 */
using System.ComponentModel.DataAnnotations.Schema;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.SqlServer;

namespace CaltaVia
{
    /// <summary>
    /// Переконфигурация класса подключения к СУБД
    /// </summary>
    public class MainContextDbConfig : DbConfiguration
    {
        public MainContextDbConfig ()
        {
            // Each call links a provider services instance to its ADO.NET invariant name.
            this.SetProviderServices ("System.Data.SqlServerCe.4.0", System.Data.Entity.SqlServerCompact.SqlCeProviderServices.Instance);
            this.SetProviderServices ("System.Data.SqlClient", System.Data.Entity.SqlServer.SqlProviderServices.Instance);
        }
    }
}
