namespace CaltaVia.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _34_35 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_34_35));
        
        string IMigrationMetadata.Id
        {
            get { return "201612072135094_34_35"; }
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
