using System.CodeDom.Compiler;
using System.Data.Entity.Migrations;
using System.Data.Entity.Migrations.Infrastructure;
using System.Resources;
using DalsaZo;

namespace CaltaVia.Migrations
{
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _40_41 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_40_41));

        string IMigrationMetadata.Id
        {
            get { return "201708021425144_40_41"; }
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
