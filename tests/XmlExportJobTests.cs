using System;
using System.Data.Entity.Infrastructure;
using System.Linq;
using CaltaVia;
using DalsaZo;
using DalsaZo.ApplicationFacade;
using FenbeZa.BusinessLayer.ApplicationFacade;
using Xunit;
using static PelveRel.Tests.RegisterAndReportJobTests;

namespace PelveRel.Tests
{
	/// <summary>
	/// Выгрузка в XML расчета, отчета и реестра (запросы с Include, которые EF строит через APPLY) и повтор ЗВ,
	/// который программа узнает по имени нарушенного уникального ключа, и удаление ЗВ, которое есть в разрешении
	/// (по имени внешнего ключа).
	/// </summary>
	public class XmlExportJobTests : IClassFixture<RegisterAndReportJobTests.Database>
	{
		// 31. Выгрузка закрытого расчета платы: плательщик с документами и объектами, расчет с разделами
		// отходов (свой и переданный другой организации), организация-получатель - отдельным узлом.
		[Fact]
		public void ExportClosedCalculation_WritesSectionsAndRecipient()
		{
			var orgId = NewOrg("6901000231");
			var recOrg = NewOrg("6901000232");
			var cp = ClosedCalc(orgId, Waste(orgId), recOrg);
			var root = Load(Export(StatCodes.T_INVEST, cp, null, null)).DocumentElement;
			var payments = root.SelectNodes("ORG_INFO[ID_ORG='" + orgId + "']/CALC_PAYMENT/TOTAL_CALC/WASTE_PAYMENT");
			Assert.Equal("0|12|2|" + recOrg + "|3", payments[0]["FROF"].InnerText + "|" + payments[0]["WASTE_FACT"]["FORMING"].InnerText + "|" + payments[1]["FROF"].InnerText + "|" + payments[1]["ID_ORG"].InnerText + "|" + payments[1]["WASTE_FACT"]["RAZM"].InnerText);
			Assert.Equal(2, payments.Count);
			Assert.Equal("6901000232", root.SelectSingleNode("ORG_INFO[ID_ORG='" + recOrg + "']/INN")?.InnerText);
		}

		// 32. Выгрузка отчета МСП с сертификатом: отход и передача из закрытого расчета, пакет подписан и зашифрован.
		[Fact]
		public void ExportMspReport_SignedWithWasteRows()
		{
			var orgId = NewOrg("6901000233");
			var recOrg = NewOrg("6901000234");
			NewDoc(orgId, "20084", "Д-233", d => d.RecOrgId = recOrg);
			ClosedCalc(orgId, Waste(orgId), recOrg);
			var rpt = Report<IRptMSP>(orgId, 4, 2020);
			TheBusinessLayer.RptMSPLogic.CreateOrUpdate(rpt);
			TheBusinessLayer.RptMSPLogic.AutoCreateFacts(rpt.Id);
			var root = Decrypt(Export(StatCodes.T_MSP, rpt.Id, null, UserCertificate())).DocumentElement;
			var fact = root.SelectSingleNode("ORG_INFO/RPT_MSP_WASTE/RPT_MSP_WASTE_FACT");
			Assert.Equal("4|12|8", root.GetAttribute("DocType") + "|" + fact?["RMF_WASTE"].InnerText + "|" + fact?.SelectSingleNode("RPT_MSP_TR_FACTS/RMTF_TOTAL")?.InnerText);
		}

		// 33. Выгрузка документов реестра (инвентаризация): лимит на размещение с объектом и нормативом отхода.
		[Fact]
		public void ExportDocuments_WasteLimitWithObjectAndNorm()
		{
			var orgId = NewOrg("6901000235");
			var terr = NewObject<ICObjectData>(orgId, 1, "Площадка 235");
			var docId = NewDoc(orgId, "20107", "Л-235");
			TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(null, Waste(orgId), docId, 1, 40m, null);
			TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithWastePollutant(DocObj(docId, terr));
			var root = Load(Export(StatCodes.T_DOCUMENT, orgId, CalculationJobTests.Rpn, null)).DocumentElement;
			var doc = root.SelectSingleNode("ORG_INFO/WASTE_DOC[NUM_DOC='Л-235']/OBJ_WASTE_DOC");
			Assert.Equal(terr + "|40", doc?["ID_EO"].InnerText + "|" + doc?.SelectSingleNode("WASTE_POLLUTANT/WS_NORM_Y")?.InnerText);
		}

		// 5. ЗВ, уже внесенное в карточку плательщика, второй раз не вносится (уникальный ключ UK_ORG_POLLUTANT).
		[Fact]
		public void DuplicatePollutant_GetsTheProgramsMessage()
		{
			var orgId = NewOrg("6901000236");
			AeroPollutant(orgId);
			var error = Assert.Throws<DbUpdateException>(() => AeroPollutant(orgId));
			Assert.Equal("Уже есть ЗВ с таким кодом и наименованием.", error.Message);
		}

		// 5. ЗВ, которое есть в разрешении на выброс, не удаляется из карточки: сообщение называет разрешение.
		[Fact]
		public void DeletePollutantUsedByPermit_NamesThePermit()
		{
			var orgId = NewOrg("6901000237");
			var aero = AeroPollutant(orgId);
			var docId = NewDoc(orgId, "20074", "Р-237");
			var emiss = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPollution(null, aero, null, docId, 1, 1.2m, 10m, null, null, null, null, null, null);
			var error = Assert.Throws<Exception>(() => TheBusinessLayer.OrganizationLogic.DeleteAeroPollutant(aero));
			Assert.StartsWith("Так как имеются ссылки: № Р-237 от 01.12.2019" + Environment.NewLine, error.Message);
			using (var context = new MainContext())
				Assert.True(context.EmissPollutants.Any(e => e.Id == emiss && e.OrgPollutantId == aero));
		}
	}
}
