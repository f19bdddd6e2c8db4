using System;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// База данных программы (файл .sdf; SQL Server Compact заменен SQLite): новая БД из модели MainContext
	/// принимает данные организации и отдает их через запросы бизнес-слоя; удаление организации идет каскадом.
	/// </summary>
	public class SqlCeTests
	{
		// Как при старте без БД: файл из строки подключения MainContext удаляется, Initializer создает БД
		// из модели (ObjectContext.CreateDatabase) и переделывает внешние ключи на каскадные (SetCascadeDelete).
		private static void NewDatabase()
		{
			string file = ConfigurationManager.ConnectionStrings["MainContext"].ConnectionString.Split('=')[1].Trim();
			Directory.CreateDirectory(Path.GetDirectoryName(file));
			File.Delete(file);
			Database.SetInitializer<MainContext>(null);
			using (var context = new MainContext())
				((IObjectContextAdapter)context).ObjectContext.CreateDatabase();
			TheBusinessLayer.GeneralLogic.SetCascadeDelete();
		}

		// Организация с двумя территориями, разрешением на выброс по первой и расчетом платы с двумя
		// строками по передвижным источникам; справочные строки (ОКАТО, РПН, КБК, топливо) - свои.
		private static void AddOrganization()
		{
			using (var context = new MainContext())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "45000000000", Name = "Москва" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201010016000120", Name = "Плата за выбросы" });
				context.Fuels.Add(new FuelEntity { Id = "fuel", Name = "Бензин", Code = "1" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.CObjects.Add(new CObjectEntity { Id = "terr2", Type = 1, Name = "Цех 2", OrganizationId = "org" });
				context.CObjects.Add(new CObjectEntity { Id = "terr1", Type = 1, Name = "Цех 1", OrganizationId = "org" });
				context.Docs.Add(new DocEntity { Id = "permit", IcType = "20074", Number = "Р-1", Date = new DateTime(2019, 12, 1), BeginDate = new DateTime(2020, 1, 1), EndDate = new DateTime(2024, 12, 31), OrganizationId = "org" });
				context.DocObjs.Add(new DocObjEntity { Id = "permit-terr1", DocId = "permit", CObjectId = "terr1" });
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2020, RptPeriod = 0, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total", LineNum = 1, CalcPaymentId = "calc", OkatoId = "okato", BudgetClassCodeId = "kbk" });
				context.CpVehiclesEmisses.Add(new CpVehiclesEmissEntity { Id = "vehicles", LineNum = 1, CpTotalOkatoId = "total", CObjectId = "terr1" });
				context.CpVehiclesEmissFacts.Add(new CpVehiclesEmissFactEntity { Id = "fact1", LineNum = 1, CpVehiclesEmissId = "vehicles", FuelId = "fuel", SVEmiss = 1.25m });
				context.CpVehiclesEmissFacts.Add(new CpVehiclesEmissFactEntity { Id = "fact2", LineNum = 2, CpVehiclesEmissId = "vehicles", FuelId = "fuel", SVEmiss = 2.5m });
				context.SaveChanges();
			}
		}

		[Fact]
		public void NewDatabase_KeepsAnOrganisationAndDeletesItWithItsRows()
		{
			NewDatabase();
			AddOrganization();

			// Отбор, навигация, сортировка и сумма - теми запросами, что строит бизнес-слой.
			Assert.Equal(new[] { "org" }, TheBusinessLayer.OrganizationLogic.GetOrganizations(q => q.Where(o => o.Inn == "7701234567").Select(o => o.Id)));
			Assert.Equal(new[] { "Цех 1", "Цех 2" }, TheBusinessLayer.CObjectLogic.GetCObjectsFilterByOrgIdByType("org", 1, q => q.Select(o => o.Name)));
			Assert.Equal(new[] { "Р-1" }, TheBusinessLayer.DocumentCtrlLogic.GetDocuments20074ByCobject("terr1", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), q => q.Select(d => d.Number)));
			Assert.Empty(TheBusinessLayer.DocumentCtrlLogic.GetDocuments20074ByCobject("terr2", new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), q => q.Select(d => d.Number)));
			Assert.Equal(3.75m, TheBusinessLayer.CalculateLogic.GetSumCpVehicleEmissFact("total"));

			TheBusinessLayer.OrganizationLogic.Delete("org");

			using (var context = new MainContext())
			{
				Assert.Equal(new[] { 0, 0, 0, 0, 0, 0, 0 }, new[] { context.CObjects.Count(), context.Docs.Count(), context.DocObjs.Count(), context.CalcPayments.Count(), context.CpTotalOkatos.Count(), context.CpVehiclesEmisses.Count(), context.CpVehiclesEmissFacts.Count() });
				Assert.Equal(new[] { 1, 1, 1, 1 }, new[] { context.Okatos.Count(), context.RPNAgencys.Count(), context.BudgetClassCodes.Count(), context.Fuels.Count() });
			}
		}

		// Старт программы читает версию БД прямо через SqlCeConnection и SqlCeCommand: строка VERSION с Valid = 0
		// (прерванное обновление) без организаций значит "БД нет", а при организациях дает версию 0.0.
		[Theory]
		[InlineData(false, null)]
		[InlineData(true, "0.0")]
		public void StartUp_InvalidVersionRow(bool withOrganisation, string expected)
		{
			NewDatabase();
			if (withOrganisation) AddOrganization();
			using (var context = new MainContext())
			{
				context.Version.Add(new VersionEntity { Release = 5, Build = 0 });
				context.SaveChanges();
			}
			Assert.Equal(expected, NordaVio.Common.GetCurrentVersionCE()?.ToString());
			// Закрытое подключение чтения версии не держит БД: запись после него проходит.
			using (var context = new MainContext())
			{
				context.Version.Add(new VersionEntity { Release = 5, Build = 1 });
				context.SaveChanges();
			}
		}

		// Программа узнает нарушенный внешний ключ по его имени в сообщении (PelveRelDbException): ЗВ, на которое
		// ссылается корректировка суммы расчета, не удаляется, и сообщение называет ключ.
		[Fact]
		public void DeleteReferencedRow_MessageNamesTheForeignKey()
		{
			NewDatabase();
			AddOrganization();
			using (var context = new MainContext())
			{
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", OrganizationId = "org", Kind = 1, NoneFKKOName = "Азота диоксид" });
				context.CpSumCorrects.Add(new CpSumCorrectEntity { Id = "corr", CalcPaymentId = "calc", OrgPollutantId = "pol", WSType = 1 });
				context.SaveChanges();
			}
			using (var context = new MainContext())
			{
				context.OrgPollutants.Remove(context.OrgPollutants.Find("pol"));
				var error = Assert.Throws<DbUpdateException>(() => context.SaveChanges());
				Assert.Contains("CpSumCorrectEntity_OrgPollutant", error.InnerException.InnerException.Message);
			}
			using (var context = new MainContext())
				Assert.NotNull(context.CpSumCorrects.Find("corr"));
		}
	}
}
