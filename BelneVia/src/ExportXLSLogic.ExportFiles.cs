/*
 * Builds one spreadsheet workbook of declaration sheets for the given cpId by copying the first
 * sheet of XLS templates, embedded as assembly resources, onto the end of a new workbook and
 * filling it with data from the business layer. Air declarations for the static objects of cpId
 * come first. After them, for each territory from CpTotalOkato.GetOkatoList, the water payments
 * are exported, then the waste payments, then the TKO waste payments, each in its own pass over
 * the territory list. A single counter runs through all sections and goes into the sheet names.
 * Two instance lists of processed object ids keep objects from being exported twice, and they
 * persist across calls on the same instance. At the end a stylesheet resource is added if present,
 * the workbook is saved when CommonHelper.SaveSheet is set, and it is then closed.
 */
using DalsaZo;
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Reflection;
using SpreadsheetGear;
using FenbeZa.BusinessLayer;
using BelneVia.Model.Declaration;
using BelneVia.Model;


using CaltaVia;

namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {

        /// <summary>
        /// Writes all sheets into one workbook and returns nothing; the result exists only as the
        /// file saved to CommonHelper.SaveSheetPath. pageCount is passed only to the Page1 and
        /// Page5 constructors.
        /// </summary>
        public void ExportFiles(string cpId, int pageCount=0)
        {

            #region Блок инициализации

            // Template stream and its byte copy, reused for every template; each template is read
            // fully into buf and then opened from memory as its own workbook in workbookSet.
            Stream s;
            Assembly ResAssembly;
            string[] epn;
            byte[] buf;

            // ws is reassigned to the most recently appended sheet each time a template is copied,
            // and all writes that follow go to that sheet until the next copy.
            IWorkbookSet workbookSet;
            IWorkbook workbook;
            IWorksheet ws;
            string[] wsn;


            // One counter runs through all sections. It numbers declarations, not sheets: the
            // first sheet of one air declaration is named "атм. N" and each further sheet
            // "атм. N-K", K being its place in the workbook; the counter moves on only after the
            // whole declaration.
            int strCount = 1;

            // rowStart, d, rowEnd and range are shared by every block below, and each block
            // assigns them before reading them, so no value carries over from one sheet to the
            // next.
            int rowStart;
            object[,] objData;
            IRange range;
            int d;
            int rowEnd;

            // The templates and the optional stylesheet are embedded in the running assembly; epn
            // is used only to check for the stylesheet before reading it.
            ResAssembly = Assembly.GetExecutingAssembly();
            epn = ResAssembly.GetManifestResourceNames();

            workbookSet = Factory.GetWorkbookSet();
            // Every template sheet is copied after the current last sheet of this workbook, so
            // sheets appear in the order the code produces them.
            workbook = workbookSet.Workbooks.Add();
            #endregion

            #region Блок формирования деклараций

            // декларации  по статическим объект который сбрасывают нормативно чисто
            var hzvObjects = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmissByCpId<q<string, string, byte, bool>>(cpId, c => c.Select(hzv => new q<string, string, byte, bool>
            {
                HeadObjId = hzv.HeadObjId,
                ObjName = hzv.ObjName,
                ObjCategory = hzv.ObjCategory,
                InGroro = hzv.InGroro ?? false
            }));

            // Each static object of cpId may yield one air declaration: a first page, then
            // page2/page21 pairs, page4 sheets, and optionally the page3/page31 sheets.
            foreach (q<string, string, byte, bool> hzvObject in hzvObjects)
            {
                // ProcessedObjIdList is an instance field, so a HeadObjId seen earlier in this
                // list or in an earlier call on the same instance is skipped.
                if (!ProcessedObjIdList.Contains(hzvObject.HeadObjId))
                {
                    // The id is recorded before its data is loaded, so an object whose declaration
                    // has no sections is also marked as done and will not be tried again.
                    ProcessedObjIdList.Add(hzvObject.HeadObjId);
                    Page1 decl = new Page1(pageCount);
                    decl.GetData(cpId, hzvObject.HeadObjId, false);

                    // With no sections, no sheet is added and strCount is not advanced, so the
                    // next declaration reuses the number.
                    if (decl.Sections.Count > 0)
                    {
                        // The reading pattern used for every template: read the resource into a
                        // buffer sized to the stream length, open it from memory, and copy its
                        // first sheet to the end of workbook.
                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page1.xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);
                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        ws.Name = "атм. " + strCount.ToString();

                        #region Блок страницы 1

                        ws.Range["P6"].Value = decl.ObjCategory;
                        ws.Range["D8"].Value = decl.ObjName;
                        ws.Range["C10"].Value = decl.ObjCode;
                        ws.Range["E12"].Value = decl.LocAddr;
                        // Marks one of two boxes with "V": L16 when the object is in the register
                        // (InGroro), R16 otherwise.
                        ws.Range[decl.InGroro ? "L16" : "R16"].Value = "V";

                        rowStart = 20;
                        // The 27 columns map to A through AA. Only ten columns get values, and the
                        // gaps leave the rest of each row empty. For example, RecsCount = 3 fills
                        // A20:AA22.
                        objData = new object[decl.RecsCount, 27];
                        //Data
                        for (int i = 0; i < decl.RecsCount; i++)
                        {
                            objData[i, 0] = decl.Sections[i].Num;
                            objData[i, 1] = decl.Sections[i].Height;
                            objData[i, 4] = decl.Sections[i].Width;
                            objData[i, 7] = decl.Sections[i].Diameter;
                            objData[i, 9] = decl.Sections[i].Direction;
                            objData[i, 12] = decl.Sections[i].Value;
                            objData[i, 15] = decl.Sections[i].Ao;
                            objData[i, 19] = decl.Sections[i].Month;
                            objData[i, 21] = decl.Sections[i].CleanMethod;
                            objData[i, 25] = decl.Sections[i].Gr;
                        }
                        range = ws.Cells["A" + rowStart.ToString() + ":AA" + (rowStart + decl.RecsCount - 1).ToString()];
                        range.Value = objData;
                        
                        // Автоподбор высоты строки
                        range.EntireRow.AutoFit();

                        #endregion

                        #region Блок страницы 2

                        // Each Page2 produces two sheets, a page2 sheet and a page21 sheet, both
                        // named with the current declaration number.
                        Page2[] pages2 = decl.GetPage2();
                        foreach (Page2 page2 in pages2)
                        {
                            s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page2.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);
                            workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            // The suffix is the sheet count after the copy. For example, with the
                            // first page as sheet 2, the first page2 sheet of declaration 1 is
                            // named "атм. 1-3".
                            ws.Name = "атм. " + strCount.ToString() + "-" + workbook.Worksheets.Count.ToString();

                            // The rows are deleted before any insertion, so the fixed template
                            // addresses used below still refer to the same rows.
                            if (!CommonHelper.SignAllCalcPages)
                                ws.Range["A45:A46"].EntireRow.Delete();

                            // d is the number of permit rows; a null Data array counts as zero
                            // rows.
                            d = page2.Data == null ? 0 : page2.Data.GetLength(0);
                            rowStart = 20;

                            // Разрешения
                            if (d > 0)
                            {
                                // Row 20 of the template holds the first permit row, and d − 1
                                // rows are inserted below it. For example, d = 3 inserts two rows,
                                // fills A20:Q22 and moves rowStart to 23. With d = 0, rowStart
                                // stays 20.
                                for (int i = 1; i < d; i++)
                                    ws.Range["A21"].EntireRow.Insert();

                                ws.Range["A20:Q" + (20 + d - 1).ToString()].Value = page2.Data;
                                rowStart = 20 + d;
                            }

                            // Абзац
                            ws.Range["B" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[a]......\",\"......[абзаца]......\",1)";
                            ws.Range["C" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[г]......\",\"......[госгрупп]......\",1)";
                            ws.Range["D" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[а]......\",\"......[параметраА]......\",1)";
                            // Метод очистки
                            ws.Range["E" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[[]......\",\"......[метода]......\",1)";
                            ws.Range["F" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......]......\",\"......[метода]......\",1)";
                            ws.Range["G" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[~......\",\"......[метода+~ответ]......\",1)";
                            ws.Range["H" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......~......\",\"......[метода+~ответ]......\",1)";
                            //Площадь
                            ws.Range["I" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[S......\",\"......[факт.выбросаS]......\",1)";
                            ws.Range["J" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......]......\",\"......[факт.выброса]......\",1)";
                            //%
                            ws.Range["K" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......[K......\",\"......[КПДnобщ.]......\",1)";
                            ws.Range["L" + (rowStart + 1).ToString()].FormulaR1C1 = "=FIND(\"......]......\",\"......[КПДnобщ.]......\",1)";

                            // rowEnd here is the number of rows to add so the object block spans
                            // RecsCount rows.
                            rowEnd = decl.RecsCount - 1;

                            // Данные страницы
                            for (int i = 0; i < rowEnd; i++)
                                ws.Cells[15, 0].EntireRow.Insert();

                            ws.Cells["A15:Q" + (14 + decl.RecsCount).ToString()].Value = page2.Objects;
                            // Column B of the object rows is copied into column R, with values and
                            // formats.
                            ws.Cells["B15:B" + (14 + decl.RecsCount).ToString()].Copy(ws.Cells["R15:R" + (14 + decl.RecsCount).ToString()]);
                            // The comma joins two areas in one range, so the merge is applied to
                            // the C and D blocks of the object rows.
                            ws.Range["C15:C" + (14 + decl.RecsCount).ToString() + ",D15:D" + (14 + decl.RecsCount).ToString()].Merge();
                            ws.Range["M15:M" + (14 + decl.RecsCount).ToString() + ",N15:N" + (14 + decl.RecsCount).ToString() + ",O15:O" + (14 + decl.RecsCount).ToString()].Merge();

                            //очистка 2
                            for (int i = 0; i < rowEnd; i++)
                                ws.Cells[15, 0].EntireRow.Insert();
                            // After the second insertion, A15:Q(14+n) is row 15 plus the n − 1
                            // newly inserted rows. The rows that were at 16 and below have moved
                            // down by n − 1.
                            ws.Cells["A15:Q" + (14 + decl.RecsCount).ToString()].Value = page2.Obj2;
                            // The count of sources is written as text into column A of the row
                            // just below the Obj2 block. It is assigned through Formula, but the
                            // text has no leading "=".
                            ws.Range["A" + (15 + decl.RecsCount).ToString()].Formula = "Количество ИЗА в разрешении: " + decl.RecsCount.ToString();

                            //Очистка 3
                            s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page21.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);
                            workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            ws.Name = "атм. " + strCount.ToString() + "-" + workbook.Worksheets.Count.ToString();

                            // As on the page2 sheet, the rows are removed before inserting so that
                            // the fixed addresses below stay valid.
                            if (!CommonHelper.SignAllCalcPages)
                                ws.Range["A47:A48"].EntireRow.Delete();

                            d = page2.DataTb1 == null ? 0 : page2.DataTb1.GetLength(0);

                            // The DataTb1 table starts at row 6, with d − 1 rows inserted at row
                            // 7. For example, d = 2 inserts one row and fills A6:E7.
                            if (d > 0)
                            {
                                for (int i = 1; i < d; i++)
                                    ws.Range["A7"].EntireRow.Insert();

                                ws.Range["A6:E" + (6 + d - 1).ToString()].Value = page2.DataTb1;
                            }
                            // The second table starts two rows below the first. For example, d = 2
                            // gives row 10, and d = 0 gives row 8.
                            rowStart = 8 + d;

                            // The zero-based Cells[rowStart, 0] is A1 row rowStart + 1, so rows
                            // are added below the block's first row. For example, with rowStart =
                            // 10 and RecsCount = 4, three rows are inserted and Obj2TB1 fills
                            // A10:E13.
                            for (int i = 0; i < rowEnd; i++)
                                ws.Cells[rowStart, 0].EntireRow.Insert();

                            ws.Cells["A" + rowStart.ToString() + ":E" + (rowStart - 1 + decl.RecsCount).ToString()].Value = page2.Obj2TB1;
                            // The same C-column block is copied into 15 other columns (F–O, R–V)
                            // so that they share its values and format.
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["F" + rowStart.ToString() + ":F" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["G" + rowStart.ToString() + ":G" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["H" + rowStart.ToString() + ":H" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["I" + rowStart.ToString() + ":I" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["J" + rowStart.ToString() + ":J" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["K" + rowStart.ToString() + ":K" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["L" + rowStart.ToString() + ":L" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["R" + rowStart.ToString() + ":R" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["S" + rowStart.ToString() + ":S" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["T" + rowStart.ToString() + ":T" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["U" + rowStart.ToString() + ":U" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["M" + rowStart.ToString() + ":M" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["N" + rowStart.ToString() + ":N" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["O" + rowStart.ToString() + ":O" + (rowStart - 1 + decl.RecsCount).ToString()]);
                            ws.Cells["C" + rowStart.ToString() + ":C" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["V" + rowStart.ToString() + ":V" + (rowStart - 1 + decl.RecsCount).ToString()]);

                            // The A and B cells of the last data row are copied to the row below
                            // and merged across A:B. In the example above, row 13 is copied to row
                            // 14.
                            ws.Cells["A" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["A" + (rowStart + decl.RecsCount).ToString()]);
                            ws.Cells["B" + (rowStart - 1 + decl.RecsCount).ToString()].Copy(ws.Cells["B" + (rowStart + decl.RecsCount).ToString()]);
                            ws.Range["A" + (rowStart + decl.RecsCount).ToString() + ":B" + (rowStart + decl.RecsCount).ToString()].Merge();

                            //Абзац
                            ws.Range["AF" + (rowStart + decl.RecsCount).ToString()].FormulaR1C1 = "=FIND(\"......[а]......\",\"......[~параметраА]......\",1)";
                            ws.Range["AN" + (rowStart + decl.RecsCount).ToString()].FormulaR1C1 = "=FIND(\"......[а]......\",\"......[~параметраА]......\",1)";
                            // The two formulas in AF and AN and the rest of AF:AP on that row are
                            // shown with two decimals.
                            ws.Range["AF" + (rowStart + decl.RecsCount).ToString() + ":AP" + (rowStart + decl.RecsCount).ToString()].NumberFormat = "#0.00";

                        }
                        #endregion
                        #region Блок страницы 3

                        // GetPage4 returns Page5 items, and each one becomes a page4 template
                        // sheet.
                        Page5[] pages3 = decl.GetPage4();
                        foreach (Page5 page3 in pages3)
                        {
                            s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page4.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);
                            workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            ws.Name = "атм. " + strCount.ToString() + "-" + workbook.Worksheets.Count.ToString();

                            d = page3.Data == null ? 0 : page3.Data.GetLength(0);
                            // rowStart skips past the d Data rows that start at row 20. For
                            // example, d = 2 gives row 22.
                            rowStart = 20 + d;
                            rowEnd = decl.RecsCount - 1;

                            // d − 1 rows are inserted at row 65532 before Data is written to
                            // A20:AF(19+d).
                            for (int i = 1; i < d; i++)
                                ws.Range["A65532"].EntireRow.Insert();

                            // Adds RecsCount − 1 rows after row rowStart, since the zero-based
                            // index points at the next row. For example, with rowStart = 22 and
                            // RecsCount = 3, Data2 fills A22:AF24.
                            for (int i = 0; i < rowEnd; i++)
                                ws.Cells[rowStart, 0].EntireRow.Insert();

                            ws.Range["A20:AF" + (20 + d - 1).ToString()].Value = page3.Data;

                            // первичный отчет о конверсионных выбросах вариант 1
                            ws.Range["AK14"].Value = page3.InSame ? "V" : null;
                            // первичный отчет о конверсионных выбросах вариант 2
                            ws.Range["H10"].Value = page3.Exceed ? "V" : null;
                            // Data2 is written after both checkbox cells are set, so the row
                            // inserts above have already shifted everything below row 20.
                            range = ws.Cells["A" + rowStart.ToString() + ":AF" + (rowStart + decl.RecsCount - 1).ToString()];
                            range.Value = page3.Data2;
                            ws.Cells[rowStart, 0].EntireRow.AutoFit();

                        }
                        #endregion

                        #region Блок страницы 4  и 441

                        // Pages 4 and 4.1 are produced only when the Sheet2 data has at least one
                        // element; Length counts all cells of the two-dimensional array.
                        Page4 page4 = new Sheet2().GetData(cpId, hzvObject.HeadObjId);
                        if (page4.Data.Length > 0)
                        {
                            #region Страница 4

                            s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page3.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);
                            workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            ws.Name = "атм. " + strCount.ToString() + "-" + workbook.Worksheets.Count.ToString();

                            d = page4.Data == null ? 0 : page4.Data.GetLength(0);
                            rowStart = 19;

                            for (int i = 1; i < d; i++)
                            {
                                // d − 1 rows are inserted at row 35. The formulas below are set
                                // afterwards, so they land at AI68–AI70 of the grown sheet
                                // whatever d is.
                                ws.Range["A35"].EntireRow.Insert();

                            }

                            ws.Range["AI68"].Formula = "=findParam(AD32,AC32,C29)";
                            ws.Range["AI69"].Formula = "=findParam(\"Значение N отходящего газа - y\",AC32,C29)";
                            ws.Range["AI70"].Formula = "=findParam(AD34,AC32,C29)";

                            // The data starts at template row 19. For example, d = 4 fills
                            // A19:AF22.
                            range = ws.Cells["A" + rowStart.ToString() + ":AF" + (rowStart + d - 1).ToString()];
                            range.Value = page4.Data;
                            range.EntireRow.AutoFit();

                            // Расчет 12-13 м
                            var nst = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.CpStatObjLogic.GetCpStatObjByHeadObjId<decimal>(hzvObject.HeadObjId, c => c.Select(r => r.Nst)).FirstOrDefault();
                            // The data range gets a diagonal line that depends on nst. For 12 to
                            // 13 inclusive (for example, 12.5) the line runs up. Above 13 (for
                            // example, 14) it runs down. At or below 12 (including the default 0)
                            // no line is drawn.
                            if (nst >= 12 && nst <= 13)
                                range.Borders[BordersIndex.DiagonalUp].LineStyle = LineStyle.Continuous;
                            else
                                if (nst > 13)
                                range.Borders[BordersIndex.DiagonalDown].LineStyle = LineStyle.Continuous;
                            #endregion

                            #region Страница 4.1
                            Page4[] pages = new Page4[1];
                            // The same object's data is fetched again through a new Sheet2 into a
                            // one-element array.
                            pages[0] = new Sheet2().GetData(cpId, hzvObject.HeadObjId);

                            // d is the total height of all blocks, counting each block's rows plus
                            // 4. For example, blocks of 3 and 2 rows give (3+4) + (2+4) = 13.
                            d = 0;
                            for (int k = 0; k < pages[0].DataList.Length; k++)
                                d += pages[0].DataList[k].GetLength(0) + 4;


                            s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page31.xls");
                            buf = new byte[s.Length];
                            s.Read(buf, 0, (int)s.Length);
                            workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                            ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                            ws.Name = "атм. " + strCount.ToString() + "-" + workbook.Worksheets.Count.ToString();

                            rowStart = 12;
                            // d − 5 rows are inserted at row 9; d = 13 inserts 8. When d is
                            // between 1 and 5 the loop does not run.
                            if (d > 0)
                                for (int i = 0; i < d - 5; i++)
                                    ws.Range["A9"].EntireRow.Insert();

                            // Block i takes its header from row i of Data. Its rows start three
                            // rows below rowStart, and the next block starts rowStart + rows + 4.
                            // For example, rowStart 12 with 3 rows fills rows 15–17, and the next
                            // block starts at 19.
                            if (d > 0)
                                for (int i = 0; i < pages[0].DataList.Length; i++)
                                {
                                    range = ws.Cells["A" + (rowStart + 3).ToString() + ":O" + (rowStart + 2 + pages[0].DataList[i].GetLength(0)).ToString()];
                                    range.Value = pages[0].DataList[i];
                                    // The filled block is also copied to the matching rows
                                    // starting at column AD.
                                    range.Copy(ws.Cells["AD" + (rowStart + 3).ToString() + ":AG" + (rowStart + 2 + pages[0].DataList[i].GetLength(0)).ToString()]);
                                    ws.Cells["A" + (rowStart).ToString()].Value = pages[0].Data[i, 0];
                                    ws.Cells["A" + (rowStart + pages[0].DataList[i].GetLength(0) + 1).ToString()].Value = pages[0].Data[i, 11];

                                    ws.Cells["AF" + (rowStart).ToString()].Value = pages[0].Data[i, 11];
                                    ws.Cells["AH" + (rowStart).ToString()].Value = pages[0].Data[i, 13];
                                    rowStart += pages[0].DataList[i].GetLength(0) + 4;

                                }
                            // range here is the last DataList block written. If DataList is empty
                            // it is still the page 4 data range, so the line is drawn there again.
                            if (nst >= 12 && nst <= 13)
                                range.Borders[BordersIndex.DiagonalUp].LineStyle = LineStyle.Continuous;
                            else
                                if (nst > 13)
                                range.Borders[BordersIndex.DiagonalDown].LineStyle = LineStyle.Continuous;
                            #endregion
                        }

                        #endregion

                        // The number advances only after a declaration that produced sheets, so
                        // all of its sheets share one N.
                        strCount++;
                    }
                }
            }

            #endregion
            // The territory list drives the water, waste and TKO loops below. Every sheet name
            // uses the code of the territory being exported.
            var okatoList = CpTotalOkato.GetOkatoList(cpId);

            // The lambdas capture the method's locals, so strCount, ws and the row counters are
            // shared with the air section and across territories.
            okatoList.ForEach(okato =>
            {
                // водные объекты
                // декларации загрязнения
                var cpWaterPayments = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.CpWaterPaymentLogic.GetCpWaterPaymentsByOkato<n<string, string, bool, string>>(okato.Id, c => c.Select(wp =>
                    new n<string, string, bool, string>
                    {
                        Id = wp.Id,
                        HeadObjId = wp.HeadObjId,
                        InGroro = wp.InGroro ?? false,
                        RegnumWso = wp.RegnumWso
                    }));

                // The Page5 object is created for every payment, but it is filled and written out
                // only for a HeadObjId not yet in ProcessedObjIdListWater.
                foreach (n<string, string, bool, string> wp in cpWaterPayments)
                {
                    Page5 decl = new Page5(pageCount);
                    if (!ProcessedObjIdListWater.Contains(wp.HeadObjId))
                    {
                        // Water data is loaded per payment id and object id. For the same object
                        // under another payment or territory, nothing further happens, because the
                        // id is recorded at the end.
                        decl.GetData(wp.Id, wp.HeadObjId, cpId);
                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page5.xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);
                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        // Water sheets are named with the territory code and the running number,
                        // for example "вод. <code>-5".
                        ws.Name = "вод. " + okato.Code + "-" + strCount.ToString();
                        if (!CommonHelper.SignAllCalcPages)
                            ws.Range["A35:A38"].EntireRow.Delete();

                        ws.Range["Q6"].Value = decl.ObjCategory;
                        ws.Range["D8"].Value = decl.ObjName;
                        // A 13-character code is split by three dashes into groups of 2, 4, 6 and
                        // 1 characters. For example, "1234567890123" becomes "12-3456-789012-3".
                        // null stays null, and other lengths are written as they are.
                        ws.Range["C10"].Value = decl.ObjCode == null ? null : decl.ObjCode.Length == 13 ? decl.ObjCode.Insert(2, "-").Insert(7, "-").Insert(14, "-") : decl.ObjCode;
                        ws.Range["E12"].Value = decl.LocAddr;
                        rowStart = 20;
                        if (decl.Page5Docs.Count > 0)
                        {
                            // Each permit takes two rows. The 28 columns map to B through AC, so
                            // index 0 is column B.
                            objData = new object[decl.Page5Docs.Count * 2, 28];
                            for (int i = 0; i < decl.Page5Docs.Count; i++)
                            {
                                objData[i * 2, 0] = "Разрешение на сброс загрязняющих веществ ";
                                objData[i * 2 + 1, 0] = "в водные объекты от";
                                objData[i * 2 + 1, 3] = decl.Page5Docs[i].Date;
                                objData[i * 2 + 1, 4] = "№";
                                objData[i * 2 + 1, 5] = decl.Page5Docs[i].Number;
                                objData[i * 2 + 1, 16] = "Срок действия";
                                objData[i * 2 + 1, 18] = decl.Page5Docs[i].Period;
                            }

                            // Two rows are inserted for every permit after the first. For example,
                            // 2 permits insert 2 rows, fill B14:AC17 and move rowStart from 20 to
                            // 22.
                            for (int i = 0; i < (decl.Page5Docs.Count - 1) * 2; i++)
                                ws.Range["A16"].EntireRow.Insert();

                            range = ws.Cells["B14:AC" + (13 + decl.Page5Docs.Count * 2).ToString()];
                            // With more than one permit, FillDown first copies the first row down
                            // through the block, so the inserted rows take its layout before the
                            // values are written.
                            if (decl.Page5Docs.Count > 1)
                                range.FillDown();

                            range.Value = objData;
                            rowStart += (decl.Page5Docs.Count - 1) * 2;
                        }

                        // bstart marks where the outlet blocks begin. rowEnd moves beyond it only
                        // if at least one object has facts, and that is what the check below
                        // tests.
                        int bstart = rowStart;
                        rowEnd = rowStart;
                        // Objects without facts add no rows and no totals.
                        foreach (Page5ObjData rp5 in decl.Page5Objects)
                        {
                            // Фактический выброс
                            if (rp5.Page5Facts.Count() > 0)
                            {
                                // The loop starts at −2, so it inserts Facts.Count + 2 rows, one
                                // per fact plus two. Each inserted row gets the merges of the
                                // template row. For example, 3 facts with rowStart 20 insert 5
                                // rows and move rowEnd to 25.
                                for (int i = 0 - 2; i < rp5.Page5Facts.Count(); i++)
                                {
                                    ws.Range["A" + (rowStart + 2).ToString()].EntireRow.Insert();
                                    ws.Range["F" + (rowStart + 2).ToString() + ":I" + (rowStart + 2).ToString()].Merge();
                                    ws.Range["J" + (rowStart + 2).ToString() + ":M" + (rowStart + 2).ToString()].Merge();
                                    ws.Range["N" + (rowStart + 2).ToString() + ":P" + (rowStart + 2).ToString()].Merge();
                                    ws.Range["V" + (rowStart + 2).ToString() + ":W" + (rowStart + 2).ToString()].Merge();
                                    ws.Range["AA" + (rowStart + 2).ToString() + ":AC" + (rowStart + 2).ToString()].Merge();
                                    rowEnd++;
                                }
                                ws.Range["A" + rowStart.ToString() + ":AC" + rowStart.ToString()].Merge();
                                // With ObjExists the header shows name, code and territory, with
                                // "Выпуск " in front unless ObjType is 1. Otherwise the header row
                                // is deleted.
                                if (rp5.ObjExists)
                                    ws.Range["A" + rowStart.ToString()].Value = (rp5.ObjType == 1 ? "" : "Выпуск ") + rp5.ObjName + ' ' + rp5.ObjCode + " ОКТМО " + rp5.ObjOkato;
                                else
                                    ws.Range["A" + rowStart.ToString()].EntireRow.Delete();

                                // The facts go between the header and the two closing rows. In the
                                // example they fill rows 21–23.
                                range = ws.Cells["A" + (rowStart + 1).ToString() + ":AA" + (rowEnd - 2).ToString()];
                                range.Value = List2Array(rp5.Page5Facts);

                                range.Borders[BordersIndex.InsideVertical].LineStyle = LineStyle.Continuous;
                                range.EntireRow.AutoFit();

                                // The template row three rows below rowEnd is copied into rows
                                // rowEnd − 1 and rowEnd. Row rowEnd − 1 then gets the subtotals,
                                // for example X24 = SUM(X21:X23).
                                ws.Range["A" + (rowEnd + 3).ToString() + ":AC" + (rowEnd + 3).ToString()].Copy(ws.Range["A" + (rowEnd - 1).ToString() + ":AC" + rowEnd.ToString()]);
                                ws.Range["X" + (rowEnd - 1).ToString()].Formula = string.Format("=SUM(X{0}:X{1})", (rowStart + 1).ToString(), (rowEnd - 2).ToString());
                                ws.Range["Y" + (rowEnd - 1).ToString()].Formula = string.Format("=SUM(Y{0}:Y{1})", (rowStart + 1).ToString(), (rowEnd - 2).ToString());
                                ws.Range["Z" + (rowEnd - 1).ToString()].Formula = string.Format("=SUM(Z{0}:Z{1})", (rowStart + 1).ToString(), (rowEnd - 2).ToString());
                                ws.Range["AA" + (rowEnd - 1).ToString()].Formula = string.Format("=SUM(AA{0}:AA{1})", (rowStart + 1).ToString(), (rowEnd - 2).ToString());

                                // The next object's header goes into row rowEnd, overwriting the
                                // second copied row.
                                rowStart = rowEnd;
                            }
                        }
                        
                        if (rowEnd > bstart)
                        {
                            // The nine rows beginning at rowStart are deleted once any object has
                            // been written, and the grand totals go into the row that moves up
                            // into rowEnd.
                            ws.Range["A" + rowStart.ToString() + ":AE" + (rowStart + 8).ToString()].EntireRow.Delete();
                            // The summed rows hold both the fact rows and each object's subtotal
                            // row, which repeats their sum. Halving therefore gives the total of
                            // the facts.
                            ws.Range["X" + rowEnd.ToString()].Formula = string.Format("=SUM(X{0}:X{1})/2", bstart.ToString(), (rowEnd - 1).ToString());
                            ws.Range["Y" + rowEnd.ToString()].Formula = string.Format("=SUM(Y{0}:Y{1})/2", bstart.ToString(), (rowEnd - 1).ToString());
                            ws.Range["Z" + rowEnd.ToString()].Formula = string.Format("=SUM(Z{0}:Z{1})/2", bstart.ToString(), (rowEnd - 1).ToString());
                            ws.Range["AA" + rowEnd.ToString()].Formula = string.Format("=SUM(AA{0}:AA{1})/2", bstart.ToString(), (rowEnd - 1).ToString());
                            rowStart++;


                            // Сумма корректировочных выпусков
                            rowEnd = rowStart + 2;
                            if (decl.Page5SumCorrects.Count > 0)
                            {
                                for (int i = 0; i < decl.Page5SumCorrects.Count; i++)
                                {
                                    ws.Range["A" + (rowStart + 3).ToString()].EntireRow.Insert();
                                    ws.Range["F" + (rowStart + 3).ToString() + ":I" + (rowStart + 3).ToString()].Merge();

                                    ws.Range["J" + (rowStart + 3).ToString() + ":M" + (rowStart + 3).ToString()].Merge();

                                    ws.Range["N" + (rowStart + 3).ToString() + ":P" + (rowStart + 3).ToString()].Merge();

                                    ws.Range["V" + (rowStart + 3).ToString() + ":W" + (rowStart + 3).ToString()].Merge();

                                    ws.Range["AA" + (rowStart + 3).ToString() + ":AC" + (rowStart + 3).ToString()].Merge();
                                    rowEnd++;
                                }
                                range = ws.Cells["A" + (rowStart + 2).ToString() + ":AA" + (rowEnd - 1).ToString()];
                                range.Value = List2Array(decl.Page5SumCorrects);
                                range.Borders[BordersIndex.InsideVertical].LineStyle = LineStyle.Continuous;
                                range.Borders[BordersIndex.EdgeLeft].LineStyle = LineStyle.Continuous;
                                range.EntireRow.AutoFit();

                                // The sums of the correction rows go into row rowStart above them,
                                // and the row at rowEnd is then deleted.
                                ws.Range["X" + rowStart.ToString()].Formula = string.Format("=SUM(X{0}:X{1})", (rowStart + 2).ToString(), (rowEnd - 1).ToString());
                                ws.Range["Y" + rowStart.ToString()].Formula = string.Format("=SUM(Y{0}:Y{1})", (rowStart + 2).ToString(), (rowEnd - 1).ToString());
                                ws.Range["Z" + rowStart.ToString()].Formula = string.Format("=SUM(Z{0}:Z{1})", (rowStart + 2).ToString(), (rowEnd - 1).ToString());
                                ws.Range["AA" + rowStart.ToString()].Formula = string.Format("=SUM(AA{0}:AA{1})", (rowStart + 2).ToString(), (rowEnd - 1).ToString());
                                ws.Range["A" + rowEnd.ToString() + ":AE" + rowEnd.ToString()].EntireRow.Delete();

                            }
                        }
                        // The number advances for every water object written, whether or not it
                        // had facts, and the object id is recorded only after its sheet exists.
                        strCount++;
                        ProcessedObjIdListWater.Add(wp.HeadObjId);
                    }
                }
            });

            // Ordinary waste payments (WasteTypes.NotTPK) are exported without an object-level
            // check, so each payment yields a pair of sheets.
            okatoList.ForEach(okato =>
            {
                // отходы
                var cpWastePayments = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.CpWastePaymentLogic.GetCpWastePaymentsByOkato<p<string, string, bool>>(okato.Id, (byte)WasteTypes.NotTPK, c => c.Select(wp =>
                    new p<string, string, bool>
                    {
                        Id = wp.Id,
                        ObjId = wp.ObjId,
                        InGroro = wp.InGroro ?? false
                    }));

                foreach (p<string, string, bool> wp in cpWastePayments)
                {
                    // Обычные
                    Page6 decl = new Page6();
                    decl.GetData(wp.Id);

                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page6.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    // The pair shares one number: "-1" is the declaration sheet and "-2" is the
                    // calculation sheet.
                    ws.Name = "отх. " + okato.Code + "-" + strCount.ToString() + "-1";

                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A43:A46"].EntireRow.Delete();

                    ws.Range["R4"].Value = decl.ObjCategory;
                    ws.Range["D6"].Value = decl.ObjName;
                    ws.Range["C8"].Value = decl.ObjCode;
                    ws.Range["E10"].Value = decl.ObjAddr;
                    ws.Range["G14"].Value = decl.MspDate;
                    ws.Range["N14"].Value = decl.MspNum;
                    ws.Range["S14"].Value = decl.MspRpn;
                    ws.Range["F17"].Value = decl.OroName;
                    ws.Range["I19"].Value = decl.RegnumWso;
                    ws.Range["E23"].Value = decl.OroAddr;
                    // One of two boxes gets "V": N25 when InGroro is set, S25 otherwise.
                    ws.Range[(decl.InGroro ? "N" : "S") + "25"].Value = "V";
                    if (decl.NoEffect) ws.Range["S29"].Value = "V";
                    ws.Range["N32"].Value = decl.ResNoEffect;


                    d = decl.Page6Docs == null ? 0 : decl.Page6Docs.GetLength(0);
                    // rowStart is 36 plus the number of document rows, but at least 37. For
                    // example, d = 0 or 1 gives 37, and d = 3 gives 39.
                    rowStart = 36 + d;
                    if (d > 0)
                    {
                        for (int i = 1; i < d; i++)
                            ws.Range["A13"].EntireRow.Insert();

                        // This indexer takes zero-based first row, first column, last row and last
                        // column, so the documents fill rows 12 to 11 + d in columns H to T.
                        ws.Range[11, 7, 10 + d, 19].Value = decl.Page6Docs;
                    }
                    else
                        rowStart++;

                    int factsCount = decl.Page6Facts == null ? 0 : decl.Page6Facts.GetLength(0);
                    // For example, with rowStart 37 and 3 facts, the rows are 37–39, and two rows
                    // are inserted below row 37.
                    rowEnd = rowStart + factsCount - 1;
                    if (factsCount > 0)
                    {
                        for (int i = 1; i < factsCount; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();

                        // Данные
                        range = ws.Cells["A" + rowStart.ToString() + ":X" + rowEnd.ToString()];
                        range.Value = decl.Page6Facts;
                        range.Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.Continuous;

                        range.EntireRow.AutoFit();

                        // The first data row already has the template's merges, so only the
                        // inserted rows are merged here.
                        for (int i = rowStart + 1; i <= rowEnd; i++)
                        {
                            ws.Range["C" + i.ToString() + ":D" + i.ToString()].Merge();
                            ws.Range["E" + i.ToString() + ":J" + i.ToString()].Merge();
                            ws.Range["K" + i.ToString() + ":P" + i.ToString()].Merge();
                            ws.Range["S" + i.ToString() + ":T" + i.ToString()].Merge();
                        }
                    }
                    // The top row is removed last because every address above was computed for the
                    // template before this deletion.
                    ws.Range["A1"].EntireRow.Delete();

                    // Рассчет
                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page61.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);

                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    ws.Name = "отх. " + okato.Code + "-" + strCount.ToString() + "-2";

                    if (d > 0)
                        for (int i = 1; i < d; i++)
                            ws.Range["A13"].EntireRow.Insert();

                    if (factsCount > 0)
                    {
                        for (int i = 1; i < factsCount; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();

                        range = ws.Cells["A" + rowStart.ToString() + ":M" + rowEnd.ToString()];
                        range.Value = decl.Page61Facts;
                        range.EntireRow.AutoFit();

                        // The totals for K, L and M go in the row below the calculation data. For
                        // example, K40 = SUM(K37:K39).
                        ws.Range["K" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(K{0}:K{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["L" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(L{0}:L{1})", rowStart.ToString(), rowEnd.ToString());
                        ws.Range["M" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(M{0}:M{1})", rowStart.ToString(), rowEnd.ToString());
                    }
                    strCount++;

                    // As on the first sheet, the top row is deleted only after all rows have been
                    // placed.
                    ws.Range["A1"].EntireRow.Delete();


                }
            });

            // TKO waste payments (WasteTypes.TPK) get one sheet per payment, with no object-level
            // check.
            okatoList.ForEach(okato =>
            {
                // ТБО
                // отходы тбо
                foreach (p<string, string, bool> wp in FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.CpWastePaymentLogic.GetCpWastePaymentsByOkato<p<string, string, bool>>(okato.Id, (byte)WasteTypes.TPK, c => c.Select(wp =>
                    new p<string, string, bool>
                    {
                        Id = wp.Id,
                        ObjId = wp.ObjId,
                        InGroro = wp.InGroro ?? false
                    })))
                {
                    Page62 decl = new Page62();
                    decl.GetData(wp.Id);

                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page62.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);

                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    ws.Name = "отх. ТКО " + okato.Code + "-" + strCount.ToString();

                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A43:A46"].EntireRow.Delete();
                    ws.Range["Q4"].Value = decl.ObjCategory;
                    ws.Range["D6"].Value = decl.ObjName;
                    ws.Range["C8"].Value = decl.ObjCode;
                    ws.Range["E10"].Value = decl.ObjAddr;
                    ws.Range["H12"].Value = decl.OroName;
                    ws.Range["L14"].Value = decl.RegnumWso;
                    ws.Range["D18"].Value = decl.OroAddr;
                    // One of two boxes gets "V": I22 when InGroro is set, Q22 otherwise.
                    ws.Range[(decl.InGroro ? "I" : "Q") + "22"].Value = "V";
                    if (decl.NoEffect) ws.Range["Q26"].Value = "V";
                    ws.Range["O29"].Value = decl.ResNoEffect;
                    // The same text is written to O29 and AX29, and row 29 is then fitted to its
                    // height.
                    ws.Range["AX29"].Value = decl.ResNoEffect;
                    ws.Range["A29"].EntireRow.AutoFit();

                    d = decl.Page6Docs == null ? 0 : decl.Page6Docs.GetLength(0);
                    rowStart = 20;
                    // Documents fill Q:S from row 20, and rowStart moves to the last document row.
                    // For example, d = 3 inserts 2 rows at 21, fills Q20:S22 and sets rowStart to
                    // 22.
                    if (d > 0)
                    {
                        rowEnd = rowStart + d - 1;
                        for (int i = 1; i < d; i++)
                            ws.Range["A21"].EntireRow.Insert();
                        ws.Cells["Q" + rowStart.ToString() + ":S" + rowEnd.ToString()].Value = decl.Page6Docs;
                        rowStart = rowEnd;
                    }

                    // The facts start 13 rows further down, so d = 3 gives row 35, while d = 0 or
                    // 1 gives row 33.
                    rowStart += 13;

                    d = decl.Page62Facts == null ? 0 : decl.Page62Facts.GetLength(0);
                    if (d > 0)
                    {
                        rowEnd = rowStart + d - 1;
                        for (int i = 1; i < d; i++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();

                        // Данные
                        range = ws.Cells["A" + rowStart.ToString() + ":X" + rowEnd.ToString()];
                        range.Value = decl.Page62Facts;
                        range.Borders[BordersIndex.InsideHorizontal].LineStyle =
                            range.Borders[BordersIndex.InsideVertical].LineStyle =
                                LineStyle.Continuous;
                        // Column B of the fact rows is copied into column AZ.
                        ws.Cells["B" + rowStart.ToString() + ":B" + rowEnd.ToString()].Copy(ws.Cells["AZ" + rowStart.ToString() + ":AZ" + rowEnd.ToString()]);

                        range.EntireRow.AutoFit();

                        // B:R is merged for every fact row after the first, since the first row
                        // keeps the template's own merge.
                        for (int i = rowStart + 1; i <= rowEnd; i++)
                        {
                            ws.Range["B" + i.ToString() + ":R" + i.ToString()].Merge();
                        }

                        // The X total goes in the row directly below the facts. For example, with
                        // facts in 33–35 it is X36 = SUM(X33:X35).
                        ws.Range["X" + (rowEnd + 1).ToString()].Formula = string.Format("=SUM(X{0}:X{1})", rowStart.ToString(), rowEnd.ToString());
                    }
                    strCount++;
                    // The top row is deleted only after all the row positions above have been
                    // used.
                    ws.Range["A1"].EntireRow.Delete();
                }
            });

            // The stylesheet is read only when its resource name is in the list, since
            // GetManifestResourceStream returns null for a missing resource.
            if (epn.Contains("BelneVia.Resources.Stylesheet.RaldarenStyleSheet.ssel"))
            {
                s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Stylesheet.RaldarenStyleSheet.ssel");
                buf = new byte[s.Length];
                s.Read(buf, 0, (int)s.Length);
                workbook.AddWorkbookStylesFromMemory(buf);
            }


            #region Сохранение
            // The workbook is written in the Excel 97–2003 (.xls) format to the configured path
            // only when SaveSheet is set.
            if (CommonHelper.SaveSheet)
            {
                workbook.SaveAs(CommonHelper.SaveSheetPath, FileFormat.Excel8);
            }
            #endregion

            // The workbook is closed in either case, so when SaveSheet is off the sheets built
            // above are not kept.
            workbook.Close();

        }


        /// <summary>
        /// Air object ids already exported. They are added to and never cleared here, so they hold
        /// for the whole lifetime of this instance.
        /// </summary>
        private List<string> ProcessedObjIdList = new List<string>();
        /// <summary>
        /// Water object ids already exported. They are added after each water sheet and likewise
        /// persist between calls.
        /// </summary>
        private List<string> ProcessedObjIdListWater = new List<string>();
    }
}
