/*
 * Entity Framework migration step that widens two agency columns, adds boat, pollution-class and
 * unit-of-measure columns, links display means to units of measure and redefines two emission
 * decimals, doing nothing once the database version is above 3.3.
 */
namespace CaltaVia.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _33_34 : DbMigration
    {
        public override void Up()
        {
            // Version comparison is component by component, so a DBVersion of 3.3 or lower runs
            // the changes, while 3.4 or 3.3.1 returns before any schema change.
            if (DalsaZo.CommonHelper.DBVersion > new Version(3, 3)) {
                return;
            }
            AlterColumn("R_RPN_AGENCY", "INDEX", c => c.String(maxLength: 6));
            AlterColumn("R_RPN_AGENCY", "ADDRESS", c => c.String(maxLength: 500));
            AddColumn("COBJECT", "IS_BOAT", c => c.Boolean(nullable: false));
            AddColumn("COBJECT", "IMO_NUMBER", c => c.String(maxLength: 10));
            AddColumn("R_AQUA_POLUTION", "AQP_DCLASS", c => c.Byte());
            AddColumn("OBJ_DISP_MEANS", "UM_ID", c => c.String(maxLength: 32));
            CreateIndex("OBJ_DISP_MEANS", "UM_ID");
            AddForeignKey("OBJ_DISP_MEANS", "UM_ID", "R_UNIT_MEASURE", "UM_ID");
            AddColumn("R_UNIT_MEASURE", "UM_GROUP_OKEI", c => c.Byte(nullable: false));
            AddColumn("R_UNIT_MEASURE", "UM_SECT_OKEI", c => c.Byte(nullable: false));
            // Precision 11 with scale 5 leaves six digits before the decimal point.
            AlterColumn("EMISS_OBJECT", "EO_SPEED_GVS", c => c.Decimal(precision: 11, scale: 5));
            AlterColumn("EMISS_OBJECT", "EO_VOLUME_GVS", c => c.Decimal(precision: 11, scale: 5));
        }
    }
}
