using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
using DalsaZo;

namespace CaltaVia.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _41_42 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_41_42));

        string IMigrationMetadata.Id
        {
            get { return "201710271620318_41_42"; }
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
