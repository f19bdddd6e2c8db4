namespace CaltaVia.Migrations
{
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _38_39 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_38_39));
        
        string IMigrationMetadata.Id
        {
            get { return "201703170925091_38_39"; }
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
