/*
 * Adds two decimal(14,3) columns to CP_APG_FACTOR and a decimal(23,12) column EU to CP_WATER_FACT.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;
    
    public partial class _40_41 : DbMigration
    {
        public override void Up()
        {
            // Skips the step when the stored schema is already newer, while a DBVersion equal to
            // 4.0 still runs it.
            if (CommonHelper.DBVersion > new Version(4, 0))
            {
                return;
            }

            AddColumn("CP_APG_FACTOR", "APG_USING", c => c.Decimal(precision: 14, scale: 3));
            AddColumn("CP_APG_FACTOR", "APG_TECH_LOSSES", c => c.Decimal(precision: 14, scale: 3));
            AddColumn("CP_WATER_FACT", "EU", c => c.Decimal(precision: 23, scale: 12));
        }
    }
}
