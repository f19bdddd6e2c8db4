using System.Collections.Generic;
using System.Linq;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using Xunit;

namespace PelveRel.Tests
{
	public partial class RegisterAndReportJobTests
	{
		/// <summary>
		/// Содержимое пакетов XML: данные, которые выгрузка загружает, доходят до элементов пакета
		/// (помощники и новая БД - те же, что у RegisterAndReportJobTests).
		/// </summary>
		public class XmlExportContentTests : IClassFixture<Database>
		{
			// 33. Перечень документов (5): лимит на размещение несет отход (код ФККО), лимит по году на свой ОРО,
			// лимит передачи другой организации на ее ОРО и норматив; оба ОРО выгружаются под своими организациями.
			[Fact]
			public void ExportDocumentsXml_WasteLimitCarriesWasteAndLimitYears()
			{
				var orgId = NewOrg("6901000191");
				var recOrg = NewOrg("6901000291");
				var landfill = NewObject<IWasteObjectData>(orgId, 3, "Полигон 191");
				var recLandfill = NewObject<IWasteObjectData>(recOrg, 3, "Полигон 291");
				var docId = NewDoc(orgId, "20107", "Л-191");
				var dc = TheBusinessLayer.DocumentCtrlLogic;
				var wp = dc.CreateOrUpdateWastePollution(null, Waste(orgId), docId, 1, 40m, null);
				dc.CreateOrUpdateWasteLimitYear(null, wp, landfill, 2021, 30m, 1m, 2m);
				dc.CreateOrUpdateWasteTrLimitYear(null, wp, 2021, 15m, recOrg, recLandfill);
				dc.CreateOrUpdateWasteNormy(null, 2021, wp, 0.25m);
				var root = Load(Export(StatCodes.T_DOCUMENT, orgId, Rpn, null)).DocumentElement;
				var w = root.SelectSingleNode("ORG_INFO[ID_ORG='" + orgId + "']/WASTE_DOC[NUM_DOC='Л-191']/WASTE_POLLUTANT");
				Assert.Equal("73310001724|2021|30|" + landfill + "|15|" + recOrg + "|" + recLandfill + "|0.25",
					string.Join("|", new[] { "WST_CODE", "WASTE_LIMIT_YEAR/YEAR", "WASTE_LIMIT_YEAR/LIMIT_SY", "WASTE_LIMIT_YEAR/ID_WSO", "WASTE_TRLIMIT_YEAR/LIMIT_TR", "WASTE_TRLIMIT_YEAR/ID_ORG", "WASTE_TRLIMIT_YEAR/ID_WSO", "WASTE_NORMY/WS_NORMY" }.Select(p => w?.SelectSingleNode(p)?.InnerText)));
				Assert.NotNull(root.SelectSingleNode("ORG_INFO[ID_ORG='" + orgId + "']/WASTE_OBJECT[ID_WSO='" + landfill + "']"));
				Assert.NotNull(root.SelectSingleNode("ORG_INFO[ID_ORG='" + recOrg + "']/WASTE_OBJECT[ID_WSO='" + recLandfill + "']"));
			}

			// 33. Выгрузка ОРО (2): блок организации-владельца несет ее ОГРН.
			[Fact]
			public void ExportWasteObjectXml_OrgBlockCarriesOgrn()
			{
				var orgId = NewOrg("6901000193");
				var landfill = NewObject<IWasteObjectData>(orgId, 3, "Полигон 193");
				var root = Load(Export(StatCodes.T_WASTE, landfill, Rpn, null)).DocumentElement;
				Assert.Equal("1026900000000", root.SelectSingleNode("//ORO_DATA/ORG_ATTR/OGRN")?.InnerText);
			}

			// 33. Заявка о постановке на учет (20): выгружается выбранный в реестре объект (не вся организация)
			// с его ОКВЭД и критерием категории; вид заявки - первым элементом вложений.
			[Fact]
			public void ExportObjectApplicationXml_SelectedObjectWithOkved()
			{
				var orgId = NewOrg("6901000192");
				var id = NewObject<ICObjectData>(orgId, 1, "Площадка 192", o => o.DeclCategory = 2);
				NewObject<ICObjectData>(orgId, 1, "Площадка 292");
				TheBusinessLayer.CObjectLogic.AddOkved(id, "OKVED_35", null);
				TheBusinessLayer.CObjectLogic.AddClassifCriteria(id, "OCC_3", null);
				var root = Load(Export(StatCodes.T_OBJTERR, id, Rpn, null, new List<string> { "1" })).DocumentElement;
				var objects = root.SelectNodes("ORG_INFO[ID_ORG='" + orgId + "']/EMISS_OBJECT");
				Assert.Equal("1|1|" + id + "|35.11|OCC_3", root.GetAttribute("CALC_TYPE") + "|" + objects.Count + "|" + string.Join("|",
					new[] { "ID_EO", "OKVED/OKVED_CODE", "OBJCAT_CLASSIF_CRITERIA/OCC_ID" }.Select(p => objects[0]?.SelectSingleNode(p)?.InnerText)));
			}
		}
	}
}
