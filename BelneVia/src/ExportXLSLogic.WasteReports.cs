/*
 * Builds Excel reports by filling workbook templates that are embedded in the assembly. There are
 * four of them: a waste report with grouped hazard class subtotals, its reclamation variant, a
 * per-waste form listing related organisations, and a waste placement object card. Each method
 * copies its template resource into memory, loads the report data by id through a model object,
 * and writes values into fixed cells or into repeated copies of template blocks. It then saves the
 * result under the given file name in the binary Excel 97–2003 format. The methods do not call one
 * another.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

using SpreadsheetGear;
using BelneVia.Model;

namespace BelneVia
{
    /// <summary>
    /// Класс с логикой работы отчетов Эксель
    /// </summary>
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        /// <summary>
        /// Экспорт  2-ТП (Отходы)
        /// </summary>
        /// <param name="RptId"></param>
        /// <param name="fileName"></param>
        private void Export2TPOld(string RptId, string fileName)
        {
            // rowLo is the sheet row of the grand-total line. rowC counts the lines placed ahead
            // of the current fact row (the grand total plus one header per class seen so far), so
            // fact row i goes to array row i + rowC and sheet row rowLo + i + rowC.
            int rowLo;
            int rowHi;
            int rowC;
            // rowOo keeps the sheet row of the first class IV or V header, or 0 when neither class
            // occurs. row1Class holds the previous row's class code and starts at "0", so the
            // first fact row always opens a new group.
            int rowOo = 0;
            string row1Class = "0";
            object[,] recVal;
            object[,] recData;
            // Columns that receive SUM formulas, both in each class subtotal row and in the
            // grand-total row.
            List<string> arCol = new List<string>() { "E", "F", "G", "H", "I", "J", "Q", "R", "S", "X", "Z", "AD", "AG", "AH", "AK" };
            // Roman numerals indexed by class code minus one, so a class code outside 1 to 5
            // raises an index error.
            string[] sClass = { "I", "II", "III", "IV", "V" };
            // Genitive month names of the current culture, indexed by month minus one.
            string[] monthes = System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.MonthGenitiveNames;
            // arKl collects the sheet row of every class header line, in the order the classes
            // appear.
            List<int> arKl = new List<int>();

            // The template resource is read into a byte buffer and opened from memory, and the
            // workbook is then saved under a new file name.
            System.IO.Stream stream = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.Rpt2TP.xls");
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            IWorkbook workbook = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(buffer);
            Page2TP page2TP = new Page2TP();
            page2TP.GetData(RptId);

            IWorksheet worksheet;
            worksheet = workbook.Worksheets[0];

            // The year is written as two digits, e.g. 2015 becomes 15.
            worksheet.Range["K13"].Value = page2TP.Page2TPDocData.DocYear - 2000;
            worksheet.Range["I27"].Value = page2TP.Page2TPDocData.FName + " (" + page2TP.Page2TPDocData.SName + ")";
            worksheet.Range["E29"].Value = page2TP.Page2TPDocData.PostAddr;
            worksheet.Range["E37"].Value = page2TP.Page2TPDocData.Okpo;
            worksheet.Range["H37"].Value = page2TP.Page2TPDocData.Okved;
            worksheet.Range["J37"].Value = page2TP.Page2TPDocData.Okato;

            // The third sheet receives facility counts, with null counts written as 0, plus the
            // signer fields.
            worksheet = workbook.Worksheets[2];
            worksheet.Range["J2"].Value = page2TP.Page2TPDocData.NExpDispFasil ?? 0;
            worksheet.Range["W3"].Value = page2TP.Page2TPDocData.NExpBadDispFasil ?? 0;
            worksheet.Range["Q4"].Value = page2TP.Page2TPDocData.SExpDispFasil ?? 0;
            worksheet.Range["F15"].Value = page2TP.Page2TPDocData.Official;
            worksheet.Range["J15"].Value = page2TP.Page2TPDocData.FioOfficial;
            worksheet.Range["F18"].Value = page2TP.Page2TPDocData.Phone;
            // Day, month name and two-digit year are written only when a creation date is set;
            // otherwise those cells keep the template contents.
            if (page2TP.Page2TPDocData.CreateDate != null)
            {
                worksheet.Range["K18"].Value = page2TP.Page2TPDocData.CreateDate.Value.Day;
                worksheet.Range["O18"].Value = monthes[page2TP.Page2TPDocData.CreateDate.Value.Month - 1];
                worksheet.Range["R18"].Value = page2TP.Page2TPDocData.CreateDate.Value.Year - 2000;
            }
            worksheet = workbook.Worksheets[1];
            // Заполняем таблицу с фактическими данными
            if (page2TP.Page2TPRows.Count > 0)
            {
                // recData holds one array row per fact row, and countFlds is its column count,
                // taken as the total element count divided by the row count.
                recData = List2Array<Page2TPFactRow>(page2TP.Page2TPRows);
                int countFlds = recData.Length / page2TP.Page2TPRows.Count;
                // The output array leaves room for the grand-total line and up to five class
                // headers besides the fact rows.
                recVal = new object[page2TP.Page2TPRows.Count + 6, countFlds];
                rowLo = 6;
                rowC = 1;
                row1Class = "0";
                // Array row 0 is the grand-total line. Columns 0 and 10 carry the running line
                // number, and columns 1 and 12 carry the label.
                recVal[0, 0] = 1;
                recVal[0, 1] = "ВСЕГО";
                recVal[0, 10] = 1;
                recVal[0, 12] = "ВСЕГО";
                for (int i = 0; i < page2TP.Page2TPRows.Count; i++)
                {
                    // Fact rows must arrive grouped by the class code in column 3, because each
                    // change of code emits a header line, so a class split into two runs would get
                    // two headers. Trace: codes 1, 1, 3 give headers at array rows 1 and 4, facts
                    // at rows 2, 3 and 5, arKl = {7, 10}, a final rowC of 3 and rowHi = 12.
                    if (recData[i, 3].ToString() != row1Class)
                    {
                        row1Class = recData[i, 3].ToString();
                        recVal[i + rowC, 0] = i + rowC + 1;
                        recVal[i + rowC, 10] = i + rowC + 1;
                        recVal[i + rowC, 1] = "Всего по " + sClass[Convert.ToInt32(row1Class, 10) - 1] + " классу опасности";
                        recVal[i + rowC, 12] = "Всего по " + sClass[Convert.ToInt32(row1Class, 10) - 1] + " классу опасности";
                        // The header's sheet row is its array row plus rowLo, e.g. 0 + 1 + 6 = 7
                        // for the first header.
                        arKl.Add(i + rowC + rowLo);
                        // Only the first header of class IV or V is recorded; the one-decimal
                        // number format starts at that row.
                        if ((row1Class == "4") || (row1Class == "5"))
                        {
                            if (rowOo == 0)
                            {
                                rowOo = i + rowC + rowLo;
                            }
                        }
                        // Incrementing rowC moves this fact row and every later one one array row
                        // down, below the header just written.
                        rowC = rowC + 1;
                    }
                    recVal[i + rowC, 0] = i + rowC + 1;
                    // Column 0 of the fact data is not copied, nulls become 0, and column 10 is
                    // overwritten after this loop by the line number.
                    for (int n = 1; n < countFlds; n++)
                    {
                        recVal[i + rowC, n] = recData[i, n] ?? 0;
                    }
                    recVal[i + rowC, 10] = i + rowC + 1;
                }
                // rowHi is one past the last filled sheet row: rowLo plus the fact rows plus the
                // grand total and headers, e.g. 6 + 3 + 3 = 12, with rows 6 to 11 filled.
                rowHi = rowLo + page2TP.Page2TPRows.Count + rowC;
                // Each inserted row gets the template's merged cell groups again, and the
                // insertion pushes whatever lies below the table further down.
                for (int ind = rowLo + 1; ind <= rowHi; ind++)
                {
                    worksheet.Range["A" + ind.ToString()].EntireRow.Insert();
                    worksheet.Range["K" + ind.ToString() + ":L" + ind.ToString()].Merge();
                    worksheet.Range["O" + ind.ToString() + ":P" + ind.ToString()].Merge();
                    worksheet.Range["S" + ind.ToString() + ":W" + ind.ToString()].Merge();
                    worksheet.Range["X" + ind.ToString() + ":Y" + ind.ToString()].Merge();
                    worksheet.Range["Z" + ind.ToString() + ":AC" + ind.ToString()].Merge();
                    worksheet.Range["AD" + ind.ToString() + ":AF" + ind.ToString()].Merge();
                    worksheet.Range["AH" + ind.ToString() + ":AJ" + ind.ToString()].Merge();
                }
                // The grand-total row gets the same label merges as the class header rows.
                worksheet.Range["B" + rowLo.ToString() + ":D" + rowLo.ToString()].Merge();
                worksheet.Range["M" + rowLo.ToString() + ":P" + rowLo.ToString()].Merge();
                // The range runs from rowLo to rowHi - 1, so its height equals the number of
                // filled array rows.
                IRange ontRange = worksheet.Cells["A" + rowLo.ToString() + ":AK" + (rowHi - 1).ToString()];
                ontRange.Value = recVal;
                ontRange.EntireRow.AutoFit();
                ontRange.EntireRow.WrapText = true;
                // The merges use zero-based indexes: row arKl - 1 is sheet row arKl, columns 1 to
                // 3 are B to D, and 12 to 15 are M to P. Each subtotal sums from the row after its
                // header to the row before the next header, or to rowHi - 1 for the last class.
                // With arKl = {7, 10} and rowHi = 12, row 7 sums rows 8 to 9 and row 10 sums row
                // 11.
                for (int ind = 0; ind < arKl.Count(); ind++)
                {
                    worksheet.Range[arKl[ind] - 1, 1, arKl[ind] - 1, 3].Merge();
                    worksheet.Range[arKl[ind] - 1, 12, arKl[ind] - 1, 15].Merge();
                    for (int i = 0; i < arCol.Count(); i++)
                    {
                        worksheet.Range[arCol[i] + arKl[ind].ToString()].Formula = string.Format("=SUM(" + arCol[i] + "{0}:" + arCol[i] + "{1})", (arKl[ind] + 1).ToString(), (ind < arKl.Count - 1 ? arKl[ind + 1] - 1 : rowHi - 1).ToString());
                    }
                }
                // Если есть строки по классам
                if (arKl.Count() > 0)
                {
                    // Заполняем формулами строку ВСЕГО
                    for (int i = 0; i < arCol.Count(); i++)
                    {
                        // The grand total adds only the subtotal cells, e.g. =SUM(E7,E10), so fact
                        // rows are not counted twice.
                        string strF = "=SUM(";
                        for (int ind = 0; ind < arKl.Count; ind++)
                        {
                            strF += arCol[i] + arKl[ind].ToString();
                            if (ind < arKl.Count - 1)
                            {
                                strF += ",";
                            }
                        }
                        strF += ")";
                        worksheet.Range[arCol[i] + rowLo.ToString()].Formula = strF;
                    }
                }
                // The one-decimal format applies from the first class IV or V header down to
                // rowHi.
                if (rowOo != 0)
                {
                    worksheet.Range["E" + rowOo.ToString() + ":J" + rowHi.ToString()].NumberFormat = "0.0";
                    worksheet.Range["Q" + rowOo.ToString() + ":AKJ" + rowHi.ToString()].NumberFormat = "0.0";
                }
                // After the inserts, row rowHi is an inserted row that the value block leaves
                // empty. Deleting it moves up the row that followed rowLo before the inserts, and
                // the second delete removes that row too.
                worksheet.Range["A" + rowHi.ToString()].EntireRow.Delete();
                worksheet.Range["A" + rowHi.ToString()].EntireRow.Delete();
            }

            // The first sheet is selected so that the saved workbook opens on it.
            workbook.Worksheets[0].Select();
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

        /// <summary>
        /// Экспорт 2-ТП (Рекультивация)
        /// </summary>
        /// <param name="rptId"></param>
        /// <param name="fileName"></param>
        public void Export2TPRecult(string rptId, string fileName)
        {

            System.IO.Stream stream = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.Rpt2TPRecult.xls");
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            IWorkbook workbook = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(buffer);

            // Загружаем данные из БД
            Rpt2TPRecult page2TP = Rpt2TPRecult.GetData(rptId);

            IWorksheet worksheet;

            worksheet = workbook.Worksheets[0];

            // The year is turned into text once and reused in the title and in the labels of the
            // later sheets.
            string year = page2TP.Year.ToString();

            worksheet.Range["BY13"].Value = year;
            worksheet.Range["AV30"].Value = page2TP.SName;
            worksheet.Range["T32"].Value = page2TP.Address;
            worksheet.Range["W40"].Value = page2TP.Okpo;

            worksheet = workbook.Worksheets[1];
            // Labels are built by appending the year to the template text, A8 replaces a #
            // placeholder instead, and A15 uses the following year. These cells must hold text in
            // the template, since a null Value would throw on ToString.
            worksheet.Range["A6"].Value = worksheet.Range["A6"].Value.ToString() +
                                          year + Environment.NewLine + " - всего";
            worksheet.Range["A8"].Value = worksheet.Range["A8"].Value.ToString().Replace("#", year + " г.");
            worksheet.Range["A15"].Value = worksheet.Range["A15"].Value.ToString()
                                           + (page2TP.Year + 1) +
                                           Environment.NewLine + " - всего";
            // D6:K16 is 8 columns by 11 rows, so Facts is expected to have that shape.
            worksheet.Cells["D6:K16"].Value = page2TP.Facts;

            worksheet = workbook.Worksheets[2];
            worksheet.Range["B6"].Value = worksheet.Range["B6"].Value.ToString()
                                          + year + " - всего";
            worksheet.Range["B7"].Value = worksheet.Range["B7"].Value.ToString()
                                          + year + " г.";
            worksheet.Range["B18"].Value = worksheet.Range["B18"].Value.ToString()
                                           + (page2TP.Year + 1) + " - всего";
            // The balance figures go one per row into column E of the third sheet.
            worksheet.Range["E5"].Value = page2TP.StoredBegin;
            worksheet.Range["E7"].Value = page2TP.RemovedS;
            worksheet.Range["E10"].Value = page2TP.RemovedV;
            worksheet.Range["E11"].Value = page2TP.UsedTotal;
            worksheet.Range["E12"].Value = page2TP.UsedRecult;
            worksheet.Range["E14"].Value = page2TP.UsedImprove;
            worksheet.Range["E15"].Value = page2TP.UsedOther;
            worksheet.Range["E16"].Value = page2TP.Improved;
            worksheet.Range["E17"].Value = page2TP.StoredEnd;
            worksheet.Range["C31"].Value = page2TP.Official;
            worksheet.Range["G31"].Value = page2TP.FioOfficial;
            worksheet.Range["C34"].Value = page2TP.Phone;
            // Here the month name always comes from the ru-RU culture, and the year is written in
            // full.
            if (page2TP.CreateDate != null)
            {
                var  createDate = page2TP.CreateDate.Value;
                worksheet.Range["H34"].Value = createDate.Day;
                worksheet.Range["K34"].Value =
                    CultureInfo.CreateSpecificCulture("ru-RU").DateTimeFormat.MonthGenitiveNames[createDate.Month - 1];
                worksheet.Range["L34"].Value = createDate.Year;
            }

            workbook.Worksheets[0].Select();
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

        /// <summary>
        /// Экспорт МСП
        /// </summary>
        /// <param name="RptId"></param>
        /// <param name="fileName"></param>
        public void ExportMSP(string RptId, string fileName)
        {
            // rowC is the first sheet row of the block being filled. rowCg counts rows inserted
            // into that block for additional organisations of the same type. valDoc and valDocW
            // accumulate the Apr and WApr sums of the current organisation type.
            int rowC;
            int rowCg = 0;
            int rowD;
            decimal valDoc = 0;
            decimal valDocW = 0;

            // Blocks on the second sheet are 8 rows tall and start at row 4. On the third sheet,
            // the template block occupies rows 4 to 43.
            int rowOff = 4;
            int rowLen21 = 8;
            int rowLen22 = 4;
            int rowLen2 = 40;
            string[] sClass = { "I", "II", "III", "IV", "V" };

            // rr receives the number of extra rows per organisation type 7 to 10, indexed by type
            // minus 7.
            int[] rr = new int[4];

            System.IO.Stream stream = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.RptMSP.xls");
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            IWorkbook workbook = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(buffer);

            PageMSP pageMSP = new PageMSP();
            pageMSP.GetData(RptId);

            IWorksheet worksheet;
            IRange worksheetRange;

            worksheet = workbook.Worksheets[0];
            worksheet.Range["C2"].Value = pageMSP.PageMSPDocData.DocYear;
            worksheet.Range["A4"].Value = pageMSP.PageMSPDocData.RPN;
            worksheet.Range["E6"].Value = pageMSP.PageMSPDocData.EDocId;
            worksheet.Range["C10"].Value = pageMSP.PageMSPDocData.FName;
            worksheet.Range["C11"].Value = pageMSP.PageMSPDocData.SName;
            worksheet.Range["C12"].Value = pageMSP.PageMSPDocData.FirmName;
            worksheet.Range["C13"].Value = pageMSP.PageMSPDocData.AddrStr;
            worksheet.Range["C14"].Value = pageMSP.PageMSPDocData.Okato;
            worksheet.Range["C15"].Value = pageMSP.PageMSPDocData.Ogrn;
            worksheet.Range["C16"].Value = pageMSP.PageMSPDocData.Inn;
            worksheet.Range["C17"].Value = pageMSP.PageMSPDocData.Kpp;
            worksheet.Range["C18"].Value = pageMSP.PageMSPDocData.License;
            worksheet.Range["C19"].Value = pageMSP.PageMSPDocData.Okved;
            worksheet.Range["C20"].Value = pageMSP.PageMSPDocData.Phone;
            worksheet.Range["C21"].Value = pageMSP.PageMSPDocData.Fax;
            worksheet.Range["C22"].Value = pageMSP.PageMSPDocData.Email;
            worksheet.Range["C23"].Value = pageMSP.PageMSPDocData.Chief;
            worksheet = workbook.Worksheets[1];
            // The first organisation fills the template block in place. Each later one gets a copy
            // of rows 4 to 11 pasted 8 rows further down, at rows 12, 20, 28 and so on.
            rowC = rowOff;
            for (int ind = 0; ind < pageMSP.PageMSPTrOrgs.Count(); ind++)
            {
                if (ind > 0)
                {
                    worksheet.Range["A" + rowOff.ToString() + ":B" + (rowOff + rowLen21 - 1).ToString()].Copy(worksheet.Range["A" + rowC.ToString()]);
                }
                worksheet.Range["A" + rowC.ToString()].Value = pageMSP.PageMSPTrOrgs[ind].FName;
                worksheet.Range["A" + (rowC + 2).ToString()].EntireRow.RowHeight = 7.5;
                worksheet.Range["B" + (rowC + 3).ToString()].Value = pageMSP.PageMSPTrOrgs[ind].Location;
                worksheet.Range["B" + (rowC + 4).ToString()].Value = pageMSP.PageMSPTrOrgs[ind].Okato;
                worksheet.Range["B" + (rowC + 5).ToString()].Value = pageMSP.PageMSPTrOrgs[ind].Inn;
                worksheet.Range["B" + (rowC + 3).ToString() + ":B" + (rowC + 5).ToString()].EntireRow.RowHeight = 15.75;
                worksheet.Range["B" + (rowC + 6).ToString()].Value = pageMSP.PageMSPTrOrgs[ind].License;
                worksheet.Range["B" + (rowC + 6).ToString()].EntireRow.RowHeight = 44.25;
                rowC = rowC + rowLen21;
            }
            worksheet = workbook.Worksheets[2];
            // Blocks start at row 44, right below the template. Every fact row gets a fresh copy
            // of rows 4 to 43, and since all inserts happen below the template, the source of the
            // copies stays unchanged.
            rowC = rowLen22 + rowLen2;
            for (int i = 0; i < pageMSP.PageMSPFactRows.Count(); i++)
            {
                worksheet.Range["A" + rowLen22.ToString() + ":C" + (rowLen22 + rowLen2 - 1).ToString()].Copy(worksheet.Range["A" + rowC.ToString()]);
                worksheet.Range["A" + rowC.ToString()].Value = pageMSP.PageMSPFactRows[i].NoneFKKOName;
                worksheet.Range["B" + (rowC + 3).ToString()].Value = pageMSP.PageMSPFactRows[i].Code;
                // WSType must be 1 to 5 to select a Roman numeral.
                worksheet.Range["B" + (rowC + 4).ToString()].Value = ("Отходы " + sClass[pageMSP.PageMSPFactRows[i].WSType - 1] + " класса опасности");
                worksheet.Range["B" + (rowC + 5).ToString()].Value = pageMSP.PageMSPFactRows[i].Waste;
                worksheet.Range["B" + (rowC + 6).ToString()].Value = pageMSP.PageMSPFactRows[i].WRec;
                worksheet.Range["B" + (rowC + 8).ToString()].Value = pageMSP.PageMSPFactRows[i].WRecUse;
                worksheet.Range["B" + (rowC + 9).ToString()].Value = pageMSP.PageMSPFactRows[i].WRecRh;
                worksheet.Range["B" + (rowC + 10).ToString()].Value = pageMSP.PageMSPFactRows[i].WRecSt;
                worksheet.Range["B" + (rowC + 11).ToString()].Value = pageMSP.PageMSPFactRows[i].WRecBu;
                worksheet.Range["B" + (rowC + 12).ToString()].Value = pageMSP.PageMSPFactRows[i].WUse;
                worksheet.Range["B" + (rowC + 13).ToString()].Value = pageMSP.PageMSPFactRows[i].Wrh;
                worksheet.Range["B" + (rowC + 14).ToString()].Value = pageMSP.PageMSPFactRows[i].Oobu;
                worksheet.Range["B" + (rowC + 16).ToString()].Value = pageMSP.PageMSPFactRows[i].OobuOw;
                worksheet.Range["B" + (rowC + 17).ToString()].Value = pageMSP.PageMSPFactRows[i].OobuTw;
                worksheet.Range["B" + (rowC + 18).ToString()].Value = pageMSP.PageMSPFactRows[i].Oost;
                worksheet.Range["B" + (rowC + 20).ToString()].Value = pageMSP.PageMSPFactRows[i].OostOw;
                worksheet.Range["B" + (rowC + 21).ToString()].Value = pageMSP.PageMSPFactRows[i].OostTw;

                // The organisations of a fact row must come sorted by Type, with types 7 to 10.
                // Each type has a section at offset 23 + (type - 7) * 3 from the block start, two
                // rows further for type 10. The first organisation of a type fills that row, and
                // each further one inserts a row, pushing the rest of the block down by rowCg.
                rowCg = 0;
                rowD = rowC + 23;
                int pD = 0;
                for (int j = 0; j < rr.Count(); j++)
                    rr[j] = 0;
                for (int j = 0; j < pageMSP.PageMSPFactRows[i].PageMSPTrOrgs.Count(); j++)
                {
                    // Trace with types 7, 7, 9: the first opens type 7 at rowC + 23. The second
                    // inserts a row, rowCg becomes 1, and it lands at rowC + 24. The third opens
                    // type 9 at rowC + 1 + 23 + 6 = rowC + 30, and after the loop its totals go to
                    // rowC + 32 and rowC + 33.
                    if (pD == pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].Type)
                    {
                        rowCg = rowCg + 1;
                        worksheet.Range["B" + (rowD + 1).ToString()].EntireRow.Insert(InsertShiftDirection.Down);
                    }
                    else
                    {
                        // When a type 9 or 10 group closes, its Apr and WApr sums are written two
                        // and three rows below its last organisation row, and both sums then
                        // restart for the next type.
                        if ((pD == 9) || (pD == 10))
                        {
                            worksheet.Range["B" + (rowD + 2).ToString()].Value = valDoc;
                            worksheet.Range["B" + (rowD + 3).ToString()].Value = valDocW;
                        }
                        valDoc = 0;
                        valDocW = 0;
                        if (pD > 0)
                            rr[pD - 7] = rowCg;
                        pD = pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].Type;
                    }
                    if (pD == 10)
                        rowD = rowC + rowCg + 23 + (pD - 7) * 3 + 2;
                    else
                        rowD = rowC + rowCg + 23 + (pD - 7) * 3;

                    // A document note, when present, goes on a new line under the organisation
                    // name in the same cell.
                    if (pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].DocNote != null)
                        worksheet.Range["B" + rowD.ToString()].Value =
                            pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].OrgName + Environment.NewLine +
                            pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].DocNote;
                    else
                        worksheet.Range["B" + rowD.ToString()].Value = pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].OrgName;
                    worksheet.Range["C" + rowD.ToString()].Value = pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].Total;
                    valDoc = valDoc + (pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].Apr ?? 0);
                    valDocW = valDocW + (pageMSP.PageMSPFactRows[i].PageMSPTrOrgs[j].WApr ?? 0);
                }
                // The last group's totals are written here, because no later type change triggers
                // the write inside the loop.
                if ((pD == 9) || (pD == 10))
                {
                    worksheet.Range["B" + (rowD + 2).ToString()].Value = valDoc;
                    worksheet.Range["B" + (rowD + 3).ToString()].Value = valDocW;
                }
                // Accumulated waste sits at offset 38, shifted by the rows inserted in this block,
                // and the next block starts 40 + rowCg rows further down.
                worksheet.Range["B" + (rowC + rowCg + 38).ToString()].Value = pageMSP.PageMSPFactRows[i].AccumWaste;
                rowC = rowC + rowLen2 + rowCg;
            }

            // A merged signature footer and a stamp label are placed directly below the last
            // block.
            worksheetRange = worksheet.Range["A" + (rowC + 1).ToString() + ":C" + (rowC + 1).ToString()];
            worksheetRange.Merge();
            worksheetRange.EntireRow.RowHeight = 71.25;
            worksheetRange.Value = " Руководитель юридического лица/индивидуальный предприниматель__________________________________________" + Environment.NewLine +
                                   "    _____________________________________________________________________________________________________" + Environment.NewLine +
                                   "(число,  подпись)";
            worksheetRange.HorizontalAlignment = HAlign.Center;
            worksheetRange.VerticalAlignment = VAlign.Bottom;
            worksheetRange.Font.Name = "Arial";
            worksheetRange.Font.Size = 8.0;
            worksheetRange = worksheet.Range["A" + (rowC + 2).ToString()];
            worksheetRange.Value = "      М.П.";
            worksheetRange.Font.Name = "Arial";
            worksheetRange.Font.Size = 8.0;
            // Deleting the 40 template rows moves every filled block and the footer up, so the
            // first block ends up at row 4.
            worksheet.Range["A" + rowLen22.ToString() + ":C" + (rowLen22 + rowLen2 - 1).ToString()].EntireRow.Delete();
            workbook.Worksheets[0].Select();
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

        /// <summary>
        /// Экспорт карточки учета размещения отходов
        /// </summary>
        /// <param name="objId"></param>
        /// <param name="fileName"></param>
        public void ExportCObjWaste(string objId, string fileName)
        {
            System.IO.Stream stream = Assembly.Load("BelneVia").GetManifestResourceStream("BelneVia.Resources.CObjWaste.xls");
            byte[] buffer = new byte[stream.Length];
            stream.Read(buffer, 0, (int)stream.Length);
            IWorkbook workbook = Factory.GetWorkbookSet().Workbooks.OpenFromMemory(buffer);

            IWorksheet worksheet;

            worksheet = workbook.Worksheets[0];

            CObjWaste cObjWaste = new CObjWaste();
            cObjWaste.GetData(objId);

            // Наименование объекта размещения отходов
            worksheet.Range["C3"].Value = cObjWaste.OROName;
            // Дата ведения паспорта
            worksheet.Range["G5"].Value = cObjWaste.InvDate;
            // Формируем массив для заполнения данными
            object[,] info = new object[16, 3];
            info[0, 0] = cObjWaste.UchNumORO;
            info[1, 0] = cObjWaste.OROOrder;
            info[2, 0] = cObjWaste.OROTypeName;
            info[3, 0] = cObjWaste.Okato;
            info[3, 1] = cObjWaste.SubjName;
            info[3, 2] = cObjWaste.NasPoint;
            info[4, 0] = cObjWaste.DocName;
            info[4, 1] = cObjWaste.DocDate;
            info[4, 2] = cObjWaste.DocNum;
            info[5, 0] = cObjWaste.ProjName;
            info[5, 1] = cObjWaste.ProjDate;
            info[5, 2] = cObjWaste.ProjNum;
            info[6, 0] = cObjWaste.GEEName;
            info[6, 1] = cObjWaste.GEEDate;
            info[6, 2] = cObjWaste.GEENum;
            info[7, 0] = cObjWaste.ExplDate;
            info[8, 0] = cObjWaste.OROCapSum;
            info[9, 0] = cObjWaste.OROAllocSum;
            info[10, 0] = cObjWaste.WastesStr;
            info[11, 0] = cObjWaste.OROArea;
            info[12, 0] = cObjWaste.PrtSysStr;
            info[13, 0] = cObjWaste.MonitorKndStr;
            info[14, 0] = cObjWaste.IsNvos;
            info[15, 0] = cObjWaste.Addj;
            info[15, 1] = cObjWaste.Contacts;
            info[15, 2] = cObjWaste.Lic;

            // Заполняем таблицу
            worksheet.Range["H7:J22"].Value = info;

            // No sheet is selected here before saving, unlike in the other exports.
            workbook.SaveAs(fileName, FileFormat.Excel8);
        }

    }
}
