namespace CaltaVia.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;

    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _39_40 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_39_40));

        string IMigrationMetadata.Id
        {
            get { return "201705180758237_39_40"; }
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
