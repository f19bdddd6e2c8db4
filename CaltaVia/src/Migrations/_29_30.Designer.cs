namespace CaltaVia.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.2-30610")]
    public sealed partial class _29_30 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_29_30));
        
        string IMigrationMetadata.Id
        {
            get { return "201511301531578_29_30"; }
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
