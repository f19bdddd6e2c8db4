/*
 * Extends the database schema inside a version guard: it adds columns to existing user, document
 * and report tables and creates a waste-report table, its many-to-many link to pollutants, two
 * self-referencing lookup hierarchies and a report table keyed by a base report. Up runs its steps
 * in order, so the columns and tables it references must already exist or be created earlier in
 * the method.
 */
namespace CaltaVia.Migrations
{
    using DalsaZo;
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Spatial;
    
    public partial class _28_29 : DbMigration
    {
        /// <summary>
        /// Applies the schema changes for this step; each call adds an operation that is run in the
        /// order written.
        /// </summary>
        public override void Up()
        {
            // Skips every change when the stored database version is above 2.8, e.g. 2.9 returns
            // here while 2.8 or lower applies the schema.
            if (CommonHelper.DBVersion > new Version(2, 8))
                return;

            AddColumn("USER_LIST", "MAIN_ORG_PRIV", c => c.Boolean(nullable: false));
            // The new link column points back into the same table, letting one document row
            // reference another by DOC_ID; it is nullable, so unlinked documents stay valid.
            AddColumn("ICC_DOC_CTRL", "LNK_DOC_ID", c => c.String(maxLength: 32));
            AddForeignKey("ICC_DOC_CTRL", "LNK_DOC_ID", "ICC_DOC_CTRL", "DOC_ID");
            CreateIndex("ICC_DOC_CTRL", "LNK_DOC_ID");
            AddColumn("IC_BASE_RPT", "MERGE_RPT", c => c.Boolean(nullable: false));
            // Decimal sizes bound values: DISTANCE and the coordinates allow ten integer digits,
            // while TOTAL_PAY and DECISION_LIMIT_FACT allow only three (at most 999.999999).
            CreateTable("RPT_OBJ_WASTE",
            c => new
            {
                ROW_ID = c.String(nullable: false, maxLength: 32),
    	        VER = c.Byte(nullable: false), 
    	        PR_OBJ_ID = c.String(nullable: false, maxLength: 500), 
	            PR_OBJ_NAME  = c.String(maxLength: 250), 
	            RPT_DATE  = c.DateTime(), 
	            OKATO_NAME = c.String(maxLength: 250),
	            OKATO_PR_NAME = c.String(nullable: false, maxLength: 500), 
	            OKATO_ADM_NAME = c.String(maxLength: 250), 
	            DISTANCE= c.Decimal(nullable: false, precision: 16, scale: 6), 
	            X_COORD= c.Decimal(precision: 16, scale: 6), 
	            Y_COORD= c.Decimal(precision: 16, scale: 6), 
	            CLASS_NAME= c.String(nullable: false, maxLength: 250), 
	            TOTAL_PAY= c.Decimal(precision: 9, scale: 6), 
	            DECISION_LIMIT_FACT= c.Decimal(precision: 9, scale: 6) , 
                ORG_ID = c.String(nullable: false, maxLength: 32),
                OKATO_ID = c.String(nullable: false, maxLength: 32)
	        })
            .PrimaryKey(t => t.ROW_ID)
    	    .ForeignKey("ORGANIZATION", t => t.ORG_ID, cascadeDelete: true)
    	    .ForeignKey("R_OKATO", t => t.OKATO_ID, cascadeDelete: true)
    	    .Index(t => t.ORG_ID)        
    	    .Index(t => t.OKATO_ID)      ;

            // Join table for the many-to-many between waste rows and pollutants; the composite key
            // rejects duplicate pairs, and cascades remove links when either side is deleted.
            CreateTable(
                "RptObjWasteEntityOrgPollutantEntities",
                c => new
                    {
                        RptObjWasteEntity_Id = c.String(nullable: false, maxLength: 32),
                        OrgPollutantEntity_Id = c.String(nullable: false, maxLength: 32),
                    })
                .PrimaryKey(t => new { t.RptObjWasteEntity_Id, t.OrgPollutantEntity_Id })
                .ForeignKey("RPT_OBJ_WASTE", t => t.RptObjWasteEntity_Id, cascadeDelete: true)
                .ForeignKey("ORG_POLLUTANT", t => t.OrgPollutantEntity_Id, cascadeDelete: true)
                .Index(t => t.RptObjWasteEntity_Id)
                .Index(t => t.OrgPollutantEntity_Id);

            // PARENT_ID refers to the same table, forming a tree where a null parent marks a root;
            // TNVD_VAL holds at most 999.99.
            CreateTable(
                "R_TNVD",
                c => new
                    {
                        TNVD_ID = c.String(nullable: false, maxLength: 32),
                        PARENT_ID = c.String(maxLength: 32),
                        TNVD_LVL = c.String(nullable: false, maxLength: 800),
                        TNVD_VAL = c.Decimal(precision: 5, scale: 2),
                        BEGDATE = c.DateTime(),
	                    TNVDB_ID = c.String(maxLength: 32),
	                    CODE = c.String(maxLength: 32),
                    })
                .PrimaryKey(t => t.TNVD_ID)
                .ForeignKey("R_TNVD", t => t.PARENT_ID)
                .ForeignKey("R_TNVD_BASE", t => t.TNVDB_ID)
                .Index(t => t.PARENT_ID)
                .Index(t => t.TNVDB_ID);
            
            // Base hierarchy uses the same nullable self-reference for its tree, with CODE limited
            // to eight characters.
            CreateTable(
                "R_TNVD_BASE",
                c => new
                    {
                        TNVDB_ID = c.String(nullable: false, maxLength: 32),
                        CODE = c.String(nullable: false, maxLength: 8),
                        TNVD_NAME = c.String(nullable: false, maxLength: 350),
                        BEGDATE = c.DateTime(),
                        PARENT_ID = c.String(maxLength: 32),
                    })
                .PrimaryKey(t => t.TNVDB_ID)
                .ForeignKey("R_TNVD_BASE", t => t.PARENT_ID)
                .Index(t => t.PARENT_ID);

            // The primary key is also the foreign key to IC_BASE_RPT, so each row extends exactly
            // one existing base report and cannot exist without it.
            CreateTable(
                "RPT_GOODS_UTIL",
                c => new
                    {
                        RPT_ID = c.String(nullable: false, maxLength: 32)
                    })
                .PrimaryKey(t => t.RPT_ID)
                .ForeignKey("IC_BASE_RPT", t => t.RPT_ID)
                .Index(t => t.RPT_ID);
            
        }
    }
}
