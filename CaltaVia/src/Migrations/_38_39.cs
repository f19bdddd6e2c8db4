/*
 * Adds two length-limited string columns to ICC_DOC_CTRL and a non-nullable boolean to
 * RPT_GOODS_UTIL_FACT, but only when the stored database version is 3.8 or lower.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;
    
    public partial class _38_39 : DbMigration
    {
        public override void Up()
        {
            if (CommonHelper.DBVersion > new Version(3, 8)) return;
            
            AddColumn("ICC_DOC_CTRL", "FILE_ID", c => c.String(maxLength: 64));
            AddColumn("ICC_DOC_CTRL", "FILE_NAME", c => c.String(maxLength: 256));
            AddColumn("RPT_GOODS_UTIL_FACT", "SELF_UTIL", c => c.Boolean(nullable: false));
        }
    }
}
