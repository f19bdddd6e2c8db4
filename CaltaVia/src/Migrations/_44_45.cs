/*
 * Adds BCC_BEGIN and BCC_END date-time columns to R_BUDGET_CLASS_CODE, skipped when the database
 * version exceeds 4.4.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _44_45 : DbMigration
    {
        public override void Up()
        {
            // A version equal to 4.4 still adds both columns.
            if (DalsaZo.CommonHelper.DBVersion > new Version(4,4)) return;
AddColumn("R_BUDGET_CLASS_CODE", "BCC_BEGIN", c => c.DateTime());
            AddColumn("R_BUDGET_CLASS_CODE", "BCC_END", c => c.DateTime());
        }
    }
}
