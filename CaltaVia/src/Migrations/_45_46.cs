/*
 * Removes six columns from R_RPN_AGENCY, skipped when the recorded database version is above 4.5.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    
    public partial class _45_46 : DbMigration
    {
        public override void Up()
        {
            // On newer databases Up adds no operations, so none of these columns is touched.
            if (DalsaZo.CommonHelper.DBVersion > new Version(4,5)) return;
DropColumn("R_RPN_AGENCY", "INDEX");
            DropColumn("R_RPN_AGENCY", "ADDRESS");
            DropColumn("R_RPN_AGENCY", "PHONE");
            DropColumn("R_RPN_AGENCY", "EMAIL");
            DropColumn("R_RPN_AGENCY", "FAX");
            DropColumn("R_RPN_AGENCY", "CHIEF_NAME");
        }
    }
}
