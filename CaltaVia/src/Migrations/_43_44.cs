/*
 * Retypes two R_AERO_PAY columns as decimals unless the database is already past version 4.3.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _43_44 : DbMigration
    {
        public override void Up()
        {
            // Version 4.3 or lower still runs; 4.4 skips.
            if (DalsaZo.CommonHelper.DBVersion > new Version(4,3)) return;
AlterColumn("R_AERO_PAY", "AP_NPDV_PAY", c => c.Decimal(precision: 13, scale: 2));
            AlterColumn("R_AERO_PAY", "AP_NVSV_PAY", c => c.Decimal(precision: 13, scale: 2));
        }
    }
}
