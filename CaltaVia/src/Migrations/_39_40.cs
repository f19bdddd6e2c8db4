/*
 * Links emission and water payment rows to a parent COBJECT record when the database version is
 * 3.9 or lower, by giving each table a CObjectParentId column, an index and a foreign key to
 * OBJ_ID.
 */
namespace CaltaVia.Migrations
{
    using System;
    using System.Data.Entity.Migrations;
    using DalsaZo;

    public partial class _39_40 : DbMigration
    {
        public override void Up()
        {
            if (CommonHelper.DBVersion > new Version(3, 9)) return;

            AddColumn("CP_STATOBJ_EMISS", "CObjectParentId", c => c.String(maxLength: 32));
            AddColumn("CP_WATER_PAYMENT", "CObjectParentId", c => c.String(maxLength: 32));
            // The columns are added first because the indexes and foreign keys refer to them.
            CreateIndex("CP_STATOBJ_EMISS", "CObjectParentId");
            CreateIndex("CP_WATER_PAYMENT", "CObjectParentId");
            AddForeignKey("CP_STATOBJ_EMISS", "CObjectParentId", "COBJECT", "OBJ_ID");
            AddForeignKey("CP_WATER_PAYMENT", "CObjectParentId", "COBJECT", "OBJ_ID");
        }
    }
}
