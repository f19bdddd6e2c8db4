/*
 * Adds the goods-packaging reference schema: a table of packaging groups, a table of packaging
 * materials, and a mapping table that ties each group to OKPD codes, TNVD codes and materials. It
 * then extends RPT_GOODS_FACT with value, note, group and material columns, and adds indexes on
 * GROUP_ID and PM_ID columns. Up does nothing when the database version is already above 4.7.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public sealed partial class _47_48 : DbMigration
    {
        public override void Up()
        {
            // Version compares part by part, so 4.8 returns early and 4.7 continues. A value of
            // 4.7.0 also counts as greater, because the two-part Version(4,7) has no build
            // component.
            if(DalsaZo.CommonHelper.DBVersion > new Version(4,7))
            {
                return;
            }

            // The group and material tables are created before the mapping table because its
            // foreign keys reference them.
            CreateTable(
                "R_GRP_GOODS_PACK",
                c => new
                {
                    GROUP_ID = c.Short(nullable: false),
                    SORT_NUMBER = c.Short(nullable: false),
                    GRP_NAME = c.String(nullable: false, maxLength: 250),
                    DATE_FROM = c.DateTime(nullable: false),
                    DATE_TO = c.DateTime(),
                    ALLOW_DEL_PM_DATA = c.Boolean(nullable: false),
                })
                .PrimaryKey(t => t.GROUP_ID);
            
            CreateTable(
                "R_PACK_MATERIAL",
                c => new
                {
                    PM_ID = c.String(nullable: false, maxLength: 32),
                    PM_NAME = c.String(nullable: false, maxLength: 100),
                    UNIT_CODE = c.String(nullable: false, maxLength: 5),
                    SORT_NUMBER = c.Short(nullable: false),
                })
                .PrimaryKey(t => t.PM_ID);
            
            // Deleting a group cascades to its mapping rows. The OKPD, TNVD and material links are
            // nullable and have no cascade.
            CreateTable(
                "R_GRP_OKPD_TNVD_MAP",
                c => new
                {
                    GOTM_ID = c.String(nullable: false, maxLength: 32),
                    VERSION = c.Byte(nullable: false),
                    GROUP_ID = c.Short(nullable: false),
                    OKPD_ID = c.String(maxLength: 32),
                    TNVD_ID = c.String(maxLength: 32),
                    PM_ID = c.String(maxLength: 32),
                })
                .PrimaryKey(t => t.GOTM_ID)
                .ForeignKey("R_GRP_GOODS_PACK", t => t.GROUP_ID, cascadeDelete: true)
                .ForeignKey("R_OKPD", t => t.OKPD_ID)
                .ForeignKey("R_PACK_MATERIAL", t => t.PM_ID)
                .ForeignKey("R_TNVD", t => t.TNVD_ID)
                .Index(t => t.GROUP_ID)
                .Index(t => t.OKPD_ID)
                .Index(t => t.TNVD_ID)
                .Index(t => t.PM_ID);
            
            // Raw SQL adds a unique constraint over the four linked columns.
            Sql("ALTER TABLE R_GRP_OKPD_TNVD_MAP ADD CONSTRAINT UK_R_GRP_OKPD_TNVD_MAP UNIQUE (GROUP_ID, OKPD_ID, TNVD_ID, PM_ID)");

            // All new columns are nullable, so existing rows receive NULL.
            AddColumn("RPT_GOODS_FACT", "TOTAL_VALUE", c => c.Decimal(precision: 14, scale: 3));
            AddColumn("RPT_GOODS_FACT", "INCL_EXP_VALUE", c => c.Decimal(precision: 14, scale: 3));
            AddColumn("RPT_GOODS_FACT", "GDF_NOTE", c => c.String(maxLength: 1024));
            AddColumn("RPT_GOODS_FACT", "GROUP_ID", c => c.Short());
            AddColumn("RPT_GOODS_FACT", "PM_ID", c => c.String(maxLength: 32));
            // These indexes assume R_RATE_ENV_CHARGE and R_UTIL already have GROUP_ID columns.
            CreateIndex("R_RATE_ENV_CHARGE", "GROUP_ID");
            CreateIndex("R_UTIL", "GROUP_ID");
            CreateIndex("RPT_GOODS_FACT", "GROUP_ID");
            CreateIndex("RPT_GOODS_FACT", "PM_ID");
        }
    }
}
