namespace CaltaVia.Migrations
{
    using System;
    using System.CodeDom.Compiler;
    using System.Data.Entity.Migrations;
    
    [GeneratedCode("EntityFramework.Migrations", "6.1.3-40302")]
    public sealed partial class _36_37 : DbMigration
    {
        public override void Up()
        {
            if (DalsaZo.CommonHelper.DBVersion > new Version(3,6))
            { return; }

             AddColumn("R_AERO_POL_344", "IS_AP2016", c => c.Boolean(nullable: false));
 	         AddColumn("R_AERO_POL_344", "AERO2016_ID", c => c.String(maxLength: 32));
             AddColumn("R_AQUA_POL_344", "IS_AQP2016", c => c.Boolean(nullable: false));
 	         AddColumn("R_AQUA_POL_344", "AQUA2016_ID", c => c.String(maxLength: 32));
 	         AddColumn("ORG_POLLUTANT", "AERO2016_ID", c => c.String(maxLength: 32));
 	         AddColumn("ORG_POLLUTANT", "AQUA2016_ID", c => c.String(maxLength: 32));
             CreateIndex("R_AERO_POL_344", "AERO2016_ID");
             CreateIndex("R_AQUA_POL_344", "AQUA2016_ID");
             CreateIndex("ORG_POLLUTANT", "AERO2016_ID");
             CreateIndex("ORG_POLLUTANT", "AQUA2016_ID");
             AddForeignKey("R_AERO_POL_344", "AERO2016_ID", "R_AERO_POL_344", "AERO344_ID");
             AddForeignKey("R_AQUA_POL_344", "AQUA2016_ID", "R_AQUA_POL_344", "AQUA344_ID");
             AddForeignKey("ORG_POLLUTANT", "AERO2016_ID", "R_AERO_POL_344", "AERO344_ID");
             AddForeignKey("ORG_POLLUTANT", "AQUA2016_ID", "R_AQUA_POL_344", "AQUA344_ID");

            AddColumn("CALC_PAYMENT", "PERFORMER", c => c.String(maxLength: 255));
            AddColumn("CALC_PAYMENT", "PerfSDate", c => c.DateTime());
            AddColumn("CALC_PAYMENT", "CF_ND", c => c.Decimal(precision: 5, scale: 2));
            AddColumn("CALC_PAYMENT", "CF_VR", c => c.Decimal(precision: 5, scale: 2));
            AddColumn("CALC_PAYMENT", "CF_L", c => c.Decimal(precision: 5, scale: 2));


            AddColumn("CP_STATOBJ_EMISS", "OBJ_ORD_NUMB", c => c.Int());
            AddColumn("CP_STATOBJ_EMISS", "OBJ_NAME", c => c.String(maxLength: 500));
            AddColumn("CP_STATOBJ_EMISS", "OBJ_CATEGORY", c => c.Byte());
            AddColumn("CP_STATOBJ_EMISS", "EO_OBJ_NAME", c => c.String(maxLength: 500));
            AddColumn("CP_STATOBJ_EMISS", "OBJ_CODE", c => c.String(maxLength: 13));
            AddColumn("CP_STATOBJ_EMISS", "EO_LOC_ADDR", c => c.String(maxLength: 500));

            AddColumn("CP_STATOBJ_EMISS_FACT", "CF_SR", c => c.Decimal(precision: 5, scale: 2));


            #region CP_WATER_PAYMENT
            AddColumn("CP_WATER_PAYMENT", "OBJ_ORD_NUMB", c => c.Int());
            AddColumn("CP_WATER_PAYMENT", "OBJ_NAME", c => c.String(maxLength: 500));
            AddColumn("CP_WATER_PAYMENT", "OBJ_CATEGORY", c => c.Byte());
            AddColumn("CP_WATER_PAYMENT", "EO_OBJ_NAME", c => c.String(maxLength: 500));
            AddColumn("CP_WATER_PAYMENT", "OBJ_CODE", c => c.String(maxLength: 13));
            AddColumn("CP_WATER_PAYMENT", "EO_LOC_ADDR", c => c.String(maxLength: 500));
            AddColumn("CP_WATER_FACT", "CF_SR", c => c.Decimal(precision: 5, scale: 2));
            #endregion

            AddColumn("CP_WASTE_PAYMENT", "OBJ_CATEGORY", c => c.Byte());
            AddColumn("CP_WASTE_PAYMENT", "OBJ_CODE", c => c.String(maxLength: 13));
            AddColumn("CP_WASTE_PAYMENT", "IN_GRORO", c => c.Boolean(nullable: false));
            AddColumn("CP_WASTE_PAYMENT", "NO_EFFECT", c => c.Boolean(nullable: false));
            AddColumn("CP_WASTE_PAYMENT", "RES_NO_EFFECT", c => c.String(maxLength: 500));
            AddColumn("CP_WASTE_PAYMENT", "WSP_TKO", c => c.Byte(nullable: false));
            AddColumn("CP_WASTE_PAYMENT", "RptMspWasteId", c => c.String(maxLength: 32));

            AddColumn("CP_WASTE_FACT", "ACCUM_WASTE_11", c => c.Decimal(precision: 16, scale: 06));
            AddColumn("CP_WASTE_FACT", "DRPRED_TKO", c => c.Decimal(precision: 16, scale: 06));
            AddColumn("CP_WASTE_FACT", "CF_SL", c => c.Decimal(precision: 5, scale: 02));

            CreateIndex("CP_WASTE_PAYMENT", "RptMspWasteId");
            AddForeignKey("CP_WASTE_PAYMENT", "RptMspWasteId", "RPT_MSP_WASTE", "RPT_ID");


            #region CP_ADV_PAYMENTS
            CreateTable("CP_ADV_PAYMENTS", c => new
                {
                    CAP_ID = c.String(nullable: false, maxLength: 32),
                    ADV_PAYM = c.Decimal(precision: 15, scale: 2),
                    CALC_PAYM = c.Decimal(precision: 15, scale: 2),
                    PAYMENT_COMPETITION = c.Decimal(precision: 15, scale: 2),
                    BudgetClassCodeId = c.String(nullable: false, maxLength: 32),
                    CpTotalOkatoId = c.String(nullable: false, maxLength: 32),
                })
                .PrimaryKey(t => t.CAP_ID)
                .ForeignKey("R_BUDGET_CLASS_CODE", t => t.BudgetClassCodeId, cascadeDelete: true)
                .ForeignKey("CP_TOTAL_OKATO", t => t.CpTotalOkatoId, cascadeDelete: true)
                .Index(t => t.CpTotalOkatoId)
                .Index(t => t.BudgetClassCodeId);
            #endregion

            #region CP_DECREASE_ACT
            CreateTable("CP_DECREASE_ACT", c => new
                {
                    CDA_ID = c.String(nullable: false, maxLength: 32),
                    CHARGEN_DECREASE = c.Decimal(precision: 15, scale: 2),
                    BudgetClassCodeId = c.String(nullable: false, maxLength: 32),
                    CpTotalOkatoId = c.String(nullable: false, maxLength: 32),
                })
                .PrimaryKey(t => t.CDA_ID)
                .ForeignKey("R_BUDGET_CLASS_CODE", t => t.BudgetClassCodeId, cascadeDelete: true)
                .ForeignKey("CP_TOTAL_OKATO", t => t.CpTotalOkatoId, cascadeDelete: true)
                .Index(t => t.CpTotalOkatoId)
                .Index(t => t.BudgetClassCodeId);
            #endregion

            #region CP_SUM_CORRECT
            CreateTable(
                "CP_SUM_CORRECT",
                c => new
                    {
                        CSC_ID = c.String(nullable: false, maxLength: 32),
                        WSTYPE = c.Byte(nullable: false),
                        ENV_TYPE = c.Byte(),
                        CalcPaymentId = c.String(nullable: false, maxLength: 32),
                        OrgPollutantId = c.String(maxLength: 32),
                        CObjectId = c.String(maxLength: 32),
                    })
                .PrimaryKey(t => t.CSC_ID)
                .ForeignKey("CALC_PAYMENT", t => t.CalcPaymentId, cascadeDelete: true)
                .ForeignKey("COBJECT", t => t.CObjectId)
                .ForeignKey("ORG_POLLUTANT", t => t.OrgPollutantId)
                .Index(t => t.CalcPaymentId)
                .Index(t => t.OrgPollutantId)
                .Index(t => t.CObjectId);

            Sql("ALTER TABLE CP_SUM_CORRECT ADD CONSTRAINT " + "UK_CP_SUM_CORRECT " +
                "UNIQUE (CalcPaymentId, OrgPollutantId, CObjectId, WSTYPE)");
            #endregion
            
            #region CpWastePaymentEntityDocEntities
            CreateTable(
                "CpWastePaymentEntityDocEntities",
                c => new
                    {
                        CpWastePaymentEntity_Id = c.String(nullable: false, maxLength: 32),
                        DocEntity_Id = c.String(nullable: false, maxLength: 32),
                    })
                .PrimaryKey(t => new { t.CpWastePaymentEntity_Id, t.DocEntity_Id })
                .ForeignKey("CP_WASTE_PAYMENT", t => t.CpWastePaymentEntity_Id, cascadeDelete: true)
                .ForeignKey("ICC_DOC_CTRL", t => t.DocEntity_Id, cascadeDelete: true)
                .Index(t => t.CpWastePaymentEntity_Id)
                .Index(t => t.DocEntity_Id);
            #endregion
        }
    }
}
