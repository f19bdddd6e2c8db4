/*
 * Fills Excel report templates embedded in the BelneVia assembly with goods report data from
 * RptGoods.GetData, then saves the result as an Open XML workbook. Both methods follow the same
 * path. Each copies the template resource into a byte array and opens it with SpreadsheetGear. It
 * then appends organisation details to labelled cells on the first worksheet and writes two tables
 * (rows of Type 0, then Type 1) into the second worksheet by inserting rows. Last, it places the
 * signer and date below the tables. ExportGoods writes each table as one bulk array into a fixed
 * layout, while ExportGoods2018 writes cell by cell, grouped by GroupNum with a header row per
 * group, and tracks the moving row position in startRow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using System.IO;
using System.Reflection;
using BelneVia.Model;
using SpreadsheetGear;


namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {

        /// <summary>
        /// Builds the older-layout report. Every cell address below is tied to the RptGoods.xls
        /// template: the label text already in a cell is kept and data is appended after it, so
        /// moving a label in the template means changing the address here.
        /// </summary>
        public void ExportGoods(string rptId, string fileName)
        {
            // Reads the whole embedded template into memory so SpreadsheetGear can open it from
            // bytes; output goes to fileName, so the resource itself is never modified.
            System.IO.Stream res = System.Reflection.Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.RptGoods.xls");
            byte[] response = new byte[res.Length];
            res.Read(response, 0, (int)res.Length);
            IWorkbook book = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(response);
            IWorksheet sheet = book.Worksheets[0];
            RptGoods rptData;
            rptData = RptGoods.GetData(rptId);

            string typeString = "производителе и импортере";
            // Type 0 aborts the export with an exception before anything is saved; 1 and 2 pick a
            // single label, and any other value keeps the combined label set above.
            switch (rptData.Type)
            {
                case 0:
                    throw new Exception("Организация должна быть производителем или импортером!");
                case 1:
                    typeString = "производителе";
                    break;
                case 2:
                    typeString = "импортере";
                    break;
            }

            IRange cRange = sheet.Range["A2"];
            // Appends to the template text already in the cell rather than replacing it, e.g. the
            // A2 label followed by the year and " год".
            cRange.Value = cRange.Value + rptData.Year.ToString() + " год";
            cRange = sheet.Range["A4"];
            cRange.Value = cRange.Value + rptData.RPN;

            // Both A7 and A13 get the "#" placeholder replaced before the branch below, so both
            // headings carry the label whichever block is filled; this must come first because the
            // branch appends data after the heading text.
            sheet.Range["A7"].Value = sheet.Range["A7"].Value.ToString().Replace("#", typeString);
            sheet.Range["A13"].Value = sheet.Range["A13"].Value.ToString().Replace("#", typeString);


            // A 10-character Inn selects the first block (A7–A12), which also writes SName and
            // Kpp; any other length selects the second block (A13–A17), which writes neither. A
            // null Inn throws here.
            if (rptData.Inn.Length == 10)
            {

                cRange = sheet.Range["A7"];
                cRange.Value = cRange.Value + rptData.FName + " " + rptData.SName;
                cRange = sheet.Range["A8"];
                cRange.Value = cRange.Value + rptData.Inn;
                cRange = sheet.Range["A9"];
                cRange.Value = cRange.Value + rptData.Kpp;
                cRange = sheet.Range["A10"];
                cRange.Value = cRange.Value + rptData.Address;
                cRange = sheet.Range["A11"];
                cRange.Value = cRange.Value + rptData.Ogrn;
                cRange = sheet.Range["A12"];
                cRange.Value = cRange.Value + rptData.EgrulipStr;
            }
            else
            {
                cRange = sheet.Range["A13"];
                cRange.Value = cRange.Value + rptData.FName;
                cRange = sheet.Range["A14"];
                cRange.Value = cRange.Value + rptData.Inn;
                cRange = sheet.Range["A15"];
                cRange.Value = cRange.Value + rptData.Address;
                cRange = sheet.Range["A16"];
                cRange.Value = cRange.Value + rptData.Ogrn;
                cRange = sheet.Range["A17"];
                cRange.Value = cRange.Value + rptData.EgrulipStr;
            }

            // These four lines are filled whichever branch ran.
            cRange = sheet.Range["A18"];
            cRange.Value = cRange.Value + rptData.Okved;
            cRange = sheet.Range["A19"];
            cRange.Value = cRange.Value + rptData.Okato;
            cRange = sheet.Range["A20"];
            cRange.Value = cRange.Value + rptData.Oktmo;
            cRange = sheet.Range["A21"];
            cRange.Value = cRange.Value + rptData.Contacts;

            // The tables live on the second worksheet; indices passed to Cells and Range[row, col]
            // from here on are zero-based, so index 7 is Excel row 8.
            sheet = book.Worksheets[1];

            int origRows;
            List<RptGoodsRow> servedRows;

            // origRows remembers how many rows the first table added, because the second table's
            // template rows are pushed down by that many.
            servedRows = rptData.Rows.Where(t => t.Type == 0).ToList();
            origRows = servedRows.Count;
            if (servedRows.Count > 0)
            {
                object[,] bulkData = new object[servedRows.Count, 8];
                for (int i = 0; i < servedRows.Count; i++)
                {
                    // Each pass inserts a fresh row at Excel row 8, pushing the template content
                    // below it down, and merges G:H in that new row so the quantity in column
                    // index 6 spans both; column index 7 of bulkData stays null for this table.
                    sheet.Range["A8"].EntireRow.Insert();
                    sheet.Range["G8:H8"].Merge();
                    bulkData[i, 0] = i + 1;
                    bulkData[i, 1] = servedRows[i].OkpdName;
                    bulkData[i, 2] = servedRows[i].OkpdCode;
                    bulkData[i, 3] = servedRows[i].TnvdName;
                    bulkData[i, 4] = servedRows[i].TnvdCode;
                    bulkData[i, 5] = "кг";
                    bulkData[i, 6] = servedRows[i].GoodsValue;
                }

                // Target block is indices 6 to 5+n across columns A–H; with 3 rows that is Excel
                // rows 7–9. Borders are set first, then the whole array is written in one
                // assignment and row heights are fitted.
                IRange bullkRange = sheet.Cells[6, 0, 5 + servedRows.Count, 7];
                bullkRange.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;


                bullkRange.Value = bulkData;
                bullkRange.Rows.AutoFit();

            }

            // Rows of Type 1 form the second table; rows with any other Type appear in neither
            // table.
            servedRows = rptData.Rows.Where(t => t.Type == 1).ToList();
            if (servedRows.Count > 0)
            {
                object[,] bulkData = new object[servedRows.Count, 8];
                for (int i = 0; i < servedRows.Count; i++)
                {
                    // The insert point and the filled range both shift by origRows. Example: with
                    // origRows = 3 and two Type 1 rows, it inserts twice at index 16 and fills
                    // indices 15–16 (Excel rows 16–17). G holds PackValue and H RePackValue here,
                    // so there is no merge.
                    sheet.Range[13 + origRows, 0].EntireRow.Insert();
                    bulkData[i, 0] = i + 1;
                    bulkData[i, 1] = servedRows[i].OkpdName;
                    bulkData[i, 2] = servedRows[i].OkpdCode;
                    bulkData[i, 3] = servedRows[i].TnvdName;
                    bulkData[i, 4] = servedRows[i].TnvdCode;
                    bulkData[i, 5] = "кг";
                    bulkData[i, 6] = servedRows[i].PackValue;
                    bulkData[i, 7] = servedRows[i].RePackValue;
                }

                IRange bullkRange = sheet.Cells[12 + origRows, 0, 11 + origRows + servedRows.Count, 7];
                bullkRange.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;

                bullkRange.Value = bulkData;
                bullkRange.Rows.AutoFit();
            }


            // The footer offset uses the count of all Rows, not only those inserted: with 3 + 2
            // rows the official's name goes to F22 and the date to A24.
            sheet.Range["F" + (17 + rptData.Rows.Count).ToString()].Value = rptData.FioOfficial;
            // The date is written only when CreateDate has a value, formatted as day.month.year.
            if (rptData.CreateDate != null)
                sheet.Range["A" + (19 + rptData.Rows.Count).ToString()].Value = rptData.CreateDate.Value.ToString("dd.MM.yyyy");


            // Always saved in Open XML format even though the template is .xls; fileName is used
            // as given.
            book.SaveAs(fileName, FileFormat.OpenXMLWorkbook);

        }

        /// <summary>
        /// Builds the 2018 layout from RptGoods2018.xls. The first sheet matches ExportGoods except
        /// that the block for a non-10-character Inn starts one row lower (A14–A18) and the shared
        /// lines move to A19–A22; on the second sheet every position is computed from startRow.
        /// </summary>
        public void ExportGoods2018(string rptId, string fileName)
        {
            System.IO.Stream res = System.Reflection.Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.RptGoods2018.xls");
            byte[] response = new byte[res.Length];
            res.Read(response, 0, (int)res.Length);
            IWorkbook book = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(response);
            IWorksheet sheet = book.Worksheets[0];
            RptGoods rptData;
            rptData = RptGoods.GetData(rptId);

            string typeString = "производителе и импортере";
            switch (rptData.Type)
            {
                case 0:
                    throw new Exception("Организация должна быть производителем или импортером!");
                case 1:
                    typeString = "производителе";
                    break;
                case 2:
                    typeString = "импортере";
                    break;
            }

            IRange cRange = sheet.Range["A2"];
            cRange.Value = cRange.Value + rptData.Year.ToString() + " год";
            cRange = sheet.Range["A4"];
            cRange.Value = cRange.Value + rptData.RPN;

            sheet.Range["A7"].Value = sheet.Range["A7"].Value.ToString().Replace("#", typeString);
            sheet.Range["A13"].Value = sheet.Range["A13"].Value.ToString().Replace("#", typeString);


            if (rptData.Inn.Length == 10)
            {

                cRange = sheet.Range["A7"];
                cRange.Value = cRange.Value + rptData.FName + " " + rptData.SName;
                cRange = sheet.Range["A8"];
                cRange.Value = cRange.Value + rptData.Inn;
                cRange = sheet.Range["A9"];
                cRange.Value = cRange.Value + rptData.Kpp;
                cRange = sheet.Range["A10"];
                cRange.Value = cRange.Value + rptData.Address;
                cRange = sheet.Range["A11"];
                cRange.Value = cRange.Value + rptData.Ogrn;
                cRange = sheet.Range["A12"];
                cRange.Value = cRange.Value + rptData.EgrulipStr;
            }
            else
            {
                cRange = sheet.Range["A14"];
                cRange.Value = cRange.Value + rptData.FName;
                cRange = sheet.Range["A15"];
                cRange.Value = cRange.Value + rptData.Inn;
                cRange = sheet.Range["A16"];
                cRange.Value = cRange.Value + rptData.Address;
                cRange = sheet.Range["A17"];
                cRange.Value = cRange.Value + rptData.Ogrn;
                cRange = sheet.Range["A18"];
                cRange.Value = cRange.Value + rptData.EgrulipStr;
            }

            cRange = sheet.Range["A19"];
            cRange.Value = cRange.Value + rptData.Okved;
            cRange = sheet.Range["A20"];
            cRange.Value = cRange.Value + rptData.Okato;
            cRange = sheet.Range["A21"];
            cRange.Value = cRange.Value + rptData.Oktmo;
            cRange = sheet.Range["A22"];
            cRange.Value = cRange.Value + rptData.Contacts;

            sheet = book.Worksheets[1];

            // startRow is the zero-based index of the next row to write (8 is Excel row 9) and
            // advances as rows are written; num numbers data rows continuously across groups
            // within one table.
            int startRow = 8;
            int num = 1;
            // servedRows is a deferred query, so each Any, Select, First and Where below
            // re-filters rptData.Rows instead of reading a stored list.
            var servedRows = rptData.Rows.Where(t => t.Type == 0);
            if (servedRows.Any())
            {
                // Rows with a null GroupNum are treated as group 0, so they share one header with
                // rows whose GroupNum is 0.
                foreach (var grp in servedRows.Select(t => t.GroupNum ?? 0).Distinct())
                {
                    // Each group gets a header row merged across columns A–K and centred, titled
                    // with the Group value of the first row found in that group.
                    sheet.Range[startRow, 0].EntireRow.Insert();
                    sheet.Range[startRow, 0, startRow, 10].Merge();
                    sheet.Range[startRow, 0, startRow, 10].HorizontalAlignment = HAlign.Center;
                    sheet.Range[startRow, 0].Value = "Группа " + servedRows.First(t => (t.GroupNum ?? 0) == grp).Group;
                    startRow++;
                    foreach (var row in servedRows.Where(t => (t.GroupNum ?? 0) == grp))
                    {
                        // Inserts at startRow + 1, one below the row being filled, then merges D:E
                        // (indices 3–4) for the name written at index 3.
                        sheet.Range[startRow + 1, 0].EntireRow.Insert();
                        sheet.Range[startRow, 3, startRow, 4].Merge();
                        sheet.Range[startRow, 0].Value = num;
                        sheet.Range[startRow, 1].Value = row.OkpdName;
                        sheet.Range[startRow, 2].Value = row.OkpdCode;
                        sheet.Range[startRow, 3].Value = row.TnvdName;
                        sheet.Range[startRow, 30].Value = row.TnvdName;
                        sheet.Range[startRow, 5].Value = row.TnvdCode;
                        sheet.Range[startRow, 6].Value = row.TotalValue;
                        sheet.Range[startRow, 7].Value = row.InclExpValue;
                        sheet.Range[startRow, 8].Value = row.GoodsValue;
                        sheet.Range[startRow, 9].Value = row.RePackValue;
                        sheet.Range[startRow, 10].Value = row.Note;
                        // Fits the row height to the content just written.
                        sheet.Range[startRow, 1].EntireRow.AutoFit();
                        startRow++;
                        num++;
                    }
                    
                }
                // Borders cover index 8 through the last written row, group headers included. With
                // one group of two rows, the header sits at 8, data at 9–10, startRow ends at 11
                // and the range is 8–10.
                IRange bullkRange = sheet.Cells[8, 0, startRow - 1, 10];
                bullkRange.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;

             }

            // Skips seven rows of template content between the tables. Continuing the example, the
            // second table starts at index 18, and origRows keeps that start for its border range.
            // If the first table is empty, startRow is still 8 and the second table starts at 15.
            startRow += 7;
            int origRows = startRow;
            
            servedRows = rptData.Rows.Where(t => t.Type == 1);
            if (servedRows.Any())
            {
                // Numbering restarts at 1 for the second table.
                num = 1;
                foreach (var grp in servedRows.Select(t => t.GroupNum ?? 0).Distinct())
                {
                    sheet.Range[startRow, 0].EntireRow.Insert();
                    sheet.Range[startRow, 0, startRow, 10].Merge();
                    sheet.Range[startRow, 0, startRow, 10].HorizontalAlignment = HAlign.Center;
                    sheet.Range[startRow, 0].Value = "Группа " + servedRows.First(t => (t.GroupNum ?? 0) == grp).Group;
                    startRow++;
                    foreach (var row in servedRows.Where(t => (t.GroupNum ?? 0) == grp))
                    {
                        sheet.Range[startRow + 1, 0].EntireRow.Insert();
                        sheet.Range[startRow, 0].Value = num;
                        // The name column takes the first non-null of OkpdName, TnvdName and
                        // PackMaterial.
                        sheet.Range[startRow, 1].Value = row.OkpdName ?? row.TnvdName ?? row.PackMaterial;
                        sheet.Range[startRow, 2].Value = row.PMLCode;
                        sheet.Range[startRow, 3].Value = row.PMCCode;
                        sheet.Range[startRow, 4].Value = row.OkpdCode;
                        sheet.Range[startRow, 5].Value = row.TnvdCode;
                        sheet.Range[startRow, 6].Value = row.TotalValue;
                        sheet.Range[startRow, 7].Value = row.InclExpValue;
                        sheet.Range[startRow, 8].Value = row.PackValue;
                        sheet.Range[startRow, 9].Value = row.RePackValue;
                        sheet.Range[startRow, 10].Value = row.Note;
                        sheet.Range[startRow, 1].EntireRow.AutoFit();
                        startRow++;
                        num++;
                    }
                    
                }
                IRange bullkRange = sheet.Cells[origRows, 0, startRow - 1, 10];
                bullkRange.Borders[BordersIndex.InsideHorizontal].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.InsideVertical].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeBottom].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeLeft].Weight = BorderWeight.Thin;
                bullkRange.Borders[BordersIndex.EdgeRight].Weight = BorderWeight.Thin;
            }

            
            // Chief goes four rows below the final startRow in column G, and the date two rows
            // further down in column A, so both follow the actual length of the two tables.
            sheet.Range[startRow + 4, 6].Value = rptData.Chief;
            if (rptData.CreateDate != null)
                sheet.Range[startRow + 6, 0].Value = rptData.CreateDate.Value.ToString("dd.MM.yyyy");


            book.SaveAs(fileName, FileFormat.OpenXMLWorkbook);

        }
    }
}
