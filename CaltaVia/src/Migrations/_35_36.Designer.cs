namespace CaltaVia.Migrations
{
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    using System.Runtime.CompilerServices;
    using System.CodeDom.Compiler;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _35_36 : IMigrationMetadata
    {
        private readonly ResourceManager Resources = new ResourceManager(typeof(_35_36));
        
        /// <summary>
        /// A string that represents the current migration.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get
            {
                return "201612221313037_35_36";
            }
        }
        
        string IMigrationMetadata.Source
        {
            get
            {
                return null;
            }
        }
        
        /// <summary>
        /// A base-64 encoded GZip stream representing the encoded target model of the scaffolded migration.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get
            {
                return Resources.GetString("Target");
            }
        }
    }
}
