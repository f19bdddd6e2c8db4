/*
 * Entity Framework migration step that, for databases at version 3.4 or lower, links production
 * values to a unit of measure, widens three decimal columns and replaces the old
 * organization–OKVED link table with ORG_OKVED, which adds an IS_MAIN flag.
 */
namespace CaltaVia.Migrations {
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _34_35 : DbMigration
    {
        public override void Up()
        {
            if (DalsaZo.CommonHelper.DBVersion > new Version(3, 4)) {
                return;
            }
            AddColumn("PRODUCTION_VALUE", "PROJ_UM_ID", c => c.String(maxLength: 32));
            CreateIndex("PRODUCTION_VALUE", "PROJ_UM_ID");
            AddForeignKey("PRODUCTION_VALUE", "PROJ_UM_ID", "R_UNIT_MEASURE", "UM_ID");

            // Precision 14 with scale 8 keeps the six integer digits of the 11,5 definition set by
            // _33_34 and adds three fractional digits.
            AlterColumn("EMISS_OBJECT", "EO_SPEED_GVS", c => c.Decimal(precision: 14, scale: 8));
            AlterColumn("EMISS_OBJECT", "EO_VOLUME_GVS", c => c.Decimal(precision: 14, scale: 8));
            AlterColumn("OREG_EMISS_FACT", "OEF_EMISS_POWER", c => c.Decimal(precision: 20, scale: 13));
          
            // The composite key admits each organization–OKVED pair once, and cascade deletes
            // remove a link when either side is deleted.
            CreateTable(
                    "ORG_OKVED",
                    c => new
                        {
                            ORG_ID = c.String(nullable: false, maxLength: 32),
                            OKVED_ID = c.String(nullable: false, maxLength: 32),
                            IS_MAIN = c.Boolean(nullable: false),
                        })
                .PrimaryKey(t => new { t.ORG_ID, t.OKVED_ID })
                .ForeignKey("R_OKVED", t => t.OKVED_ID, cascadeDelete: true)
                .ForeignKey("ORGANIZATION", t => t.ORG_ID, cascadeDelete: true)
                .Index(t => t.ORG_ID)
                .Index(t => t.OKVED_ID);

            // перенос данных из таблицы без атрибутов в таблицу с атрибутами
            Sql(@"INSERT INTO ORG_OKVED (ORG_ID, OKVED_ID, IS_MAIN) SELECT OrganizationEntity_Id, OkvedEntity_Id, 0 FROM OkvedEntityOrganizationEntities");

            // The old table is dropped only after the INSERT above has copied its pairs, each with
            // IS_MAIN set to false.
            DropTable("OkvedEntityOrganizationEntities");
        }
    }
}
