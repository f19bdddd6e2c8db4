/*
 * Fills report templates embedded in the assembly with data and saves them as Excel 97-2003
 * workbooks. ExportApg loads the Apg template, gets its data from Model.Apg.GetData and fills
 * three worksheets in turn: two factor tables with total rows, then an expense list. For each list
 * it first inserts template rows to fit the list, then writes all values as one 2D array, then
 * places SUM formulas on rows computed from the list counts. Export2TP picks a 2TP layout by
 * document year. Export2TP2017 fills the title and signature sheets from document fields and
 * builds the data sheet, where each hazard class gets a subtotal row and all subtotals feed a
 * grand total row.
 */
using BelneVia.Model;
using System;
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using System.Reflection;
using System.IO;
using System.Globalization;
using FenbeZa.BusinessLayer;
using CaltaVia;
namespace BelneVia
{
   public partial class ExportXLSLogic : IExportXLSLogic
   {
       /// <summary>
       /// Row positions here are 1-based sheet rows. Data blocks start at row 8, and index holds
       /// the last data row of the block being filled, so formulas placed at index + 1 land on the
       /// row right below the block.
       /// </summary>
       public void ExportApg(string cpId , string fileName)
       {
            IWorkbook workbook;
            // The template is read from the assembly's embedded resources rather than from disk.
            // The whole stream is copied into a byte array sized by its Length, and the workbook
            // is opened from that copy.
            System.IO.Stream stream = System.Reflection.Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.Apg.xls");
            byte[] binaryData = new byte[stream.Length];
            stream.Read(binaryData, 0, (int)stream.Length);
            IWorkbookSet workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
            workbook = workbookSet.Workbooks.OpenFromMemory(binaryData);
            IWorksheet sheet = workbook.Worksheets[0];
            Model.Apg apg = Model.Apg.GetData(cpId);

            object[,] arrayValues;
            IRange range = sheet.Range["A2"];
            // Appends the report date to the caption already in A2, so A2 must hold text for the
            // string cast.
            range.Value = (string)range.Value + apg.Date;

            int index, index2;
            // Example: with 3 object factors, data fills rows 8 to 10 and index = 7 + 3 = 10.
            index = 7 + apg.FactorsObj1.Count;
            arrayValues = new object[apg.FactorsObj1.Count, 7];
            // Each insert at row 9 pushes everything below it down by one row, so after Count - 1
            // inserts the rows that followed the data row sit right below the enlarged block. With
            // 3 factors, 2 rows are inserted and the next row moves to 11.
            for (int i = 1; i < apg.FactorsObj1.Count; i++)
            {
                sheet.Range["A9"].EntireRow.Insert();
            }
            for (int i = 0; i < apg.FactorsObj1.Count; i++)
            {
                Factor factor = apg.FactorsObj1[i];

                arrayValues[i, 0] = (object)factor.Name;
                arrayValues[i, 1] = (object)factor.Output;
                arrayValues[i, 2] = (object)factor.Burning;
                // Every row repeats the same document-level factor in column D; the factor's own
                // values fill the other columns.
                arrayValues[i, 3] = (object)apg.IntegrApgFactor;
                arrayValues[i, 4] = (object)factor.FactFactor;
                arrayValues[i, 5] = (object)factor.BurningZle;
                arrayValues[i, 6] = (object)factor.BurningZm;
            }
            // In ONLY mode the row directly below the data block is removed before the block is
            // written.
            if (apg.CmApgFactor == (int)CmApgFactor.ONLY)
            {
                sheet.Range["A" + (index + 1).ToString()].EntireRow.Delete();
            }
            // The array has Count rows and the range A8:G{index} spans index - 7 = Count rows, so
            // one assignment writes the whole table.
            sheet.Cells["A8:G" + (index).ToString()].Value = arrayValues;

            // Totals are written only when there is more than one factor. Columns B, C, F and G
            // get SUM formulas, and D and E get the document-level factors as plain values.
            if (apg.FactorsObj1.Count > 1)
            {
                sheet.Range["B" + (index + 1).ToString()].Formula = String.Format("=SUM(B9:B{0})", index);
                sheet.Range["C" + (index + 1).ToString()].Formula = String.Format("=SUM(C9:C{0})", index);
                sheet.Range["D" + (index + 1).ToString()].Value = apg.IntegrApgFactor;
                sheet.Range["E" + (index + 1).ToString()].Value = apg.FactApgFactor;
                sheet.Range["F" + (index + 1).ToString()].Formula = String.Format("=SUM(F9:F{0})", index);
                sheet.Range["G" + (index + 1).ToString()].Formula = String.Format("=SUM(G9:G{0})", index);
            }
            #region Мэш для организации
            // ORG mode adds a second table of organization factors, starting one row below the
            // object totals row. Example: index 10 and 2 organization factors give index2 = 12 and
            // index = 13, so the block is A12:G13 and its totals go on row 14.
            if (apg.CmApgFactor == (int)CmApgFactor.ORG)
            {
                index2 = index + 2;
                index += apg.FactorsOrg1.Count + 1;
                arrayValues = new object[apg.FactorsOrg1.Count, 7];
                for (int i = 0; i < apg.FactorsOrg1.Count; i++)
                {
                    // Each of the Count inserts at index2 makes room for one organization row, so
                    // the block fits and the template rows below shift down.
                    sheet.Range["A" + index2.ToString()].EntireRow.Insert();
                    Factor factor = apg.FactorsOrg1[i];

                    arrayValues[i, 0] = (object)factor.Name;
                    arrayValues[i, 1] = (object)factor.Output;
                    arrayValues[i, 2] = (object)factor.Burning;
                    arrayValues[i, 3] = (object)apg.IntegrApgFactor;
                    arrayValues[i, 4] = (object)factor.FactFactor;
                    arrayValues[i, 5] = (object)factor.BurningZle;
                    arrayValues[i, 6] = (object)factor.BurningZm;
                }
                sheet.Cells["A" + index2 + ":G" + index].Value = arrayValues;

                sheet.Range["B" + (index + 1).ToString()].Formula = String.Format("=SUM(B{0}:B{1})", index2 + 1, index);
                sheet.Range["C" + (index + 1).ToString()].Formula = String.Format("=SUM(C{0}:C{1})", index2 + 1, index);
                sheet.Range["D" + (index + 1).ToString()].Value = apg.IntegrApgFactor;
                sheet.Range["E" + (index + 1).ToString()].Value = apg.FactApgFactor;
                sheet.Range["F" + (index + 1).ToString()].Formula = String.Format("=SUM(F{0}:F{1})", index2 + 1, index);
                sheet.Range["G" + (index + 1).ToString()].Formula = String.Format("=SUM(G{0}:G{1})", index2 + 1, index);

            }
            #endregion
            // The int indexer is zero-based, so [index, 0] is column A of 1-based row index + 1,
            // and [index, 25] is column Z of the same row. Without ORG and with 3 factors, index
            // becomes 14 and the values land in A15 and Z15.
            index += 4;
            sheet.Range[index, 0].Value = apg.FactorsObj2;
            sheet.Range[index, 25].Value = apg.FactorsObj2;
            index += 3;
            sheet.Range[index, 0].Value = apg.FactorsOrg2;
            sheet.Range[index, 25].Value = apg.FactorsOrg2;

            // The second sheet repeats the same pattern with 8 columns. In object rows column B
            // (array column 1) is left empty, and in organization rows it holds SumExpenses.
            sheet = workbook.Worksheets[1];

            index = 7 + apg.FactorsObj.Count;
            range = sheet.Range["A2"];
            range.Value = (string)range.Value + apg.Date;

            arrayValues = new object[apg.FactorsObj.Count, 8];
            for (int i = 1; i < apg.FactorsObj.Count; i++)
            {
                sheet.Range["A9"].EntireRow.Insert();
            }
            for (int i = 0; i < apg.FactorsObj.Count; i++)
            {
                Factor factor = apg.FactorsObj[i];

                arrayValues[i, 0] = (object)factor.Name;
                arrayValues[i, 2] = (object)factor.STotal;
                arrayValues[i, 3] = (object)factor.Stk;
                arrayValues[i, 4] = (object)apg.CcApgFactor;
                arrayValues[i, 5] = (object)apg.Cc1ApgFactor;
                arrayValues[i, 6] = (object)factor.STotalI;
                arrayValues[i, 7] = (object)factor.StkI;
            }
            if (apg.CmApgFactor == (int)CmApgFactor.ONLY)
            {
                sheet.Range["A" + (index + 1).ToString()].EntireRow.Delete();
            }
            sheet.Cells["A8:H" + (index).ToString()].Value = arrayValues;

            if (apg.FactorsObj.Count > 1)
            {
                // Column B of the total row takes the document's summed expenses as a value, not a
                // formula.
                sheet.Range["B" + (index + 1).ToString()].Value = apg.ApgSumExpenses;
                sheet.Range["C" + (index + 1).ToString()].Formula = String.Format("=SUM(C9:C{0})", index);
                sheet.Range["D" + (index + 1).ToString()].Formula = String.Format("=SUM(D9:D{0})", index);
                sheet.Range["E" + (index + 1).ToString()].Value = apg.CcApgFactor;
                sheet.Range["F" + (index + 1).ToString()].Value = apg.Cc1ApgFactor;
                sheet.Range["G" + (index + 1).ToString()].Formula = String.Format("=SUM(G9:G{0})", index);
                sheet.Range["H" + (index + 1).ToString()].Formula = String.Format("=SUM(H9:H{0})", index);
            }

            #region Мэш для организации
            // Same row arithmetic as the ORG block on the first sheet, shifted by one column
            // because this table runs to column H.
            if (apg.CmApgFactor == (int)CmApgFactor.ORG)
            {
                index2 = index + 2;
                index += apg.FactorsOrg.Count + 1;
                arrayValues = new object[apg.FactorsOrg.Count, 8];
                for (int i = 0; i < apg.FactorsOrg.Count; i++)
                {
                    sheet.Range["A" + index2.ToString()].EntireRow.Insert();
                    Factor factor = apg.FactorsOrg[i];

                    arrayValues[i, 0] = (object)factor.Name;
                    arrayValues[i, 1] = (object)factor.SumExpenses;
                    arrayValues[i, 2] = (object)factor.STotal;
                    arrayValues[i, 3] = (object)factor.Stk;
                    arrayValues[i, 4] = (object)apg.CcApgFactor;
                    arrayValues[i, 5] = (object)apg.Cc1ApgFactor;
                    arrayValues[i, 6] = (object)factor.STotalI;
                    arrayValues[i, 7] = (object)factor.StkI;
                }
                sheet.Cells["A" + index2 + ":H" + index].Value = arrayValues;

                sheet.Range["B" + (index + 1).ToString()].Formula = String.Format("=SUM(B{0}:B{1})", index2 + 1, index);
                sheet.Range["C" + (index + 1).ToString()].Formula = String.Format("=SUM(C{0}:C{1})", index2 + 1, index);
                sheet.Range["D" + (index + 1).ToString()].Formula = String.Format("=SUM(D{0}:D{1})", index2 + 1, index);
                sheet.Range["E" + (index + 1).ToString()].Value = apg.CcApgFactor;
                sheet.Range["F" + (index + 1).ToString()].Value = apg.Cc1ApgFactor;
                sheet.Range["G" + (index + 1).ToString()].Formula = String.Format("=SUM(G{0}:G{1})", index2 + 1, index);
                sheet.Range["H" + (index + 1).ToString()].Formula = String.Format("=SUM(H{0}:H{1})", index2 + 1, index);
            }

            #endregion
            
            index += 2;
            // Fills a "$" placeholder in a template text cell two rows below the last block with
            // STotalWoRegSys. Because of zero-based indexing the cell is A(index + 1), and it must
            // not be empty, or ToString is called on null.
            sheet.Range[index, 0].Value = sheet.Range[index, 0].Value.ToString().Replace("$", apg.STotalWoRegSys.ToString());

            sheet = workbook.Worksheets[2];

            index = 7 + apg.Expenses.Count;

            range = sheet.Range["A2"];
            // The caption gets the date, " по " and the organization name appended.
            range.Value = (string)range.Value + apg.Date + " по " + apg.OrgName;

            arrayValues = new object[apg.Expenses.Count, 9];
            for (int i = 1; i < apg.Expenses.Count; i++)
            {
                sheet.Range["A9"].EntireRow.Insert();
            }
            for (int i = 0; i < apg.Expenses.Count; i++)
            {
                Expense expense = apg.Expenses[i];

                arrayValues[i, 0] = (object)expense.Name;
                arrayValues[i, 1] = (object)expense.ObjPurpose;
                arrayValues[i, 2] = (object)expense.Type;
                arrayValues[i, 3] = (object)expense.DocDetails;
                arrayValues[i, 4] = (object)expense.MasteredExpend;
                arrayValues[i, 5] = (object)expense.Sum1;
                arrayValues[i, 6] = (object)expense.Sum2;
                arrayValues[i, 7] = (object)expense.Sum3;
                arrayValues[i, 8] = (object)expense.Sum4;
            }
            sheet.Cells["A8:I" + (index).ToString()].Value = arrayValues;

            // Expense totals are written only with more than one expense. index2 first counts the
            // expenses whose Order is 1.
            if (apg.Expenses.Count > 1)
            {
                index2 = apg.Expenses.Count(t => t.Order == 1);
                // When the second expense has Order 1, five SUM formulas are written for E to I.
                // In ORG mode they cover rows 9 to 8 + index2. Example: 3 expenses with Order 1
                // give formulas on row 12 over E9:E11. Otherwise they go on the row after the last
                // expense. No row is inserted, so the formulas overwrite whatever the template has
                // on that row.
                if(apg.Expenses[1].Order == 1)
                {
                if (apg.CmApgFactor == (int)CmApgFactor.ORG)
                {
                    index = 8 + index2;
                }
                sheet.Range["E" + (index+1).ToString()].Formula = String.Format("=SUM(E9:E{0})", index);
                sheet.Range["F" + (index+1).ToString()].Formula = String.Format("=SUM(F9:F{0})", index);
                sheet.Range["G" + (index+1).ToString()].Formula = String.Format("=SUM(G9:G{0})", index);
                sheet.Range["H" + (index+1).ToString()].Formula = String.Format("=SUM(H9:H{0})", index);
                sheet.Range["I" + (index+1).ToString()].Formula = String.Format("=SUM(I9:I{0})", index);
                }
                // When the last expense has Order 4, a second set of formulas goes on the row
                // after the last expense. Their start row is the count of Order 1 expenses plus
                // 11, and index is reset to the last expense row.
                if (apg.Expenses.Last().Order == 4)
                {
                    index2 += 11;
                    index = 7 + apg.Expenses.Count;
                    sheet.Range["E" + (index + 1).ToString()].Formula = String.Format("=SUM(E{0}:E{1})", index2, index);
                    sheet.Range["F" + (index + 1).ToString()].Formula = String.Format("=SUM(F{0}:F{1})", index2, index);
                    sheet.Range["G" + (index + 1).ToString()].Formula = String.Format("=SUM(G{0}:G{1})", index2, index);
                    sheet.Range["H" + (index + 1).ToString()].Formula = String.Format("=SUM(H{0}:H{1})", index2, index);
                    sheet.Range["I" + (index + 1).ToString()].Formula = String.Format("=SUM(I{0}:I{1})", index2, index);
                }
            }
            // FileFormat.Excel8 writes the binary .xls format used by Excel 97-2003.
            workbook.SaveAs(fileName, FileFormat.Excel8);
       }

       public void Export2TP(string RptId, string fileName)
       {
            // Only the DocYear field is fetched through the selector, and it alone decides the
            // layout: years after 2016 use the 2017 template, earlier years use Export2TPOld.
            if (FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.Rpt2TPLogic.GetRpt2TP(RptId, t => t.DocYear) > 2016)
            {
                Export2TP2017(RptId, fileName);
            }
            else Export2TPOld(RptId, fileName);
       }

       private void Export2TP2017(string RptId, string fileName)
       {
           int lastFirstIndex, lastSecondIndex;
           int MergeIndex = 0;
           int firstMergeIndex = 0;
           object[,] arrayValues, formattedArrayValues;
           // These column letters receive subtotal and grand total formulas: E to N on the left
           // half of the table and S to Z on its mirrored right half.
           List<string> collectSymbolNumbers = new List<string>() { "E", "F", "G", "H", "I", "J", "K", "L", "M", "N", "S", "T", "U", "V", "W", "X", "Y", "Z"};
           // Indexed by hazard class minus one, so class values must be 1 to 5.
           string[] HazardClasses = { "I", "II", "III", "IV", "V" };
           // Genitive month names from the current culture, indexed by month - 1 (0 to 11).
           string[] months = DateTimeFormatInfo.CurrentInfo.MonthGenitiveNames;
           // Holds the 1-based sheet row of each hazard class subtotal, in order of appearance.
           List<int> TotalsIndex = new List<int>();
           Model.Page2TP page2TP = new Model.Page2TP();

           System.IO.Stream stream = System.Reflection.Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.Rpt2TP2017.xls");
           byte[] binaryData = new byte[stream.Length];
           stream.Read(binaryData, 0, (int)stream.Length);
           IWorkbookSet workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
           IWorkbook workbook = workbookSet.Workbooks.OpenFromMemory(binaryData);
           // GetData must run before any Page2TPDocData or Page2TPRows access below.
           page2TP.GetData(RptId);
           IWorksheet worksheet = workbook.Worksheets[0];

           IRange range = worksheet.Range["CB13"];
           // The year is written as two digits, so 2017 becomes 17.
           range.Value = page2TP.Page2TPDocData.DocYear - 2000;
           range = worksheet.Range["AV27"];
           range.Value = page2TP.Page2TPDocData.FName + " (" + page2TP.Page2TPDocData.SName + ")";
           range = worksheet.Range["S29"];
           range.Value = page2TP.Page2TPDocData.PostAddr;
           range = worksheet.Range["S37"];
           range.Value = page2TP.Page2TPDocData.Okpo;
           range = worksheet.Range["AU37"];
           range.Value = page2TP.Page2TPDocData.Okved;
           range = worksheet.Range["BW37"];
           range.Value = page2TP.Page2TPDocData.Okato;
           range = worksheet.Range["CY37"];
           range.Value = page2TP.Page2TPDocData.Inn;
           range = worksheet.Range["EA37"];
           range.Value = page2TP.Page2TPDocData.Ogrn;

           worksheet = workbook.Worksheets[2];
           range = worksheet.Range["CQ2"];
           // Missing counts are written as 0 rather than left blank.
           range.Value = page2TP.Page2TPDocData.NExpDispFasil ?? 0;
           range = worksheet.Range["EG3"];
           range.Value = page2TP.Page2TPDocData.NExpBadDispFasil ?? 0;
           range = worksheet.Range["DL4"];
           range.Value = page2TP.Page2TPDocData.SExpDispFasil ?? 0;
           range = worksheet.Range["AX15"];
           range.Value = page2TP.Page2TPDocData.Official;

           range = worksheet.Range["CD15"];
           range.Value = page2TP.Page2TPDocData.FioOfficial;
           range = worksheet.Range["AX19"];
           range.Value = page2TP.Page2TPDocData.Phone;

           // The day, genitive month name and two-digit year go into separate cells, and only when
           // a creation date exists.
           if (page2TP.Page2TPDocData.CreateDate.HasValue)
           {
               range = worksheet.Range["DL19"];
               range.Value = page2TP.Page2TPDocData.CreateDate.Value.Day;
               range = worksheet.Range["DS19"];
               range.Value = months[page2TP.Page2TPDocData.CreateDate.Value.Month-1];
               range = worksheet.Range["EG19"];
               range.Value = page2TP.Page2TPDocData.CreateDate.Value.Year - 2000;
           }

            worksheet = workbook.Worksheets[1];

            if (page2TP.Page2TPRows.Count > 0)
            {
                arrayValues = List2Array(page2TP.Page2TPRows);
                // Total element count divided by row count gives the number of columns per row.
                int RowWidth = arrayValues.Length / page2TP.Page2TPRows.Count;
                // The six extra rows cover one grand total row plus at most five hazard class
                // subtotals. Formatted row k is later written to sheet row k + 6.
                formattedArrayValues = new object[page2TP.Page2TPRows.Count + 6, RowWidth];
                lastFirstIndex = 6;
                int total = 1;
                var hazardClass = "0";

                // When the first row already belongs to class 4 or 5, the one-decimal format will
                // start at the grand total row 6 instead of at a subtotal row.
                if (arrayValues[0, 3].ToString() == "4" || arrayValues[0, 3].ToString() == "5") MergeIndex = 1;

                // Row 0 is the grand total row. Columns A and O hold running numbers, and B and P
                // hold labels on both halves of the table.
                formattedArrayValues[0, 0] = (object)1;
                formattedArrayValues[0, 1] = "ВСЕГО";
                formattedArrayValues[0, 14] = (object)1;
                formattedArrayValues[0, 15] = "ВСЕГО";
                for (int i = 0; i < page2TP.Page2TPRows.Count; i++)
                {
                    // A new subtotal row is opened whenever column 3 changes, so rows must come
                    // grouped by hazard class to get one subtotal per class. Column 3 must be
                    // non-null and parse to 1 to 5.
                    if (arrayValues[i, 3].ToString() != hazardClass)
                    {
                        hazardClass = arrayValues[i, 3].ToString();

                        // total counts the subtotal rows so far plus one, so i + total is the
                        // formatted row of the current item. Example: the first class change at i
                        // = 0 puts its subtotal at formatted row 1 with number 2, and the data row
                        // follows at row 2 with number 3.
                        formattedArrayValues[i + total, 0] = (object)(i + total + 1);
                        formattedArrayValues[i + total, 14] = (object)(i + total + 1);
                        formattedArrayValues[i + total, 1] = "Всего по " + HazardClasses[Convert.ToInt32(hazardClass) - 1] + " классу опасности";
                        formattedArrayValues[i + total, 15] = "Всего по " + HazardClasses[Convert.ToInt32(hazardClass) - 1] + " классу опасности";
                        TotalsIndex.Add(i + total + lastFirstIndex);
                        if (hazardClass == "4" || hazardClass == "5")
                            if (firstMergeIndex == 0) firstMergeIndex = i + total + lastFirstIndex - MergeIndex;
                        total++;
                    }
                    formattedArrayValues[i + total, 0] = (object)(i + total + 1);
                    for (int x = 1; x < RowWidth; x++)
                    {
                        // Column 0 is replaced by the running number and empty values become 0.
                        // Column 14 is then overwritten with the same number.
                        formattedArrayValues[i + total, x] = arrayValues[i, x] ?? (object)0;
                    }
                    formattedArrayValues[i + total, 14] = (object)(i + total + 1);
                }
                // Points one row past the last written row. Example: 4 rows in 2 classes give
                // total = 3 and lastSecondIndex = 13, while rows 6 to 12 hold 1 grand total, 2
                // subtotals and 4 data rows.
                lastSecondIndex = lastFirstIndex + page2TP.Page2TPRows.Count + total;
                // Inserts lastSecondIndex - 6 rows below row 6. The two deletes at lastSecondIndex
                // at the end remove the rows left past the written block.
                for (int i = lastFirstIndex + 1; i <= lastSecondIndex; i++)
                {
                    worksheet.Range["A" + i.ToString()].EntireRow.Insert();
                }
                // Merges B:D and P:R on the grand total row so the "ВСЕГО" labels span three
                // columns.
                worksheet.Range["B" + lastFirstIndex.ToString() + ":D" + lastFirstIndex.ToString()].Merge();
                worksheet.Range["P" + lastFirstIndex.ToString() + ":R" + lastFirstIndex.ToString()].Merge();
                range = worksheet.Cells["A" + lastFirstIndex.ToString() + ":Z" + (lastSecondIndex - 1).ToString()];
                range.Value = (object)formattedArrayValues;
                range.EntireRow.AutoFit();
                range.EntireRow.WrapText = true;


                for (int i = 0; i < TotalsIndex.Count(); i++)
                {
                    // This indexer is zero-based, so TotalsIndex - 1 converts to it, and columns 1
                    // to 3 and 15 to 17 are B:D and P:R.
                    worksheet.Range[TotalsIndex[i] - 1, 1, TotalsIndex[i] - 1, 3].Merge();
                    worksheet.Range[TotalsIndex[i] - 1, 15, TotalsIndex[i] - 1, 17].Merge();

                    for (int j = 0; j < collectSymbolNumbers.Count(); j++)
                    {
                        // Each subtotal sums from the row below it to the row before the next
                        // subtotal, or to the last written row. Example: subtotals at rows 7 and
                        // 10 with data ending at 12 give E7 = SUM(E8:E9) and E10 = SUM(E11:E12).
                        worksheet.Range[collectSymbolNumbers[j] + TotalsIndex[i].ToString()].Formula =
                        String.Format("=SUM(" + collectSymbolNumbers[j] + "{0}:" + collectSymbolNumbers[j] + "{1})", TotalsIndex[i] + 1, i < TotalsIndex.Count() - 1 ? TotalsIndex[i + 1] - 1 : lastSecondIndex - 1);
                    }
                }
                if (TotalsIndex.Count() > 0)
                {
                    for (int i = 0; i < collectSymbolNumbers.Count(); i++)
                    {
                        string formula = "=SUM(";

                        for (int j = 0; j < TotalsIndex.Count(); j++)
                        {
                            formula += collectSymbolNumbers[i] + TotalsIndex[j].ToString();
                            if (j < TotalsIndex.Count() - 1) formula += ",";
                        }
                        formula += ")";
                        // The grand total on row 6 adds only the subtotal cells, such as
                        // =SUM(E7,E10), so no data row is counted twice.
                        worksheet.Range[collectSymbolNumbers[i] + lastFirstIndex.ToString()].Formula = formula;
                    }
                }

                // All numeric columns get three decimals. From firstMergeIndex down, class 4 and 5
                // rows are reformatted to one decimal.
                worksheet.Range["E" + lastFirstIndex.ToString() + ":N" + lastSecondIndex.ToString()].NumberFormat = "0.000";
                worksheet.Range["S" + lastFirstIndex.ToString() + ":Z" + lastSecondIndex.ToString()].NumberFormat = "0.000";
                if (firstMergeIndex != 0)
                {
                    worksheet.Range["E" + firstMergeIndex.ToString() + ":N" + lastSecondIndex.ToString()].NumberFormat = "0.0";
                    worksheet.Range["S" + firstMergeIndex.ToString() + ":Z" + lastSecondIndex.ToString()].NumberFormat = "0.0";
                }
                worksheet.Range["A" + lastSecondIndex.ToString()].EntireRow.Delete();
                worksheet.Range["A" + lastSecondIndex.ToString()].EntireRow.Delete();

            }

            // Selecting the title sheet makes the saved file open on it.
            workbook.Worksheets[0].Select();

            workbook.SaveAs(fileName, FileFormat.Excel8);
        }
   }
}
