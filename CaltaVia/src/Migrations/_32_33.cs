/*
 * Schema migration for Entity Framework 6. It changes a database at schema version 3.2 or lower:
 * it adds and alters columns, creates three tables, and replaces or adds unique constraints
 * through raw SQL. The builder calls in Up only queue operations. They run in the order they were
 * queued, so each raw constraint statement must come after the column or table it names.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;
    
    public partial class _32_33 : DbMigration
    {
        /// <summary>
        /// Entity Framework calls this when applying the migration. The operations queued here run
        /// after it returns, in the order they were queued.
        /// </summary>
        public override void Up()
        {
            // Skips all work on newer schemas. Version(3,2) has an undefined build of -1, so a
            // DBVersion of 3.2.0 also counts as greater and returns, while exactly 3.2 proceeds.
            if (CommonHelper.DBVersion > new Version(3,2))
                return;

            // Both date columns are nullable, so existing rows receive null.
            AddColumn("R_OKOPF", "OKOPF_START_DATE", c => c.DateTime());
            AddColumn("R_OKOPF", "OKOPF_STOP_DATE", c => c.DateTime());

            // Precision 9 with scale 4 allows five integer digits, for example 99999.9999.
            AlterColumn("OBJ_DISP_MEANS", "ODM_POWER", c => c.Decimal(precision: 9, scale: 4));

            // Keyed by a string of up to 32 characters. CFW_RATING, with precision 3 and scale 2,
            // holds values up to 9.99.
            CreateTable(
                "R_CFWS2016",
                c => new
                    {
                        CFW_ID = c.String(nullable: false, maxLength: 32),
                        CFW_TYPE = c.Byte(nullable: false),
                        CFW_TYPE_STR = c.Byte(),
                        CFW_CLASS = c.Byte(nullable: false),
                        CFW_UNIT = c.DateTime(nullable: false),
                        CFW_RATING = c.Decimal(nullable: false, precision: 3, scale: 2),
                        CFW_NAME = c.String(maxLength: 255),
                    })
                .PrimaryKey(t => t.CFW_ID);

            // WSDISP_TYPE is queued before the constraint statement that references it, so the
            // column exists when that statement runs.
            AddColumn("CP_WASTE_FACT", "WSDISP_TYPE", c => c.Byte());
            // Uses the same 3,2 precision as CFW_RATING.
            AddColumn("CP_WASTE_FACT", "CF_WS2016", c => c.Decimal(precision: 3, scale: 2));

            // The old unique key is removed differently when IsCE is true: as a table constraint
            // there, otherwise as an index. It has to be gone before a constraint with the same
            // name is added.
            if (CommonHelper.IsCE)
                Sql("ALTER TABLE CP_WASTE_FACT DROP CONSTRAINT UK_CP_WASTE_FACT");
            else
                Sql("DROP INDEX UK_CP_WASTE_FACT ON CP_WASTE_FACT");
            // Because WSDISP_TYPE is in the key, a CpWastePaymentId and OrgPollutantId pair may
            // repeat once per distinct WSDISP_TYPE value.
            Sql("ALTER TABLE CP_WASTE_FACT ADD CONSTRAINT UK_CP_WASTE_FACT UNIQUE (CpWastePaymentId, OrgPollutantId, WSDISP_TYPE)");

            DropColumn("CP_STATOBJ_EMISS_FACT", "KL_OP");
            // Up to 9999.99 fits in CF_K, and up to 99999.99999 in CF_K_I.
            AddColumn("CP_STATOBJ_EMISS", "CF_K", c => c.Decimal(nullable: false, precision: 6, scale: 2));
            AddColumn("CP_STATOBJ_EMISS", "CF_K_I", c => c.Decimal(nullable: false, precision: 10, scale: 5));
            AddColumn("CP_STATOBJ_EMISS", "APG_EMISS", c => c.Byte(nullable: false));

            // All CALC_PAYMENT additions are nullable, so existing payment rows need no values.
            AddColumn("CALC_PAYMENT", "CM_APG_FACTOR", c => c.Byte());
            AddColumn("CALC_PAYMENT", "GRP_APG_NAME", c => c.String(maxLength: 500));
            AddColumn("CALC_PAYMENT", "FACT_APG_FACTOR", c => c.Decimal(precision: 5, scale: 2));
            AddColumn("CALC_PAYMENT", "INTEGR_APG_FACTOR", c => c.Decimal(precision: 5, scale: 2));
            AddColumn("CALC_PAYMENT", "CC_APG_FACTOR", c => c.Decimal(precision: 15, scale: 6));
            AddColumn("CALC_PAYMENT", "APG_SCOPE_SUPP", c => c.Decimal(precision: 14, scale: 3));
            AddColumn("CALC_PAYMENT", "APG_PLAN_STOP", c => c.Short());
            AddColumn("CALC_PAYMENT", "APG_SUM_EXPENSES", c => c.Decimal(precision: 15, scale: 5));
            AddColumn("CALC_PAYMENT", "APG_YEAR_OUTPUT", c => c.Decimal(precision: 12, scale: 6));
            // Cascade delete removes these rows when their CALC_PAYMENT row is deleted. The
            // ORGANIZATION key has no cascade, so an organization that is still referenced cannot
            // be deleted. Each foreign key column also gets an index.
            CreateTable(
                "CP_APG_EXPENSES",
                c => new
                    {
                        DE_ID = c.String(nullable: false, maxLength: 32),
                        CalcPaymentId = c.String(maxLength: 500),
                        OrganizationId = c.String(maxLength: 500),
                        OrganizationName = c.String(maxLength: 250),
                        ProvedAdressRegion = c.String(maxLength: 500),
                        DE_OBJ_VAT_EXPENSES = c.Decimal(precision: 15, scale: 5),
                        DE_OBJ_NAME = c.String(maxLength: 500),
                        DE_OBJ_VAT_EXPL = c.Decimal(precision: 15, scale: 5),
                        DE_OBJ_VAT_EXPL_BEF = c.Decimal(precision: 15, scale: 5),
                        DE_OBJ_UR_EXPL = c.Decimal(precision: 15, scale: 5),
                        DE_EXPENSES = c.Decimal(precision: 15, scale: 5),
                        DE_DOC_PATH = c.String(maxLength: 32),
                    })
                .PrimaryKey(t => t.DE_ID)
                .ForeignKey("CALC_PAYMENT", t => t.CalcPaymentId, cascadeDelete: true)
                .ForeignKey("ORGANIZATION", t => t.OrganizationId)
                .Index(t => t.CalcPaymentId)
                .Index(t => t.OrganizationId);
            
            // Allows one expense row per payment, organization and object name.
            Sql("ALTER TABLE CP_APG_EXPENSES ADD CONSTRAINT UK_CP_APG_EXPENSES UNIQUE (CalcPaymentId, OrganizationId, DE_OBJ_NAME)");

            // CalcPaymentId is required here and cascades on delete. RESULT and ARG_EX_OP_RESULT
            // are non-nullable booleans.
            CreateTable(
                "CP_APG_FACTOR",
                c => new
                    {
                        APG_ID = c.String(nullable: false, maxLength: 32),
                        CF_SCOPE_SUPP = c.Decimal(precision: 14, scale: 3),
                        T1D_APP = c.Decimal(precision: 14, scale: 3),
                        T2D_APP = c.Decimal(precision: 14, scale: 3),
                        PLAN_STOP = c.Short(),
                        RESULT = c.Boolean(nullable: false),
                        YEAR_OUTPUT = c.Decimal(precision: 6, scale: 4),
                        ARG_EX_OP_RESULT = c.Boolean(nullable: false),
                        CF_ARG_EX_OP = c.Decimal(precision: 5, scale: 2),
                        CF_EXTEND_OP = c.Decimal(precision: 15, scale: 5),
                        CF_COMPATIB_OP = c.Decimal(precision: 15, scale: 5),
                        CF_LOCAL_OP = c.Decimal(precision: 15, scale: 5),
                        CF_MEASURE_OP = c.Decimal(precision: 15, scale: 5),
                        CF_APG_OP = c.Decimal(precision: 14, scale: 3),
                        CF_SCOPE_SUPP_OP = c.Decimal(precision: 14, scale: 3),
                        CF_ARG_APG_SCOPE_OP = c.Decimal(precision: 5, scale: 3),
                        EARLY_PREDICT_FACT = c.Decimal(precision: 15, scale: 5),
                        KU = c.Decimal(precision: 12, scale: 6),
                        SCOPE_SUPP_PAY = c.Decimal(precision: 15, scale: 5),
                        CalcPaymentId = c.String(nullable: false, maxLength: 32),
                        CObjectId = c.String(maxLength: 32),
                        OrganizationId = c.String(maxLength: 32),
                    })
                .PrimaryKey(t => t.APG_ID)
                .ForeignKey("CALC_PAYMENT", t => t.CalcPaymentId, cascadeDelete: true)
                .ForeignKey("COBJECT", t => t.CObjectId)
                .ForeignKey("ORGANIZATION", t => t.OrganizationId)
                .Index(t => t.CalcPaymentId)
                .Index(t => t.CObjectId)
                .Index(t => t.OrganizationId);

            // Allows at most one factor row per payment, organization and object combination.
            Sql("ALTER TABLE CP_APG_FACTOR ADD CONSTRAINT UK_CP_APG_FACTOR UNIQUE (CalcPaymentId, OrganizationId, CObjectId)");
        }
    }
}
