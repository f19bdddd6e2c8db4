namespace CaltaVia.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _35_36 : DbMigration
    {
        public override void Up()
        {
            // Skips only above 3.5; Version(3,5,0) already counts as above, because an unset build
            // number compares lower.
            if (DalsaZo.CommonHelper.DBVersion > new Version(3, 5))
                return;

            AlterColumn("dbo.COBJECT", "OBJ_ORD_NUMB", c => c.Int());
            // Precision 22 with scale 15 leaves 7 digits before the point.
            AlterColumn("dbo.OREG_EMISS_FACT", "OEF_MOG", c => c.Decimal(precision: 22, scale: 15));
            AlterColumn("dbo.PRODUCTION_VALUE", "VALUE", c => c.Decimal(precision: 17, scale: 6));
            AlterColumn("dbo.PRODUCTION_VALUE", "PROJ_VALUE", c => c.Decimal(precision: 17, scale: 6));
        }
    }
}
