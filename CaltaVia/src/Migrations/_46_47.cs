/*
 * Entity Framework schema migration step. Up applies only while DalsaZo.CommonHelper.DBVersion is
 * at most 4.6. It adds a flag column, creates a report table keyed one-to-one to IC_BASE_RPT and a
 * child table linked to it by raw SQL constraints, then adjusts RPT_OBJ_WASTE.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _46_47 : DbMigration
    {
        public override void Up()
        {
            // System.Version treats an unset build as lower than any set one, so 4.6.0 counts as
            // greater than 4.6 and skips every step below.
            if(DalsaZo.CommonHelper.DBVersion > new Version(4, 6)) return;

            // The default of 0 fills existing rows, which lets a NOT NULL column be added to a
            // table that already has data.
            AddColumn( "R_WASTES_PAY", "WST_TKO", c => c.Byte( nullable: false, defaultValue: (Byte)0 ) );

            // RPT_ID is both the primary key and the key to IC_BASE_RPT, so each base report has
            // at most one row here. Without cascade, deleting a base report that still has a row
            // here is refused.
            CreateTable(
                "RPT_2TP_RECULT",
                c => new
                    {
                        RPT_ID = c.String(nullable: false, maxLength: 32),
                        YEAR_DEL_ALL_OFFICE_REPS_COUNT = c.Decimal(precision: 14, scale: 3),
                        YEAR_DEL_ALL_OFFICE_REPS_SQUARE = c.Decimal(precision: 15, scale: 5),
                        YEAR_DEL_ALL_SQUARE_DROP_ALL = c.Decimal(precision: 14, scale: 3),
                        YEAR_DEL_ALL_SQUARE_DROP_3PR = c.Decimal(precision: 15, scale: 3),
                        YEAR_DEL_ALL_SQUARE_DROP_DROP_WATER = c.Decimal(precision: 14, scale: 3),
                        YEAR_DEL_ALL_SQUARE_DROP_NORM_ACID = c.Decimal(precision: 14, scale: 3),
                        YEAR_DEL_ALL_SQUARE_DROP_TEST_PREP = c.Decimal(precision: 14, scale: 3),
                        YEAR_DEL_ALL_SQUARE_ALL_FACT = c.Decimal(precision: 15, scale: 5),
                        YEAR_DEL_ALL_REPS_COUNT = c.Decimal(precision: 15, scale: 3),
                    })
                .PrimaryKey(t => t.RPT_ID)
                .ForeignKey("IC_BASE_RPT", t => t.RPT_ID, cascadeDelete: false)
                .Index(t => t.RPT_ID);
            
        // No ForeignKey call here; the link to the parent table is added by the SQL below, after
        // both tables exist.
        CreateTable(
                "RPT_2TP_RECULT_FACT",
                c => new
                    {
                        TPR_ID = c.String(nullable: false, maxLength: 32),
                        LANDS_DISTURB_TYPE = c.Byte(nullable: false),
                        LANDS_DISTURB_COUNT = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_ALL = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_3PR = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_DROP_WATER = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_NORM_ACID = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_TEST_PREP = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_SQUARE_DEL_FACT = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_OFFICE_REPS_COUNT = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_OFFICE_REPS_SQUARE = c.Decimal(precision: 15, scale: 5),
                        LANDS_DISTURB_REPS_COUNT = c.Decimal(precision: 15, scale: 5),
                        RPT_ID = c.String(nullable: false, maxLength: 32),
                    })
                .PrimaryKey(t => t.TPR_ID)
                .Index(t => t.RPT_ID);


            // At most one row per report for each LANDS_DISTURB_TYPE value.
            Sql( "ALTER TABLE RPT_2TP_RECULT_FACT ADD CONSTRAINT UK_RPT_2TP_RECULT_FACT UNIQUE (RPT_ID, LANDS_DISTURB_TYPE)" );
            // Deleting a parent row also deletes its child rows.
            Sql( "ALTER TABLE RPT_2TP_RECULT_FACT ADD CONSTRAINT Rpt2TPRecultFactEntity_Rpt2TPRecult FOREIGN KEY (RPT_ID) REFERENCES RPT_2TP_RECULT (RPT_ID) ON DELETE CASCADE" );

            // Precision 16 with scale 6 leaves 10 digits before the decimal point.
            AlterColumn("RPT_OBJ_WASTE", "ROW_POWER", c => c.Decimal(precision: 16, scale: 6));
            // Nullable, so existing rows get null.
            AddColumn( "RPT_OBJ_WASTE", "ACCUM_TERM", c => c.Short() );
        }
    }
}
