/*
 * Moves the database schema one step forward by splitting data that lived on COBJECT into new
 * per-kind tables and adding lookup, join and fact tables around them. Entity Framework reads the
 * migration's identity and target model through the IMigrationMetadata members and then calls Up.
 * Up first checks the recorded database version and skips everything when it is already past 3.0.
 * Otherwise it creates the new tables, copies existing rows into them, repoints the ORO_CAPACITY
 * and ORO_ALLOCATION links, and only then drops the moved columns from COBJECT. The copy steps
 * depend on that order.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using System.Data.Entity.Migrations.Infrastructure;
    using System.Resources;
    
    /// <summary>
    /// Entity Framework migration that takes its metadata from the explicit interface members below
    /// instead of a designer partial class.
    /// </summary>
    public sealed class _30_31 : DbMigration, IMigrationMetadata
    {
        /// <summary>
        /// Loads the resources embedded under this type's full name; the Target property below
        /// reads its model snapshot from here.
        /// </summary>
        private readonly ResourceManager Resources = new ResourceManager(typeof(_30_31));

        /// <summary>
        /// Fixed identifier that Entity Framework stores in its history table and uses to sort
        /// migrations, so changing it makes the migration look new and run again.
        /// </summary>
        string IMigrationMetadata.Id
        {
            get { return "201603031356519_30_31"; }
        }

        /// <summary>
        /// A null source model is accepted by Entity Framework, which then does not compare against
        /// a stored previous snapshot for this step.
        /// </summary>
        string IMigrationMetadata.Source
        {
            get { return null; }
        }

        /// <summary>
        /// Returns the resource string named "Target", the serialized model that Entity Framework
        /// treats as the schema after this migration runs.
        /// </summary>
        string IMigrationMetadata.Target
        {
            get { return Resources.GetString("Target"); }
        }

        /// <summary>
        /// Statements run in the order written, so a step that reads a column must stay above the
        /// step that drops it.
        /// </summary>
        public override void Up()
        {
	        // When the recorded version is already above 3.0 the body is skipped, but the
	        // migration still counts as applied. For example, 3.1 returns here and 3.0 runs.
	        // System.Version treats missing parts as lower, so a value such as 3.0.0 also compares
	        // greater than 3.0 and returns.
	        if (DalsaZo.CommonHelper.DBVersion > new System.Version(3, 0)) {
		        return;
	        }
	        // Removes the old index on CP_WASTE_PAYMENT before the rest of the schema changes.
	        DropIndex("CP_WASTE_PAYMENT", "I_CObjectEntity_CpWastePayments");
	        // Nullable column, so existing ORGANIZATION rows are left as NULL and need no default
	        // value.
	        AddColumn("ORGANIZATION", "ENTRY_DATE", c => c.DateTime());
	        AddColumn("COBJECT", "OBJ_AREA_TYPE", c => c.Byte());
	        AddColumn("COBJECT", "OBJ_DECL_CATEGORY", c => c.Byte());
	        AddColumn("COBJECT", "OBJ_ENV_MON_LEVEL", c => c.Byte());
	        AddColumn("COBJECT", "OBJ_ORD_NUMB", c => c.Short());
	        AddColumn("COBJECT", "OBJ_PROG_IE_CTRL", c => c.String(maxLength: 1024));
	        AddColumn("COBJECT", "OBJ_CODE", c => c.String(maxLength: 13));
	        AddColumn("COBJECT", "OBJ_USE_WATER_REC", c => c.String(maxLength: 1024));
	        AddColumn("COBJECT", "ENV_MONITOR", c => c.String(maxLength: 1024));
	        // The index and the unique constraint on PRODUCTION_VALUE must go before the row can
	        // be linked to an object. Otherwise the old uniqueness rule would still apply to rows
	        // that now differ by OBJ_ID.
	        DropIndex("PRODUCTION_VALUE", "IX_ORG_ID");
	        Sql("ALTER TABLE PRODUCTION_VALUE DROP CONSTRAINT UK_PRODUCTION_VALUE");
	        AddColumn("PRODUCTION_VALUE", "PROJ_VALUE", c => c.Decimal(precision: 12, scale: 1));
	        // OBJ_ID is nullable, so existing PRODUCTION_VALUE rows keep NULL and still satisfy
	        // the new foreign key.
	        AddColumn("PRODUCTION_VALUE", "OBJ_ID", c => c.String(maxLength: 32));
	        // The foreign key is added before the index on the same column. The index speeds joins
	        // from COBJECT to its production values.
	        AddForeignKey("PRODUCTION_VALUE", "OBJ_ID", "COBJECT", "OBJ_ID");
	        CreateIndex("PRODUCTION_VALUE", "OBJ_ID");
	        // Many-to-many join table whose composite key allows each object and code pair only
	        // once. Deleting either side removes the pairing rows.
	        CreateTable(
		        "CObjectEntityOkvedEntities",
		        c => new
		        {
			        CObjectEntity_Id = c.String(nullable: false, maxLength: 32),
			        OkvedEntity_Id = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => new { t.CObjectEntity_Id, t.OkvedEntity_Id })
		        .ForeignKey("COBJECT", t => t.CObjectEntity_Id, cascadeDelete: true)
		        .ForeignKey("R_OKVED", t => t.OkvedEntity_Id, cascadeDelete: true)
		        .Index(t => t.CObjectEntity_Id)
		        .Index(t => t.OkvedEntity_Id);
	        // Self-referencing tree: PARENT_ID points at another criterion and has no cascade. A
	        // parent that still has children therefore cannot be deleted, and a NULL PARENT_ID
	        // marks a root.
	        CreateTable(
		        "R_OBJCAT_CLASSIF_CRITERIA",
		        c => new
		        {
			        OCC_ID = c.String(nullable: false, maxLength: 32),
			        OCC_TEXT = c.String(nullable: false, maxLength: 1024),
			        OC_TYPE_ID = c.Byte(nullable: false),
			        PARENT_ID = c.String(maxLength: 32),
		        })
		        .PrimaryKey(t => t.OCC_ID)
		        .ForeignKey("R_OBJCAT_CLASSIF_CRITERIA", t => t.PARENT_ID)
		        .Index(t => t.PARENT_ID);
	        // Join table between criteria and objects, built like the one above with cascade on
	        // both sides.
	        CreateTable(
		        "ObjCatClassifCriteriaEntityCObjectEntities",
		        c => new
		        {
			        ObjCatClassifCriteriaEntity_Id = c.String(nullable: false, maxLength: 32),
			        CObjectEntity_Id = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => new { t.ObjCatClassifCriteriaEntity_Id, t.CObjectEntity_Id })
		        .ForeignKey("R_OBJCAT_CLASSIF_CRITERIA", t => t.ObjCatClassifCriteriaEntity_Id, cascadeDelete: true)
		        .ForeignKey("COBJECT", t => t.CObjectEntity_Id, cascadeDelete: true)
		        .Index(t => t.ObjCatClassifCriteriaEntity_Id)
		        .Index(t => t.CObjectEntity_Id);
	        // Coordinates use precision 9 and scale 6, which leaves 3 digits before the point.
	        // Values from -999.999999 to 999.999999 fit, so a longitude of 37.617600 is stored
	        // exactly. Deleting the object deletes its coordinates.
	        CreateTable(
		        "OBJ_COORDINATES",
		        c => new
		        {
			        OC_ID = c.String(nullable: false, maxLength: 32),
			        OC_TYPE_ID = c.Byte(nullable: false),
			        OC_DEC_N = c.Decimal(nullable: false, precision: 9, scale: 6),
			        OC_DEC_E = c.Decimal(nullable: false, precision: 9, scale: 6),
			        OBJ_ID = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OC_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .Index(t => t.OBJ_ID);
	        // Child table of COBJECT with one-to-many rows per object, removed along with the
	        // object.
	        CreateTable(
		        "OBJ_TECH_USE",
		        c => new
		        {
			        OTU_ID = c.String(nullable: false, maxLength: 32),
			        OBJ_TECH_USE_RES_WATER = c.String(nullable: false, maxLength: 1024),
			        OBJ_TECH_USE_DIR_WATER = c.String(maxLength: 1024),
			        OBJ_TECH_USE_DIR_VOD_OB = c.String(maxLength: 1024),
			        OBJ_ID = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OTU_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .Index(t => t.OBJ_ID);
	        CreateTable(
		        "OBJ_REDUCE_ACTION",
		        c => new
		        {
			        ORA_ID = c.String(nullable: false, maxLength: 32),
			        REDUCE_ACTION = c.String(nullable: false, maxLength: 1024),
			        REDUCE_DATE_LAST = c.DateTime(),
			        REDUCE_DATE_PLAN = c.DateTime(),
			        REDUCE_VOLUME = c.Decimal(precision: 15, scale: 2),
			        IS_CLEANING_FACILITIES = c.Byte(),
			        OBJ_ID = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.ORA_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .Index(t => t.OBJ_ID);
	        CreateTable(
		        "OBJ_DISP_MEANS",
		        c => new
		        {
			        ODM_ID = c.String(nullable: false, maxLength: 32),
			        TYPE_MPS = c.Byte(nullable: false),
			        PARAM = c.String(nullable: false, maxLength: 1024),
			        VALUE = c.Decimal(precision: 8, scale: 4),
			        UNIT_IZM = c.String(maxLength: 1024),
			        VAL_VODSRED = c.Decimal(precision: 6, scale: 3),
			        OBJ_ID = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.ODM_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .Index(t => t.OBJ_ID);
	        CreateTable(
		        "OBJ_MEASURING",
		        c => new
		        {
			        OM_ID = c.String(nullable: false, maxLength: 32),
			        OM_TYPE = c.Byte(nullable: false),
			        OM_VALUE = c.String(nullable: false, maxLength: 1024),
			        OM_DATE = c.String(maxLength: 1024),
			        OM_ORD_NUMB = c.Short(),
			        OBJ_ID = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OM_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .Index(t => t.OBJ_ID);
	        // Lookup tables that WATER_OBJECT references by WP_ID and WS_ID. They must exist
	        // before WATER_OBJECT is created.
	        CreateTable(
		        "R_WATER_PURPOSE",
		        c => new
		        {
			        WP_ID = c.String(nullable: false, maxLength: 32),
			        WP_NAME = c.String(nullable: false, maxLength: 50)
		        })
		        .PrimaryKey(t => t.WP_ID);
	        CreateTable(
		        "R_WATER_SPECIES",
		        c => new
		        {
			        WS_ID = c.String(nullable: false, maxLength: 32),
			        SPECIES_NAME = c.String(nullable: false, maxLength: 200)
		        })
		        .PrimaryKey(t => t.WS_ID);
	        // Uses the object's OBJ_ID as both primary key and foreign key, so each COBJECT row
	        // has at most one EMISS_OBJECT row. There is no cascade, so a COBJECT row cannot be
	        // deleted while this row exists. PLEVY_ALL at precision 19 and scale 12 holds 7
	        // integer digits.
	        CreateTable(
		        "EMISS_OBJECT",
		        c => new
		        {
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        LIC_EXISTS = c.Byte(),
			        LIC_EXISTS_DOCUM = c.Short(),
			        LIC_EXISTS_NO_DOCUM = c.Int(),
			        LIC_NO_EXISTS = c.Int(),
			        LIC_NO_EXISTS_DOCUM = c.Int(),
			        PLEVY_OFFS = c.Decimal(precision: 6, scale: 2),
			        PLEVY_P = c.Decimal(precision: 5, scale: 2),
			        PLEVY_S_PRED = c.Decimal(precision: 6, scale: 2),
			        PLEVY_S_LOCT = c.Decimal(precision: 5, scale: 2),
			        PLEVY_ALL = c.Decimal(precision: 19, scale: 12)
		        })
		        .PrimaryKey(t => t.OBJ_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID)
		        .Index(t => t.OBJ_ID);
	        // Same shared-key pattern as EMISS_OBJECT. The optional WP_ID and WS_ID may stay NULL,
	        // which is the state of every row copied in below.
	        CreateTable(
		        "WATER_OBJECT",
		        c => new
		        {
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        V_UNDER_PR = c.Decimal(precision: 23, scale: 12),
			        V_POVERHN_PR = c.Decimal(precision: 23, scale: 12),
			        WP_ID = c.String(maxLength: 32),
			        WS_ID = c.String(maxLength: 32)
		        })
		        .PrimaryKey(t => t.OBJ_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID)
		        .ForeignKey("R_WATER_PURPOSE", t => t.WP_ID)
		        .ForeignKey("R_WATER_SPECIES", t => t.WS_ID)
		        .Index(t => t.OBJ_ID)
		        .Index(t => t.WP_ID)
		        .Index(t => t.WS_ID);
	        // Holds the waste-related columns that the insert below copies out of COBJECT.
	        // IND_ZONE, IND_SPEC and IS_NVOS are non-nullable bits here, so source rows must not
	        // carry NULL in them. The references to R_SUBJECT_CODE, ORO_TYPES and R_RPN_AGENCY
	        // require those tables to exist already.
	        CreateTable(
		        "WASTE_OBJECT",
		        c => new
		        {
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        REGNUM_WSO = c.String(maxLength: 25),
			        IND_ZONE = c.Boolean(nullable: false),
			        IND_SPEC = c.Boolean(nullable: false),
			        GRORO_NUM = c.String(maxLength: 50),
			        GRORO_ORDER_NUM = c.Int(),
			        GRORO_DOC_NUM = c.String(maxLength: 5),
			        GRORO_DOC_DATE = c.DateTime(),
			        UCH_NUM_ORO = c.String(maxLength: 50),
			        ORO_NAME = c.String(maxLength: 200),
			        INV_DATE = c.DateTime(),
			        NAS_POINT = c.String(maxLength: 200),
			        NAS_POINT_DIR = c.Byte(),
			        NAS_POINT_DIS = c.Decimal(precision: 9, scale: 2),
			        VOD_OBJ = c.String(maxLength: 200),
			        VOD_OBJ_DIS = c.Decimal(precision: 9, scale: 2),
			        ORO_ORDER = c.Byte(),
			        REC_DATE = c.DateTime(),
			        REC_TYPE = c.Int(),
			        ORO_AREA = c.Decimal(precision: 14, scale: 2),
			        PRT_SYS = c.Int(),
			        SUBJ_ID = c.String(maxLength: 32),
			        ORO_TYPE_ID = c.String(maxLength: 32),
			        PROJ_NAME = c.String(maxLength: 500),
			        PROJ_NUM = c.String(maxLength: 50),
			        PROJ_DATE = c.DateTime(),
			        ORO_CAP_SUM_M = c.Decimal(precision: 14, scale: 2),
			        ORO_CAP_SUM_T = c.Decimal(precision: 14, scale: 2),
			        ORO_ALLOC_SUM_M = c.Decimal(precision: 14, scale: 2),
			        ORO_ALLOC_SUM_T = c.Decimal(precision: 14, scale: 2),
			        MONITOR_KND = c.Int(),
			        IS_NVOS = c.Boolean(nullable: false),
			        LIC_NAME = c.String(maxLength: 300),
			        LIC_NUM = c.String(maxLength: 50),
			        LIC_DATE = c.DateTime(),
			        LIC_ORG_ID = c.String(maxLength: 32)
		        })
		        .PrimaryKey(t => t.OBJ_ID)
		        .ForeignKey("COBJECT", t => t.OBJ_ID)
		        .ForeignKey("R_SUBJECT_CODE", t => t.SUBJ_ID)
		        .ForeignKey("ORO_TYPES", t => t.ORO_TYPE_ID)
		        .ForeignKey("R_RPN_AGENCY", t => t.LIC_ORG_ID)
		        .Index(t => t.OBJ_ID)
		        .Index(t => t.SUBJ_ID)
		        .Index(t => t.ORO_TYPE_ID)
		        .Index(t => t.LIC_ORG_ID);
	        // These updates replace NULL with 0 for rows with OBJ_TYPE 3 before the copy, because
	        // WASTE_OBJECT rejects NULL in these two columns and the insert would fail. IS_NVOS
	        // gets no such update, so the copy relies on it being non-NULL in the source rows.
	        Sql("UPDATE COBJECT SET IND_ZONE = 0 WHERE IND_ZONE IS NULL AND OBJ_TYPE = 3");
	        Sql("UPDATE COBJECT SET IND_SPEC = 0 WHERE IND_SPEC IS NULL AND OBJ_TYPE = 3");
	        // Creates one bare row for each existing object of type 4 in EMISS_OBJECT and of type
	        // 2 in WATER_OBJECT. All other columns of those rows start as NULL.
	        Sql("INSERT INTO EMISS_OBJECT (OBJ_ID) SELECT OBJ_ID FROM COBJECT WHERE OBJ_TYPE = 4");
	        Sql("INSERT INTO WATER_OBJECT (OBJ_ID) SELECT OBJ_ID FROM COBJECT WHERE OBJ_TYPE = 2");
	        // Copies every row with OBJ_TYPE 3 together with its waste columns into WASTE_OBJECT,
	        // keeping the same OBJ_ID. The lists are matched by position, so a column added to one
	        // list must be added at the same place in the other.
	        Sql(
		        "INSERT INTO WASTE_OBJECT (OBJ_ID, REGNUM_WSO, IND_ZONE, IND_SPEC, GRORO_NUM, GRORO_ORDER_NUM, GRORO_DOC_NUM, GRORO_DOC_DATE, UCH_NUM_ORO, ORO_NAME, INV_DATE, NAS_POINT, NAS_POINT_DIR, NAS_POINT_DIS, VOD_OBJ, VOD_OBJ_DIS, ORO_ORDER, REC_DATE, REC_TYPE, ORO_AREA, PRT_SYS, SUBJ_ID, ORO_TYPE_ID, PROJ_NAME, PROJ_NUM, PROJ_DATE, ORO_CAP_SUM_M, ORO_CAP_SUM_T, ORO_ALLOC_SUM_M, ORO_ALLOC_SUM_T, MONITOR_KND, IS_NVOS, LIC_NAME, LIC_NUM, LIC_DATE, LIC_ORG_ID) " +
		        "SELECT OBJ_ID, REGNUM_WSO, IND_ZONE, IND_SPEC, GRORO_NUM, GRORO_ORDER_NUM, GRORO_DOC_NUM, GRORO_DOC_DATE, UCH_NUM_ORO, ORO_NAME, INV_DATE, NAS_POINT, NAS_POINT_DIR, NAS_POINT_DIS, VOD_OBJ, VOD_OBJ_DIS, ORO_ORDER, REC_DATE, REC_TYPE, ORO_AREA, PRT_SYS, SUBJ_ID, ORO_TYPE_ID, PROJ_NAME, PROJ_NUM, PROJ_DATE, ORO_CAP_SUM_M, ORO_CAP_SUM_T, ORO_ALLOC_SUM_M, ORO_ALLOC_SUM_T, MONITOR_KND, IS_NVOS, LIC_NAME, LIC_NUM, LIC_DATE, LIC_ORG_ID " +
		        "FROM COBJECT WHERE OBJ_TYPE = 3");
	        // The new link column is declared non-nullable and is filled from CObjectId right
	        // after, before any constraint checks its values.
	        AddColumn("ORO_CAPACITY", "WasteObjectId", c => c.String(nullable: false, maxLength: 32));
	        AddColumn("ORO_ALLOCATION", "WasteObjectId", c => c.String(nullable: false, maxLength: 32));
	        // This copies the existing object id as is. It works because WASTE_OBJECT rows reuse
	        // the COBJECT OBJ_ID.
	        Sql("UPDATE ORO_CAPACITY SET WasteObjectId = CObjectId");
	        Sql("UPDATE ORO_ALLOCATION SET WasteObjectId = CObjectId");
	        // Added after the copy, so every CObjectId already in these tables must match a
	        // WASTE_OBJECT row, that is, an object of type 3. Any other value makes creating the
	        // key fail.
	        AddForeignKey("ORO_CAPACITY", "WasteObjectId", "WASTE_OBJECT", "OBJ_ID", cascadeDelete: true);
	        AddForeignKey("ORO_ALLOCATION", "WasteObjectId", "WASTE_OBJECT", "OBJ_ID", cascadeDelete: true);
	        CreateIndex("ORO_CAPACITY", "WasteObjectId");
	        CreateIndex("ORO_ALLOCATION", "WasteObjectId");
	        // The old unique key on ORO_ALLOCATION is removed with ALTER TABLE DROP CONSTRAINT
	        // when IsCE is true, and with DROP INDEX otherwise. The same name is then reused for
	        // the new constraint.
	        if (DalsaZo.CommonHelper.IsCE) {
		        Sql("ALTER TABLE ORO_ALLOCATION DROP CONSTRAINT UK_ORO_ALLOCATION");
	        } else {
		        Sql("DROP INDEX UK_ORO_ALLOCATION ON ORO_ALLOCATION");
	        }
	        // Removes the old index on ORO_CAPACITY. Its uniqueness role passes to the constraint
	        // on WasteObjectId added below.
	        DropIndex("ORO_CAPACITY", "I_OROCapacityEntity_CObject");
	        // Each waste object may have only one allocation row and one capacity row per year and
	        // unit column pair. For example, a second allocation row with the same WasteObjectId,
	        // ORO_ALLOC_YEAR and ORO_ALLOC_EI is rejected.
	        Sql("ALTER TABLE ORO_ALLOCATION ADD CONSTRAINT UK_ORO_ALLOCATION UNIQUE (WasteObjectId, ORO_ALLOC_YEAR, ORO_ALLOC_EI)");
	        Sql("ALTER TABLE ORO_CAPACITY ADD CONSTRAINT UK_ORO_CAPACITY UNIQUE (WasteObjectId, ORO_CAP_YEAR, ORO_CAP_EI)");
	        // Fact table keyed by its own id but tied to EMISS_OBJECT instead of COBJECT. Only
	        // objects that received an EMISS_OBJECT row above can own facts, and the facts cascade
	        // away with that row or with the pollutant record.
	        CreateTable(
		        "OREG_EMISS_FACT",
		        c => new
		        {
			        OEF_ID = c.String(nullable: false, maxLength: 32),
			        SDF = c.Decimal(precision: 19, scale: 12),
			        CALCULATED = c.Decimal(precision: 17, scale: 10),
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        OrgPollutantId = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OEF_ID)
		        .ForeignKey("EMISS_OBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .ForeignKey("ORG_POLLUTANT", t => t.OrgPollutantId, cascadeDelete: true)
		        .Index(t => t.OBJ_ID)
		        .Index(t => t.OrgPollutantId);
            // Limits each emission object to one fact row per pollutant record, in addition to the
            // surrogate key.
            Sql("ALTER TABLE OREG_EMISS_FACT ADD CONSTRAINT UK_OREG_EMISS_FACT UNIQUE (OBJ_ID, OrgPollutantId)");
	        CreateTable(
		        "OREG_WATER_FACT",
		        c => new
		        {
			        OWF_ID = c.String(nullable: false, maxLength: 32),
			        CALCULATED = c.Decimal(precision: 23, scale: 12),
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        OrgPollutantId = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OWF_ID)
		        .ForeignKey("WATER_OBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .ForeignKey("ORG_POLLUTANT", t => t.OrgPollutantId, cascadeDelete: true)
		        .Index(t => t.OBJ_ID)
		        .Index(t => t.OrgPollutantId);
            // The same one-fact-per-pair rule, applied to water objects.
            Sql("ALTER TABLE OREG_WATER_FACT ADD CONSTRAINT UK_OREG_WATER_FACT UNIQUE (OBJ_ID, OrgPollutantId)");
	        CreateTable(
		        "OREG_WASTE_FACT",
		        c => new
		        {
			        OWSF_ID = c.String(nullable: false, maxLength: 32),
			        CALCULATED = c.Decimal(precision: 16, scale: 6),
			        OBJ_ID = c.String(nullable: false, maxLength: 32),
			        OrgPollutantId = c.String(nullable: false, maxLength: 32)
		        })
		        .PrimaryKey(t => t.OWSF_ID)
		        .ForeignKey("WASTE_OBJECT", t => t.OBJ_ID, cascadeDelete: true)
		        .ForeignKey("ORG_POLLUTANT", t => t.OrgPollutantId, cascadeDelete: true)
		        .Index(t => t.OBJ_ID)
		        .Index(t => t.OrgPollutantId);
            // The same one-fact-per-pair rule, applied to waste objects.
            Sql("ALTER TABLE OREG_WASTE_FACT ADD CONSTRAINT UK_OREG_WASTE_FACT UNIQUE (OBJ_ID, OrgPollutantId)");
	        // The drops come last because the WASTE_OBJECT insert above reads these columns.
	        // Moving any drop above that insert would make it fail.
	        DropColumn("COBJECT", "REGNUM_WSO");
	        DropColumn("COBJECT", "IND_ZONE");
	        DropColumn("COBJECT", "IND_SPEC");
	        DropColumn("COBJECT", "GRORO_NUM");
	        DropColumn("COBJECT", "GRORO_ORDER_NUM");
	        DropColumn("COBJECT", "GRORO_DOC_NUM");
	        DropColumn("COBJECT", "GRORO_DOC_DATE");
	        DropColumn("COBJECT", "UCH_NUM_ORO");
	        DropColumn("COBJECT", "ORO_NAME");
	        DropColumn("COBJECT", "INV_DATE");
	        DropColumn("COBJECT", "NAS_POINT");
	        DropColumn("COBJECT", "NAS_POINT_DIR");
	        DropColumn("COBJECT", "NAS_POINT_DIS");
	        DropColumn("COBJECT", "VOD_OBJ");
	        DropColumn("COBJECT", "VOD_OBJ_DIS");
	        DropColumn("COBJECT", "ORO_ORDER");
	        DropColumn("COBJECT", "REC_DATE");
	        DropColumn("COBJECT", "REC_TYPE");
	        DropColumn("COBJECT", "ORO_AREA");
	        DropColumn("COBJECT", "PRT_SYS");
	        DropColumn("COBJECT", "PROJ_NAME");
	        DropColumn("COBJECT", "PROJ_NUM");
	        DropColumn("COBJECT", "PROJ_DATE");
	        DropColumn("COBJECT", "ORO_CAP_SUM_M");
	        DropColumn("COBJECT", "ORO_CAP_SUM_T");
	        DropColumn("COBJECT", "ORO_ALLOC_SUM_M");
	        DropColumn("COBJECT", "ORO_ALLOC_SUM_T");
	        DropColumn("COBJECT", "MONITOR_KND");
	        DropColumn("COBJECT", "IS_NVOS");
	        DropColumn("COBJECT", "LIC_NAME");
	        DropColumn("COBJECT", "LIC_NUM");
	        DropColumn("COBJECT", "LIC_DATE");
        }
    }
}
