/*
 * Fills an embedded Excel template with one object's data (organisation details, production and
 * tech-use tables, and repeated emission, water and waste blocks) and saves it, and also builds
 * export file names. ExportObjTerr writes scalar fields into fixed cells, mostly through
 * AppendText. It then inserts and fills variable-length rows, carrying a running row offset
 * (prodCount) so that each later template row is addressed below whatever was inserted above it.
 * GetFileName loads a few fields for a document id and joins them into a name ending in .xls.
 * List2Array and CreateCells are standalone range helpers.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa;
using System.IO;
using FenbeZa.BusinessLayer;
using BelneVia.Model;
using System.Reflection;
using System.Text.RegularExpressions;
using SpreadsheetGear;
using DalsaZo;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia
{
    /// <summary>
    /// Класс для выгрузки данных в Excel
    /// </summary>
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        /// <summary>
        /// Печать карточки объекта размещения отходов - полигона
        /// </summary>
        /// <param name="objId">id объекта</param>
        /// <param name="fileName">Полное имя файла для сохранения результатов печати</param>
        public void ExportObjTerr(string objId, string fileName)
        {
            // The template is an embedded resource of the BelneVia assembly. Its bytes are copied
            // into a buffer so SpreadsheetGear can open the workbook from memory rather than from
            // a file.
            Stream stream = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.ObjTerr.xls");
            byte[] buf = new byte[stream.Length];
            stream.Read(buf, 0, (int)stream.Length);
            IWorkbook workbook = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(buf);
            IWorksheet sheet = workbook.Worksheets[0];
            ObjTerr data = ObjTerr.GetData(objId);
            // prodCount starts as the number of production rows and is then reused as the running
            // total of rows inserted so far. Every row index after the production table adds it,
            // so any change to an insert must keep this sum in step.
            int prodCount = data.ProductionData.Count();
            // Scalar fields above row 42 sit above every insertion, so their addresses never
            // shift. AppendText adds text after the cell's existing content, while plain Value
            // assignments overwrite the cell.
            AppendText(sheet.Range["A10"], data.OrgName);
            AppendText(sheet.Range["A12"], data.Address);
            sheet.Range["W14"].Value = data.Phone;
            sheet.Range["H16"].Value = data.EntryDate;
            sheet.Range["T16"].Value = data.Ogrn;
            sheet.Range["J18"].Value = data.RegDate;
            sheet.Range["U18"].Value = data.Inn;
            sheet.Range["U19"].Value = data.Kpp;
            sheet.Range["B21"].Value = data.EgrulipDate;
            sheet.Range["N21"].Value = data.EgrulipNum;
            sheet.Range["G23"].Value = data.Okpo;
            // The comma appears only when both parts are non-null, and string concatenation turns
            // a null part into nothing. For example, a chief with no post gives just the chief's
            // name.
            AppendText(sheet.Range["A24"], data.Chief + (data.Chief != null && data.ChiefPost != null ? ", " : "") + data.ChiefPost);
            AppendText(sheet.Range["C29"], data.Name);
            AppendText(sheet.Range["A32"], data.Location);
            sheet.Range["Q33"].Value = data.ExplDate;
            sheet.Range["T34"].Value = data.AreaTypeStr;
            AppendText(sheet.Range["A37"], data.Okved);
            AppendText(sheet.Range["A42"], data.UseWaterRec);
            AppendText(sheet.Range["A45"], data.DeclCategoryStr);
            AppendText(sheet.Range["A47"], data.CriteriaDescr);
            // This overwrites the cell and underlines all of it, unlike AppendText, which
            // underlines only the added tail.
            sheet.Range["A53"].Value = data.EnvMonLevelStr;
            sheet.Range["A53"].Font.Underline = UnderlineStyle.Single;
            int i;
            if (prodCount > 0)
            {
                // Inserts prodCount rows starting at one-based row 42, which is zero-based row 41
                // in the Cells[row, col] calls below. For prodCount 3, rows 42 to 44 are inserted
                // and the template rows from 42 on move down by 3.
                sheet.Cells["42:" + (41 + prodCount)].Insert();//42 строка
                IRange cells = sheet.Cells[41, 0, 40 + prodCount, 0];
                cells.NumberFormat = "@";
                for (int j = 0; j < prodCount; j++)
                {
                    //41 строка
                    i = 41 + j;
                    // Each new row merges the same column groups: A-D, E-T, U-V, W-Z and AA-AE.
                    // Each ProductionData row therefore needs at least five entries, indexed 0 to
                    // 4.
                    sheet.Cells[i, 0, i, 3].Merge();
                    sheet.Cells[i, 4, i, 19].Merge();
                    sheet.Cells[i, 20, i, 21].Merge();
                    sheet.Cells[i, 22, i, 25].Merge();
                    sheet.Cells[i, 26, i, 30].Merge();
                    sheet.Range[i, 0].Value = data.ProductionData[j][0];
                    sheet.Range[i, 4].Value = data.ProductionData[j][1];
                    sheet.Range[i, 20].Value = data.ProductionData[j][2];
                    sheet.Range[i, 22].Value = data.ProductionData[j][3];
                    sheet.Range[i, 26].Value = data.ProductionData[j][4];
                }
                // Font size and thin borders are applied only to the inserted rows, across
                // zero-based columns 0 to 30.
                IRange range = sheet.Cells[41, 0, 40 + prodCount, 30];
                range.Font.Size = 10;
                range.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
            }
            if (data.TechUseData.Count() > 0)
            {
                // The tech-use rows go in at one-based row 52 plus the production rows already
                // added. That is zero-based 51 + prodCount, the same row the loop fills first.
                sheet.Cells[(52 + prodCount).ToString() + ":" + (51 + data.TechUseData.Count() + prodCount)].Insert();
                for (int j = 0; j < data.TechUseData.Count(); j++)
                {
                    // Each tech-use row merges A-K, L-T and U-AE and takes three values.
                    i = 51 + prodCount + j;
                    sheet.Cells[i, 0, i, 10].Merge();
                    sheet.Cells[i, 11, i, 19].Merge();
                    sheet.Cells[i, 20, i, 30].Merge();
                    sheet.Range[i, 0].Value = data.TechUseData[j][0];
                    sheet.Range[i, 11].Value = data.TechUseData[j][1];
                    sheet.Range[i, 20].Value = data.TechUseData[j][2];
                }
                IRange range = sheet.Cells[51 + prodCount, 0, 50 + prodCount + data.TechUseData.Count(), 30];
                range.Font.Size = 10;
                range.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                range.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                // From here on, prodCount counts production and tech-use rows together.
                prodCount += data.TechUseData.Count();
            }
            // The first emission block is six template rows (zero-based 55 to 60 plus offset). For
            // n objects, 6 × (n − 1) rows are inserted just below it and the block is copied into
            // each new slot. With n = 3, twelve rows go in and the copies land 6 and 12 rows
            // lower.
            if (data.EmissObjList.Count > 1)
                sheet.Cells[(62 + prodCount).ToString() + ":" + (61 + prodCount + 6 * (data.EmissObjList.Count - 1))].Insert();
            for (int j = 1; j < data.EmissObjList.Count; j++)
                sheet.Cells[55 + prodCount, 0, 60 + prodCount, 30].Copy(
                    sheet.Cells[55 + prodCount + 6 * j, 0, 60 + prodCount + 6 * j, 30]);
            // The offset grows by 6 for each object after the first, so when the loop ends
            // prodCount has grown by 6 × (n − 1), exactly the number of rows inserted above.
            for (int i1 = 0; i1 < data.EmissObjList.Count; i1++)
            {
                if (i1 > 0) prodCount += 6;
                AppendText(sheet.Range[55 + prodCount, 0], data.EmissObjList[i1].TypeStr);
                AppendText(sheet.Range[56 + prodCount, 0], CommonHelper.Concat(" ", data.EmissObjList[i1].OrdNum.ToString(), data.EmissObjList[i1].Iski));
                AppendText(sheet.Range[57 + prodCount, 0], data.EmissObjList[i1].TechUse);
                AppendText(sheet.Range[58 + prodCount, 0], data.EmissObjList[i1].Coord);
                AppendText(sheet.Range[59 + prodCount, 0], data.EmissObjList[i1].Size);
                AppendText(sheet.Range[60 + prodCount, 0], data.EmissObjList[i1].GVS);
            }
            // The second emission block is four rows (zero-based 62 to 65 plus offset) and is
            // expanded the same way with 4 × (n − 1) rows. The first row of each copy is set to
            // height 32.
            if (data.EmissObjList.Count > 1)
                sheet.Cells[(67 + prodCount).ToString() + ":" + (66 + prodCount + 4 * (data.EmissObjList.Count - 1))].Insert();
            for (int j = 1; j < data.EmissObjList.Count; j++)
            {
                sheet.Cells[62 + prodCount, 0, 65 + prodCount, 30].Copy(
                    sheet.Cells[62 + prodCount + 4 * j, 0, 65 + prodCount + 4 * j, 30]);
                sheet.Range[62 + prodCount + 4 * j, 0].RowHeight = 32;
            }
            for (int i1 = 0; i1 < data.EmissObjList.Count; i1++)
            {
                // Object i1 uses the block four rows below the previous one, plus any fact rows
                // the previous objects inserted.
                if (i1 > 0) prodCount += 4;
                AppendText(sheet.Range[63 + prodCount, 0], data.EmissObjList[i1].EmissPower);
                AppendText(sheet.Range[64 + prodCount, 0], CommonHelper.NumToStr(data.EmissObjList[i1].PercPng));
                AppendText(sheet.Range[65 + prodCount, 0], CommonHelper.NumToStr(data.EmissObjList[i1].MogCO2));
                if (data.EmissObjList[i1].EmissFact.Count() > 0)
                {
                    // Fact rows are inserted at one-based row 64 + offset, which is zero-based 63,
                    // the row EmissPower was just written to. EmissPower, PercPng and MogCO2
                    // therefore move down below the facts. With two facts, EmissPower ends up at
                    // zero-based 65 + offset.
                    sheet.Cells[(64 + prodCount).ToString() + ":" + (63 + data.EmissObjList[i1].EmissFact.Count() + prodCount)].Insert();
                    // The numeric columns 24 to 30 of the fact rows always show at least one
                    // decimal place, and more digits when the value has them.
                    sheet.Cells[63 + prodCount, 24, 62 + data.EmissObjList[i1].EmissFact.Count() + prodCount, 30].NumberFormat = "######0.0##############";
                    for (int j = 0; j < data.EmissObjList[i1].EmissFact.Count(); j++)
                    {
                        i = 63 + prodCount + j;
                        sheet.Cells[i, 0, i, 3].Merge();
                        sheet.Cells[i, 4, i, 23].Merge();
                        sheet.Cells[i, 24, i, 30].Merge();
                        sheet.Range[i, 0].Value = data.EmissObjList[i1].EmissFact[j][0];
                        sheet.Range[i, 4].Value = data.EmissObjList[i1].EmissFact[j][1];
                        sheet.Range[i, 24].Value = data.EmissObjList[i1].EmissFact[j][2];
                    }
                    IRange range = sheet.Cells[63 + prodCount, 0, 62 + prodCount + data.EmissObjList[i1].EmissFact.Count(), 30];
                    range.Font.Size = 10;
                    range.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                    // Adding the fact count keeps the blocks of later objects reachable through
                    // prodCount. Those blocks were copied before this insert and have moved down
                    // by the same amount.
                    prodCount += data.EmissObjList[i1].EmissFact.Count();
                }
            }
            // Water objects follow the same pattern with a five-row block (zero-based 67 to 71).
            // The fourth row of each copy is given height 47 and is not written by the fill loop.
            if (data.WaterObjList.Count > 1)
                sheet.Cells[(73 + prodCount).ToString() + ":" + (72 + prodCount + 5 * (data.WaterObjList.Count - 1))].Insert();
            for (int j = 1; j < data.WaterObjList.Count; j++)
            {
                sheet.Cells[67 + prodCount, 0, 71 + prodCount, 30].Copy(
                    sheet.Cells[67 + prodCount + 5 * j, 0, 71 + prodCount + 5 * j, 30]);
                sheet.Range[70 + prodCount + 5 * j, 0].RowHeight = 47;
            }
            for (int i1 = 0; i1 < data.WaterObjList.Count; i1++)
            {
                if (i1 > 0) prodCount += 5;
                AppendText(sheet.Range[67 + prodCount, 0], data.WaterObjList[i1].OrdNum.ToString());
                AppendText(sheet.Range[68 + prodCount, 0], data.WaterObjList[i1].Coord);
                AppendText(sheet.Range[69 + prodCount, 0], data.WaterObjList[i1].Descr);
                AppendText(sheet.Range[71 + prodCount, 0], data.WaterObjList[i1].Lim);
                if (data.WaterObjList[i1].WaterFact.Count() > 0)
                {
                    // The insert lands at zero-based 71 + offset, the Lim row, so Lim moves below
                    // the WaterFact rows. Each fact row merges A-V and W-AE, and its second value
                    // goes into the numeric column W.
                    sheet.Cells[(72 + prodCount).ToString() + ":" + (71 + data.WaterObjList[i1].WaterFact.Count() + prodCount)].Insert();
                    sheet.Cells[71 + prodCount, 22, 70 + data.WaterObjList[i1].WaterFact.Count() + prodCount, 30].NumberFormat = "##########0.0###########";
                    for (int j = 0; j < data.WaterObjList[i1].WaterFact.Count(); j++)
                    {
                        i = 71 + prodCount + j;
                        sheet.Cells[i, 0, i, 21].Merge();
                        sheet.Cells[i, 22, i, 30].Merge();
                        sheet.Range[i, 0].Value = data.WaterObjList[i1].WaterFact[j][0];
                        sheet.Range[i, 22].Value = data.WaterObjList[i1].WaterFact[j][1];
                    }
                    IRange range = sheet.Cells[71 + prodCount, 0, 70 + prodCount + data.WaterObjList[i1].WaterFact.Count(), 30];
                    range.Font.Size = 10;
                    range.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                    prodCount += data.WaterObjList[i1].WaterFact.Count();
                }
            }
            // Waste objects use a four-row block (zero-based 73 to 76). Row 74 of each copy gets
            // height 46 and is left unwritten here.
            if (data.WasteObjList.Count > 1)
                sheet.Cells[(78 + prodCount).ToString() + ":" + (77 + prodCount + 4 * (data.WasteObjList.Count - 1))].Insert();
            for (int j = 1; j < data.WasteObjList.Count; j++)
            {
                sheet.Cells[73 + prodCount, 0, 76 + prodCount, 30].Copy(
                    sheet.Cells[73 + prodCount + 4 * j, 0, 76 + prodCount + 4 * j, 30]);
                sheet.Range[74 + prodCount + 4 * j, 0].RowHeight = 46;
            }
            for (int i1 = 0; i1 < data.WasteObjList.Count; i1++)
            {
                if (i1 > 0) prodCount += 4;
                AppendText(sheet.Range[73 + prodCount, 0], data.WasteObjList[i1].Name);
                AppendText(sheet.Range[75 + prodCount, 0], data.WasteObjList[i1].Coord);
                AppendText(sheet.Range[76 + prodCount, 0], data.WasteObjList[i1].GRORONum);
                if (data.WasteObjList[i1].WasteFact.Count() > 0)
                {
                    // The insert at zero-based 75 + offset pushes the Coord and GRORONum rows
                    // below the WasteFact rows. Those rows fill four merged groups: A-D, E-I, J-Y
                    // and Z-AE.
                    sheet.Cells[(76 + prodCount).ToString() + ":" + (75 + data.WasteObjList[i1].WasteFact.Count() + prodCount)].Insert();
                    sheet.Cells[75 + prodCount, 25, 74 + data.WasteObjList[i1].WasteFact.Count() + prodCount, 30].NumberFormat = "##########0.0###########";
                    for (int j = 0; j < data.WasteObjList[i1].WasteFact.Count(); j++)
                    {
                        i = 75 + prodCount + j;
                        sheet.Cells[i, 0, i, 3].Merge();
                        sheet.Cells[i, 4, i, 8].Merge();
                        sheet.Cells[i, 9, i, 24].Merge();
                        sheet.Cells[i, 25, i, 30].Merge();
                        sheet.Range[i, 0].Value = data.WasteObjList[i1].WasteFact[j][0];
                        sheet.Range[i, 4].Value = data.WasteObjList[i1].WasteFact[j][1];
                        sheet.Range[i, 9].Value = data.WasteObjList[i1].WasteFact[j][2];
                        sheet.Range[i, 25].Value = data.WasteObjList[i1].WasteFact[j][3];
                    }
                    IRange range = sheet.Cells[75 + prodCount, 0, 74 + prodCount + data.WasteObjList[i1].WasteFact.Count(), 30];
                    range.Font.Size = 10;
                    range.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.EdgeTop].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                    range.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                    prodCount += data.WasteObjList[i1].WasteFact.Count();
                }
            }
            // The closing fields sit at their template rows shifted by the total of every row
            // inserted above: production, tech-use, repeated blocks and fact rows.
            AppendText(sheet.Range[79 + prodCount, 0], data.Gee);
            AppendText(sheet.Range[81 + prodCount, 0], data.EmissDocs);
            AppendText(sheet.Range[82 + prodCount, 0], data.WaterDocs);
            AppendText(sheet.Range[83 + prodCount, 0], data.WasteDocs);
            AppendText(sheet.Range[86 + prodCount, 0], data.ProgIECtrl);
            AppendText(sheet.Range[87 + prodCount, 0], data.ReduceAction);
            AppendText(sheet.Range[89 + prodCount, 0], data.DispMeansEmiss);
            AppendText(sheet.Range[90 + prodCount, 0], data.MeasuringEmiss);
            AppendText(sheet.Range[92 + prodCount, 0], data.DispMeansWater);
            AppendText(sheet.Range[93 + prodCount, 0], data.MeasuringWater);
            AppendText(sheet.Range[95 + prodCount, 0], data.DispMeansWaste);
            AppendText(sheet.Range[96 + prodCount, 0], data.EnvMonitor);

            // Saves in the binary Excel 97-2003 (.xls) format to the given path.
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

        /// <summary>
        /// Добавляет в ячейку текст, выделенный подчеркиванием
        /// </summary>
        /// <param name="range">Ячейка</param>
        /// <param name="text">Текст</param>
        private void AppendText(IRange range, string text)
        {
            // Null or empty text leaves the cell, its formatting and the row height unchanged.
            if (string.IsNullOrEmpty(text)) return;
            // The cell's existing content is kept, and its length marks where the underline
            // starts.
            string text2 = (range.Value ?? "").ToString();
            int length = text2.Length;
            text2 += text;
            // Excel limits a cell to 32767 characters, so a longer result is cut to 32764
            // characters plus "...", exactly 32767. For example, a 10-character label plus 40000
            // characters of text gives 32767.
            range.Value = text2.Length > 32767 ? text2.Substring(0, 32764) + "..." : text2;
            // Underlines from the old length to the end of the stored value, so only the appended
            // text is underlined. For example, existing "Name: " (6 chars) plus "Lake" underlines
            // characters 6 to 9.
            range.GetCharacters(length, range.Value.ToString().Length - length).Font.Underline = UnderlineStyle.Single;
            // The full text is also copied into zero-based column 51 of the same row before the
            // row is auto-fitted.
            range.Worksheet.Range[range.Row, 51].Value = range.Value;
            // AutoFit recalculates the row height from the row's contents after the new text is in
            // place.
            range.EntireRow.AutoFit();
        }

        /// <summary>
        /// Получить имя файла для выгрузки данных 
        /// </summary>
        /// <returns>Имя файла</returns>
        public string GetFileName(string id, byte type)
        {
            string fileName = string.Empty;
            ExpParam data = null;
            // type selects the source record: 0 is a payment calculation, 3, 4, 14, 15, 16 and 25
            // are reports, and 20 is an object. Only these cases fill data, and everything after
            // the switch reads it.
            switch (type)
            {
                case 0:
                    data = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment<ExpParam>(id, t => new ExpParam
                    {
                        OrgName = t.Organization.Sname.Trim(),
                        Year = t.RptYear,
                        Period = t.RptPeriod,
                        TypeDoc = t.TypeDoc,
                        RPNId = t.RPNId
                    });
                    break;
                case 3:
                case 4:
                case 14:
                case 15:
                case 16:
                case 25:
                    // For closed reports, the name stored on the report is used instead of the
                    // organisation's short name.
                    data = ApplicationFacade.TheBusinessLayer.RptBaseLogic.GetRpt<ExpParam>(id, t => new ExpParam
                    {
                        OrgName = (t.RptClose ? t.SName : t.Organization.Sname).Trim(),
                        Year = t.DocYear,
                        RPNId = t.RPNId
                    });
                    break;
                case 20:
                    // Year is the current year. The code is the first two characters of the OKATO
                    // code, or "00" when that code is "0".
                    data = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject<ExpParam>(id, t => new ExpParam
                    {
                        OrgName = t.Organization.Sname.Trim(),
                        Year = (short)DateTime.Now.Year,
                        RPNId = t.Okato.Code == "0" ? "00" : t.Okato.Code.Substring(0, 2)
                    });
                    break;
            }
            // Type 20 uses its two-character code directly as the prefix. Other types take two
            // characters from each OKATO code linked to the RPN id, so codes starting 45 and 46
            // give "45-46-".
            if (type == 20)
            {
                fileName = data.RPNId;
            }
            else
                foreach (var item in ApplicationFacade.TheBusinessLayer.GeneralLogic.GetOkatosByRPN<string>(data.RPNId, t => from a in t select a.Code))
                {
                    fileName += item.Substring(0, 2) + "-";
                }
            // Drops trailing dashes and adds an underscore, so "45-46-" becomes "45-46_". An empty
            // prefix adds nothing.
            if (!string.IsNullOrEmpty(fileName))
                fileName = fileName.TrimEnd(new char[] { '-' }) + "_";
            // Adds a short tag per type. Types 1, 2 and 17 to 19 add none.
            switch (type)
            {
                case 0: fileName += "рсч_"; break;
                case 1: break;
                case 2: break;
                case 3: fileName += "2тпо_"; break;
                case 4: fileName += "мсп_"; break;
                case 14: fileName += "рэс_"; break;
                case 15: fileName += "дкт_"; break;
                case 16: fileName += "утл_"; break;
                case 17: break;
                case 18: break;
                case 19: break;
                case 20: fileName += "онв_"; break;
                case 25: fileName += "2тпр_"; break;
            }
            // Characters not allowed in Windows file names are removed from the organisation name,
            // which is then cut to 25 characters.
            string regexString = Regex.Replace(data.OrgName, @"[/?\\:*""><|]", string.Empty,
                RegexOptions.None | RegexOptions.Compiled);
            fileName += regexString.Length > 25 ? regexString.Substring(0, 25) : regexString;
            fileName += "_";
            fileName += data.Year + "_";
            if (type == 0)
            {
                // For type 0, the period name comes from the first GetEntypes entry (argument 7)
                // whose Code equals the period. A TypeDoc of 2 also appends "кор_".
                fileName += ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes(f => f.Where(a => a.Code == data.Period), 7).FirstOrDefault().Name;
                fileName += "_";

                if (data.TypeDoc == 2)
                {
                    fileName += "кор_";
                }
            }

            // The time stamp uses dashes and an underscore instead of slashes and colons, so it
            // stays valid in a file name and differs from one second to the next.
            fileName += System.DateTime.Now.ToString("dd-MM-yyyy_HH-mm-ss");

            // The result has the shape prefix_tag_name_year_[period_]timestamp.xls.
            return fileName + ".xls";
        }

        /// <summary>
        /// Преобразование List to Array
        /// </summary>
        private object[,] List2Array<T>(List<T> aList)
        {
            // GetRow is found by reflection on each element's runtime type, so T needs no common
            // interface, but every element must expose a parameterless GetRow returning object[].
            // The column count comes from the first element, so the list must not be empty. Later
            // rows longer than the first are cut to its width.
            int column = ((object[])(aList[0].GetType().GetMethod("GetRow").Invoke(aList[0],null))).Count();
            object[,] array = new object[aList.Count, column];
            for (int i = 0; i < aList.Count; i++)
            {
                object[] tmp = (object[])aList[i].GetType().GetMethod("GetRow").Invoke(aList[i], null);
                for (int j = 0; j < column; j++)
                    array[i, j] = tmp[j];
            }
            return array;
        }

        /// <summary>
        /// Ячейки заполняются 1м текстом на 3 столбца
        /// </summary>
        /// <param name="range">Ячейки</param>
        private void CreateCells(IRange range)
        {
            // Merges the range's first row into groups of three columns starting at column 0. For
            // example, six columns give two merged cells, 0-2 and 3-5.
            for (byte i = 0; i < range.ColumnCount; i += 3)
                range[0, i, 0, i + 2].Merge();
            // Continuous lines go on the outer edges and between rows; inside vertical lines are
            // not set.
            range.Borders[BordersIndex.EdgeBottom].LineStyle = LineStyle.Continuous;
            range.Borders[BordersIndex.EdgeLeft].LineStyle = LineStyle.Continuous;
            range.Borders[BordersIndex.EdgeRight].LineStyle = LineStyle.Continuous;
            range.Borders[BordersIndex.EdgeTop].LineStyle = LineStyle.Continuous;
            range.Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.Continuous;
        }
    }
}
