namespace CaltaVia.Migrations
{
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    public sealed partial class _36_37 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_36_37));

        string IMigrationMetadata.Id
        {
            get { return "201701171714496_36_37"; }
        }

        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }
    }
}
