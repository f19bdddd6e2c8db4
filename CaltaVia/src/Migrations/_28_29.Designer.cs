namespace CaltaVia.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.0-30610")]
    public sealed partial class _28_29 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_28_29));
        
        string IMigrationMetadata.Id
        {
            get { return "201508141551161_28_29"; }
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
