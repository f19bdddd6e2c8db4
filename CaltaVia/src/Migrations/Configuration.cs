namespace CaltaVia.Migrations
{
    using System.Data.Entity.Migrations;

    /// <summary>
    /// Настройка миграций MainContext: применяются только явные миграции этой папки.
    /// </summary>
    public sealed class Configuration : DbMigrationsConfiguration<MainContext>
    {
        public Configuration()
        {
            AutomaticMigrationsEnabled = false;
        }
    }
}
