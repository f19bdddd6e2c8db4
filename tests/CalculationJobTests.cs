using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using Moq;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Расчеты платы (вкладка 1, работы 15-22) через бизнес-слой в том порядке, в каком их вызывают
	/// экраны PelveRel, на данных, заведенных карточками реестра (CreateOrUpdate), в БД из справочников
	/// PelveRelRes. Тверская обл. (ЦФО, экономический район 3: выбросы 1,9, отходы 1,6; с 2016 года - 1),
	/// г. Тверь.
	/// Каждая работа берет свой отчетный год (уникальность: организация, РПН, год, период).
	/// </summary>
	public class CalculationJobTests : IClassFixture<CalculationJobTests.Register>
	{
		public const string Rpn = "D21423542168433683664F0CDE5829B5", Tver = "ATE_28401", Region = "D00C7BB3845A4F2A8F015417C95A3CAA";

		// Данные экрана: модель представления реализует интерфейс бизнес-слоя свойствами.
		static T Data<T>(Action<T> fill) where T : class
		{
			var m = new Mock<T>();
			m.SetupAllProperties();
			fill(m.Object);
			return m.Object;
		}

		/// <summary>
		/// Новая БД (как при первом запуске) и реестр: организация, промплощадка в г. Твери (городской
		/// воздух) с разрешением на выброс, выпуск сточных вод с разрешением на сброс, отход с нормативом.
		/// </summary>
		public class Register
		{
			public string OrgId, TerrId, NoxId, PermitId, OutletId, SuspId, DischargeId, LampsId, OfficeId, LimitDocId;
			public IOrganizationData Org;

			public Register()
			{
				var result = FenbeZaTests.CreateDatabase(Path.Combine(Path.GetTempPath(), "CalculationJobTests"));
				if (!string.IsNullOrEmpty(result?.ErrorInfo)) throw new Exception(result.ErrorInfo);
				// Вкладка расчетов (ViewModelFrmMain.SelectedTabIndex = 1) в только что запущенной программе.
				Common.CLMain = null;
				TheBusinessLayer.GeneralLogic.CLInit();

				var org = Data<IOrganizationData>(o => { o.Fname = "ООО Ромашка"; o.Sname = "Ромашка"; o.Inn = "6901234567"; o.Kpp = "690101001"; o.Ogrn = "1026900000001"; o.OkatoJurId = Tver; o.AddjIndex = "170000"; o.AddrJur = "г. Тверь"; o.AddjStreet = "ул. Советская, 1"; });
				TheBusinessLayer.OrganizationLogic.CreateOrUpdate(org);
				Org = org;
				OrgId = org.Id;
				var terr = Data<ICObjectData>(o => { o.Name = "Промплощадка"; o.Location = "г. Тверь, ул. Заводская, 2"; o.Type = 1; o.UrbanAir = true; o.OrganizationId = OrgId; o.OkatoId = Tver; o.Code = "28016900001П"; });
				TheBusinessLayer.CObjectLogic.CreateOrUpdate(terr);
				TerrId = terr.Id;
				// Вещество выбрано из справочника (FindPagePollution): дата норматива - дата 344-го приказа.
				var nox = TheBusinessLayer.GeneralLogic.GetAeroPollution344Pay(t => t.Where(p => p.Id == "AERO_301")).Single();
				NoxId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(OrgId, new Pollutant { PolId = nox.Id, Pol344Id = nox.Id344, Pol913Id = nox.Id913, Date = nox.MapBeginDate, Class = nox.Class, PolName = nox.Name });
				// Разрешение 20074: документ, объект документа, вещество объекта.
				var permit = Data<IDocumentCtrlData>(d => { d.IcType = "20074"; d.Number = "В-1"; d.Date = new DateTime(2016, 12, 20); d.BeginDate = new DateTime(2017, 1, 1); d.EndDate = new DateTime(2025, 12, 31); d.OrganizationId = OrgId; d.IsReCalc = true; });
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(permit);
				PermitId = permit.Id;
				var docObj = Data<IDocumentCObjectData>(d => { d.DocId = PermitId; d.ObjId = TerrId; });
				TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithEmissPollutant(docObj);
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPollution(null, NoxId, docObj.Id, PermitId, 1, null, 10m, null, null, null, null, null, 15m);

				// Выпуск сточных вод промплощадки в бассейне Волги и разрешение на сброс 2017-2025
				// взвешенных веществ: НДС 2 т, лимит 3 т в год.
				var outlet = Data<IWaterObjectData>(o => { o.Name = "Выпуск 1"; o.Location = "р. Тьмака"; o.Type = 2; o.Exploitation = 1; o.OrganizationId = OrgId; o.OkatoId = Tver; o.ParentId = TerrId; o.WatershedId = "WSH_1"; });
				TheBusinessLayer.WaterObjectLogic.CreateOrUpdate(outlet);
				OutletId = outlet.Id;
				SuspId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(OrgId, new Pollutant { PolId = "AQUA_1", Pol344Id = "Q344_1", Pol913Id = "Q2016_1", Date = new DateTime(2003, 6, 12), Class = 4, PolName = "Взвешенные вещества" });
				var discharge = Data<IDocumentCtrlData>(d => { d.IcType = "20075"; d.Number = "С-1"; d.Date = new DateTime(2016, 12, 20); d.BeginDate = new DateTime(2017, 1, 1); d.EndDate = new DateTime(2025, 12, 31); d.OrganizationId = OrgId; d.IsReCalc = true; });
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(discharge);
				DischargeId = discharge.Id;
				var docOutlet = Data<IDocumentCObjectData>(d => { d.DocId = DischargeId; d.ObjId = OutletId; d.DateBeginWO = new DateTime(2017, 1, 1); d.DateEndWO = new DateTime(2025, 12, 31); });
				TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(docOutlet);
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWaterLimit(Data<IWaterLimitData>(l => { l.LineNum = 1; l.OrgPolId = SuspId; l.DocObjId = docOutlet.Id; l.PermPDSY = 2m; l.PermVSSY = 3m; }));

				// Отходы I класса (лампы) и IV класса (офисный мусор) и документ об утверждении нормативов
				// образования отходов на промплощадке на 2024 год: нормативы 0,4 т и 1 т.
				LampsId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(OrgId, null, new Pollutant { PolId = "W2014_2", PolCodeStr = "47110101521", Class = 1, PolName = "Лампы ртутные" });
				OfficeId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(OrgId, null, new Pollutant { PolId = "W2014_1", PolCodeStr = "73310001724", Class = 4, PolName = "Мусор от офисных помещений" });
				var limits = Data<IDocumentCtrlData>(d => { d.IcType = "20107"; d.Number = "Н-1"; d.Date = new DateTime(2023, 12, 20); d.BeginDate = new DateTime(2024, 1, 1); d.EndDate = new DateTime(2024, 12, 31); d.OrganizationId = OrgId; d.IsReCalc = true; });
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(limits);
				LimitDocId = limits.Id;
				var docWaste = Data<IDocumentCObjectData>(d => { d.DocId = LimitDocId; d.ObjId = TerrId; });
				TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithWastePollutant(docWaste);
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(null, LampsId, LimitDocId, 1, 0.4m, docWaste.Id);
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(null, OfficeId, LimitDocId, 2, 1m, docWaste.Id);
			}
		}

		readonly Register r;
		public CalculationJobTests(Register register) { r = register; }

		// 15. Создание расчета автоматически (ViewModelCalcPaymentCreation): итог по ОКАТО промплощадки
		// с коэффициентами района (с 2016 года 1), разделы выбросов и сбросов по разрешениям с веществами из
		// них (без фактической массы); коэффициенты декларации 2016+ (CF_ND нет - 1, CF_VR 5); повтор запрещен.
		[Fact]
		public void CreateCalculationAutomatically()
		{
			var id = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2017, 5);

			using (var context = new MainContext())
			{
				var cp = context.CalcPayments.Find(id);
				Assert.Equal(new object[] { "Управление Росприроднадзора по Тверской области", "ООО Ромашка", "170000, г. Тверь, ул. Советская, 1", (byte)1, false, 1m, 5m },
					new object[] { cp.Rosprir, cp.FName, cp.AddrStr, cp.TypeDoc, cp.CpmClose, cp.CfNd, cp.CfVr });
				var total = cp.TotalOkatos.Single();
				Assert.Equal(new object[] { Tver, "04811201000010000120", 1m, 1m, (short)1 }, new object[] { total.OkatoId, total.BudgetClassCode.Code, total.CfEsEm, total.CfEsWs, total.LineNum });
				// Раздел по организации (без объекта) тоже заводится: разрешение организации есть, но
				// его вещество закреплено за объектом, так что выброс в нем - без документов.
				var byOrg = total.CpStatObjEmisses.Single(s => s.CObjectId == null).CpStatObjEmissFacts.Single();
				Assert.Equal(new object[] { r.NoxId, 0m, 0 }, new object[] { byOrg.OrgPollutantId, byOrg.PDV, byOrg.CpStatObjEmissFactDocs.Count });
				var stat = total.CpStatObjEmisses.Single(s => s.CObjectId != null);
				Assert.Equal(new object[] { r.TerrId, 1m, 1m, "г. Тверь, ул. Заводская, 2" }, new object[] { stat.CObjectId, stat.CfPa, stat.CfUa, stat.LocAddr });
				var fact = stat.CpStatObjEmissFacts.Single();
				// Без массы выброса: ПДВ из разрешения на весь год, платы нет.
				Assert.Equal(new object[] { r.NoxId, 10m, 15m, 0m, 0m }, new object[] { fact.OrgPollutantId, fact.PDV, fact.VSV, fact.MOG, fact.SEmiss });
				Assert.Equal(r.PermitId, fact.CpStatObjEmissFactDocs.Single().DocId);
				// Сбросы выпуска по разрешению: коэффициент бассейна Волги в Тверской обл. с 2016 года 1.
				var water = total.CpWaterPayments.Single();
				Assert.Equal(new object[] { r.OutletId, 1m, 1m, "р. Тьмака" }, new object[] { water.CObjectId, water.CfEsWt, water.CfPi, water.LocAddr });
				var waterFact = water.CpWaterFacts.Single();
				Assert.Equal(new object[] { r.SuspId, 2m, 3m, r.DischargeId }, new object[] { waterFact.OrgPollutantId, waterFact.PDS, waterFact.VSS, waterFact.CpWaterFactDocs.Single().DocId });
			}
			var error = Assert.Throws<Exception>(() => TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2017, 5));
			Assert.StartsWith("Уже есть расчет", error.Message);
		}

		// Выбросы промплощадки в расчете cpId и ее итог по ОКАТО.
		static CpStatObjEmissEntity StatSection(string cpId, string objId)
		{
			using (var context = new MainContext())
				return context.CpStatObjEmisses.AsNoTracking().Single(s => s.CpTotalOkato.CalcPaymentId == cpId && s.CObjectId == objId);
		}

		// Раздел выбросов открыт (CpStatObjEmissModel.GetData), в строке выброса введена масса и строка
		// сохранена (ViewModelCpStatObjEmiss.CreateOrUpdateEmissFact): документы строки, пересчет, запись.
		static ReportCpStatObjEmissFactData EnterStatMass(string cpId, string objId, decimal mog)
		{
			var section = StatSection(cpId, objId);
			TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(section.CpTotalOkatoId, false);
			TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(section.Id, true);
			var fact = TheBusinessLayer.CpStatObjEmissFactLogic.GetCpStatObjEmissFactsFilter(section.Id, q => q.Select(a => new ReportCpStatObjEmissFactData
			{
				Id = a.Id, LineNum = a.LineNum, CpStatObjEmissId = a.CpStatObjEmissId, OrgPolId = a.OrgPollutantId, UnitMeasureId = a.UnitMeasureId, CalcMode = a.CalcMode,
				CObjectId = a.CpStatObjEmiss.CObjectId, CpTotalOkatoId = a.CpStatObjEmiss.CpTotalOkatoId, CalcPaymentId = a.CpStatObjEmiss.CpTotalOkato.CalcPaymentId
			})).Single();
			fact.MOG = mog;
			fact.ListDocumentEmissFact = TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByCpStatObjEmissFact(fact.Id, q => q.Select(ReportDocumentData.FromDoc)).Cast<ICpFactDocumentData>().ToList();
			fact.ListDocumentEmissFact.ForEach(d => { d.Note = "Разрешение № " + d.Number; d.CobjectTerrId = fact.CObjectId; });
			TheBusinessLayer.CpStatObjEmissLogic.CLLoadDocs(fact.ListDocumentEmissFact);
			TheBusinessLayer.CalculateLogic.CreateOrUpdateStatFacts(new List<ICpStatObjEmissFactData> { fact }, true);
			return fact;
		}

		// 19. Раздел выбросов стационарным объектом: масса 16,5 т делится по разрешению (ПДВ 10, ВСВ 15
		// в год) на 10 т в пределах ПДВ, 5 т в пределах ВСВ и 1,5 т сверх; ставка 138,8 руб/т,
		// ВСВ x5, сверх x25; коэффициенты с 2016 года: район 1, город 1, ФБ (индекс 2018 года) 1.
		[Fact]
		public void StationarySection_MassSplitsByPermitTiers()
		{
			var cpId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2018, 5);

			var fact = EnterStatMass(cpId, r.TerrId, 16.5m);

			Assert.Equal(new decimal?[] { 16.5m, 10m, 5m, 1.5m, 138.8m, 694m }, new[] { fact.MOG, fact.Rsg1, fact.Rsg2, fact.LimG, fact.NPlataPDV, fact.NPlataVSV });
			using (var context = new MainContext())
			{
				var saved = context.CpStatObjEmissFacts.Find(fact.Id);
				// 10*138,8; 5*694; 1,5*3470
				Assert.Equal(new decimal?[] { 1388m, 3470m, 5205m, 1m, 1m }, new[] { saved.SumRsg1, saved.SumRsg2, saved.SumLimG, saved.CfFb, saved.CfSp });
				Assert.Equal(10063m, saved.SEmiss);
				var link = saved.CpStatObjEmissFactDocs.Single();
				Assert.Equal(new object[] { r.PermitId, 10m, 5m }, new object[] { link.DocId, link.Rsg1, link.Rsg2 });
			}
			Assert.Equal(new[] { 1388m, 3470m, 5205m }, TheBusinessLayer.CalculateLogic.GetSumCpStatObjEmissFact(StatSection(cpId, r.TerrId).CpTotalOkatoId));
		}

		// 16. Корректирующий расчет (ViewModelFrmMain.createCorrectedCalcPayment, тип 1) и копия в другой
		// период (ViewModelCalcPaymentCreationFromExist, EntErrDoc.FromExist = 2): расчет копируется
		// со всеми итогами, разделами, выбросами и их документами под новыми ключами.
		[Fact]
		public void CorrectiveAndCopiedCalculation()
		{
			var srcId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2020, 5);
			EnterStatMass(srcId, r.TerrId, 13m); // 10*138,8*1,08 + 3*694*1,08
			// Передвижной объект на топливе, норматив платы которого заведен под своим кодом: единица измерения
			// строки - по нормативу топлива, копия в новый период берет КФБ (индекс 2020 года 1,08) по нему же.
			using (var context = new MainContext())
			{
				context.Fuels.Add(new FuelEntity { Id = "FUEL_3", Name = "Газ сжиженный", Code = "3" });
				context.FuelPays.Add(new FuelPayEntity { Id = "FUEL_PAY_3", FuelId = "FUEL_3", Date = new DateTime(2016, 1, 1), UnitMeasureId = FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow.CalculateLogic.UnitMeasureId, NormPay = 1m });
				context.SaveChanges();
			}
			var vehicles = Data<ICpVehiclesEmissData>(v => { v.CpTotalOkatoId = StatSection(srcId, r.TerrId).CpTotalOkatoId; v.CObjectId = r.TerrId; v.LineNum = 1; });
			TheBusinessLayer.CpVehiclesEmissLogic.CreateOrUpdate(vehicles);
			TheBusinessLayer.CpVehiclesEmissFactLogic.CreateOrUpdate(Data<ICpVehiclesEmissFactData>(f => { f.CpVehiclesEmissId = vehicles.Id; f.FuelId = "FUEL_3"; f.UnitMeasureId = TheBusinessLayer.CpVehiclesEmissFactLogic.GetUnitMeasure("FUEL_3", u => u.Id); f.Rasx = 1m; f.CfFb = 1m; }));

			string corr1, corr2, copy;
			Assert.True(TheBusinessLayer.CalculateLogic.CreateCorrectedOrFromExistCalculatePayment(srcId, 1, null, null, out corr1));
			Assert.True(TheBusinessLayer.CalculateLogic.CreateCorrectedOrFromExistCalculatePayment(srcId, 1, null, null, out corr2));
			Assert.True(TheBusinessLayer.CalculateLogic.CreateCorrectedOrFromExistCalculatePayment(srcId, 2, 1, 2020, out copy));

			using (var context = new MainContext())
			{
				Func<string, object[]> head = id => { var c = context.CalcPayments.Find(id); return new object[] { c.RptYear, c.RptPeriod, c.TypeDoc, c.NumbCorRpt }; };
				Assert.Equal(new object[] { (short)2020, (byte)5, (byte)2, (byte?)1 }, head(corr1));
				Assert.Equal(new object[] { (short)2020, (byte)5, (byte)2, (byte?)2 }, head(corr2));
				Assert.Equal(new object[] { (short)2020, (byte)1, (byte)1, (byte?)null }, head(copy));
				var facts = new List<string>();
				foreach (var id in new[] { srcId, corr1, corr2, copy })
				{
					var fact = context.CpStatObjEmissFacts.Single(f => f.CpStatObjEmiss.CpTotalOkato.CalcPaymentId == id && f.CpStatObjEmiss.CObjectId == r.TerrId);
					var link = fact.CpStatObjEmissFactDocs.Single();
					Assert.Equal(new object[] { 2, 2, 13m, 1499.04m, 2248.56m, 3747.6m, r.PermitId, 10m, 3m },
						new object[] { fact.CpStatObjEmiss.CpTotalOkato.CpStatObjEmisses.Count, fact.CpStatObjEmiss.CpTotalOkato.CpStatObjEmisses.Sum(e => e.CpStatObjEmissFacts.Count), fact.MOG, fact.SumRsg1, fact.SumRsg2, fact.SEmiss, link.DocId, link.Rsg1, link.Rsg2 });
					facts.Add(fact.Id);
				}
				Assert.Equal(4, facts.Distinct().Count());
				Assert.Equal(1.08m, context.CpVehiclesEmissFacts.Single(f => f.CpVehiclesEmiss.CpTotalOkato.CalcPaymentId == copy).CfFb);
			}
		}

		// 17. Титульный лист: расчет, добавленный вручную (ViewModelCalculate.addCalcPayment), корректировка
		// суммы, показатели ПНГ объекта (учет приборами) и затраты, пересчет ПНГ (сжигание в пределах 5%
		// добычи и сверх), закрытие без итогов запрещено; выбросы, кроме ПНГ, с Кпнг; удаление уносит
		// подчиненные строки; автоматический расчет закрывается, копируя реквизиты организации, и открывается вновь.
		[Fact]
		public void TitlePage_ApgRecalcCloseReopenDelete()
		{
			var cp = Data<ICalcPaymentData>(c => { c.OrganizationId = r.OrgId; c.RPNId = Rpn; c.RptYear = 2023; c.RptPeriod = 5; c.TypeDoc = 1; c.CpmState = true; c.FName = "ООО Ромашка"; c.Rosprir = "Управление"; c.AddrStr = "г. Тверь"; c.ApgYearOutput = 10m; });
			TheBusinessLayer.CalcPaymentLogic.CreateOrUpdate(cp);
			TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateCpSumCorrect(Data<ICpSumCorrectData>(c => { c.CalcPaymentId = cp.Id; c.Kind = 1; c.OrgPollutantId = r.NoxId; c.CObjectId = r.TerrId; }));
			var factor = Data<IApgFactorData>(f => { f.CalcPaymentId = cp.Id; f.CObjectId = r.TerrId; f.Output = 1000m; f.Burning = 80m; f.RegSys = true; });
			TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateFactor(factor);
			var expense = Data<IApgExpenseData>(e => { e.CalcPaymentId = cp.Id; e.ObjName = "Компрессорная"; e.Sum1 = 120m; });
			TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateExpense(expense);

			TheBusinessLayer.CalcPaymentLogic.RecalcApg(cp);

			Assert.Equal(new decimal?[] { 50m, 30m }, TheBusinessLayer.CalcPaymentLogic.GetFactors(cp.Id, q => q.Select(f => new { f.BurningZle, f.BurningZm })).Select(f => new[] { f.BurningZle, f.BurningZm }).Single());
			Assert.Contains("Расчет не содержит итогов по ОКАТО.", TheBusinessLayer.CalculateLogic.CheckCloseCalcPayment(cp.Id, Rpn));
			TheBusinessLayer.CalcPaymentLogic.DeleteExpense(expense.Id);
			Assert.Empty(TheBusinessLayer.CalcPaymentLogic.GetExpenses(cp.Id, q => q.Select(e => e.Id)));

			// Итог по г. Твери и раздел "Выбросы, кроме ПНГ" (AddCpStatObjEmiss 2, CpStatObjEmissModel.GetData,
			// Save) промплощадки; выброс 0,6 т NO2 (initFact, ввод массы, CreateOrUpdateEmissFact).
			var total = Data<ICpTotalOkatoData>(t => { t.CalcPaymentId = cp.Id; t.LineNum = 1; t.BudgetClassCodeId = "04811201000010000120"; t.OkatoId = Tver; });
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdate(total);
			TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(total.Id, false);
			TheBusinessLayer.CalculateLogic.CLLoadCObject(r.TerrId);
			var begin = TheBusinessLayer.CalculateLogic.GetCpBeginDate(total.Id, false);
			var calc = Common.CLMain.GetMainCalc();
			var emiss = Data<ICpStatObjEmissData>(s => { s.CpTotalOkatoId = total.Id; s.LineNum = 1; s.CObjectId = r.TerrId; s.ApgEmiss = 2; s.CfPa = Convert.ToDecimal(calc.GetCfPa(begin, r.TerrId)); s.CfUa = Convert.ToDecimal(calc.GetCfUa(begin, r.TerrId, null)); });
			TheBusinessLayer.CpStatObjEmissLogic.CreateOrUpdate(emiss);
			TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(emiss.Id, true);
			var apg = new ReportCpStatObjEmissFactData { CpStatObjEmissId = emiss.Id, CpTotalOkatoId = total.Id, CalcPaymentId = cp.Id, CObjectId = r.TerrId, UnitMeasureId = FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow.CalculateLogic.UnitMeasureId, RptPeriod = 5, OrgPolId = r.NoxId, MOG = 0.6m };
			TheBusinessLayer.CalculateLogic.CreateOrUpdateStatFacts(new List<ICpStatObjEmissFactData> { apg }, false);
			// Раздел ПНГ считается без разрешений: вся масса сверх (x25); индекс 2023 года 1,26; Кпнг 25 (учет
			// приборами, сжигание 8% > 5%): 0,6*138,8*25*1,26*25; коэффициенты района, города, особых территорий - 1.
			Assert.Equal(new decimal?[] { 25m, 1m, 1.26m, 65583m }, new decimal?[] { apg.CfSr, apg.CfSp, apg.CfFb, apg.SEmiss });
			TheBusinessLayer.CalcPaymentLogic.Delete(cp.Id);
			using (var context = new MainContext())
				Assert.Equal(new[] { 0, 0, 0 }, new[] { context.CalcPayments.Count(c => c.Id == cp.Id), context.CpSumCorrects.Count(c => c.CalcPaymentId == cp.Id), context.CpApgFactors.Count(c => c.CalcPaymentId == cp.Id) });

			// Закрытие (ViewModelCalcPayment.CpmClose): проверка, предупреждение, запоминание реквизитов.
			var autoId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2022, 5);
			r.Org.Fname = "ООО Ромашка-Тверь";
			TheBusinessLayer.OrganizationLogic.CreateOrUpdate(r.Org);
			try
			{
				Assert.Null(TheBusinessLayer.CalculateLogic.CheckCloseCalcPayment(autoId, Rpn));
				Assert.Equal("", TheBusinessLayer.CalculateLogic.GetCpWarning(autoId, false));
				TheBusinessLayer.CalculateLogic.AfterChangeStatusCalcPayment(autoId, true);
				Assert.Equal("ООО Ромашка-Тверь", TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(autoId, c => c.FName));
				TheBusinessLayer.CalculateLogic.AfterChangeStatusCalcPayment(autoId, false);
				Assert.Equal(new object[] { "ООО Ромашка-Тверь", 1m }, TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(autoId, c => new object[] { c.FName, c.TotalOkatos.Single().CfEsEm }));
			}
			finally
			{
				r.Org.Fname = "ООО Ромашка";
				TheBusinessLayer.OrganizationLogic.CreateOrUpdate(r.Org);
			}
		}

		// 18. Итог по ОКАТО: плата за выбросы 8 т в пределах ПДВ (8*138,8*1,08), уменьшение по актам снижения
		// не больше платы, разница с авансами; новый итог вручную получает следующий номер строки и
		// коэффициенты выбранного ОКАТО.
		[Fact]
		public void TerritorySummary_AdvancePaymentsAndDecreaseActs()
		{
			var cpId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2021, 5);
			EnterStatMass(cpId, r.TerrId, 8m);
			var totalId = StatSection(cpId, r.TerrId).CpTotalOkatoId;
			Func<decimal[]> emissions = () => { var sum = TheBusinessLayer.CpTotalOkatoLogic.GetCpSum(totalId, true); return Enumerable.Range(0, 9).Select(j => sum[0, j]).ToArray(); };

			var adv = Data<ICpAdvPaymentData>(a => { a.CpTotalOkatoId = totalId; a.BudgetClassCodeId = "2012_10"; a.Q1 = 100m; a.Q2 = 200m; a.Q3 = 300m; });
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdateCpAdvPayment(adv);
			var act = Data<ICpDecreaseActData>(a => { a.CpTotalOkatoId = totalId; a.BudgetClassCodeId = "2012_10"; a.Sum = 1000m; });
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdateCpDecreaseAct(act);
			Assert.Equal(new[] { 1199.23m, 0, 0, 0, 1199.23m, 1000m, 1000m, 199.23m, -400.77m }, emissions());

			act.Sum = 5000m;
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdateCpDecreaseAct(act);
			Assert.Equal(new[] { 1199.23m, 0, 0, 0, 1199.23m, 5000m, 1199.23m, 0, -600m }, emissions());
			TheBusinessLayer.CpTotalOkatoLogic.DeleteCpAdvPayment(adv.Id);
			Assert.Equal(0, emissions()[8]);

			// addCpTotalOkato: CpTotalOkatoModel.CreateNew, выбор ОКАТО (RefreshCoeff), Save.
			var total = Data<ICpTotalOkatoData>(t => { t.CalcPaymentId = cpId; t.LineNum = TheBusinessLayer.CpTotalOkatoLogic.GetNextLineNumber(cpId); t.BudgetClassCodeId = "04811201000010000120"; t.OkatoId = Region; });
			TheBusinessLayer.GeneralLogic.CLLoadOkato(Region);
			var begin = TheBusinessLayer.CalculateLogic.GetCpBeginDate(cpId, true);
			total.CfEsEm = Convert.ToDecimal(Common.CLMain.GetMainCalc().GetCfEsEm(begin, Region, null));
			total.CfEsWs = Convert.ToDecimal(Common.CLMain.GetMainCalc().GetCfEsWs(begin, Region, null));
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdate(total);
			Assert.Equal(new object[] { (short)2, 1m, 1m, Region }, TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(total.Id, t => new object[] { t.LineNum, t.CfEsEm, t.CfEsWs, t.OkatoId }));
		}

		// 20. Передвижные источники: раздел по промплощадке, строки топлива считаются ядром при вводе
		// (расход * норматив * ФБ - индекс 2019 года 1,04; район и город с 2016 года 1) и пересчитываются
		// по разделу; плата за передвижные объекты с 2015 года дает предупреждение при закрытии.
		[Fact]
		public void VehiclesSection_FuelLinesCalculatedAndRecalculated()
		{
			var cpId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2019, 5);
			var totalId = StatSection(cpId, r.TerrId).CpTotalOkatoId;
			// ViewModelCpVehiclesEmiss.Save для нового раздела.
			TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(totalId, false);
			var section = Data<ICpVehiclesEmissData>(v => { v.CpTotalOkatoId = totalId; v.CObjectId = r.TerrId; v.LineNum = TheBusinessLayer.CpVehiclesEmissLogic.GetNextLineNum(totalId); });
			TheBusinessLayer.CpVehiclesEmissLogic.CreateOrUpdate(section);
			TheBusinessLayer.CpVehiclesEmissLogic.CLLoadCalc(section.Id);
			var begin = TheBusinessLayer.CpVehiclesEmissLogic.GetCpBegin(totalId);

			var facts = new[] { Tuple.Create("FUEL_1", 10m), Tuple.Create("FUEL_2", 4m) }.Select(line =>
			{
				// initFact (промплощадка вне особых зон, в городе), выбор топлива и ввод расхода, saveFact.
				var fact = Data<ICpVehiclesEmissFactData>(f => { f.CpVehiclesEmissId = section.Id; f.CfPa = TheBusinessLayer.CalculateLogic.GetCfPaList(begin)[0]; f.CfUa = TheBusinessLayer.CalculateLogic.GetCfUaList(begin)[1]; });
				fact.FuelId = line.Item1;
				fact.UnitMeasureId = FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow.CalculateLogic.UnitMeasureId;
				fact.Rasx = line.Item2;
				TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(fact);
				TheBusinessLayer.CpVehiclesEmissFactLogic.CreateOrUpdate(fact);
				return fact;
			}).ToList();
			Assert.Equal(new[] { 13.52m, 10.4m }, facts.Select(f => f.SVEmiss)); // 10*1,3*1,04; 4*2,5*1,04
			Assert.Equal(new object[] { 1.3m, 1m, 1.04m, (short)1, (short)2 }, new object[] { facts[0].NPlataFu, facts[0].CfEsEm, facts[0].CfFb, facts[0].LineNum, facts[1].LineNum });

			TheBusinessLayer.CpVehiclesEmissLogic.RecalcFacts(section.Id);
			Assert.Equal(new[] { 13.52m, 10.4m }, TheBusinessLayer.CpVehiclesEmissFactLogic.GetCpVehiclesEmissFacts(section.Id, q => q.Select(f => f.SVEmiss)));
			Assert.Equal(23.92m, TheBusinessLayer.CalculateLogic.GetSumCpVehicleEmissFact(totalId));
			Assert.Contains("передвижными объектами не взимается", TheBusinessLayer.CalculateLogic.GetCpWarning(cpId, false));
		}

		// 21. Сбросы, декларация за 2020 год (период 0 - год; прогноз на 2020 год - в расчете 16):
		// выпуск с разрешением (НДС 2 т, лимит 3 т); введено 3,5 т взвешенных веществ - 2 т в пределах НДС
		// (975,4 руб/т), 1 т в пределах лимита (x5), 0,5 т сверх (x25); коэффициент бассейна с 2016 года 1,
		// индекс 2020 года 1,08. Затем 1,5 т - все в пределах НДС.
		[Fact]
		public void WaterSection_DischargeSplitsByLimits()
		{
			var cpId = TheBusinessLayer.CalculateLogic.CreateCalculatePayment(r.OrgId, Rpn, 2020, 0);
			CpWaterPaymentEntity section;
			using (var context = new MainContext())
				section = context.CpWaterPayments.AsNoTracking().Single(w => w.CpTotalOkato.CalcPaymentId == cpId);
			// CpWaterPaymentModel.GetData, строка сбросов с введенной массой, CreateOrUpdateWaterFact.
			TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(section.CpTotalOkatoId, false);
			TheBusinessLayer.CpWaterPaymentLogic.CLLoadCalc(section.Id, true);
			var fact = TheBusinessLayer.CpWaterFactLogic.GetCpWaterFactsFilter(section.Id, q => q.Select(f => new ReportCpWaterFactData
			{
				Id = f.Id, LineNum = f.LineNum, OrgPolId = f.OrgPollutantId, CpWaterPaymentId = f.CpWaterPaymentId, CalcMode = f.CalcMode, SBG = f.SBG,
				CpTotalOkatoId = f.CpWaterPayment.CpTotalOkatoId, CalcPaymentId = f.CpWaterPayment.CpTotalOkato.CalcPaymentId, CObjectId = f.CpWaterPayment.CObjectId
			})).Single();
			fact.SBG = 3.5m;
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWaterFact(fact.Id, section.CObjectId, section.CpTotalOkatoId, fact, section.WoLim);

			using (var context = new MainContext())
			{
				var saved = context.CpWaterFacts.Find(fact.Id);
				Assert.Equal(new decimal?[] { 3.5m, 2m, 1m, 0.5m }, new[] { saved.SBG, saved.PDSG, saved.LimG, saved.SVLimG });
				// 2*975,4*1,08; 1*4877*1,08; 0,5*24385*1,08
				Assert.Equal(new decimal?[] { 2106.86m, 5267.16m, 13167.9m, 20541.92m }, new[] { saved.SPDS, saved.SLim, saved.SSvLim, saved.SWater });
				var link = saved.CpWaterFactDocs.Single();
				Assert.Equal(new object[] { r.DischargeId, 2m, 1m }, new object[] { link.DocId, link.PDSG, link.LimG });
			}
			Assert.Equal(new[] { 2106.86m, 5267.16m, 13167.9m }, TheBusinessLayer.CalculateLogic.GetSumCpWaterFact(section.CpTotalOkatoId));

			fact.SBG = 1.5m;
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWaterFact(fact.Id, section.CObjectId, section.CpTotalOkatoId, fact, section.WoLim);
			// 1,5*975,4*1,08
			Assert.Equal(new[] { 1580.15m, 0m, 0m }, TheBusinessLayer.CalculateLogic.GetSumCpWaterFact(section.CpTotalOkatoId));

			// Карточка раздела (ViewModelCpWaterPayment.Save): коэффициент бассейна исправлен на 2, строка
			// сохранена вновь - 1,5*975,4*2*1,08.
			TheBusinessLayer.CpWaterPaymentLogic.CreateOrUpdate(Data<ICpWaterPaymentData>(w => { w.Id = section.Id; w.LineNum = section.LineNum; w.WoLim = section.WoLim; w.CfEsWt = 2m; w.CfPa = section.CfPa; w.CfPi = section.CfPi; w.MgFon = section.MgFon; w.LocAddr = section.LocAddr; w.CpTotalOkatoId = section.CpTotalOkatoId; w.CObjectId = section.CObjectId; }));
			TheBusinessLayer.CpWaterPaymentLogic.CLLoadCalc(section.Id, true);
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWaterFact(fact.Id, section.CObjectId, section.CpTotalOkatoId, fact, section.WoLim);
			Assert.Equal(new[] { 3160.3m, 0m, 0m }, TheBusinessLayer.CalculateLogic.GetSumCpWaterFact(section.CpTotalOkatoId));
		}

		// 22. Размещение отходов (addCpWastePayment(0)) за 2024 год: раздел по промплощадке без объекта
		// размещения, виды отходов заполняются по нормативам документа, введено образование 0,55 т ламп -
		// 0,4 т в пределах норматива (ставка 4643,7 руб/т), 0,15 т сверх (x5); индекс 2024 года 1,32, район
		// с 2016 года 1. Сохранение затем строки офисного мусора не меняет лимит строки ламп.
		[Fact]
		public void WasteSection_FormingSplitsByNorm()
		{
			var section = WasteSection(2024);
			var facts = WasteFacts(section);
			var fact = facts.Single(f => f.OrgPolId == r.LampsId);
			Assert.Equal((byte?)1, fact.WSType);
			fact.Forming = 0.55m;
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWasteFacts(section, facts, fact.Id);

			using (var context = new MainContext())
			{
				var saved = context.CpWasteFacts.Find(fact.Id);
				Assert.Equal(new decimal?[] { 0.55m, 0.55m, 0.4m, 0.15m, 4643.7m, 1m, 1.32m }, new[] { saved.Forming, saved.Razm, saved.RazmLimit, saved.RazmSVLimit, saved.NPlataLimit, saved.CfSp, saved.CfFb });
				// 0,4*4643,7*1,32; 0,15*4643,7*5*1,32
				Assert.Equal(new decimal?[] { 2451.87m, 4597.26m, 7049.13m }, new[] { saved.TotalLCostLim, saved.TotalLCostSVLim, saved.SWaste });
			}
			Assert.Equal(new[] { 2451.87m, 4597.26m }, TheBusinessLayer.CalculateLogic.GetSumCpWasteFact(section.CpTotalOkatoId, null));

			var office = facts.Single(f => f.OrgPolId == r.OfficeId);
			office.Forming = 0.5m;
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWasteFacts(section, facts, office.Id);
			using (var context = new MainContext())
				Assert.Equal(new object[] { r.LimitDocId, 0.4m }, context.CpWasteFacts.Find(fact.Id).CpWasteFactDocs.Select(l => new object[] { l.DocId, l.RazmLimit }).Single());

			// Окно вида отхода (CpWasteFactModel.RefreshData), ручной режим: размещение в пределах норматива,
			// введенное у каждого отхода по общему документу, остается у этого отхода.
			facts.ForEach(f => f.CalcMode = 1);
			fact.ListDocumentWasteFact.Single().PDdf = 0.3m;
			office.ListDocumentWasteFact.Single().PDdf = 0.2m;
			TheBusinessLayer.CpWasteFactLogic.RecalcFacts(facts, null);
			Assert.Equal(new[] { 0.3m, 0.2m }, new[] { fact, office }.Select(f => f.ListDocumentWasteFact.Single().PDdf));
		}

		// Годовой расчет, добавленный вручную, с итогом по г. Твери и разделом отходов промплощадки
		// (CpWastePaymentModel.GetData, Save), заполненным по документам ("Заполнить").
		CpWastePaymentData WasteSection(short year)
		{
			var cp = Data<ICalcPaymentData>(c => { c.OrganizationId = r.OrgId; c.RPNId = Rpn; c.RptYear = year; c.RptPeriod = 5; c.TypeDoc = 1; c.CpmState = true; c.FName = "ООО Ромашка"; c.Rosprir = "Управление"; c.AddrStr = "г. Тверь"; });
			TheBusinessLayer.CalcPaymentLogic.CreateOrUpdate(cp);
			var total = Data<ICpTotalOkatoData>(t => { t.CalcPaymentId = cp.Id; t.LineNum = 1; t.BudgetClassCodeId = "04811201000010000120"; t.OkatoId = Tver; t.CfEsEm = 1m; t.CfEsWs = 1m; });
			TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdate(total);
			TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(total.Id, false);
			var section = new CpWastePaymentData { CpTotalOkatoId = total.Id, LineNum = TheBusinessLayer.CpWastePaymentLogic.GetNextLineNumberInCpWastePayment(total.Id), CObjectTerrId = r.TerrId, OrgSname = "Ромашка", CfPa = 1m, CfWf = 1m, CfEsWs = 1m };
			TheBusinessLayer.CpWastePaymentLogic.CreateOrUpdate(section);
			TheBusinessLayer.CpWastePaymentLogic.UpdateLics(section.Id, year, 5);
			TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(section.Id, true);
			TheBusinessLayer.CalculateLogic.GetWasteFact(section, null);
			return section;
		}

		// Строки отходов раздела, как их берет CpWastePaymentModel.
		static List<ICpWasteFact> WasteFacts(CpWastePaymentData section) => TheBusinessLayer.CpWasteFactLogic.GetCpWasteFactsFilter(section.Id, q => q.Select(f => new ReportCpWasteFactData
		{
			Id = f.Id, LineNum = f.LineNum, OrgPolId = f.OrgPollutantId, WSType = f.WSType, Code = f.WSindType, CalcMode = f.CalcMode, UnitMeasureId = f.UnitMeasureId,
			NoneFKKOName = f.NoneFKKOName, CpWastePaymentId = f.CpWastePaymentId, CpTotalOkatoId = f.CpWastePayment.CpTotalOkatoId, CobjectTerrId = f.CpWastePayment.CObjectTerrId
		})).Cast<ICpWasteFact>().ToList();

		// 22. Размещение отходов за 2026 год по нормативу 20107 от 10.01.2025, срок которого продлен
		// техническим отчетом (знак 3): заполнение и сохранение раздела дают строке документа примечание
		// об отчете со знаком отсутствия данных по справочнику.
		[Fact]
		public void WasteSection_LimitExtendedByTechReport()
		{
			var limits = Data<IDocumentCtrlData>(d => { d.IcType = "20107"; d.Number = "Н-2"; d.Date = new DateTime(2025, 1, 10); d.BeginDate = new DateTime(2026, 1, 1); d.EndDate = new DateTime(2026, 12, 31); d.OrganizationId = r.OrgId; d.IsReCalc = true; });
			TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(limits);
			var docWaste = Data<IDocumentCObjectData>(d => { d.DocId = limits.Id; d.ObjId = r.TerrId; });
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithWastePollutant(docWaste);
			TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(null, r.LampsId, limits.Id, 1, 2m, docWaste.Id);
			var rpt = RegisterAndReportJobTests.Report<IRptTechWaste>(r.OrgId, 1, 2025);
			TheBusinessLayer.RptTechWasteLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptTechWasteLogic.CreateOrUpdateTechWasteDoc(null, rpt.Id, limits.Id, 3, new DateTime(2026, 1, 1), new DateTime(2026, 12, 31));

			var section = WasteSection(2026);
			var facts = WasteFacts(section);
			facts.Single().Forming = 1m;
			TheBusinessLayer.CalculateLogic.CreateOrUpdateWasteFacts(section, facts, facts[0].Id);

			var doc = facts[0].ListDocumentWasteFact.Single();
			Assert.Equal(limits.Id, doc.Id);
			Assert.Contains("сведения не заполняются, технологический норматив поставлен на постоянный режим в утвержденном разрешении\nЛимит продлен с ", doc.TechWasteNote);
		}
	}
}
