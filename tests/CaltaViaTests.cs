/*
 * Checks the MainContext Entity Framework model without a database and then runs the migrations
 * against a real file. BuildEdmx builds the model by reflection and writes it out as EDMX. That
 * XML is parsed once into a static XDocument that all tests share. Ssdl picks the storage schema
 * out of it, and Columns and the foreign-key test query that schema by table name. The upgrade
 * test points the migrations Configuration at a new SQL Server Compact file. It temporarily
 * replaces the process-wide CommonHelper.DBVersion and restores it in finally.
 */
using System;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;
using System.Xml.Linq;
using CaltaVia;
using CaltaVia.Migrations;
using DalsaZo;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Модель данных CaltaVia: каждое задание открывает MainContext, а создание БД (Initializer)
	/// дописывает к ней SQL по именам таблиц, столбцов и ограничений.
	/// </summary>
	public class CaltaViaTests
	{
		// Модель MainContext так, как EF строит ее при первом обращении: наборы DbSet и OnModelCreating.
		// Build проверяет модель и бросает исключение, если она неверна; БД не нужна.
		private static XDocument BuildEdmx()
		{
			// Loads the code-based EF configuration for MainContext before any model builder
			// exists, so the model is built under the same settings the context would use.
			DbConfiguration.LoadConfiguration(typeof(MainContext));
			var builder = new DbModelBuilder();
			// Only properties whose type is constructed from DbSet<> are registered, one entity
			// type per set, which mirrors the sets EF discovers on the context.
			foreach (var set in typeof(MainContext).GetProperties().Where(p => p.PropertyType.IsGenericType && p.PropertyType.GetGenericTypeDefinition() == typeof(DbSet<>)))
				builder.RegisterEntityType(set.PropertyType.GetGenericArguments()[0]);
			// OnModelCreating is protected, so it is called by reflection. The instance comes from
			// GetUninitializedObject, so no MainContext constructor runs and no connection or
			// initializer is touched; this only works while OnModelCreating uses no state set by a
			// constructor.
			typeof(MainContext).GetMethod("OnModelCreating", BindingFlags.Instance | BindingFlags.NonPublic)
				.Invoke(FormatterServices.GetUninitializedObject(typeof(MainContext)), new object[] { builder });
			// The SqlClient provider with manifest token 2008 fixes the store types in the storage
			// model. An invalid model throws here, inside the static initializer, so every test in
			// the class then fails with a type initialization error.
			var model = builder.Build(new DbProviderInfo("System.Data.SqlClient", "2008"));
			var edmx = new StringBuilder();
			// The writer must be disposed, which flushes it, before the StringBuilder is read on
			// the next line; otherwise the parsed XML could be truncated.
			using (var writer = XmlWriter.Create(edmx))
				EdmxWriter.WriteEdmx(model, writer);
			return XDocument.Parse(edmx.ToString());
		}

		/// <summary>
		/// Built once per test run and only read afterwards, so the tests can share it without
		/// copying.
		/// </summary>
		private static readonly XDocument Edmx = BuildEdmx();

		private static XElement Ssdl
		{
			// The first child of StorageModels is the SSDL Schema element. Names are matched by
			// local name, so the EDMX namespace version does not matter; the lookup is repeated on
			// every access.
			get { return Edmx.Descendants().First(e => e.Name.LocalName == "StorageModels").Elements().First(); }
		}

		// Столбцы таблицы из модели хранения (по имени таблицы, а не типа сущности).
		private static string[] Columns(string table)
		{
			// Single throws if no storage entity set maps to the table or if two do, so an unknown
			// table fails with an exception rather than an assertion.
			var set = Ssdl.Descendants().Single(e => e.Name.LocalName == "EntitySet" && (string)e.Attribute("Table") == table);
			// This relies on a storage entity set having the same Name as its storage entity type.
			var type = Ssdl.Elements().Single(e => e.Name.LocalName == "EntityType" && (string)e.Attribute("Name") == (string)set.Attribute("Name"));
			// Storage Property elements are the table's columns, so names from the CLR model that
			// were remapped do not appear here.
			return type.Elements().Where(e => e.Name.LocalName == "Property").Select(e => (string)e.Attribute("Name")).ToArray();
		}

		// Уникальные ключи и индексы, которые Initializer создает сразу после CreateDatabase: каждая
		// таблица и каждый столбец должны быть в модели, иначе создание новой БД падает.
		[Theory]
		[InlineData("R_WASTES_PAY", "WST_CLASS,IND_TYPE,WP_DATE,WST_TKO")]
		[InlineData("R_ENTYPES", "TP_KIND,TP_CODE")]
		[InlineData("IC_TYPES", "IC_TYPE_NAME")]
		[InlineData("R_RATE_ENV_CHARGE", "GROUP_ID,REC_YEAR")]
		[InlineData("R_GRP_OKPD_TNVD_MAP", "GROUP_ID,OKPD_ID,TNVD_ID,PM_ID")]
		[InlineData("CALC_PAYMENT", "OrganizationId,RPNId,RPT_YEAR,RPT_PERIOD,TYPE_DOC,NUMB_COR_RPT")]
		[InlineData("CP_SUM_CORRECT", "CalcPaymentId,OrgPollutantId,CObjectId,WSTYPE")]
		[InlineData("CP_TOTAL_OKATO", "CalcPaymentId,OkatoId,BudgetClassCodeId")]
		[InlineData("CP_ADV_PAYMENTS", "CpTotalOkatoId,BudgetClassCodeId")]
		[InlineData("CP_DECREASE_ACT", "CpTotalOkatoId,BudgetClassCodeId")]
		[InlineData("CP_VEHICLES_EMISS", "CpTotalOkatoId,CObjectId")]
		[InlineData("CP_STATOBJ_EMISS_FACT", "CpStatObjEmissId,OrgPollutantId")]
		[InlineData("CP_VEHICLES_EMISS_FACT", "VCE_ID,FUEL_ID")]
		[InlineData("CP_WATER_FACT", "CpWaterPaymentId,OrgPollutantId")]
		[InlineData("CP_WASTE_FACT", "CpWastePaymentId,OrgPollutantId,WSDISP_TYPE")]
		[InlineData("DOC_OBJ", "CObjectId,DocId")]
		[InlineData("WASTE_LIMIT_YEAR", "WP_ID,LIM_YEAR,CObjectId")]
		[InlineData("WASTE_TRLIMIT_YEAR", "WP_ID,TRLIM_YEAR,ORG_ID,OBJ_ID")]
		[InlineData("EMISS_PDV_YEAR", "EmissPollutantId,PDV_YEAR")]
		[InlineData("EMISS_POLLUTANT", "OrgPollutantId,DocObjId,DocId")]
		[InlineData("WATER_LIMIT", "OrgPollutantId,DocObjId")]
		[InlineData("WASTE_POLLUTANT", "OrgPollutantId,DocObjId,DocId")]
		[InlineData("R_AERO_POLUTION", "AP_CODE_SPB,AP_BDATE_SPB,AP_EDATE_SPB")]
		[InlineData("R_AERO_344MAP", "AERO_ID,AERO344_ID,AMP_BEGIN_DATE")]
		[InlineData("ORG_POLLUTANT", "ORG_ID,AERO_ID,AQUA_ID,WASTE_ID,NONE_FKKO_NAME,WSTYPE,POL_KIND")]
		[InlineData("ORO_ALLOCATION", "WasteObjectId,ORO_ALLOC_YEAR,ORO_ALLOC_EI")]
		[InlineData("ORO_CAPACITY", "WasteObjectId,ORO_CAP_YEAR,ORO_CAP_EI")]
		[InlineData("RPT_TECH_WASTE_DOCS", "DOC_ID,RPT_ID")]
		[InlineData("OrgPollutantEntityCObjectEntities", "OrgPollutantEntity_Id,CObjectEntity_Id")]
		[InlineData("RPNAgencyEntityOkatoEntities", "RPNAgencyEntity_Id,OkatoEntity_Id")]
		[InlineData("WASTE_NORMY", "WSN_YEAR,WP_ID")]
		[InlineData("IC_BASE_RPT", "ORG_ID,RPN_ID,RPT_TYPE,DOC_YEAR,DOC_PERIOD,OKATO_ID,RPT_OKATO_ID,EDOC_ID,RPT_REGNUM,CObjectId,MERGE_RPT")]
		[InlineData("RPT_2TP_WASTE_FACT", "RPT_ID,OrgPollutantId")]
		[InlineData("RPT_2TP_RECULT_FACT", "RPT_ID,LANDS_DISTURB_TYPE")]
		[InlineData("RPT_MSP_WASTE_FACT", "RPT_ID,OrgPollutantId")]
		[InlineData("RPT_MSP_TR_FACT", "RMF_ID,MTO_ID,RMTF_TRTYPE,DOC_ID")]
		[InlineData("RPT_MSP_TR_ORG", "RPT_ID,ORG_ID")]
		[InlineData("ICC_DOC_CTRL", "IS_RECALC")]
		[InlineData("R_WASTES", "WST_TKO")]
		[InlineData("SPECIFIC_EMISS", "ORG_ID,POL_ID,OKVED_ID")]
		[InlineData("PRODUCTION_VALUE", "ORG_ID,OBJ_ID,OKPD_ID")]
		[InlineData("FUEL_SULFUR", "ORG_ID,FUEL_ID")]
		[InlineData("POO_FUEL", "POO_ID,FUEL_ID")]
		[InlineData("POO_EMISS", "POO_ID,POL_ID")]
		[InlineData("OREG_EMISS_FACT", "OBJ_ID,OrgPollutantId")]
		[InlineData("OREG_WATER_FACT", "OBJ_ID,OrgPollutantId")]
		[InlineData("OREG_WASTE_FACT", "OBJ_ID,OrgPollutantId")]
		[InlineData("CP_APG_FACTOR", "CalcPaymentId,OrganizationId,CObjectId")]
		[InlineData("CP_APG_EXPENSES", "CalcPaymentId,OrganizationId,DE_OBJ_NAME")]
		[InlineData("USER_RIGHTS", "USR_ID,ORG_ID")]
		[InlineData("R_UTIL", "GROUP_ID,OKPD_ID,TNVD_ID,UM_ID")]
		[InlineData("RPT_GOODS_FACT", "GROUP_ID,OKPD_ID,PM_ID,RPT_ID,TNVD_ID,UM_ID")]
		[InlineData("RPT_GOODS_UTIL_FACT", "OKPD_ID,RPT_ID,TNVD_ID,UM_ID,UTL_ID,GROUP_ID,PM_ID")]
		[InlineData("RPT_CALC_UTIL_FACT", "OKPD_ID,REC_ID,RPT_ID,TNVD_ID,UM_ID,UTL_ID,GROUP_ID,PM_ID")]
		[InlineData("VERSION", "Release,Build,Valid")]
		public void NewDatabase_InitializerSqlFindsItsTablesAndColumns(string table, string columns)
		{
			// Except leaves the listed columns that the table lacks. For example, if TP_CODE
			// disappeared from R_ENTYPES, the failure would show "TP_CODE". Extra columns in the
			// table and repeated names in the list do not affect the result.
			Assert.Empty(columns.Split(',').Except(Columns(table)));
		}

		// DictionaryLogic.SetCascadeDelete удаляет и пересоздает эти внешние ключи по имени, которое
		// им дает CreateDatabase (имя набора связей в модели хранения).
		[Theory]
		[InlineData("RptTechWasteDocEntity_Doc", "RPT_TECH_WASTE_DOCS", "ICC_DOC_CTRL")]
		[InlineData("RptTechWasteEntity_RptTechWasteDocs", "RPT_TECH_WASTE_DOCS", "RPT_TECH_WASTE")]
		[InlineData("Rpt2TPWasteFactEntity_Rpt2TPWaste", "RPT_2TP_WASTE_FACT", "RPT_2TP_WASTE")]
		[InlineData("Rpt2TPRecultFactEntity_Rpt2TPRecult", "RPT_2TP_RECULT_FACT", "RPT_2TP_RECULT")]
		[InlineData("RptMspTrOrgEntity_RptMspWaste", "RPT_MSP_TR_ORG", "RPT_MSP_WASTE")]
		[InlineData("RptMspWasteFactEntity_RptMspWaste", "RPT_MSP_WASTE_FACT", "RPT_MSP_WASTE")]
		[InlineData("RptGoodsFactEntity_RptGoods", "RPT_GOODS_FACT", "RPT_GOODS")]
		[InlineData("RptGoodsUtilFactEntity_RptGoodsUtil", "RPT_GOODS_UTIL_FACT", "RPT_GOODS_UTIL")]
		[InlineData("RptCalcUtilFactEntity_RptCalcUtil", "RPT_CALC_UTIL_FACT", "RPT_CALC_UTIL")]
		[InlineData("ORegEmissFactEntity_EmissObject", "OREG_EMISS_FACT", "EMISS_OBJECT")]
		[InlineData("ORegWaterFactEntity_WaterObject", "OREG_WATER_FACT", "WATER_OBJECT")]
		[InlineData("ORegWasteFactEntity_WasteObject", "OREG_WASTE_FACT", "WASTE_OBJECT")]
		public void SetCascadeDelete_FindsForeignKeyByName(string constraint, string table, string principal)
		{
			// The association set must exist under exactly this name; a rename makes Single throw.
			var set = Ssdl.Descendants().Single(e => e.Name.LocalName == "AssociationSet" && (string)e.Attribute("Name") == constraint);
			// Each End element names an entity set, which is resolved to its Table attribute.
			var tables = set.Elements().Select(end => (string)Ssdl.Descendants()
				.Single(e => e.Name.LocalName == "EntitySet" && (string)e.Attribute("Name") == (string)end.Attribute("EntitySet")).Attribute("Table"));
			// Both sides are sorted, so only the pair of tables is compared and not which end
			// comes first. For RptTechWasteDocEntity_Doc the expected pair is ICC_DOC_CTRL and
			// RPT_TECH_WASTE_DOCS.
			Assert.Equal(new[] { principal, table }.OrderBy(t => t), tables.OrderBy(t => t));
		}

		// Обновление БД (UpdaterLogic): миграции Configuration применяются по порядку, и модель последней
		// (ресурс Target) совпадает с моделью MainContext, иначе EF останавливает обновление.
		[Fact]
		public void Upgrade_MigrationsReachTheCurrentModel()
		{
			// The file lives in the temp folder, so the directory exists. File.Delete does not
			// throw when the file is absent, so every run starts with no database at all.
			var file = Path.Combine(Path.GetTempPath(), "CaltaViaTests.sdf");
			File.Delete(file);
			// Holds the process-wide version so it can be put back after the run.
			var saved = CommonHelper.DBVersion;
			// Pins the version to 5.1 while the migrations run.
			CommonHelper.DBVersion = new Version(5, 1);
			try
			{
				// TargetDatabase overrides the configured connection and sends the migrator to the
				// Compact file through the SqlServerCe 4.0 provider.
				var configuration = new Configuration { TargetDatabase = new DbConnectionInfo("Data Source=" + file, "System.Data.SqlServerCe.4.0") };
				var migrator = new DbMigrator(configuration);
				// Against an empty file every migration is pending, so adding a migration means
				// raising this count.
				Assert.Equal(18, migrator.GetPendingMigrations().Count());
				// Applies the pending migrations in order up to the latest one.
				migrator.Update();
				// Nothing left pending means the file now stands at the last migration.
				Assert.Empty(migrator.GetPendingMigrations());
			}
			finally
			{
				// Restored even when an assertion fails, so later tests in the same process see
				// the original version.
				CommonHelper.DBVersion = saved;
			}
		}
	}
}
