/*
 * Adds five decimal(16,6) columns to RPT_2TP_WASTE_FACT unless CommonHelper.DBVersion shows the
 * schema is past 4.1.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;
    
    public partial class _41_42 : DbMigration
    {
        public override void Up()
        {
            // System.Version treats a missing component as lower, so a DBVersion of 4.1.0 already
            // exceeds 4.1 and skips this step, while 4.1 itself runs it.
            if (CommonHelper.DBVersion > new Version(4, 1))
            {
                return;
            }

            AddColumn("RPT_2TP_WASTE_FACT", "TP2_PROC", c => c.Decimal(precision: 16, scale: 6));
            AddColumn("RPT_2TP_WASTE_FACT", "TP2_ISPOTX_RECICL", c => c.Decimal(precision: 16, scale: 6));
            AddColumn("RPT_2TP_WASTE_FACT", "TP2_ISPOTX_PROC", c => c.Decimal(precision: 16, scale: 6));
            AddColumn("RPT_2TP_WASTE_FACT", "TP2_SOTX_PROC", c => c.Decimal(precision: 16, scale: 6));
            AddColumn("RPT_2TP_WASTE_FACT", "TP2_TR_PROC", c => c.Decimal(precision: 16, scale: 6));
        }
    }
}
