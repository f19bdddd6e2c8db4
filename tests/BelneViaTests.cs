/*
 * Tests the Excel report exports end to end against a real database file. Each test first calls
 * NewDatabase, which deletes the file named in the MainContext connection string and builds an
 * empty schema from the EF model. It then seeds the rows one report needs, saves them and disposes
 * the context. Next it deletes the target file in the temp folder, runs one ExportXLSLogic method
 * and reads the workbook back with NPOI to check single cells or sheet names. The file path is the
 * same for every test and CommonHelper's settings are static, so the tests share state and cannot
 * run side by side on one machine.
 */
using System;
using System.Configuration;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.IO;
using BelneVia;
using CaltaVia;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using NPOI.HSSF.UserModel;
using NPOI.SS.UserModel;
using Xunit;

namespace PelveRel.Tests
{
	/// <summary>
	/// Выгрузка отчетов в Excel (BelneVia): отчет из БД заполняет встроенный шаблон .xls так, как его
	/// вызывает ViewModelReport.exportXLS; файл читается обратно NPOI.
	/// </summary>
	public class BelneViaTests
	{
		// Пустая БД из модели в файле строки подключения MainContext; контекст открыт на ней.
		private static MainContext NewDatabase()
		{
			// Keeps only the text after the first '=', so a string such as "Data Source =
			// C:\db\Main.sdf" gives the path "C:\db\Main.sdf".
			string db = ConfigurationManager.ConnectionStrings["MainContext"].ConnectionString.Split('=')[1].Trim();
			// The folder is created first because File.Delete throws when the directory is missing
			// but does nothing when only the file is missing.
			Directory.CreateDirectory(Path.GetDirectoryName(db));
			// Deleting the old file means each test starts from empty tables, whatever an earlier
			// test or run left there.
			File.Delete(db);
			// With no initializer, EF does not create or migrate the database on first use, so the
			// schema comes only from the CreateDatabase call below.
			Database.SetInitializer<MainContext>(null);
			var context = new MainContext();
			((IObjectContextAdapter)context).ObjectContext.CreateDatabase();
			// The caller owns the context and disposes it after SaveChanges, before the export
			// runs.
			return context;
		}

		// 2-ТП (рекультивация): подписи шаблона дополняются годом, факты по видам нарушений встают в
		// таблицу D6:K16 (столбец - вид нарушения), итоги по плодородному слою - в раздел 2.
		[Fact]
		public void Export2TPRecult_FillsTemplateFromReport()
		{
			// The context is disposed when this block ends, so the export starts after SaveChanges
			// has finished and this context's connection is closed.
			using (var context = NewDatabase())
			{
				// The OKATO, agency and organization rows exist only so that the report's foreign
				// keys (OkatoId, RPNId, OrganizationId) point at real rows; SQLite is opened with
				// foreign keys on.
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "45000000000", Name = "Москва" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", Okpo = "12345678", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.Rpt2TPRecults.Add(new Rpt2TPRecultEntity
				{
					Id = "rpt", DocYear = 2020, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва, Тверская, 1", RPNId = "rpn", OrganizationId = "org",
					OkatoId = "okato", RptOkatoId = "okato", Phone = "123-45-67", CreateDate = new DateTime(2021, 3, 5), StoredBegin = 10.5m, StoredEnd = 7m
				});
				// Disturbance type 1 maps to column D: DisturbBeginAll lands in D6 and
				// ProcessingEnd in D16, as the asserts below check.
				context.Rpt2TPRecultFacts.Add(new Rpt2TPRecultFactEntity { Id = "f1", Rpt2TPRecultId = "rpt", DisturbType = 1, DisturbBeginAll = 4.25m, ProcessingEnd = 1m });
				// Type 8 maps to column K, seven columns right of type 1's D. Its Forest value 2
				// appears at K13.
				context.Rpt2TPRecultFacts.Add(new Rpt2TPRecultFactEntity { Id = "f8", Rpt2TPRecultId = "rpt", DisturbType = 8, Forest = 2m });
				context.SaveChanges();
			}
			// The file is deleted first so that a workbook left by an earlier run cannot satisfy
			// the asserts.
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.Rpt2TPRecult.xls");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.Export2TPRecult("rpt", file);

			IWorkbook wb;
			// HSSFWorkbook reads the binary .xls format that this export writes.
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			Assert.Equal(3, wb.NumberOfSheets);
			// Takes a sheet index and an A1-style address. CellReference gives zero-based indexes,
			// so "BY13" becomes row 12, column 76 (B=2, Y=25: 2*26+25=77, minus one).
			Func<int, string, ICell> cell = (sheet, address) =>
			{
				var a = new NPOI.SS.Util.CellReference(address);
				return wb.GetSheetAt(sheet).GetRow(a.Row).GetCell(a.Col);
			};
			// The year is written as text, not as a number.
			Assert.Equal("2020", cell(0, "BY13").StringCellValue);
			Assert.Equal("Ромашка", cell(0, "AV30").StringCellValue);
			Assert.Equal("12345678", cell(0, "W40").StringCellValue);
			// The sheet's row captions get the report year (2020) added to them.
			Assert.StartsWith("Нарушено земель на начало 2020", cell(1, "A6").StringCellValue);
			Assert.Equal("Нарушено земель за 2020 г.", cell(1, "A8").StringCellValue);
			Assert.Equal(4.25, cell(1, "D6").NumericCellValue);
			Assert.Equal(1, cell(1, "D16").NumericCellValue);
			Assert.Equal(2, cell(1, "K13").NumericCellValue);
			// Disturbance type 2 has no fact, so its cell stays blank instead of showing zero.
			Assert.Equal(CellType.Blank, cell(1, "E6").CellType);
			// Section 2 on the third sheet takes the report's own StoredBegin (10.5) and StoredEnd
			// (7).
			Assert.Equal(10.5, cell(2, "E5").NumericCellValue);
			Assert.Equal(7, cell(2, "E17").NumericCellValue);
			// CreateDate is 5 March 2021, so the month is written as a word in genitive case.
			Assert.Equal("марта", cell(2, "K34").StringCellValue);
		}

		// Декларация о товарах 2018 (ViewModelReport.exportXLS -> ExportGoods2018): строки упаковки встают
		// под подписью "2. Упаковка" и шапкой своей таблицы, руководитель - в строке подписи "Руководитель".
		[Fact]
		public void ExportGoods2018_PackagingRowsBelowTheirCaption()
		{
			// Two group rows are seeded: group 1 is a goods group and group 2 has IsPack set. Fact
			// "g" (ProductType 0) falls under the goods table and fact "p" (ProductType 1) under
			// the packaging table.
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "45000000000", Name = "Москва" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", Manufacturer = true, AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.UnitMeasures.Add(new UnitMeasureEntity { Id = "t", Name = "тонна", Code = "т", OKEI = 168 });
				context.PackMaterials.Add(new PackMaterialEntity { Id = "pm", Name = "Картон", LCode = "PAP", CCode = 20 });
				context.GrpGoodsPacks.Add(new GrpGoodsPackEntity { Id = 1, Num = 1, Name = "Изделия текстильные", Begin = new DateTime(2018, 1, 1) });
				context.GrpGoodsPacks.Add(new GrpGoodsPackEntity { Id = 2, Num = 2, Name = "Упаковка из картона", Begin = new DateTime(2018, 1, 1), IsPack = true });
				context.RptGoods.Add(new RptGoodsEntity { Id = "rpt", DocYear = 2018, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", RPNId = "rpn", OrganizationId = "org", OkatoId = "okato", Chief = "Иванов И. И." });
				context.RptGoodsFacts.Add(new RptGoodsFactEntity { Id = "g", RptGoodsId = "rpt", ProductType = 0, GroupId = 1, UnitMeasureId = "t", TotalValue = 5m });
				context.RptGoodsFacts.Add(new RptGoodsFactEntity { Id = "p", RptGoodsId = "rpt", ProductType = 1, GroupId = 2, UnitMeasureId = "t", PackMaterialId = "pm", TotalValue = 2m });
				context.SaveChanges();
			}
			// The name ends in .xlsx, but WorkbookFactory below detects the format from the
			// stream's content, not from the extension.
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.RptGoods2018.xlsx");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.ExportGoods2018("rpt", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = WorkbookFactory.Create(stream);
			// Reads only the second sheet. The null-conditional calls return null for a row or
			// cell that was never written, and ToString gives the text of a numeric cell, for
			// example "5" for TotalValue 5.
			Func<string, string> cell = address =>
			{
				var a = new NPOI.SS.Util.CellReference(address);
				return wb.GetSheetAt(1).GetRow(a.Row)?.GetCell(a.Col)?.ToString();
			};
			// Товары: группа в строке 9, строка в 10; упаковка: подпись, шапка, группа, строка.
			Assert.Equal("1|5", cell("A10") + "|" + cell("G10"));
			// Per the comment above: packaging caption in A16, table header "№" in A17, a group
			// row, then the packaging line in row 19. That row shows material code PAP (the
			// material's LCode) in C19 and the amount 2 in G19.
			Assert.Equal("2. Упаковка|№|1|PAP|2", string.Join("|", cell("A16"), cell("A17"), cell("A19"), cell("C19"), cell("G19")));
			// The Chief field of the report ends up in the signature row, in column G beside the
			// "Руководитель" caption.
			Assert.Equal("Руководитель|Иванов И. И.", cell("A24") + "|" + cell("G24"));
		}

		// Товар без группы: строки без номера группы идут под своей подписью группы, выгрузка не падает.
		[Fact]
		public void ExportGoods2018_RowWithoutGroup()
		{
			// Same setup as the test above, but fact "g" has no GroupId and no packaging rows
			// exist, so the export must handle a group key that is empty.
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "45000000000", Name = "Москва" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", Manufacturer = true, AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.UnitMeasures.Add(new UnitMeasureEntity { Id = "t", Name = "тонна", Code = "т", OKEI = 168 });
				context.RptGoods.Add(new RptGoodsEntity { Id = "rpt", DocYear = 2018, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", RPNId = "rpn", OrganizationId = "org", OkatoId = "okato" });
				context.RptGoodsFacts.Add(new RptGoodsFactEntity { Id = "g", RptGoodsId = "rpt", ProductType = 0, UnitMeasureId = "t", TotalValue = 5m });
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.RptGoods2018NoGroup.xlsx");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.ExportGoods2018("rpt", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = WorkbookFactory.Create(stream);
			// Zero-based row 9 is sheet row 10, the same line the grouped goods row takes above.
			// Cells 0 and 6 are columns A and G.
			var row = wb.GetSheetAt(1).GetRow(9);
			Assert.Equal("1|5", row.GetCell(0) + "|" + row.GetCell(6));
		}
			// Расчет платы до 2016 года (ViewModelCalculate.exportXLS -> Export): на странице раздела 1 под
		// таблицей строки кода ОКАТО: сумма платы за выбросы стационарных объектов (C73), учтенный объем
		// (C84); строки без записи остаются пустыми.
		[Fact]
		public void ExportCP_WritesTerritorySumsBelowPage2()
		{
			// RptYear 2013 selects the payment calculation layout used before 2016.
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "46000000000", Name = "Московская область" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201010016000120", Name = "Плата за выбросы" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", Kind = 1, OrganizationId = "org" });
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2013, RptPeriod = 0, TypeDoc = 1, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total", LineNum = 1, CalcPaymentId = "calc", OkatoId = "okato", BudgetClassCodeId = "kbk" });
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "stat", LineNum = 1, CpTotalOkatoId = "total" });
				// Two facts under the same stationary-object record. Their SumRsg1 values 100 and
				// 50.5 add up to the 150.5 expected in C73.
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f1", LineNum = 1, CpStatObjEmissId = "stat", OrgPollutantId = "pol", SEmiss = 100m, SumRsg1 = 100m });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f2", LineNum = 2, CpStatObjEmissId = "stat", OrgPollutantId = "pol", SEmiss = 50.5m, SumRsg1 = 50.5m });
				// This record feeds the accounted volume: SumEmiss 7.5 is expected in C84.
				context.VolumeMeasureRecords.Add(new VolumeMeasureRecord { CpTotalOkatoId = "total", SumEmiss = 7.5m });
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.CP.xls");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.Export("calc", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			Assert.Equal(2, wb.NumberOfSheets);
			// The page name is built from "стр.2", the OKATO code and a suffix; "-1" is the
			// section-1 page.
			var sheet = wb.GetSheet("стр.2 46000000000-1");
			// Zero-based row 72, cell 2 is C73; cell 3 in the same row holds the organization's
			// short name.
			Assert.Equal(150.5, sheet.GetRow(72).GetCell(2).NumericCellValue);
			Assert.Equal("Ромашка", sheet.GetRow(72).GetCell(3).StringCellValue);
			Assert.Equal(7.5, sheet.GetRow(83).GetCell(2).NumericCellValue);
			// Row 87 has no record, so any of the three empty states passes: no row, no cell, or a
			// blank cell.
			Assert.True(sheet.GetRow(86) == null || sheet.GetRow(86).GetCell(2) == null || sheet.GetRow(86).GetCell(2).CellType == CellType.Blank);
		}

		// Выбросы при сжигании ПНГ (раздел 7) идут по КБК выбросов в атмосферный воздух.
		[Fact]
		public void ExportCP_ApgPageHasAirEmissionBcc()
		{
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "46000000000", Name = "Московская область" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201010016000120", Name = "Плата за выбросы" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", Kind = 1, OrganizationId = "org" });
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2013, RptPeriod = 0, TypeDoc = 1, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total", LineNum = 1, CalcPaymentId = "calc", OkatoId = "okato", BudgetClassCodeId = "kbk" });
				// ApgEmiss = 1 marks the record as emissions from burning associated gas, which go
				// to the section-7 page ("-7" below).
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "apg", LineNum = 1, CpTotalOkatoId = "total", ApgEmiss = 1 });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f1", LineNum = 1, CpStatObjEmissId = "apg", OrgPollutantId = "pol", SEmiss = 100m, SumRsg1 = 100m });
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.CPApg.xls");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.Export("calc", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			var row = wb.GetSheet("стр.2 46000000000-7").GetRow(5);
			string bcc = "";
			// The code is written one digit per cell in columns L to AE (cells 11 to 30, twenty
			// cells) as numbers. A digit such as 0.0 prints as "0", so joining them rebuilds the
			// 20-digit code.
			for (int i = 11; i <= 30; i++) bcc += row.GetCell(i).NumericCellValue;
			Assert.Equal("04811201010016000120", bcc);
		}

		// Два кода ОКАТО: суммы каждого встают на страницу раздела 1 своего кода.
		[Fact]
		public void ExportCP_EachTerritorySumsOnItsOwnPage()
		{
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "46000000000", Name = "Московская область" });
				context.Okatos.Add(new OkatoEntity { Id = "okato2", Code = "47000000000", Name = "Мурманская область" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201010016000120", Name = "Плата за выбросы" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", Kind = 1, OrganizationId = "org" });
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2013, RptPeriod = 0, TypeDoc = 1, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				// Two totals, each with its own OKATO code and one fact: 100 under "total" and 20
				// under "total2".
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total", LineNum = 1, CalcPaymentId = "calc", OkatoId = "okato", BudgetClassCodeId = "kbk" });
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total2", LineNum = 2, CalcPaymentId = "calc", OkatoId = "okato2", BudgetClassCodeId = "kbk" });
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "stat", LineNum = 1, CpTotalOkatoId = "total" });
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "stat2", LineNum = 2, CpTotalOkatoId = "total2" });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f1", LineNum = 1, CpStatObjEmissId = "stat", OrgPollutantId = "pol", SEmiss = 100m, SumRsg1 = 100m });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f2", LineNum = 1, CpStatObjEmissId = "stat2", OrgPollutantId = "pol", SEmiss = 20m, SumRsg1 = 20m });
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.CP2.xls");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.Export("calc", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			// Each code gets its own section-1 page, so the amounts stay apart instead of adding
			// up to 120.
			Assert.Equal(100, wb.GetSheet("стр.2 46000000000-1").GetRow(72).GetCell(2).NumericCellValue);
			Assert.Equal(20, wb.GetSheet("стр.2 47000000000-1").GetRow(72).GetCell(2).NumericCellValue);
		}

		// Декларация (ViewModelCalculate.exportXLS -> Export, год после 2015): выбросы при сжигании ПНГ и кроме ПНГ
		// (ApgEmiss 1 и 2), страница присоединения и размещение отходов встают каждая на свой лист с своим именем.
		// На странице присоединения (объекты 1 и 2) факты стоят в своих строках под шапкой, итоги - в строке
		// "Итого:" под ними, уровень использования - по суммам: 3,05 / 3,3 = 92,42 %.
		[Fact]
		public void ExportDeclaration_ApgAndWastePagesGetOwnSheets()
		{
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "46000000000", OktmoCode = "46000000", Name = "Московская область" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201010016000120", Name = "Плата за выбросы" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				// RptYear 2020 selects the declaration layout used after 2015.
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2020, RptPeriod = 0, TypeDoc = 1, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total", LineNum = 1, CalcPaymentId = "calc", OkatoId = "okato", BudgetClassCodeId = "kbk" });
				context.CObjects.Add(new CObjectEntity { Id = "obj1", Type = 1, Name = "Куст 1", OrganizationId = "org", OkatoId = "okato" });
				context.CObjects.Add(new CObjectEntity { Id = "obj2", Type = 1, Name = "Куст 2", OrganizationId = "org", OkatoId = "okato" });
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", Kind = 1, OrganizationId = "org", NoneFKKOName = "Метан" });
				// ApgEmiss 1 and 2 send these records to different sheets, "пнг." and "пнг.п.",
				// each tied to its own object.
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "apg1", LineNum = 1, CpTotalOkatoId = "total", ApgEmiss = 1, CObjectId = "obj1" });
				context.CpStatObjEmisses.Add(new CpStatObjEmissEntity { Id = "apg2", LineNum = 2, CpTotalOkatoId = "total", ApgEmiss = 2, CObjectId = "obj2" });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f1", LineNum = 1, CpStatObjEmissId = "apg1", OrgPollutantId = "pol", PDV = 2m, SumLimG = 10m, SEmiss = 100m });
				context.CpStatObjEmissFacts.Add(new CpStatObjEmissFactEntity { Id = "f2", LineNum = 1, CpStatObjEmissId = "apg2", OrgPollutantId = "pol", PDV = 3m, SumLimG = 5m, SEmiss = 50.5m });
				// Gas produced and used per object. The use level below is computed from these
				// sums.
				context.CpApgFactors.Add(new CpApgFactorEntity { Id = "k1", CalcPaymentId = "calc", CObjectId = "obj1", Output = 1000m, Using = 950m });
				context.CpApgFactors.Add(new CpApgFactorEntity { Id = "k2", CalcPaymentId = "calc", CObjectId = "obj2", Output = 2300m, Using = 2100m });
				context.CpWastePayments.Add(new CpWastePaymentEntity { Id = "waste", LineNum = 1, CpTotalOkatoId = "total" });
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.Declaration.xls");
			File.Delete(file);

			TheExportXLS.ExportXLSLogic.Export("calc", file);

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			// Sheet 0 is skipped; only the names from index 1 on are compared.
			var names = new string[wb.NumberOfSheets - 1];
			for (int i = 1; i < wb.NumberOfSheets; i++) names[i - 1] = wb.GetSheetName(i);
			Assert.Equal("стр.2 46000000000|пнг. 46000000000-1|пнг.п. 46000000000-2|отх. 46000000000-1|тех.пр. 46000000000-1", string.Join("|", names));
			// Без первой строки шаблона: код объекта отходов C9 -> C8, подпись присоединения O5 -> O4.
			Assert.Equal("46000000000", wb.GetSheet("отх. 46000000000-1").GetRow(7).GetCell(2).StringCellValue);
			var conn = wb.GetSheet("тех.пр. 46000000000-1");
			Assert.Equal("ТЕХНОЛОГИЧЕСКОЕ ПРИСОЕДИНЕНИЕ", conn.GetRow(3).GetCell(14).StringCellValue);
			// Шапка таблицы (строка 22), затем по объекту: заголовок, факт, итог объекта; под ними итог страницы.
			Assert.Equal("№", conn.GetRow(21).GetCell(0).StringCellValue);
			// Object 1: its fact row (row 27) shows the pollutant name and PDV 2. The object total
			// in row 28 shows "Итого:" and "X" in column C, where a per-unit value is not summed.
			Assert.Equal("Метан|2|Итого:|X", conn.GetRow(26).GetCell(1).StringCellValue + "|" + conn.GetRow(26).GetCell(2).NumericCellValue + "|" + conn.GetRow(27).GetCell(1).StringCellValue + "|" + conn.GetRow(27).GetCell(2).StringCellValue);
			Assert.Equal("Метан|3", conn.GetRow(29).GetCell(1).StringCellValue + "|" + conn.GetRow(29).GetCell(2).NumericCellValue);
			// Page total in row 32: column X adds SumLimG (10 + 5 = 15) and column Y adds SEmiss
			// (100 + 50.5 = 150.5). Invariant culture keeps the decimal point a dot on any
			// machine.
			Assert.Equal("Итого:|15|150.5", conn.GetRow(31).GetCell(1).StringCellValue + "|" + conn.GetRow(31).GetCell(23).NumericCellValue + "|" + conn.GetRow(31).GetCell(24).NumericCellValue.ToString(System.Globalization.CultureInfo.InvariantCulture));
			// The level is the ratio of the sums: (950 + 2100) / (1000 + 2300) = 92.42 %. The
			// average of the per-object levels (95 % and 91.30 %) would give 93.15 %. Rounding to
			// two places drops the floating-point tail.
			Assert.Equal(92.42, Math.Round(conn.GetRow(18).GetCell(18).NumericCellValue, 2));
		}

		// Декларация с общим ОКАТО Москвы (настройка UseCommonOkatoMsk): два кода 45... - одна группа, одна страница
		// раздела 2 на общем коде с платой обоих (100 + 20); страница отходов каждого кода - со своим кодом.
		[Fact]
		public void ExportDeclaration_MoscowCodesShareOneSummaryPage()
		{
			using (var context = NewDatabase())
			{
				context.Okatos.Add(new OkatoEntity { Id = "msk", Code = "45000000000", OktmoCode = "45000000", Name = "Москва" });
				context.Okatos.Add(new OkatoEntity { Id = "okato", Code = "45263000000", Name = "Москва, район 1" });
				context.Okatos.Add(new OkatoEntity { Id = "okato2", Code = "45268000000", Name = "Москва, район 2" });
				context.RPNAgencys.Add(new RPNAgencyEntity { Id = "rpn", FName = "Управление", SName = "Упр", RpnType = 1 });
				context.BudgetClassCodes.Add(new BudgetClassCodeEntity { Id = "kbk", Code = "04811201040016000120", Name = "Плата за размещение отходов" });
				context.Organizations.Add(new OrganizationEntity { Id = "org", Fname = "ООО Ромашка", Sname = "Ромашка", Inn = "7701234567", AddjIndex = "101000", AddrJur = "Москва", AddjStreet = "Тверская, 1", OkatoJurId = "okato" });
				context.OrgPollutants.Add(new OrgPollutantEntity { Id = "pol", Kind = 3, OrganizationId = "org" });
				context.CalcPayments.Add(new CalcPaymentEntity { Id = "calc", RptYear = 2020, RptPeriod = 0, TypeDoc = 1, Rosprir = "Управление", FName = "ООО Ромашка", AddrStr = "Москва", OrganizationId = "org", RPNId = "rpn" });
				// Builds two parallel sets of rows: with n = "" they are total/waste/f on okato,
				// LineNum 1, amount 100; with n = "2" they are total2/waste2/f2 on okato2, LineNum
				// 2, amount 20.
				foreach (var n in new[] { "", "2" })
				{
					context.CpTotalOkatos.Add(new CpTotalOkatoEntity { Id = "total" + n, LineNum = (short)(n.Length + 1), CalcPaymentId = "calc", OkatoId = "okato" + n, BudgetClassCodeId = "kbk" });
					context.CpWastePayments.Add(new CpWastePaymentEntity { Id = "waste" + n, LineNum = 1, CpTotalOkatoId = "total" + n });
					context.CpWasteFacts.Add(new CpWasteFactEntity { Id = "f" + n, LineNum = 1, CpWastePaymentId = "waste" + n, OrgPollutantId = "pol", TotalLCostLim = n == "" ? 100m : 20m });
				}
				context.SaveChanges();
			}
			string file = Path.Combine(Path.GetTempPath(), "BelneViaTests.DeclarationMsk.xls");
			File.Delete(file);

			// These are static settings, so they are reset in finally. That way later tests see
			// the defaults even when the export throws. xUnit runs the tests of one class one
			// after another, so no other test sees the changed values while this one runs.
			CommonHelper.UseCommonOkatoMsk = true;
			CommonHelper.CommonOkatoMskId = "msk";
			try
			{
				TheExportXLS.ExportXLSLogic.Export("calc", file);
			}
			finally
			{
				CommonHelper.UseCommonOkatoMsk = false;
				CommonHelper.CommonOkatoMskId = null;
			}

			IWorkbook wb;
			using (var stream = File.OpenRead(file)) wb = new HSSFWorkbook(stream);
			var names = new string[wb.NumberOfSheets - 1];
			for (int i = 1; i < wb.NumberOfSheets; i++) names[i - 1] = wb.GetSheetName(i);
			// Both district codes fold into the common Moscow code: one summary page, and waste
			// page names that also carry the common code.
			Assert.Equal("стр.2 45000000000|отх. 45000000000-1|отх. 45000000000-2", string.Join("|", names));
			// Строка 020 (сумма платы): по знаку в каждой третьей ячейке.
			string sum = "";
			// Row 9 holds the amount one character per cell, in every third column from 71 to 104
			// (12 cells). A missing cell adds nothing to the string, so the joined text parses to
			// 100 + 20 = 120.
			for (int c = 71; c < 105; c += 3) sum += wb.GetSheet("стр.2 45000000000").GetRow(8).GetCell(c);
			Assert.Equal(120m, decimal.Parse(sum, System.Globalization.CultureInfo.InvariantCulture));
			// The waste sheet for the second district shows that district's own code in C8, even
			// though the sheet name carries the common code.
			Assert.Equal("45268000000", wb.GetSheet("отх. 45000000000-2").GetRow(7).GetCell(2).StringCellValue);
		}
}
}
