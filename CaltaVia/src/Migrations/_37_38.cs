/*
 * Adds a nullable boolean column to COBJECT and two unique key pairs, but only when the stored
 * database version is 3.7 or lower.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;
    
    public partial class _37_38 : DbMigration
    {
        public override void Up()
        {
            // Only versions strictly greater than 3.7 return, so 3.7 itself still runs.
            if (CommonHelper.DBVersion > new Version(3, 7)) return;
            
            AddColumn("COBJECT", "NOT_REG_OBJ", c => c.Boolean());
            Sql("ALTER TABLE CP_ADV_PAYMENTS ADD CONSTRAINT UK_CP_ADV_PAYMENTS UNIQUE (CpTotalOkatoId, BudgetClassCodeId)");
            Sql("ALTER TABLE CP_DECREASE_ACT ADD CONSTRAINT UK_CP_DECREASE_ACT UNIQUE (CpTotalOkatoId, BudgetClassCodeId)");
        }
    }
}
