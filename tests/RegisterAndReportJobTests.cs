/*
 * Drives the business layer through the call sequences the PelveRel screens use, against one
 * database that the Database fixture builds once for the whole class. Most tests create their own
 * organization through NewOrg, add objects, pollutants, documents or reports through the helpers
 * at the end of the class, then read them back through the logic classes' query-projection methods
 * or check tables directly through MainContext. Screen rows are Moq mocks whose properties simply
 * store values, so an Id that CreateOrUpdate assigns can be read from the same object afterwards.
 * Export tests run ExportXMLLogic through its events and open signed or encrypted packages with
 * the regulator key from rpn.pfx.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography.Xml;
using System.Threading;
using System.Xml;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using DraroRo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using Moq;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Реестр (организация, объекты, источники, документы), отчеты и выгрузка в XML: вызовы бизнес-слоя
	/// в том порядке, в каком их делают экраны PelveRel; данные экранов - моки интерфейсов данных.
	/// </summary>
	public partial class RegisterAndReportJobTests : IClassFixture<RegisterAndReportJobTests.Database>
	{
		// Новая БД, как при первом запуске: Initializer создает схему и грузит справочники PelveRelRes.
		public class Database
		{
			/// <summary>
			/// Runs once per test class through IClassFixture, before the first test. Rows written
			/// by earlier tests stay in the shared database, so assertions filter by the test's own
			/// organization, object or report id, or by a marker such as the "finder" prefix.
			/// </summary>
			public Database()
			{
				// Removes exports left by earlier runs. Export later creates a fresh subfolder
				// beneath this root for each call.
				if (Directory.Exists(ExportRoot)) Directory.Delete(ExportRoot, true);
				var result = FenbeZaTests.CreateDatabase(Path.Combine(Path.GetTempPath(), "RegisterAndReportJobTests"));
				// A null result counts as success. A non-empty ErrorInfo throws, which fails the
				// fixture and, with it, every test in the class.
				if (!string.IsNullOrEmpty(result?.ErrorInfo)) throw new Exception(result.ErrorInfo);
			}
		}

		// Справочники PelveRelRes: г. Тверь и Тверская область, Управление РПН по Тверской области (код 69), тонна.
		const string Tver = "ATE_28401", TverRegion = "D00C7BB3845A4F2A8F015417C95A3CAA", Rpn = "D21423542168433683664F0CDE5829B5", Ton = "49A434C3FD904512B257DE4028BB22A9";
		/// <summary>
		/// Unlike the Dir in CryptoTests, this one has no trailing separator. UserCertificate
		/// appends the separator before passing the folder to the CryptoLogic install methods.
		/// </summary>
		static readonly string Dir = Path.GetDirectoryName(typeof(RegisterAndReportJobTests).Assembly.Location), ExportRoot = Path.Combine(Path.GetTempPath(), "RegisterAndReportJobTests.Export");

		// 5. Карточка плательщика: реквизиты, ОКВЭД (главный один), ЗВ из справочника, отход, нормативы, объемы,
		// сера в топливе, объект утилизации с отходом; правка реквизитов, проверка перед выгрузкой, удаление.
		[Fact]
		public void OrganizationCard_SavesRequisitesAndTables()
		{
			// OrgData supplies full requisites, including OGRN and the legal address parts that
			// GetError and GetFullAddress read at the end of this test.
			var org = OrgData("6901000005");
			TheBusinessLayer.OrganizationLogic.CreateOrUpdate(org);
			// Both OKVED_10 and OKVED_35 are saved with the main flag. The IsMain query below
			// expects only OKVED_35 to remain main afterwards.
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(org.Id, "OKVED_10", null, true);
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(org.Id, "OKVED_35", null, true);
			// Замена дополнительного ОКВЭД не снимает признак с главного.
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(org.Id, "OKVED_C", "OKVED_10", false);
			var aero = AeroPollutant(org.Id);
			// The name is padded with spaces on both sides. The read-back through
			// GetOrgAquaPollutant expects it trimmed to "Нефтепродукты".
			var aqua = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(org.Id, new Pollutant { PolId = "AQUA_2", PolName = " Нефтепродукты ", Class = 3 });
			// This waste uses a code other than the default one in Waste. The read-back expects
			// WSType 1 for it.
			var waste = Waste(org.Id, "47110101521");
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateSpecificEmiss(null, org.Id, aero, "OKVED_35", 0.5m);
			// Argument 1 ties the production value to the organization id. The territory test
			// passes 2 together with an object id.
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateProductionValue(org.Id, 1, null, "OKPD_13_92", 120m, Ton, 150m, Ton);
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateFuelSulfur(null, org.Id, "FUEL_2", 0.2m, 42.5m, 1m);
			// CreateOrUpdateObjWaste stores the new Id in util through the mock property.
			// CreateOrUpdateObjWasteOrgPol then uses that Id to link the waste.
			var util = Data<IRptObjWasteData>(d => { d.OrgId = org.Id; d.Type = 1; d.Name = "Пресс"; d.Appointment = "Прессование"; d.Location = "Тверь"; d.OkatoId = Tver; d.Capacity = 10m; });
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWaste(util);
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWasteOrgPol(util.Id, waste, null);
			// Saving again with the OGRN cleared is what makes GetError return the organization
			// caption followed by "Не задан ОГРН" on a new line.
			org.Sname = "Ромашка-Тверь";
			org.Ogrn = null;
			TheBusinessLayer.OrganizationLogic.CreateOrUpdate(org);
			var l = TheBusinessLayer.OrganizationLogic;
			Assert.Equal("Ромашка-Тверь", l.GetOrganization(org.Id, o => o.Sname));
			Assert.Equal(new[] { "OKVED_35" }, l.GetOkveds(org.Id, q => q.Where(o => o.IsMain).Select(o => o.OkvedId)));
			// Two OKVED rows remain: OKVED_35 (main) and OKVED_C, which replaced OKVED_10.
			Assert.Equal(2, l.GetOkveds(org.Id, q => q.Select(o => o.OkvedId)).Count);
			Assert.Equal(new[] { "AERO_301|A344_1|A2016_5" }, l.GetOrgAeroPollutant(org.Id, q => q.Select(p => p.AeroPollutionId + "|" + p.AeroPollution344Id + "|" + p.Aero2016Id)));
			Assert.Equal(new[] { "Нефтепродукты" }, l.GetOrgAquaPollutant(org.Id, q => q.Select(p => p.NoneFKKOName)));
			Assert.Equal(new byte?[] { 1 }, l.GetOrgWastePollutant(org.Id, q => q.Select(p => p.WSType)));
			Assert.Equal(new[] { 0.5m }, l.GetSpecificEmiss(org.Id, q => q.Where(e => e.OrgPollutantId == aero).Select(e => e.Poo.Value)));
			Assert.Equal(new[] { 120m }, l.GetProductionValue(org.Id, 1, q => q.Select(v => v.Value.Value)));
			Assert.Equal(new[] { 42.5m }, l.GetFuelSulfur(org.Id, q => q.Select(f => f.Heat.Value)));
			Assert.Equal(new[] { waste }, l.GetObjWasteOrgPols(util.Id, q => q.Select(p => p.Id)));
			Assert.Equal("Организация: Ромашка-Тверь" + Environment.NewLine + "Не задан ОГРН", l.GetError(org.Id, 0));
			// The expected address joins index, city and street with ", ": "170000", "Тверь" and
			// "Советская, 1".
			Assert.Equal("170000, Тверь, Советская, 1", l.GetFullAddress(org.Id, true));
			// Delete must also remove the organization's pollutants, utilization objects and
			// fuel-sulfur rows, as the context check that follows requires.
			l.Delete(org.Id);
			using (var context = new MainContext())
				Assert.False(context.OrgPollutants.Any(p => p.OrganizationId == org.Id) || context.RptObjWastes.Any(r => r.OrganizationId == org.Id) || context.FuelSulfurs.Any(f => f.OrganizationId == org.Id));
		}

		// 6. Производственная территория (объект НВОС): карточка, ОКВЭД, критерии категории, координаты,
		// технологии, мероприятия, средства очистки, измерения, объем производства объекта (тип 2).
		[Fact]
		public void ProductionTerritory_SavesCardAndTables()
		{
			var orgId = NewOrg("6901000006");
			// Type 1 is the production territory. The fill sets the declaration category read back
			// at the first assertion, and the registered code.
			var id = NewObject<ICObjectData>(orgId, 1, "Площадка 1", o => { o.DeclCategory = 2; o.Code = "28-0169-00001"; });
			var obj = TheBusinessLayer.CObjectLogic;
			obj.AddOkved(id, "OKVED_10", null);
			// Passing OKVED_10 as the code to replace leaves OKVED_35 as the object's only OKVED,
			// as GetOkveds expects.
			obj.AddOkved(id, "OKVED_35", "OKVED_10");
			obj.AddClassifCriteria(id, "OCC_3", null);
			// The last argument is the point order. The read-back sorts by Order, so X comes back
			// as 35.9 and then 35.95.
			obj.CreateOrUpdateCoord(id, null, 1, 35.9m, 56.85m, 1);
			obj.CreateOrUpdateCoord(id, null, 1, 35.95m, 56.86m, 2);
			obj.CreateOrUpdateTechUse(id, null, "Котельная", "2015", "НДТ-1");
			obj.CreateOrUpdateReduceAction(id, null, "Фильтр", new DateTime(2021, 1, 1), new DateTime(2021, 12, 31), 100000m, 1);
			obj.CreateOrUpdateDispMeans(id, null, 1, "Циклон", 5m, "ЦН-15", 85m, Ton);
			obj.CreateOrUpdateMeasuring(id, null, 1, "Пост", "авто", 2020);
			// Argument 2 binds the production value to the object id. It is read back with the
			// same pair (id, 2).
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateProductionValue(id, 2, null, "OKPD_13_92", 7m, Ton, null, null);
			Assert.Equal((byte?)2, obj.GetCObject(id, o => o.DeclCategory));
			Assert.Equal(new[] { "OKVED_35" }, obj.GetOkveds(id, q => q.Select(o => o.Id)));
			Assert.Equal(new[] { "OCC_3" }, obj.GetClassifCriteries(id, q => q.Select(c => c.Id)));
			Assert.Equal(new[] { 35.9m, 35.95m }, obj.GetCoords(id, q => q.OrderBy(c => c.Order).Select(c => c.X)));
			Assert.Equal(new[] { "НДТ-1" }, obj.GetTechUses(id, q => q.Select(t => t.BestTech)));
			Assert.Equal(new[] { 100000m }, obj.GetReduceActions(id, q => q.Select(r => r.CapitalCost.Value)));
			Assert.Equal(new[] { 85m }, obj.GetDispMeanses(id, q => q.Select(d => d.FactEffic.Value)));
			Assert.Equal(new short?[] { 2020 }, obj.GetMeasurings(id, q => q.Select(m => m.Year)));
			Assert.Equal(new[] { 7m }, TheBusinessLayer.OrganizationLogic.GetProductionValue(id, 2, q => q.Select(v => v.Value.Value)));
			// The object is found through its organization and type 1.
			Assert.Equal(new[] { "Площадка 1" }, obj.GetCObjectsFilterByOrgIdByType(orgId, 1, q => q.Select(o => o.Name)));
		}

		// 7. Цех (источник выбросов) и выпуск сточных вод территории с фактами выбросов и сбросов.
		[Fact]
		public void ShopAndOutlet_SaveWithFacts()
		{
			// Type codes in NewObject: 1 territory, 4 emission source, 2 outlet, 3 waste disposal
			// object.
			var orgId = NewOrg("6901000007");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка");
			// The shop and the outlet both take the territory as ParentId. The outlet's parent is
			// asserted through GetWaterObject.
			var shop = NewObject<IEmissObjectData>(orgId, 4, "Труба 1", o => { o.ParentId = terr; o.EOType = 1; o.Height = 25m; });
			var outlet = NewObject<IWaterObjectData>(orgId, 2, "Выпуск 1", o => { o.ParentId = terr; o.WaterPurposeId = null; });
			var aero = AeroPollutant(orgId);
			var aqua = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(orgId, new Pollutant { PolId = "AQUA_1", PolName = "Взвешенные вещества", Class = 4 });
			// The emission fact stores 1.5 as MOG and 0.02 as the second value. Only MOG is read
			// back.
			TheBusinessLayer.EmissObjectLogic.CreateOrUpdateFact(null, shop, aero, 1.5m, 0.02m);
			TheBusinessLayer.WaterObjectLogic.CreateOrUpdateFact(null, outlet, aqua, 3.25m);
			Assert.Equal(25m, TheBusinessLayer.EmissObjectLogic.GetEmissObject(shop, o => o.Height));
			Assert.Equal(new[] { 1.5m }, TheBusinessLayer.EmissObjectLogic.GetEmissFacts(shop, q => q.Select(f => f.MOG.Value)));
			Assert.Equal(terr, TheBusinessLayer.WaterObjectLogic.GetWaterObject(outlet, o => o.ParentId));
			Assert.Equal(new[] { 3.25m }, TheBusinessLayer.WaterObjectLogic.GetWaterFacts(outlet, q => q.Select(f => f.SBG.Value)));
		}

		// 8. Объект размещения отходов: карточка, мощность и вместимость по годам, факт размещения.
		[Fact]
		public void WasteDisposalObject_SavesAllocationCapacityAndFacts()
		{
			var orgId = NewOrg("6901000008");
			// The GRORO number comes back unchanged through GetWasteObject.
			var id = NewObject<IWasteObjectData>(orgId, 3, "Полигон", o => { o.GRORONum = "69-00001-З-00000-010120"; o.OROTypeId = null; o.InvDate = new DateTime(2020, 5, 1); });
			var waste = Waste(orgId);
			var ws = TheBusinessLayer.WasteObjectLogic;
			// Allocation of 1000 and capacity of 50000 are kept per year (2020) in tonnes. Each is
			// read back as a single row for the object.
			ws.CreateOrUpdateOROAllocation(null, 1000m, 2020, Ton, id);
			ws.CreateOrUpdateOROCapacity(null, 50000m, 2020, Ton, id);
			// The disposal fact of 12.5 is read back as Razm.
			ws.CreateOrUpdateFact(null, id, waste, 12.5m);
			Assert.Equal("69-00001-З-00000-010120", ws.GetWasteObject(id, o => o.GRORONum));
			Assert.Equal(new[] { 1000m }, ws.GetOROAllocation(id, q => q.Select(a => a.Sum)));
			Assert.Equal(new[] { 50000m }, ws.GetOROCapacity(id, q => q.Select(c => c.Capacity)));
			Assert.Equal(new[] { 12.5m }, ws.GetWasteFacts(id, q => q.Select(f => f.Razm.Value)));
			Assert.Equal(new[] { "Полигон" }, ws.GetWasteObjectsByOrg(orgId, q => q.Select(o => o.Name)));
		}

		// Удаление из реестра: объект размещения отходов с фактом, затем организация с территорией, цехом
		// и выпуском с фактами; таблицы подтипов объекта удаляются вместе с ним.
		[Fact]
		public void Register_DeletesObjectAndOrganizationWithShopOutletLandfill()
		{
			var orgId = NewOrg("6901000018");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка");
			var shop = NewObject<IEmissObjectData>(orgId, 4, "Труба 1", o => o.ParentId = terr);
			var outlet = NewObject<IWaterObjectData>(orgId, 2, "Выпуск 1", o => o.ParentId = terr);
			var landfill = NewObject<IWasteObjectData>(orgId, 3, "Полигон");
			var landfill2 = NewObject<IWasteObjectData>(orgId, 3, "Полигон 2");
			// Both the shop and the outlet get facts, so deleting the organization has to clear
			// fact rows under each object subtype.
			TheBusinessLayer.EmissObjectLogic.CreateOrUpdateFact(null, shop, AeroPollutant(orgId), 1.5m, 0.02m);
			TheBusinessLayer.WaterObjectLogic.CreateOrUpdateFact(null, outlet, TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(orgId, new Pollutant { PolId = "AQUA_1", PolName = "Взвешенные вещества", Class = 4 }), 3.25m);
			var waste = Waste(orgId);
			TheBusinessLayer.WasteObjectLogic.CreateOrUpdateFact(null, landfill, waste, 12.5m);
			TheBusinessLayer.WasteObjectLogic.CreateOrUpdateFact(null, landfill2, waste, 1m);
			// One landfill with a fact is deleted alone through CObjectLogic. Its sibling, which
			// also has a fact for the same waste, stays and is the only one found afterwards.
			TheBusinessLayer.CObjectLogic.Delete(landfill2);
			Assert.Equal(new[] { "Полигон" }, TheBusinessLayer.WasteObjectLogic.GetWasteObjectsByOrg(orgId, q => q.Select(o => o.Name)));
			// The check that follows expects the organization delete to remove every object, the
			// rows in the subtype tables for the shop, outlet and landfill, and the landfill's
			// waste fact.
			TheBusinessLayer.OrganizationLogic.Delete(orgId);
			using (var context = new MainContext())
				Assert.False(context.CObjects.Any(o => o.OrganizationId == orgId) || context.EmissObjects.Any(o => o.Id == shop) || context.WaterObjects.Any(o => o.Id == outlet)
					|| context.WasteObjects.Any(o => o.Id == landfill) || context.ORegWasteFacts.Any(f => f.WasteObjectId == landfill));
		}

		// 8. ОРО с размещением и вместимостью по годам удаляется из реестра: один сам, другой с организацией.
		[Fact]
		public void Landfill_DeletedWithAllocationAndCapacity()
		{
			var orgId = NewOrg("6901000028");
			// Each landfill gets an allocation and a capacity row for 2020. The first is then
			// deleted alone and the second through its organization.
			var landfills = new[] { NewObject<IWasteObjectData>(orgId, 3, "Полигон"), NewObject<IWasteObjectData>(orgId, 3, "Полигон 2") };
			foreach (var id in landfills)
			{
				TheBusinessLayer.WasteObjectLogic.CreateOrUpdateOROAllocation(null, 1000m, 2020, Ton, id);
				TheBusinessLayer.WasteObjectLogic.CreateOrUpdateOROCapacity(null, 50000m, 2020, Ton, id);
			}
			TheBusinessLayer.CObjectLogic.Delete(landfills[0]);
			TheBusinessLayer.OrganizationLogic.Delete(orgId);
			// The query ranges over both landfill ids, so leftovers from either delete path fail
			// the test.
			using (var context = new MainContext())
				Assert.False(context.CObjects.Any(o => landfills.Contains(o.Id)) || context.OROAllocations.Any(a => landfills.Contains(a.WasteObjectId)) || context.OROCapacities.Any(c => landfills.Contains(c.WasteObjectId)));
		}

		// 9. Источники выбросов: ПОО с топливом и выбросом, ПОН; ПОО копируется в источник выбросов реестра.
		[Fact]
		public void EmissionSources_SaveAndCopyToEmissionObject()
		{
			var orgId = NewOrg("6901000009");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка");
			var aero = AeroPollutant(orgId);
			// Note later becomes the name of the copied emission object, and Lon becomes its X
			// coordinate.
			var poo = Data<IPooData>(p => { p.OrgId = orgId; p.CObjectId = terr; p.OkatoId = Tver; p.Type = 1; p.Num = 1; p.Note = "Труба котельной"; p.Height = 30m; p.Diameter = 0.5m; p.Lat = 56.85m; p.Lon = 35.9m; });
			// The first argument is null for a new source. The returned id is used for the fuel
			// and emission rows.
			var pooId = TheBusinessLayer.PooLogic.CreateOrUpdate(null, poo);
			TheBusinessLayer.PooLogic.CreateOrUpdateFuel(null, pooId, "FUEL_2", 10m);
			TheBusinessLayer.PooLogic.CreateOrUpdateEmiss(null, pooId, aero, 2.5m, 0.1m);
			var ponId = TheBusinessLayer.PonLogic.CreateOrUpdate(null, Data<IPonData>(p => { p.OrgId = orgId; p.CObjectId = terr; p.Process = "Покраска"; p.Note = "Участок"; p.Value = 0.3m; }));
			Assert.Equal(new[] { 10m }, TheBusinessLayer.PooLogic.GetFuels(pooId, q => q.Select(f => f.Value.Value)));
			Assert.Equal(new[] { 2.5m }, TheBusinessLayer.PooLogic.GetEmisses(pooId, q => q.Select(e => e.Value.Value)));
			Assert.Equal("Покраска", TheBusinessLayer.PonLogic.GetPon(ponId, p => p.Process));
			// CopyPoo creates an emission object in the register from the source and returns its
			// id.
			var eo = TheBusinessLayer.CObjectLogic.CopyPoo(pooId);
			// The expected copy keeps height 30 and the territory as parent, and shows the
			// diameter of 0.5 as 50.
			Assert.Equal("Труба котельной|30|50|" + terr, TheBusinessLayer.EmissObjectLogic.GetEmissObject(eo, o => o.Name + "|" + o.Height.Value.ToString("0") + "|" + o.Diameter + "|" + o.ParentId));
			Assert.Equal(new[] { 2.5m }, TheBusinessLayer.EmissObjectLogic.GetEmissFacts(eo, q => q.Select(f => f.MOG.Value)));
			Assert.Equal(new[] { 35.9m }, TheBusinessLayer.CObjectLogic.GetCoords(eo, q => q.Select(c => c.X)));
		}

		// 10. Разрешение на выброс: ЗВ, внесенное по документу, переходит к объекту, добавленному позже;
		// выброс ЗВ по годам; разрешение находится по объекту в периоде действия.
		[Fact]
		public void EmissionPermit20074_PollutantsFollowTheObject()
		{
			var orgId = NewOrg("6901000010");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка");
			var aero = AeroPollutant(orgId);
			var docId = NewDoc(orgId, "20074", "Р-10");
			var dc = TheBusinessLayer.DocumentCtrlLogic;
			// The pollutant row is created before any object is attached to the document, so its
			// object link is still empty at this point.
			var emiss = dc.CreateOrUpdateEmissPollution(null, aero, null, docId, 1, 1.2m, 10m, null, null, null, null, null, null);
			dc.CreateOrUpdateEmissPdvYear(null, emiss, 2020, 1m, 2m, 3m, 4m, 10m);
			// DocObj gives the link the same 2020–2026 period that NewDoc gives the document.
			var docObj = DocObj(docId, terr);
			// After this call, the pollutant row entered earlier is expected to point at docObj.Id
			// when queried by the territory.
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithEmissPollutant(docObj);
			Assert.Equal(new[] { docObj.Id }, dc.GetEmissPollution(docId, terr, q => q.Select(e => e.DocObjId)));
			Assert.Equal(new[] { 10m }, dc.GetEmissPdvYear(docId, q => q.Select(p => p.EPDVTy.Value)));
			// A 2020 range lies within the permit's 2020–2026 period, so the permit is found. A
			// 2027 range lies outside it and finds nothing.
			Assert.Equal(new[] { "Р-10" }, dc.GetDocuments20074ByCobject(terr, new DateTime(2020, 1, 1), new DateTime(2020, 12, 31), q => q.Select(d => d.Number)));
			Assert.Empty(dc.GetDocuments20074ByCobject(terr, new DateTime(2027, 1, 1), new DateTime(2027, 12, 31), q => q.Select(d => d.Number)));
		}

		// 10. Разрешение на выброс с ЗВ на объекте удаляется со строками объекта; организация с разрешением
		// не удаляется (сообщение называет разрешение), без него - удаляется.
		[Fact]
		public void EmissionPermit20074_DeletedWithObjectRowsThenOrganization()
		{
			var orgId = NewOrg("6901000027");
			var docId = NewDoc(orgId, "20074", "Р-27");
			var emiss = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPollution(null, AeroPollutant(orgId), null, docId, 1, 1.2m, 10m, null, null, null, null, null, null);
			// The pollutant is entered on the permit before the territory link is made, as in the
			// previous test.
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithEmissPollutant(DocObj(docId, NewObject<ICObjectData>(orgId, 1, "Площадка")));
			// Assert.Throws requires exactly System.Exception, not a derived type.
			var error = Assert.Throws<Exception>(() => TheBusinessLayer.OrganizationLogic.Delete(orgId));
			// The message names the permit by number and by the NewDoc date of 2019-12-01 in
			// dd.MM.yyyy form.
			Assert.StartsWith("Так как имеются ссылки: № Р-27 от 01.12.2019" + Environment.NewLine, error.Message);
			// Deleting the permit first is what allows the second organization delete to succeed.
			// The check that follows expects the permit's pollutant row to be gone as well.
			TheBusinessLayer.DocumentCtrlLogic.Delete(docId);
			TheBusinessLayer.OrganizationLogic.Delete(orgId);
			using (var context = new MainContext())
				Assert.False(context.Organizations.Any(o => o.Id == orgId) || context.EmissPollutants.Any(e => e.Id == emiss));
		}

		// 11. Разрешение на сброс: выпуск в документе со сроком, нормативы сброса по ЗВ.
		[Fact]
		public void DischargePermit20075_SavesOutletAndLimits()
		{
			var orgId = NewOrg("6901000011");
			var outlet = NewObject<IWaterObjectData>(orgId, 2, "Выпуск 1");
			var aqua = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(orgId, new Pollutant { PolId = "AQUA_1", PolName = "Взвешенные вещества", Class = 4 });
			// The document's own period is cleared. The answers of IsWrkDocCobject below then
			// match the DocObj period 2020–2026: true in 2021, false in 2027.
			var docId = NewDoc(orgId, "20075", "С-11", d => { d.BeginDate = null; d.EndDate = null; });
			var docObj = DocObj(docId, outlet);
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(docObj);
			// The limit row ties together the document, its outlet link and the aqua pollutant.
			// Only PermPDSY 2.4 is read back.
			TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWaterLimit(Data<IWaterLimitData>(w => { w.DocId = docId; w.DocObjId = docObj.Id; w.OrgPolId = aqua; w.LineNum = 1; w.CPDS = 5m; w.PermPDSY = 2.4m; w.PermPDS1Q = 0.6m; }));
			Assert.Equal(new[] { 2.4m }, TheBusinessLayer.DocumentCtrlLogic.GetWaterLimit(docId, q => q.Select(w => w.PermPDSY.Value)));
			Assert.True(TheBusinessLayer.DocumentCtrlLogic.IsWrkDocCobject(docId, null, new DateTime(2021, 6, 1)));
			Assert.False(TheBusinessLayer.DocumentCtrlLogic.IsWrkDocCobject(docId, null, new DateTime(2027, 6, 1)));
		}

		// 12. Лимит на размещение отходов: отход документа переходит к территории, лимиты по годам на ОРО,
		// лимит передачи другой организации, норматив образования.
		[Fact]
		public void WastePlacementLimit20107_SavesWasteRowsAndLimits()
		{
			var orgId = NewOrg("6901000012");
			// A second organization receives the transferred waste and owns the landfill that the
			// limits point to.
			var recOrg = NewOrg("6901000112");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка");
			var landfill = NewObject<IWasteObjectData>(recOrg, 3, "Полигон");
			var waste = Waste(orgId);
			var docId = NewDoc(orgId, "20107", "Л-12");
			var dc = TheBusinessLayer.DocumentCtrlLogic;
			// The waste row is created without an object link. CreateOrUpdateWithWastePollutant
			// attaches it to the territory, as the DocObjId check below expects.
			var wp = dc.CreateOrUpdateWastePollution(null, waste, docId, 1, 40m, null);
			var docObj = DocObj(docId, terr);
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithWastePollutant(docObj);
			// The yearly placement limit of 40 names the receiver's landfill. It is read back as
			// CObjectId together with LimitSY.
			dc.CreateOrUpdateWasteLimitYear(null, wp, landfill, 2020, 40m, 1m, 2m);
			// The transfer limit of 15 for 2020 names the receiving organization and its landfill.
			dc.CreateOrUpdateWasteTrLimitYear(null, wp, 2020, 15m, recOrg, landfill);
			dc.CreateOrUpdateWasteNormy(null, 2020, wp, 0.25m);
			Assert.Equal(new[] { docObj.Id + "|40" }, dc.GetWastePollution(docId, q => q.Select(w => w.DocObjId + "|" + w.WsNormY.ToString())));
			Assert.Equal(new[] { landfill + "|40" }, dc.GetWasteLimitYear(docId, q => q.Select(w => w.CObjectId + "|" + w.LimitSY.ToString())));
			Assert.Equal(new[] { recOrg + "|15" }, dc.GetWasteTrLimitYear(docId, q => q.Select(w => w.OrganizationId + "|" + w.LimitTr.ToString())));
			Assert.Equal(new[] { 0.25m }, dc.GetWasteNormies(docId, q => q.Select(w => w.WsNormy.Value)));
		}

		// 13. Простые документы по отходам (лицензия, договор, акт передачи, акт утилизации, заключение ГЭЭ):
		// сохранение карточки и повторное сохранение с изменениями.
		[Fact]
		public void SimpleWasteDocuments_SaveAndUpdate()
		{
			var orgId = NewOrg("6901000013");
			var recOrg = NewOrg("6901000113");
			// The agreement (20084) with the receiving organization is what the transfer act
			// (20085) links to inside the loop.
			var agreement = NewDoc(orgId, "20084", "Д-1", d => d.RecOrgId = recOrg);
			foreach (var type in new[] { "20170", "20085", "20191", "20192" })
			{
				// Only 20085 gets the linked agreement and the receiver. Only 20170 is marked
				// permanent, and this is checked after the loop.
				var doc = Data<IDocumentCtrlData>(d => { d.OrganizationId = orgId; d.IcType = type; d.Number = type; d.Date = new DateTime(2020, 2, 1); d.LnkDocId = type == "20085" ? agreement : null; d.RecOrgId = type == "20085" ? recOrg : null; d.Permanent = type == "20170"; });
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(doc);
				doc.IssuedName = "Выдан " + type;
				// The second save reuses the Id set by the first, so it updates the same card.
				// Each type is expected to return exactly one IssuedName.
				TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(doc);
				Assert.Equal(new[] { "Выдан " + type }, TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgIdByType(orgId, type, q => q.Select(d => d.IssuedName)));
			}
			Assert.Equal(agreement, TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgIdByType(orgId, "20085", q => q.Select(d => d.LnkDocId)).Single());
			Assert.True(TheBusinessLayer.DocumentCtrlLogic.GetDocumentCtrl(TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgIdByType(orgId, "20170", q => q.Select(d => d.Id)).Single(), d => d.Permanent));
		}

		// 14. Справочник ЗВ для выбора: вещества с парами по 344 и 913 приказам; отходы ФККО-2014 (с даты
		// ввода 12.08.2014) и ФККО-2002 (прекращенные до нее), отход на стыке - ни в одном.
		[Fact]
		public void PollutionFinder_JoinsCodesAndSplitsWasteCatalogues()
		{
			using (var context = new MainContext())
			{
				// One waste starts exactly on FKKO2014StartDate and another stops the day before.
				// These sit on either side of the boundary that GetAllWaste splits on.
				context.Wastes.Add(new WasteEntity { Id = "finder2014", Name = "Отход 2014", Code = "00000000001", Source = 2, StartDate = CommonHelper.FKKO2014StartDate });
				context.Wastes.Add(new WasteEntity { Id = "finder2002", Name = "Отход 2002", Code = "0000000000002", Source = 1, StartDate = new DateTime(2002, 1, 1), StopDate = CommonHelper.FKKO2014StartDate.AddDays(-1) });
				context.SaveChanges();
			}
			var aero = TheBusinessLayer.GeneralLogic.GetAeroPollution344Pay(t => t.Select(p => p.Id + "|" + p.Id344 + "|" + p.Id913 + "|" + p.MapBeginDate?.Year));
			// Each AERO pollutant is expected with its 344 and 913 counterparts and a mapping
			// start year of 2003, in sorted order.
			Assert.Equal(new[] { "AERO_301|A344_1|A2016_5|2003", "AERO_337|A344_2|A2016_38|2003" }, aero.OrderBy(a => a));
			Assert.Equal(new[] { "AQUA_1|2003", "AQUA_2|2003" }, TheBusinessLayer.GeneralLogic.GetAquaPollution344Pay(t => t.Select(p => p.Id + "|" + p.MapBeginDate?.Year)).OrderBy(a => a));
			// The second argument selects the catalogue: 0 returns the 2014 waste only, 1 returns
			// the 2002 waste only.
			Assert.Equal(new[] { "finder2014" }, TheBusinessLayer.GeneralLogic.GetAllWaste(q => q.Where(w => w.Id.StartsWith("finder")).Select(w => w.Id), 0));
			Assert.Equal(new[] { "finder2002" }, TheBusinessLayer.GeneralLogic.GetAllWaste(q => q.Where(w => w.Id.StartsWith("finder")).Select(w => w.Id), 1));
			// A 2002 code maps to its 2014 counterpart through GetWastesBy2002.
			Assert.Equal(new[] { "W2014_1" }, TheBusinessLayer.GeneralLogic.GetWastesBy2002("W2002_1", t => t.Select(w => w.Id)));
		}

		// 23. Технический отчет по отходам: ОКВЭД организации переходят в отчет, лимит на размещение - документом.
		[Fact]
		public void TechWasteReport_TakesOrgOkvedsAndLimitDocument()
		{
			var orgId = NewOrg("6901000023");
			// The organization's OKVED is saved before the report is created. GetOkveds on the
			// report expects it to have been carried over.
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(orgId, "OKVED_10", null, true);
			var limit = NewDoc(orgId, "20107", "Л-23");
			var rpt = Report<IRptTechWaste>(orgId, 1, 2020);
			TheBusinessLayer.RptTechWasteLogic.CreateOrUpdate(rpt);
			// The first save (SignConst 1, no dates) returns the row id. Passing that id again
			// updates the same row to SignConst 2 with 2021 dates, and one row is expected.
			var docRow = TheBusinessLayer.RptTechWasteLogic.CreateOrUpdateTechWasteDoc(null, rpt.Id, limit, 1, null, null);
			TheBusinessLayer.RptTechWasteLogic.CreateOrUpdateTechWasteDoc(docRow, rpt.Id, limit, 2, new DateTime(2021, 1, 1), new DateTime(2021, 12, 31));
			Assert.Equal(new[] { "OKVED_10" }, TheBusinessLayer.RptBaseLogic.GetOkveds(rpt.Id, q => q.Select(o => o.Id)));
			Assert.Equal(new[] { "Л-23|2" }, TheBusinessLayer.RptTechWasteLogic.GetRptTechWasteDocs(rpt.Id, q => q.Select(d => d.Doc.Number + "|" + d.SignConst)));
			Assert.Equal(2020, TheBusinessLayer.RptTechWasteLogic.GetRptTechWaste(rpt.Id, q => q.Select(r => r.DocYear)));
		}

		// 24. 2-ТП (отходы): строки по всем отходам организации, заполнение из закрытых расчетов года
		// (образование, передача, размещение, остаток), обновление наименования отхода.
		[Fact]
		public void Rpt2TP_AddsOrgWastesAndFillsFromClosedCalculations()
		{
			var orgId = NewOrg("6901000024");
			var recOrg = NewOrg("6901000124");
			var waste = Waste(orgId);
			// Adds a closed 2020 calculation with placement of the waste and a partial transfer of
			// it to recOrg, which AutoCreateFacts later reads.
			ClosedCalc(orgId, waste, recOrg);
			var rpt = Report<IRpt2TP>(orgId, 3, 2020);
			TheBusinessLayer.Rpt2TPLogic.CreateOrUpdate(rpt);
			// Creates one 2-ТП row per organization waste, copying name, code and type.
			// AutoCreateFacts then fills these rows in.
			foreach (var p in TheBusinessLayer.OrganizationLogic.GetOrgWastePollutant(orgId, q => q.Select(a => new { a.Id, a.NoneFKKOName, a.Waste.Code, a.WSType })))
				TheBusinessLayer.Rpt2TPFactLogic.CreateOrUpdate(Data<CaltaVia.ApplicationFacade.IRpt2TPFactData>(f => { f.Rpt2TPWasteId = rpt.Id; f.OrgPollutantId = p.Id; f.NoneFKKOName = p.NoneFKKOName; f.Code = p.Code; f.WSType = p.WSType.Value; }));
			Assert.True(TheBusinessLayer.Rpt2TPLogic.AutoCreateFacts(rpt.Id));
			// Renames the organization waste. UpdateOrgPol is expected to carry the new name into
			// the existing report row.
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(orgId, waste, new Pollutant { PolId = "W2014_1", PolName = "Мусор офисный", Class = 4 });
			TheBusinessLayer.Rpt2TPLogic.UpdateOrgPol(rpt.Id);
			var fact = TheBusinessLayer.Rpt2TPFactLogic.GetRpt2TPFacts(rpt.Id, q => q.Select(f => new { f.NoneFKKOName, f.Code, f.BpAccumWaste, f.Forming, f.TrDisp, f.Transf, f.RazmStor, f.Razm, f.AccumWaste })).Single();
			Assert.Equal("Мусор офисный|73310001724", fact.NoneFKKOName + "|" + fact.Code);
			// The first two values, 1 and 12, are BpAccumWaste and Forming of row f0 in
			// ClosedCalc. The rest are what AutoCreateFacts derives from both payment rows.
			Assert.Equal(new decimal?[] { 1, 12, 13, 13, 2, 2, 0 }, new[] { fact.BpAccumWaste, fact.Forming, fact.TrDisp, fact.Transf, fact.RazmStor, fact.Razm, fact.AccumWaste });
		}

		// 25. 2-ТП (рекультивация): итоги раздела 2 и строки по видам нарушения считаются калькуляторами экрана.
		[Fact]
		public void Rpt2TPRecult_SavesTotalsAndDisturbanceRows()
		{
			var orgId = NewOrg("6901000025");
			var recult = TheBusinessLayer.Rpt2TPRecultLogic;
			var rpt = Report<IRpt2TPRecultData>(orgId, 25, 2020, r => { r.StoredBegin = 10m; r.RemovedV = 2m; r.UsedRecult = 3m; r.UsedImprove = 1m; });
			// UsedOther is unset, and the expected total is 4 = 3 + 1.
			rpt.UsedTotal = recult.CalcUsedTotal(rpt.UsedRecult, rpt.UsedImprove, rpt.UsedOther);
			// The expected stock at the end is 8 = 10 + 2 − 4 (begin plus removed minus used).
			rpt.StoredEnd = recult.CalcStoredEnd(rpt.StoredBegin, rpt.RemovedV, rpt.UsedTotal);
			recult.CreateOrUpdate(rpt);
			var facts = TheBusinessLayer.Rpt2TPRecultFactLogic;
			var fact = Data<IRpt2TPRecultFactData>(f => { f.Rpt2TPRecultId = rpt.Id; f.DisturbType = 1; f.DisturbBeginAll = 5m; f.ProcessingBegin = 1m; f.DisturbAll = 2m; f.WorkedDisturb = 1m; f.Arable = 1m; f.Forest = 0.5m; });
			// Agricult and Waters are unset, and the expected total is 1.5 = 1 + 0.5.
			fact.All = facts.CalcAll(fact.Arable, fact.Agricult, fact.Forest, fact.Waters);
			// Expected 5.5 = 5 + 2 − 1.5 (disturbed at begin plus disturbed minus restored).
			fact.DisturbEndAll = facts.CalcDisturbEndAll(fact.DisturbBeginAll, fact.DisturbAll, fact.All);
			// Expected 0.5 = 1 + 1 − 1.5 (processing at begin plus worked minus restored).
			fact.ProcessingEnd = facts.CalcProcessingEnd(fact.ProcessingBegin, fact.WorkedDisturb, fact.All);
			facts.CreateOrUpdate(fact);
			Assert.Equal("4|8", recult.GetRpt2TPRecult(rpt.Id, r => r.UsedTotal.Value.ToString("0") + "|" + r.StoredEnd.Value.ToString("0")));
			// The invariant culture fixes the decimal point in the formatted values whatever the
			// host culture is.
			Assert.Equal(new[] { "1.5|5.5|0.5" }, facts.GetRpt2TPRecultFacts(rpt.Id, q => q.Select(f => new { f.All, f.DisturbEndAll, f.ProcessingEnd })).Select(f => string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0:0.#}|{1:0.#}|{2:0.#}", f.All, f.DisturbEndAll, f.ProcessingEnd)));
		}

		// 26. Отчет МСП: из закрытых расчетов - отход, организация-получатель с договором и факт передачи;
		// удаление отчета.
		[Fact]
		public void RptMSP_FillsWasteTransferOrgAndTransferFacts()
		{
			var orgId = NewOrg("6901000026");
			var recOrg = NewOrg("6901000126");
			var waste = Waste(orgId);
			// The agreement with the receiving organization exists before AutoCreateFacts. The
			// transfer row is expected to reference it as Д-26.
			NewDoc(orgId, "20084", "Д-26", d => d.RecOrgId = recOrg);
			ClosedCalc(orgId, waste, recOrg);
			var rpt = Report<IRptMSP>(orgId, 4, 2020);
			TheBusinessLayer.RptMSPLogic.CreateOrUpdate(rpt);
			Assert.True(TheBusinessLayer.RptMSPLogic.AutoCreateFacts(rpt.Id));
			// One row is expected for the single waste, with Waste 12 and BpAccumWaste 1 taken
			// from the closed calculation.
			var fact = TheBusinessLayer.RptMSPFactLogic.GetRptMSPFacts(rpt.Id, q => q.Select(f => new { f.Id, f.Code, f.Waste, f.Oost, f.BpAccumWaste, f.AccumWaste })).Single();
			Assert.Equal("73310001724", fact.Code);
			Assert.Equal(new decimal?[] { 12, 2, 1, 5 }, new[] { fact.Waste, fact.Oost, fact.BpAccumWaste, fact.AccumWaste });
			// The transfer row is reached through the waste fact's Id. Its RptMspTrOrgId is used
			// below to look up documents and to check the delete.
			var tr = TheBusinessLayer.RptMSPTrFactLogic.GetRptMSPTrFacts(fact.Id, q => q.Select(t => new { t.Type, t.Apr, t.WApr, t.Total, t.Doc.Number, t.RptMspTrOrg.OrganizationId, t.RptMspTrOrgId })).Single();
			// The expected values are type 9, 4 and 4 for the two Apr columns, and a total of 8 =
			// 4 + 4, with the agreement and the receiver.
			Assert.Equal("9|4|4|8|Д-26|" + recOrg, tr.Type + "|" + tr.Apr.Value.ToString("0") + "|" + tr.WApr.Value.ToString("0") + "|" + tr.Total.Value.ToString("0") + "|" + tr.Number + "|" + tr.OrganizationId);
			Assert.Equal(new[] { "Д-26" }, TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByOrgByTrOrg(orgId, tr.RptMspTrOrgId, q => q.Select(d => d.Number)));
			// Удаление из дерева отчетов: сначала факты передачи, затем отчет со строками.
			TheBusinessLayer.RptMSPLogic.DeleteTrFacts(rpt.Id);
			// The check that follows expects the report delete to remove the waste fact and the
			// transfer organization row.
			TheBusinessLayer.RptBaseLogic.Delete(rpt.Id);
			using (var context = new MainContext())
				Assert.False(context.RptMspWasteFacts.Any(f => f.Id == fact.Id) || context.RptMspTrOrgs.Any(t => t.Id == tr.RptMspTrOrgId));
		}

		// Декларация о количестве товаров 2018 г.: товар группы 1 и упаковка группы 37 (масса упаковки = всего - экспорт).
		static string GoodsReport(string orgId)
		{
			// Report type 15 is the goods declaration for 2018. The same year is used by the
			// utilization (16) and fee (14) reports that read it.
			var rpt = Report<IRptBase>(orgId, 15, 2018);
			TheBusinessLayer.RptGoodsLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(Data<IRptGoodsFactData>(f => { f.RptId = rpt.Id; f.ProductType = 0; f.GroupId = 1; f.OkpdId = "OKPD_13_92"; f.TnvdId = "TN_6302"; f.UnitMeasureId = Ton; f.GoodsValue = 100m; }));
			var pack = Data<IRptGoodsFactData>(f => { f.RptId = rpt.Id; f.ProductType = 1; f.GroupId = 37; f.PackMaterialId = "PM_1"; f.UnitMeasureId = Ton; f.TotalValue = 50m; f.InclExpValue = 10m; });
			// Packaging mass is 50 − 10 = 40. RptGoods_SavesGoodsAndPackagingRows reads it back as
			// PackValue.
			pack.PackValue = TheBusinessLayer.RptGoodsFactLogic.CalcGoodsPackValue(pack.TotalValue, pack.InclExpValue);
			TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(pack);
			return rpt.Id;
		}

		// 27. Декларация о количестве товаров и упаковки.
		[Fact]
		public void RptGoods_SavesGoodsAndPackagingRows()
		{
			var rptId = GoodsReport(NewOrg("6901000027"));
			// The goods row carries no PackValue and the packaging row no GoodsValue, so each
			// prints an empty slot.
			Assert.Equal(new[] { "0|1|100|", "1|37||40" }, TheBusinessLayer.RptGoodsFactLogic.GetRptGoodsFacts(rptId, q => q.OrderBy(f => f.ProductType).Select(f => new { f.ProductType, f.GroupId, f.GoodsValue, f.PackValue })).Select(f => f.ProductType + "|" + f.GroupId + "|" + f.GoodsValue?.ToString("0") + "|" + f.PackValue?.ToString("0")));
		}

		// 28. Выполнение нормативов утилизации: строки из декларации того же года и органа, норматив группы,
		// неутилизированная масса; подтверждающий документ строки.
		[Fact]
		public void RptGoodsUtil_FillsFromGoodsDeclaration()
		{
			var orgId = NewOrg("6901000028");
			var goods = GoodsReport(orgId);
			// Шины (группа 15) в той же декларации.
			TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(Data<IRptGoodsFactData>(f => { f.RptId = goods; f.ProductType = 0; f.GroupId = 15; f.TnvdId = "fb2cad2b31dc4b8788400511e5b0f392"; f.UnitMeasureId = Ton; f.GoodsValue = 10m; }));
			var act = NewDoc(orgId, "20191", "А-28");
			var rpt = Report<IRptBase>(orgId, 16, 2018);
			TheBusinessLayer.RptGoodsUtilLogic.CreateOrUpdate(rpt);
			// Builds utilization rows from the 2018 declaration of the same organization: groups
			// 1, 15 and 37.
			TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(rpt.Id);
			var facts = TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFacts(rpt.Id, q => q.OrderBy(f => f.GroupId).Select(f => new { f.Id, f.GroupId, f.UtilId, f.GoodsValue, f.TotalPackValue, f.UtilGoods, f.WasteNNUtilValue })).ToList();
			// The expected values imply norms of 0.2 for groups 1 and 15 (100 gives 20, 10 gives
			// 2) and 0.45 for group 37 (40 gives 18).
			Assert.Equal(new[] { "1|UTL_1_2018|100|20|20", "15|UTL_15_2018|10|2|2", "37|UTL_37_2018|40|18|18" }, facts.Select(f => f.GroupId + "|" + f.UtilId + "|" + f.GoodsValue?.ToString("0") + "|" + f.UtilGoods?.ToString("0") + "|" + f.WasteNNUtilValue?.ToString("0")));
			Assert.Equal(18m, facts[2].TotalPackValue);
			// Attaches the act to the group 1 row, the first in GroupId order.
			TheBusinessLayer.RptGoodsUtilFactLogic.CreateOrUpdateDoc(facts[0].Id, act, null);
			Assert.Equal(new[] { "А-28" }, TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFactDocs(facts[0].Id, q => q.Select(d => d.Number)));
			// В декларации уточнена тара (10 т упаковки группы 37 использованы повторно): повторное заполнение берет
			// новую массу, упаковка (40 - 10) * 0,45 = 13,5.
			TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(Data<IRptGoodsFactData>(f => { f.Id = TheBusinessLayer.RptGoodsFactLogic.GetRptGoodsFacts(goods, q => q.Where(g => g.GroupId == 37).Select(g => g.Id)).Single(); f.RptId = goods; f.ProductType = 1; f.GroupId = 37; f.PackMaterialId = "PM_1"; f.UnitMeasureId = Ton; f.TotalValue = 50m; f.InclExpValue = 10m; f.PackValue = 40m; f.RePackValue = 10m; }));
			// A second AutoCreateFacts on the same report is expected to pick up the changed
			// packaging row.
			TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(rpt.Id);
			var repacked = TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFacts(rpt.Id, q => q.Where(f => f.GroupId == 37).Select(f => new { f.RePackValue, f.PackValue })).Single();
			Assert.Equal(new decimal?[] { 10m, 13.5m }, new[] { repacked.RePackValue, repacked.PackValue });
		}

		// 29. Расчет экологического сбора: масса из декларации, неутилизированная масса из отчета об утилизации,
		// сумма сбора = ставка группы * неутилизированная масса.
		[Fact]
		public void RptCalcUtil_ComputesEcoFeeFromBothReports()
		{
			var orgId = NewOrg("6901000029");
			GoodsReport(orgId);
			var util = Report<IRptBase>(orgId, 16, 2018);
			TheBusinessLayer.RptGoodsUtilLogic.CreateOrUpdate(util);
			TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(util.Id);
			var rpt = Report<IRptCalcUtil>(orgId, 14, 2018);
			TheBusinessLayer.RptCalcUtilLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptCalcUtilLogic.AutoCreateFacts(rpt.Id);
			var facts = TheBusinessLayer.RptCalcUtilFactLogic.GetRptCalcUtilFacts(rpt.Id, q => q.OrderBy(f => f.GroupId).Select(f => new { f.GroupId, f.GoodsValue, f.GoodsUtilValue, f.WasteNNUtilValue, f.SumEco })).ToList();
			// The fee equals rate times unutilized mass: 80160 = 4008 × 20 for group 1, and 42804
			// = 2378 × 18 for group 37.
			Assert.Equal(new[] { "1|100|20|20|80160", "37|40|18|18|42804" }, facts.Select(f => f.GroupId + "|" + f.GoodsValue?.ToString("0") + "|" + f.GoodsUtilValue?.ToString("0") + "|" + f.WasteNNUtilValue?.ToString("0") + "|" + f.SumEco?.ToString("0")));
		}

		// 29. Товар в килограммах (единица "53", как на странице отчетов о товарах): сбор - ставка за тонну,
		// 4008 * 200 кг неутилизированной массы (1000 кг * норматив 0,2) / 1000 = 801,6.
		[Fact]
		public void RptCalcUtil_KilogramGoodsRowFeeInTonnes()
		{
			var orgId = NewOrg("6901000129");
			var goods = Report<IRptBase>(orgId, 15, 2018);
			TheBusinessLayer.RptGoodsLogic.CreateOrUpdate(goods);
			// Goods in unit "53" (kg): 1000 kg of group 1, with no packaging row.
			TheBusinessLayer.RptGoodsFactLogic.CreateOrUpdate(Data<IRptGoodsFactData>(f => { f.RptId = goods.Id; f.ProductType = 0; f.GroupId = 1; f.OkpdId = "OKPD_13_92"; f.UnitMeasureId = "53"; f.GoodsValue = 1000m; }));
			var util = Report<IRptBase>(orgId, 16, 2018);
			TheBusinessLayer.RptGoodsUtilLogic.CreateOrUpdate(util);
			TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(util.Id);
			var rpt = Report<IRptCalcUtil>(orgId, 14, 2018);
			TheBusinessLayer.RptCalcUtilLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptCalcUtilLogic.AutoCreateFacts(rpt.Id);
			// The unit name comes through the fact's UnitMeasure navigation and is expected to be
			// "кг".
			var fact = TheBusinessLayer.RptCalcUtilFactLogic.GetRptCalcUtilFacts(rpt.Id, q => q.Select(f => new { f.UnitMeasure.Name, f.WasteNNUtilValue, f.SumEco })).Single();
			Assert.Equal("кг", fact.Name);
			Assert.Equal(200m, fact.WasteNNUtilValue);
			Assert.Equal(801.6m, fact.SumEco);
		}

		// 30. Копия отчета на другой год: такой же отчет на целевой год ищется до копирования; копия - открытая,
		// без регистрационного номера, со строками и ОКВЭД исходного отчета.
		[Fact]
		public void CopyReportToNewYear_ChecksDuplicateAndCopiesRows()
		{
			var orgId = NewOrg("6901000030");
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(orgId, "OKVED_35", null, true);
			var waste = Waste(orgId);
			// The source report is closed and registered, so the copy can be checked for losing
			// both marks.
			var rpt = Report<IRptMSP>(orgId, 4, 2020, r => { r.RptRegNum = "123"; r.RptClose = true; });
			TheBusinessLayer.RptMSPLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptMSPFactLogic.CreateOrUpdate(Data<IRptMSPFactData>(f => { f.RptMSPWasteId = rpt.Id; f.OrgPolId = waste; f.NoneFKKOName = "Мусор"; f.WSType = 4; f.Waste = 7m; }));
			// Builds an unsaved report (Id null) for the given year with the source's
			// organization, type, object, OKATO codes and RPN. IsSameRptExists returns the id of a
			// matching saved report or null.
			Func<short, string> same = year => TheBusinessLayer.RptBaseLogic.IsSameRptExists(TheBusinessLayer.RptBaseLogic.GetRpt(rpt.Id, a => Report<IRptMSP>(a.OrganizationId, a.Type, year, r => { r.Id = null; r.CObjectId = a.CObjectId; r.OkatoId = a.OkatoId; r.RptOkatoId = a.RptOkatoId; r.RpnId = a.RPNId; })));
			// For the source year, the source report itself is the match.
			Assert.Equal(rpt.Id, same(2020));
			Assert.Null(same(2021));
			// Copies into 2021. The copy is expected to be open, to have no registration number,
			// and to keep the OKVED and fact rows.
			var copy = TheBusinessLayer.RptMSPLogic.CreateFromExist(rpt.Id, 2021);
			Assert.Equal("2021|False|", TheBusinessLayer.RptMSPLogic.GetRptMSP(copy, r => r.DocYear + "|" + r.RptClose + "|" + r.RptRegNum));
			Assert.Equal(new[] { "OKVED_35" }, TheBusinessLayer.RptBaseLogic.GetOkveds(copy, q => q.Select(o => o.Id)));
			Assert.Equal(new[] { 7m }, TheBusinessLayer.RptMSPFactLogic.GetRptMSPFacts(copy, q => q.Select(f => f.Waste.Value)));
			Assert.NotNull(same(2021));
		}

		// 32. Выгрузка закрытого отчета (декларация о товарах) с сертификатом: после просмотра пакет подписывается
		// сертификатом пользователя и шифруется сертификатом Росприроднадзора (.xms); расшифрованный пакет
		// несет отчет со строками и подпись, которая проверяется сертификатом.
		[Fact]
		public void ExportReportXml_SignedAndEncryptedForRegulator()
		{
			var orgId = NewOrg("6901000032");
			var rptId = GoodsReport(orgId);
			// Closes the report before the export, as the test title describes.
			TheBusinessLayer.RptBaseLogic.ChangeState(rptId, true);
			// Report exports pass no RPN id. Passing a certificate makes the result a signed and
			// encrypted .xms file.
			var file = Export(StatCodes.T_VOLUME, rptId, null, UserCertificate());
			Assert.Matches(@"^28-28_дкт_Ромашка 6901000032_2018_год_[-_0-9]+\.xms$", Path.GetFileName(file));
			var doc = Decrypt(file);
			// DocType carries report type 15, RPN_TO carries the regional code 69 of Rpn, and INN
			// is the organization's INN.
			Assert.Equal("15|69|2018|6901000032", string.Join("|", new[] { "DocType", "RPN_TO", "YEAR", "INN" }.Select(doc.DocumentElement.GetAttribute)));
			// Both declaration rows, the goods row and the packaging row, are expected under the
			// organization.
			Assert.Equal(2, doc.DocumentElement.SelectNodes("ORG_INFO[ID_ORG='" + orgId + "']/RPT_GOODS/RPT_GOODS_FACT").Count);
			var signature = (XmlElement)doc.GetElementsByTagName("Signature", SignedXml.XmlDsigNamespaceUrl)[0];
			var check = new SignedXml(doc);
			check.LoadXml(signature);
			// rpn.cer verifies because UserCertificate signs with the key in rpn.pfx.
			Assert.True(check.CheckSignature(new X509Certificate2(Path.Combine(Dir, "rpn.cer")), true));
			// Контрольная сумма - MD5 атрибутов и текста пакета до подписи.
			doc.DocumentElement.RemoveChild(signature);
			// The signature was removed first so that its text does not enter InnerText. CHECKSUM
			// is removed too, because its own value is not part of the hashed text.
			var checksum = doc.DocumentElement.SelectSingleNode("CHECKSUM");
			doc.DocumentElement.RemoveChild(checksum);
			var text = string.Concat(doc.DocumentElement.Attributes.Cast<XmlAttribute>().Select(a => a.Value)) + doc.DocumentElement.InnerText;
			// The expected value is the MD5 hash as uppercase hex without dashes.
			Assert.Equal(BitConverter.ToString(MD5.Create().ComputeHash(System.Text.Encoding.UTF8.GetBytes(text))).Replace("-", ""), checksum.InnerText);
		}

		// 32. Выгрузка отчета о выполнении нормативов утилизации: подтверждающие документы строк выгружаются
		// под плательщиком, в строке остается одна ссылка с именем по виду документа (акт - ID_ACT).
		[Fact]
		public void ExportReportXml_GoodsUtilReferencesFactDocumentsByKind()
		{
			var orgId = NewOrg("6901000132");
			GoodsReport(orgId);
			var act = NewDoc(orgId, "20191", "А-132");
			var rpt = Report<IRptBase>(orgId, 16, 2018);
			TheBusinessLayer.RptGoodsUtilLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(rpt.Id);
			var factId = TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFacts(rpt.Id, q => q.Where(f => f.GroupId == 1).Select(f => f.Id)).Single();
			TheBusinessLayer.RptGoodsUtilFactLogic.CreateOrUpdateDoc(factId, act, null);
			// No certificate is passed, so the file is plain XML and is loaded without Decrypt.
			var root = Load(Export(StatCodes.T_VOLUTIL, rpt.Id, null, null)).DocumentElement;
			// The act is emitted once under ORG_INFO as ACT_DOC, keyed by its id in ID_ACT.
			Assert.Equal("А-132", root.SelectSingleNode("ORG_INFO/ACT_DOC[ID_ACT='" + act + "']/NUM_DOC")?.InnerText);
			var reference = root.SelectSingleNode("ORG_INFO/RPT_GOODS_UTIL/RPT_GOODS_UTIL_FACT/RPT_GOODS_UTIL_DOC");
			Assert.Equal("<RPT_GOODS_UTIL_DOC><ID_ACT>" + act + "</ID_ACT></RPT_GOODS_UTIL_DOC>", reference?.OuterXml);
		}

		// 33. Выгрузка из реестра: ОРО с данными регистрации (2), объекты утилизации с отходами (19) и
		// заявление о зачете (21, шифруется всегда; номер акта и сумма - первыми элементами вложений).
		[Fact]
		public void ExportRegisterXml_WasteObjectsAndClaim()
		{
			var orgId = NewOrg("6901000033");
			var landfill = NewObject<IWasteObjectData>(orgId, 3, "Полигон 33", o => { o.InvDate = new DateTime(2020, 5, 1); o.GRORONum = "69-00033-З"; });
			var util = Data<IRptObjWasteData>(d => { d.OrgId = orgId; d.Type = 1; d.Name = "Пресс 33"; d.Appointment = "Прессование"; d.Location = "Тверь"; d.OkatoId = Tver; });
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWaste(util);
			TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWasteOrgPol(util.Id, Waste(orgId), null);
			// Register exports pass the RPN id. For the landfill export, YEAR is expected to be
			// 2020 and the GRORO number is expected under ORO_DATA.
			var oro = Load(Export(StatCodes.T_WASTE, landfill, Rpn, null)).DocumentElement;
			Assert.Equal("2020|69-00033-З", oro.GetAttribute("YEAR") + "|" + oro.SelectSingleNode("WASTE_OBJECT[ID_WSO='" + landfill + "']/ORO_DATA/GRORO_NUM")?.InnerText);
			// T_MTO is exported for the organization. The utilization object is expected with its
			// name and the code of its linked waste.
			var objWaste = Load(Export(StatCodes.T_MTO, orgId, Rpn, null)).DocumentElement;
			Assert.Equal("Пресс 33|73310001724", objWaste.SelectSingleNode("ORG_INFO/RPT_UTIL_WASTE/UTIL_OBJ_WASTE/ROW_OBJ_NAME")?.InnerText + "|" + objWaste.SelectSingleNode("ORG_INFO/RPT_UTIL_WASTE/UTIL_OBJ_WASTE/UTIL_WASTE/WST_CODE")?.InnerText);
			// The two attachment values are expected as the first elements, ACT_NO and CALC_SUMM,
			// under DOC_INVEST.
			var claim = Decrypt(Export(StatCodes.T_RECCOMPLAINTCLAIM, orgId, Rpn, UserCertificate(), new List<string> { "А-1", "1500" })).DocumentElement;
			Assert.Equal("А-1|1500", claim.SelectSingleNode("ORG_INFO/DOC_INVEST/ACT_NO")?.InnerText + "|" + claim.SelectSingleNode("ORG_INFO/DOC_INVEST/CALC_SUMM")?.InnerText);
		}

		internal static XmlDocument Load(string file)
		{
			// PreserveWhitespace keeps the text exactly as written, and both the signature check
			// and the checksum text depend on it.
			var doc = new XmlDocument { PreserveWhitespace = true };
			doc.Load(file);
			return doc;
		}

		// Сертификат пользователя для подписи; сертификаты УЦ и Росприроднадзора ставятся, как их ставит RennoRio.
		internal static X509Certificate2 UserCertificate()
		{
			// The constructor is run only for its side effects: it opens the certificate stores,
			// creates the desktop folder and copies the Mono trust files.
			new CryptoTests();
			string dir = Dir + Path.DirectorySeparatorChar;
			// Installs root, then intermediate CA, then regulator. && stops at the first failure,
			// and the regulator certificate installs only when its chain verifies.
			Assert.True(CryptoLogic.InstallCertRoot(dir) && CryptoLogic.InstallCertUc(dir) && CryptoLogic.InstallCertFc(dir));
			return new X509Certificate2(Path.Combine(Dir, "rpn.pfx"), "");
		}

		// Расшифровка выгруженного файла закрытым ключом Росприроднадзора.
		internal static XmlDocument Decrypt(string file)
		{
			// Only encrypted exports end in .xms. A plain file would fail here rather than at the
			// decryption.
			Assert.EndsWith(".xms", file);
			var doc = Load(file);
			var data = new EncryptedData();
			data.LoadXml(doc.DocumentElement);
			// Exactly one encrypted key is expected in KeyInfo. Single throws otherwise.
			var key = data.KeyInfo.OfType<KeyInfoEncryptedKey>().Single().EncryptedKey;
			// The session key is unwrapped with the regulator's RSA private key. The false
			// argument selects PKCS#1 v1.5 padding rather than OAEP.
			var aes = new RijndaelManaged { Key = EncryptedXml.DecryptKey(key.CipherData.CipherValue, new X509Certificate2(Path.Combine(Dir, "rpn.pfx"), "").GetRSAPrivateKey(), false) };
			var exml = new EncryptedXml(doc);
			// Replaces the EncryptedData root with the decrypted package, so the returned document
			// is the plain XML.
			exml.ReplaceData(doc.DocumentElement, exml.DecryptData(data, aes));
			return doc;
		}

		// Выгрузка, как ее ведет ExportXMLBaseModel.ExportBase: подписка на события, Export, на просмотре (ход 99)
		// - Resume; возвращает путь выгруженного файла.
		internal static string Export(byte type, string expId, string rpnId, X509Certificate2 cert, List<string> attachedFiles = null)
		{
			// Each call writes into its own GUID-named folder with a trailing separator, so files
			// from different tests never mix.
			string dir = Path.Combine(ExportRoot, Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
			Directory.CreateDirectory(dir);
			var logic = TheBusinessLayer.ExportXMLLogic;
			var done = new ManualResetEvent(false);
			var log = new System.Text.StringBuilder();
			InitializerEventArgs end = null;
			// Stage texts of progress events are logged under a lock, since the events may arrive
			// on other threads. The log is shown if the export fails.
			InitializerEventHandler progress = (s, e) =>
			{
				if (e.Progress != 99) { lock (log) log.AppendLine(e.Stage); return; }
				// Просмотр ждет Resume; повторяем его, пока выгрузка не кончится.
				ThreadPool.QueueUserWorkItem(_ => { while (!done.WaitOne(100)) logic.Resume(); });
			};
			// end is assigned before done.Set, so once WaitOne returns, reading end sees the
			// completion arguments.
			InitializerEventHandler completed = (s, e) => { end = e; done.Set(); };
			logic.ProgressReported += progress;
			logic.Completed += completed;
			try
			{
				// The export date is fixed at 2021-03-01, so file names and dates do not depend on
				// when the tests run.
				logic.Export(type, expId, rpnId, new DateTime(2021, 3, 1), dir, cert, attachedFiles);
				// Fails after one minute if Completed never fires, for example when no Resume
				// reaches the preview.
				Assert.True(done.WaitOne(TimeSpan.FromMinutes(1)), "Выгрузка не завершилась");
			}
			finally
			{
				// Detaching both handlers in finally keeps this call's handlers off the logic
				// object during later exports, even when the wait fails.
				logic.ProgressReported -= progress;
				logic.Completed -= completed;
			}
			// On failure, the message carries the logged stages plus the final stage and error
			// text.
			Assert.True(end.Successful, log + end.Stage + end.ErrorInfo);
			// The file name is taken from the logic after the export and joined with this call's
			// folder.
			return Path.Combine(dir, logic.FileName);
		}

		// Строка экрана: мок интерфейса данных, свойства которого хранят значения.
		internal static T Data<T>(Action<T> fill) where T : class
		{
			// SetupAllProperties makes every property of the mock store and return what is set,
			// including values the business layer writes back, such as Id.
			var row = new Mock<T>().SetupAllProperties().Object;
			fill(row);
			return row;
		}

		/// <summary>
		/// The address parts give "170000, Тверь, Советская, 1" in GetFullAddress, and the OGRN is
		/// present so GetError only complains once it is cleared.
		/// </summary>
		static IOrganizationData OrgData(string inn) => Data<IOrganizationData>(o => { o.Fname = "ООО Ромашка " + inn; o.Sname = "Ромашка " + inn; o.Inn = inn; o.Kpp = "690101001"; o.Ogrn = "1026900000000"; o.OkatoJurId = Tver; o.AddjIndex = "170000"; o.AddrJur = "Тверь"; o.AddjStreet = "Советская, 1"; });

		internal static string NewOrg(string inn = "6901000001")
		{
			var org = OrgData(inn);
			TheBusinessLayer.OrganizationLogic.CreateOrUpdate(org);
			// The Id is filled during CreateOrUpdate through the mock property.
			return org.Id;
		}

		internal static string NewObject<T>(string orgId, byte type, string name, Action<T> fill = null) where T : class, ICObjectBaseData
		{
			// fill runs last, so callers can override the defaults (location, OKATO code,
			// Exploitation 1) and set subtype fields such as ParentId.
			var obj = Data<T>(o => { o.OrganizationId = orgId; o.Type = type; o.Name = name; o.Location = "Тверь, " + name; o.OkatoId = Tver; o.Exploitation = 1; fill?.Invoke(o); });
			// Mocks of a subtype interface go to the logic of that subtype. Any other
			// ICObjectBaseData mock goes to CObjectLogic as ICObjectData.
			if (obj is IEmissObjectData) TheBusinessLayer.EmissObjectLogic.CreateOrUpdate((IEmissObjectData)obj);
			else if (obj is IWaterObjectData) TheBusinessLayer.WaterObjectLogic.CreateOrUpdate((IWaterObjectData)obj);
			else if (obj is IWasteObjectData) TheBusinessLayer.WasteObjectLogic.CreateOrUpdate((IWasteObjectData)obj);
			else TheBusinessLayer.CObjectLogic.CreateOrUpdate((ICObjectData)obj);
			return obj.Id;
		}

		internal static string AeroPollutant(string orgId)
		{
			// Takes AERO_301 from the 344 pay list. Single throws unless the reference data holds
			// exactly one such entry.
			var pol = TheBusinessLayer.GeneralLogic.GetAeroPollution344Pay(t => t.Where(p => p.Id == "AERO_301")).Single();
			// Copies the 344 and 913 counterparts and the mapping date into the organization
			// pollutant. The organization card test reads them back as AERO_301|A344_1|A2016_5.
			return TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(orgId, new Pollutant { PolId = pol.Id, Pol344Id = pol.Id344, Pol913Id = pol.Id913, Date = pol.MapBeginDate, Class = pol.Class, PolName = pol.Name });
		}

		internal static string Waste(string orgId, string code = "73310001724")
		{
			// The default code 73310001724 is the one the export and 2-ТП tests expect back as
			// WST_CODE or Code.
			var waste = TheBusinessLayer.GeneralLogic.GetWaste(code, w => w);
			// The hazard class is derived from the waste code through GetWasteClass. The null
			// second argument creates a new organization waste, while Rpt2TP passes an existing id
			// to update one.
			return TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(orgId, null, new Pollutant { PolId = waste.Id, PolCodeStr = waste.Code, PolName = waste.Name, Class = FenbeZa.BusinessLayer.Common.GetWasteClass(waste.Code) });
		}

		internal static string NewDoc(string orgId, string icType, string number, Action<IDocumentCtrlData> fill = null)
		{
			// Documents are dated 2019-12-01 and valid from 2020-01-01 to 2026-12-31. The
			// 2020/2027 and 2021/2027 checks in the permit tests rely on this. fill runs last to
			// override any of it.
			var doc = Data<IDocumentCtrlData>(d => { d.OrganizationId = orgId; d.IcType = icType; d.Number = number; d.Date = new DateTime(2019, 12, 1); d.BeginDate = new DateTime(2020, 1, 1); d.EndDate = new DateTime(2026, 12, 31); fill?.Invoke(d); });
			TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(doc);
			return doc.Id;
		}

		/// <summary>
		/// The link period matches NewDoc's validity period.
		/// </summary>
		internal static IDocumentCObjectData DocObj(string docId, string objId) => Data<IDocumentCObjectData>(d => { d.DocId = docId; d.ObjId = objId; d.DateBeginWO = new DateTime(2020, 1, 1); d.DateEndWO = new DateTime(2026, 12, 31); });

		// Новый отчет заполняется реквизитами организации (RptModelBase.CopyParentAttr).
		internal static T Report<T>(string orgId, byte type, short year, Action<T> fill = null) where T : class, IRptBase => Data<T>(r => { r.OrganizationId = orgId; r.Type = type; r.DocYear = year; r.RpnId = Rpn; r.Rosprir = "Управление"; r.FName = "ООО Ромашка"; r.SName = "Ромашка"; r.Inn = "6901000001"; r.Kpp = "690101001"; r.AddrStr = "170000, Тверь, Советская, 1"; r.OkatoId = Tver; r.RptOkatoId = TverRegion; r.DocDate = new DateTime(year + 1, 3, 1); r.CreateDate = new DateTime(year + 1, 3, 1); fill?.Invoke(r); });

		// Закрытый годовой расчет платы, созданный страницей расчетов: плата за размещение отхода и передача
		// части отхода другой организации (FRof 2).
		internal static string ClosedCalc(string orgId, string orgPolId, string recOrgId)
		{
			// The first 30 characters of the organization id prefix every row id here. Substring
			// throws if the id is shorter than 30.
			string k = orgId.Substring(0, 30);
			using (var context = new MainContext())
			{
				// A yearly (period 0) calculation for 2020 with CpmState true, the closed state
				// that the 2-ТП and МСП fillers read.
				context.CalcPayments.Add(new CalcPaymentEntity { Id = k + "cp", RptYear = 2020, RptPeriod = 0, TypeDoc = 1, CpmState = true, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Тверь", OrganizationId = orgId, RPNId = Rpn });
				// Any existing budget class code is taken, so the reference data must hold at
				// least one.
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = k + "to", LineNum = 1, CalcPaymentId = k + "cp", OkatoId = Tver, BudgetClassCodeId = context.BudgetClassCodes.First().Id });
				// FRof 0 holds the organization's own row f0: formed 12, placed 5, accumulated 2,
				// accumulated at begin 1.
				context.CpWastePayments.Add(new CpWastePaymentEntity { Id = k + "w0", LineNum = 1, CpTotalOkatoId = k + "to", FRof = 0 });
				context.CpWasteFacts.Add(new CpWasteFactEntity { Id = k + "f0", LineNum = 1, CpWastePaymentId = k + "w0", OrgPollutantId = orgPolId, Forming = 12m, Razm = 5m, AccumWaste = 2m, BpAccumWaste = 1m, WSType = 4 });
				// FRof 2 names the receiving organization. Its row f2 carries placement 3 and the
				// two transfer values 4 and 1.
				context.CpWastePayments.Add(new CpWastePaymentEntity { Id = k + "w2", LineNum = 2, CpTotalOkatoId = k + "to", FRof = 2, OrganizationId = recOrgId });
				context.CpWasteFacts.Add(new CpWasteFactEntity { Id = k + "f2", LineNum = 1, CpWastePaymentId = k + "w2", OrgPollutantId = orgPolId, Razm = 3m, Drpred = 4m, DrpredRaz = 1m, WSType = 4 });
				context.SaveChanges();
			}
			// Returns the calculation id. Callers in this class ignore it and rely only on the
			// saved rows.
			return k + "cp";
		}
	}
}
