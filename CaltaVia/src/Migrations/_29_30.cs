/*
 * Migrates the report schema in one Up step that branches on the version read from
 * DalsaZo.CommonHelper.DBVersion. Databases newer than 2.9 are left alone. For 2.8 and 2.9 it
 * first drops the objects each of those versions already has, so the later CreateTable calls don't
 * collide with existing tables. It then rebuilds a unique constraint, adjusts and adds columns,
 * and creates the new tables. The tables are created in foreign-key order, so each referenced
 * table exists before any table that points at it.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _29_30 : DbMigration
    {
        /// <summary>
        /// Has no Down override here, so only the forward direction is described by this class.
        /// </summary>
        public override void Up()
        {
              // Version comparison is component-wise, so a database reporting 3.0 or 2.10 returns
              // here with nothing changed, while 2.7 falls through both branches below and goes
              // straight to the common steps.
              if (DalsaZo.CommonHelper.DBVersion > new Version(2,9))
                return;
              // A 2.8 database already has RPT_GOODS_FACT and the two RPT_GOODS columns. Removing
              // them lets the CreateTable further down rebuild that fact table with its current
              // column set.
              if (DalsaZo.CommonHelper.DBVersion == new Version(2, 8))
              {
                  DropColumn("RPT_GOODS", "TYPE_DOC");
                  DropColumn("RPT_GOODS", "NUMB_COR_RPT");
                  DropTable("RPT_GOODS_FACT");

              }
              // The drop order follows the foreign keys. The link table references
              // RPT_GOODS_UTIL_FACT, which references R_UTIL, so each is dropped before the table
              // it points to. Reversing the order would fail on the constraints.
              if (DalsaZo.CommonHelper.DBVersion == new Version(2, 9))
              {
                  DropTable("DocEntityRptGoodsUtilFactEntities");
                  DropTable("RPT_GOODS_FACT");
   DropTable("RPT_GOODS_UTIL_FACT");
                  DropTable("R_UTIL"); 
               }

            // The old constraint has to be dropped first because the new one reuses the name
            // UK_IC_BASE_RPT, and adding a second constraint with that name would fail.
            Sql("ALTER TABLE IC_BASE_RPT DROP CONSTRAINT UK_IC_BASE_RPT");
            // Uniqueness now covers all eleven columns together. For example, two rows that match
            // everywhere except MERGE_RPT are both accepted.
            Sql("ALTER TABLE IC_BASE_RPT ADD CONSTRAINT UK_IC_BASE_RPT UNIQUE (ORG_ID, RPN_ID, RPT_TYPE, DOC_YEAR, DOC_PERIOD, OKATO_ID, RPT_OKATO_ID, EDOC_ID, RPT_REGNUM, CObjectId, MERGE_RPT)");

              AlterColumn("dbo.R_WASTES", "WST_NAME", c => c.String(nullable: false, maxLength: 300));
              AlterColumn("dbo.COBJECT", "REGNUM_WSO", c => c.String(maxLength: 25));
              AlterColumn("dbo.CP_WASTE_PAYMENT", "REGNUM_WSO", c => c.String(maxLength: 25));
              // GROUP_ID is non-nullable, so the column applies to every existing row of R_OKPD
              // and R_TNVD as soon as it is added.
              AddColumn("dbo.R_OKPD", "GROUP_ID", c => c.Short(nullable: false));
              AddColumn("dbo.R_TNVD", "GROUP_ID", c => c.Short(nullable: false));
              // R_UTIL must exist before RPT_GOODS_UTIL_FACT and RPT_CALC_UTIL_FACT, which both
              // hold a required UTL_ID foreign key to it. Its own three references use no cascade,
              // so a referenced R_OKPD, R_TNVD or unit row can't be deleted while an R_UTIL row
              // uses it.
              CreateTable(
                  "dbo.R_UTIL",
                  c => new
                      {
                          UTL_ID = c.String(nullable: false, maxLength: 32),
                          OKPD_ID = c.String(nullable: false, maxLength: 32),
                          TNVD_ID = c.String(nullable: false, maxLength: 32),
                          UM_ID = c.String(nullable: false, maxLength: 32),
                          UTL_FKKO = c.String(maxLength: 32),
                          UTL_FKKO_CHILD1 = c.String(maxLength: 32),
                          UTL_CODE = c.String(nullable: false, maxLength: 32),
                      })
                  .PrimaryKey(t => t.UTL_ID)
                  .ForeignKey("dbo.R_OKPD", t => t.OKPD_ID)
                  .ForeignKey("dbo.R_TNVD", t => t.TNVD_ID)
                  .ForeignKey("dbo.R_UNIT_MEASURE", t => t.UM_ID)
                  .Index(t => t.OKPD_ID)
                  .Index(t => t.TNVD_ID)
                  .Index(t => t.UM_ID);

              // Deleting an RPT_GOODS row or a unit-of-measure row also deletes its fact rows
              // through cascade. OKPD_ID and TNVD_ID are nullable, so a row may lack either
              // classification.
              CreateTable(
                  "dbo.RPT_GOODS_FACT",
                  c => new
                      {
                          RGF_ID = c.String(nullable: false, maxLength: 32),
                          QUARTER1 = c.Byte(nullable: false),
                          NUMB_COR_RPT = c.Decimal(precision: 14, scale: 3),
                          QUARTER1_ZEROQ = c.Decimal(precision: 14, scale: 3),
                          QUARTER1_NORECEPT = c.Decimal(precision: 14, scale: 3),
                          RPT_ID = c.String(nullable: false, maxLength: 32),
                          OKPD_ID = c.String(maxLength: 32),
                          TNVD_ID = c.String(maxLength: 32),
                          UM_ID = c.String(nullable: false, maxLength: 32),
                      })
                  .PrimaryKey(t => t.RGF_ID)
                  .ForeignKey("dbo.RPT_GOODS", t => t.RPT_ID, cascadeDelete: true)
                  .ForeignKey("dbo.R_OKPD", t => t.OKPD_ID)
                  .ForeignKey("dbo.R_TNVD", t => t.TNVD_ID)
                  .ForeignKey("dbo.R_UNIT_MEASURE", t => t.UM_ID, cascadeDelete: true)
                  .Index(t => t.RPT_ID)
                  .Index(t => t.OKPD_ID)
                  .Index(t => t.TNVD_ID)
                  .Index(t => t.UM_ID);

              // QUARTER5_2 is decimal(3,2), so it holds at most 9.99, while the other amounts are
              // decimal(14,3) and reach 99999999999.999.
              CreateTable(
                  "dbo.RPT_GOODS_UTIL_FACT",
                  c => new
                      {
                          RGUF_ID = c.String(nullable: false, maxLength: 32),
                          QUARTER1 = c.Byte(nullable: false),
                          NUMB_COR_RPT = c.Decimal(precision: 14, scale: 3),
                          QUARTER1_ZEROQ = c.Decimal(precision: 14, scale: 3),
                          QUARTER1_NORECEPT = c.Decimal(precision: 14, scale: 3),
                          QUARTER5_2 = c.Decimal(precision: 3, scale: 2),
                          QUARTER2 = c.Decimal(precision: 14, scale: 3),
                          QUARTER3 = c.Decimal(precision: 14, scale: 3),
                          QUARTER4 = c.Decimal(precision: 14, scale: 3),
                          QUARTER5 = c.Decimal(precision: 14, scale: 3),
                          QUARTER6 = c.Decimal(precision: 14, scale: 3),
                          QUARTER7 = c.Decimal(precision: 14, scale: 3),
                          QUARTER8 = c.Decimal(precision: 14, scale: 3),
                          QUARTER9 = c.Decimal(precision: 14, scale: 3),
                          TOTAL = c.Decimal(precision: 14, scale: 3),
                          RPT_ID = c.String(nullable: false, maxLength: 32),
                          OKPD_ID = c.String(maxLength: 32),
                          TNVD_ID = c.String(maxLength: 32),
                          UM_ID = c.String(nullable: false, maxLength: 32),
                          UTL_ID = c.String(nullable: false, maxLength: 32),
                      })
                  .PrimaryKey(t => t.RGUF_ID)
                  .ForeignKey("dbo.RPT_GOODS_UTIL", t => t.RPT_ID, cascadeDelete: true)
                  .ForeignKey("dbo.R_OKPD", t => t.OKPD_ID)
                  .ForeignKey("dbo.R_TNVD", t => t.TNVD_ID)
                  .ForeignKey("dbo.R_UNIT_MEASURE", t => t.UM_ID, cascadeDelete: true)
                  .ForeignKey("dbo.R_UTIL", t => t.UTL_ID)
                  .Index(t => t.RPT_ID)
                  .Index(t => t.OKPD_ID)
                  .Index(t => t.TNVD_ID)
                  .Index(t => t.UM_ID)
                  .Index(t => t.UTL_ID);

            // The two-column primary key lets each pair of document and fact row appear only once.
            // Cascade on both keys removes the link when either side is deleted.
            CreateTable(
                "dbo.DocEntityRptGoodsUtilFactEntities",
                c => new
                {
                    DocEntity_Id = c.String(nullable: false, maxLength: 32),
                    RptGoodsUtilFactEntity_Id = c.String(nullable: false, maxLength: 32),
                })
                .PrimaryKey(t => new { t.DocEntity_Id, t.RptGoodsUtilFactEntity_Id })
                .ForeignKey("dbo.ICC_DOC_CTRL", t => t.DocEntity_Id, cascadeDelete: true)
                .ForeignKey("dbo.RPT_GOODS_UTIL_FACT", t => t.RptGoodsUtilFactEntity_Id, cascadeDelete: true)
                .Index(t => t.DocEntity_Id)
                .Index(t => t.RptGoodsUtilFactEntity_Id);

              // REC_RATE is decimal(8,2), so the largest rate it holds is 999999.99.
              CreateTable(
                 "dbo.R_RATE_ENV_CHARGE",
                 c => new
                     {
                         REC_ID = c.String(nullable: false, maxLength: 32),
                         GROUP_ID = c.Short(nullable: false),
                         REC_YEAR = c.Short(nullable: false),
                         REC_RATE = c.Decimal(nullable: false, precision: 8, scale: 2),
                     })
                 .PrimaryKey(t => t.REC_ID);
              // The unique index allows at most one rate per GROUP_ID and year. For example, a
              // second row with group 1 and year 2015 is rejected.
              CreateIndex("dbo.R_RATE_ENV_CHARGE", new[] { "GROUP_ID", "REC_YEAR" }, true, "UK_R_RATE_ENV_CHARGE");
    

            // RPT_ID is both primary key and foreign key to IC_BASE_RPT, so each base report has
            // at most one row here. The row has no cascade, so it blocks deletion of its base
            // report.
            CreateTable(
                "dbo.RPT_CALC_UTIL",
                c => new
                {
                    RPT_ID = c.String(nullable: false, maxLength: 32)
                })
                .PrimaryKey(t => t.RPT_ID)
                .ForeignKey("dbo.IC_BASE_RPT", t => t.RPT_ID)
                .Index(t => t.RPT_ID);

            // RPT_CALC_UTIL_FACT is created last because it references RPT_CALC_UTIL, R_UTIL and
            // R_RATE_ENV_CHARGE. Only the link to RPT_CALC_UTIL cascades, so these rows go only
            // when their parent row goes.
            CreateTable(
                "dbo.RPT_CALC_UTIL_FACT",
                c => new
                    {
                        CUF_ID = c.String(nullable: false, maxLength: 32),
                        QUARTER1 = c.Byte(nullable: false),
                        NUMB_COR_RPT = c.Decimal(precision: 14, scale: 3),
                        QUARTER1_ZEROQ = c.Decimal(precision: 14, scale: 3),
                        QUARTER1_NORECEPT = c.Decimal(precision: 14, scale: 3),
                        QUARTER2 = c.Decimal(precision: 14, scale: 3),
                        QUARTER5 = c.Decimal(precision: 15, scale: 2),
                        RPT_ID = c.String(nullable: false, maxLength: 32),
                        OKPD_ID = c.String(maxLength: 32),
                        TNVD_ID = c.String(maxLength: 32),
                        UM_ID = c.String(nullable: false, maxLength: 32),
                        UTL_ID = c.String(nullable: false, maxLength: 32),
                        REC_ID = c.String(nullable: false, maxLength: 32),
                    })
                .PrimaryKey(t => t.CUF_ID)
                .ForeignKey("dbo.RPT_CALC_UTIL", t => t.RPT_ID, cascadeDelete: true)
                .ForeignKey("dbo.R_OKPD", t => t.OKPD_ID)
                .ForeignKey("dbo.R_TNVD", t => t.TNVD_ID)
                .ForeignKey("dbo.R_UNIT_MEASURE", t => t.UM_ID)
                .ForeignKey("dbo.R_UTIL", t => t.UTL_ID)
                .ForeignKey("dbo.R_RATE_ENV_CHARGE", t => t.REC_ID)
                .Index(t => t.RPT_ID)
                .Index(t => t.OKPD_ID)
                .Index(t => t.TNVD_ID)
                .Index(t => t.UM_ID)
                .Index(t => t.UTL_ID).Index(t => t.REC_ID);
        }
    }
}
