/*
 * Fills an embedded Excel template with a fee-calculation report and saves it as a legacy .xls
 * file. The two methods are identical except for how the group header gets its number and what
 * goes in column C. Each method reads the template resource into memory and opens it with
 * SpreadsheetGear. It loads the report through RptCalcUtil.GetData, writes payer details into
 * fixed cells, then inserts grouped item rows starting at row 38. The running row counter is the
 * only state carried between steps, so the signature block's position depends on how many rows
 * were inserted.
 */
using System;
using System.Linq;
using System.IO;
using System.Reflection;
using SpreadsheetGear;
using BelneVia.Model;

namespace BelneVia
{
	public partial class ExportXLSLogic : IExportXLSLogic
	{

		#region Отчет для расчета утилизационного сбора до 1 августа 2018
		/// <summary>
		/// Создает Excel файл c отчетом для расчета утилизационного сбора до 1 августа 2018
		/// </summary>
		/// <param name="rptId">Идентификатор отчета</param>
		/// <param name="fileName">Имя файла</param>
		public void ExportCalcUtil(String rptId, string fileName)
		{
			// The template is a manifest resource of the BelneVia assembly. It is copied whole
			// into a byte array so SpreadsheetGear can open it from memory, and the resource
			// itself is never modified.
			Stream sXLS = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.RptCalcUtil.xls");
			byte[] byteArray = new byte[sXLS.Length];
			sXLS.Read(byteArray, 0, (int)sXLS.Length);

			// A new workbook set is created per call, so each export fills its own copy of the
			// template; only the first sheet is written.
			IWorkbook xls = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.OpenFromMemory(byteArray);
			IWorksheet sheet = xls.Worksheets[0];

			RptCalcUtil rpt = RptCalcUtil.GetData(rptId);

			// Получаем признак производителя (1 - производитель, 2 - импортер)
			string type = "производитель и импортер";
			// Type 0 throws before any cell is written, so no file is saved. Types 1 and 2 pick a
			// single-role label, and any other value keeps the combined label assigned above.
			switch (rpt.Type)
			{
				case 0:
					throw new Exception("Организация должна быть производителем или импортером!");
				case 1:
					type = "производитель";
					break;
				case 2:
					type = "импортер";
					break;
				default:
					break;
			}

			// Заполняем данные о плательщике
			sheet.Range["H7"].Value = rpt.Year;
			sheet.Range["E9"].Value = rpt.RPN;

        
			// Заполняем данные о плательщике
			sheet.Range["J14"].Value = type;
			// An INN of exactly 10 characters fills the block at J16–J21, joining FName and SName
			// and including Kpp. Any other length fills J23–J27 with FName alone and no Kpp. Only
			// one block is written; the other keeps the template's contents.
			if (rpt.Inn.Length == 10)
			{
				sheet.Range["J16"].Value = rpt.FName + " " + rpt.SName;
				sheet.Range["J17"].Value = rpt.Inn;
				sheet.Range["J18"].Value = rpt.Kpp;
				sheet.Range["J19"].Value = rpt.Address;
				sheet.Range["J20"].Value = rpt.Ogrn;
				sheet.Range["J21"].Value = rpt.EgrulipStr;
			}
			else
			{
				sheet.Range["J23"].Value = rpt.FName;
				sheet.Range["J24"].Value = rpt.Inn;
				sheet.Range["J25"].Value = rpt.Address;
				sheet.Range["J26"].Value = rpt.Ogrn;
				sheet.Range["J27"].Value = rpt.EgrulipStr;
			}
			// These cells are written whichever INN block was chosen.
			sheet.Range["J28"].Value = rpt.Okved;
			sheet.Range["J29"].Value = rpt.Okato;
			sheet.Range["J30"].Value = rpt.Oktmo;
			sheet.Range["J31"].Value = rpt.Contacts;

			// row is the next sheet row to write. M37 takes the grand total and row 38 the first
			// section's subtotal.
			int row = 38;
			// The grand total in M37 sums every row, while the listing below shows only rows whose
			// Type is 0 or 1, so rows with any other Type count here but are never listed.
			sheet.Range["M37"].Value = rpt.Rows.Sum(s => s.SumEco);

			// Перебираем группы товара и его упаковки
			for (byte type_i = 0; type_i < 2; type_i++)
			{
				// Type 0 rows form section 1 and Type 1 rows section 2. The section subtotal is
				// written to column M even for a section with no rows, where it is 0.
				var grp = rpt.Rows.Where(w => w.Type == type_i).ToList();
				// Distinct group numbers, once sorted, set the header order: group numbers 5 and 2
				// in section 1 give "1.1 Группа № 2" and then "1.2 Группа № 5".
				var grpList = grp.Select(s => s.GroupNum).Distinct().ToList();

				grpList.Sort(); // на всякий случай сортируем пришедшие в БД группы

				// Выводим сумму НПВ за группу товара или его упаковки
				sheet.Range["M" + row.ToString()].Value = grp.Sum(s => s.SumEco);
				row++;

				// Перебираем номера групп
				for (int grp_i = 0; grp_i < grpList.Count; grp_i++)
				{
					// Each header and item line is inserted as a new sheet row at row, pushing the
					// template rows below it down. After the increments, row therefore lands on
					// the template's next line, which is where section 2's subtotal goes.
					var _grp = grp.Where(w => w.GroupNum == grpList[grp_i]).ToList();

					// Вывод заголовка
					sheet.Range["A" + row.ToString()].EntireRow.Insert();
					sheet.Range["A" + row.ToString()].EntireRow.Font.Bold = true;
					// The header text spans A:L merged, and the group's own total goes in column
					// M.
					sheet.Range["A" + row.ToString() + ":L" + row.ToString()].Merge();
					sheet.Range["A" + row.ToString()].Value = String.Format("{0}.{1} Группа № {2}", type_i + 1, grp_i + 1, grpList[grp_i]);
					sheet.Range["M" + row.ToString()].Value = _grp.Sum(s => s.SumEco);
					row++;

					// Перебираем товары
					for (int i = 0; i < _grp.Count; i++)
					{
						// Вывод строки с товаром
						sheet.Range["A" + row.ToString()].EntireRow.Insert();
						sheet.Range["A" + row.ToString()].EntireRow.Font.Bold = false;
						sheet.Range["A" + row.ToString() + ":B" + row.ToString()].Merge();
						// Item numbers combine section, group position and item position, so the
						// third item of the second group in section 1 is "1.2.3". Within a group,
						// items keep the order GetData returned.
						sheet.Range["A" + row.ToString()].Value = String.Format("{0}.{1}.{2}", type_i + 1, grp_i + 1, i + 1);
						sheet.Range["C" + row.ToString()].Value = _grp[i].OkpdName;
						sheet.Range["D" + row.ToString()].Value = _grp[i].OkpdCode;
						sheet.Range["E" + row.ToString()].Value = _grp[i].TnvdName;
						sheet.Range["F" + row.ToString()].Value = _grp[i].TnvdCode;
						sheet.Range["G" + row.ToString()].Value = _grp[i].GoodsValue;
						sheet.Range["H" + row.ToString()].Value = _grp[i].Ratio;
						sheet.Range["I" + row.ToString()].Value = _grp[i].GoodsUtilValue;
						sheet.Range["J" + row.ToString()].Value = _grp[i].WasteUtilValue;
						sheet.Range["K" + row.ToString()].Value = _grp[i].WasteNNUtilValue;
						sheet.Range["L" + row.ToString()].Value = _grp[i].Rate;
						sheet.Range["M" + row.ToString()].Value = _grp[i].SumEco;
						row++;
					}
				}
			}

			// Устанавливаем границы таблицы
			if (rpt.Rows.Count > 0)
			{
				// The bordered range runs from row 40 to row-1, the last row the loops wrote. Row
				// heights are then auto-fitted to their content.
				var _rng = sheet.Range["A40:M" + (row - 1).ToString()];
				_rng.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
				_rng.Rows.AutoFit();
			}

			// The signature cells follow the table at a fixed offset. If the last item went to row
			// 45, row is 46, so the official's data goes in G51 and J51 and the date in M54.
			row += 5;
			sheet.Range["G" + row.ToString()].Value = rpt.Official;
			sheet.Range["J" + row.ToString()].Value = rpt.FioOfficial;
			if (rpt.CreateDate.HasValue)
				sheet.Range["M" + (row + 3).ToString()].Value = rpt.CreateDate.Value.ToString("dd.MM.yyyy");

			// FileFormat.Excel8 writes the legacy binary .xls format to fileName.
			xls.SaveAs(fileName, FileFormat.Excel8);
		}
		#endregion


		#region Отчет для расчета утилизационного сбора с 1 августа 2018
		/// <summary>
		/// Создает Excel файл c отчетом для расчета утилизационного сбора с 1 августа 2018
		/// </summary>
		/// <param name="rptId">Идентификатор отчета</param>
		/// <param name="fileName">Имя файла</param>
		public void ExportCalcUtil2018(String rptId, string fileName)
		{
			// This is the same template resource that ExportCalcUtil uses, so both reports share
			// one layout.
			Stream sXLS = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.RptCalcUtil.xls");
			byte[] byteArray = new byte[sXLS.Length];
			sXLS.Read(byteArray, 0, (int)sXLS.Length);

			IWorkbook xls = SpreadsheetGear.Factory.GetWorkbookSet().Workbooks.OpenFromMemory(byteArray);
			IWorksheet sheet = xls.Worksheets[0];

			RptCalcUtil rpt = RptCalcUtil.GetData(rptId);

			// Получаем признак производителя (1 - производитель, 2 - импортер)
			string type = "производитель и импортер";
			switch (rpt.Type)
			{
				case 0:
					throw new Exception("Организация должна быть производителем или импортером!");
				case 1:
					type = "производитель";
					break;
				case 2:
					type = "импортер";
					break;
				default:
					break;
			}

			// Заполняем данные о плательщике
			sheet.Range["H7"].Value = rpt.Year;
			sheet.Range["E9"].Value = rpt.RPN;

        
			// Заполняем данные о плательщике
			sheet.Range["J14"].Value = type;
			if (rpt.Inn.Length == 10)
			{
				sheet.Range["J16"].Value = rpt.FName + " " + rpt.SName;
				sheet.Range["J17"].Value = rpt.Inn;
				sheet.Range["J18"].Value = rpt.Kpp;
				sheet.Range["J19"].Value = rpt.Address;
				sheet.Range["J20"].Value = rpt.Ogrn;
				sheet.Range["J21"].Value = rpt.EgrulipStr;
			}
			else
			{
				sheet.Range["J23"].Value = rpt.FName;
				sheet.Range["J24"].Value = rpt.Inn;
				sheet.Range["J25"].Value = rpt.Address;
				sheet.Range["J26"].Value = rpt.Ogrn;
				sheet.Range["J27"].Value = rpt.EgrulipStr;
			}
			sheet.Range["J28"].Value = rpt.Okved;
			sheet.Range["J29"].Value = rpt.Okato;
			sheet.Range["J30"].Value = rpt.Oktmo;
			sheet.Range["J31"].Value = rpt.Contacts;

			int row = 38;
			// As in ExportCalcUtil, this grand total includes rows of every Type, while the loop
			// below lists only Types 0 and 1.
			sheet.Range["M37"].Value = rpt.Rows.Sum(s => s.SumEco);

			// Перебираем группы товара и его упаковки
			for (byte type_i = 0; type_i < 2; type_i++)
			{
				var grp = rpt.Rows.Where(w => w.Type == type_i).ToList();
				var grpList = grp.Select(s => s.GroupNum).Distinct().ToList();

				grpList.Sort(); // на всякий случай сортируем пришедшие в БД группы

				// Выводим сумму НПВ за группу товара или его упаковки
				sheet.Range["M" + row.ToString()].Value = grp.Sum(s => s.SumEco);
				row++;

				// Перебираем номера групп
				for (int grp_i = 0; grp_i < grpList.Count; grp_i++)
				{
					var _grp = grp.Where(w => w.GroupNum == grpList[grp_i]).ToList();

					// Вывод заголовка
					sheet.Range["A" + row.ToString()].EntireRow.Insert();
					sheet.Range["A" + row.ToString()].EntireRow.Font.Bold = true;
					sheet.Range["A" + row.ToString() + ":L" + row.ToString()].Merge();
					// _grp cannot be empty, because its group number was taken from grp. First()
					// therefore does not throw and gives the same number as grpList[grp_i].
					sheet.Range["A" + row.ToString()].Value = String.Format("{0}.{1} Группа № {2}", type_i + 1, grp_i + 1, _grp.First().GroupNum);
					sheet.Range["M" + row.ToString()].Value = _grp.Sum(s => s.SumEco);
					row++;

					// Перебираем товары
					for (int i = 0; i < _grp.Count; i++)
					{
						// Вывод строки с товаром
						sheet.Range["A" + row.ToString()].EntireRow.Insert();
						sheet.Range["A" + row.ToString()].EntireRow.Font.Bold = false;
						sheet.Range["A" + row.ToString() + ":B" + row.ToString()].Merge();
						sheet.Range["A" + row.ToString()].Value = String.Format("{0}.{1}.{2}", type_i + 1, grp_i + 1, i + 1);
						// When both OkpdCode and TnvdCode are null, column C shows PackMaterial
						// instead of OkpdName. A row with either code set keeps OkpdName.
						sheet.Range["C" + row.ToString()].Value = ((_grp[i].OkpdCode == null && _grp[i].TnvdCode == null) ? _grp[i].PackMaterial : _grp[i].OkpdName); ;
						sheet.Range["D" + row.ToString()].Value = _grp[i].OkpdCode;
						sheet.Range["E" + row.ToString()].Value = _grp[i].TnvdName;
						sheet.Range["F" + row.ToString()].Value = _grp[i].TnvdCode;
						sheet.Range["G" + row.ToString()].Value = _grp[i].GoodsValue;
						sheet.Range["H" + row.ToString()].Value = _grp[i].Ratio;
						sheet.Range["I" + row.ToString()].Value = _grp[i].GoodsUtilValue;
						sheet.Range["J" + row.ToString()].Value = _grp[i].WasteUtilValue;
						sheet.Range["K" + row.ToString()].Value = _grp[i].WasteNNUtilValue;
						sheet.Range["L" + row.ToString()].Value = _grp[i].Rate;
						sheet.Range["M" + row.ToString()].Value = _grp[i].SumEco;
						row++;
					}
				}
			}

			// Устанавливаем границы таблицы
			if (rpt.Rows.Count > 0)
			{
				// The border and auto-fit range is computed the same way as in ExportCalcUtil,
				// from row 40 to the last inserted row.
				var _rng = sheet.Range["A40:M" + (row - 1).ToString()];
				_rng.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
				_rng.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
				_rng.Rows.AutoFit();
			}

			// The signature block follows the table at the same offsets as in ExportCalcUtil: five
			// rows for the official and three more for the date.
			row += 5;
			sheet.Range["G" + row.ToString()].Value = rpt.Official;
			sheet.Range["J" + row.ToString()].Value = rpt.FioOfficial;
			if (rpt.CreateDate.HasValue)
				sheet.Range["M" + (row + 3).ToString()].Value = rpt.CreateDate.Value.ToString("dd.MM.yyyy");

			xls.SaveAs(fileName, FileFormat.Excel8);
		}
		#endregion
	}


}
