/*
 * Builds the per-okato calculation sheets of a SpreadsheetGear workbook and defines the query
 * projections that pick which records go onto them. Each Select… method turns an entity query into
 * a small reference row whose IsBranchCp is true when the record's okato belongs to a calc payment
 * other than cpId. ExportVehiclesEmisses and ExportStatObjEmisses take one such row per record,
 * copy a template sheet from an embedded .xls resource after the workbook's last sheet, and fill
 * it from a Page4 or Page3 object. Both work through the same CpExportScope fields (s, buf, ws,
 * range, rowStart, rowEnd, strCount), so calls must run one after another, and one strCount
 * numbers the sheets of both kinds.
 */
using System.Collections.Generic;
using System.Linq;
using SpreadsheetGear;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using BelneVia.Model;

namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        /// <summary>
        /// Projected row for a stationary-object emission; ApgEmiss selects the template,
        /// sheet-name prefix and table layout in ExportStatObjEmisses.
        /// </summary>
        private sealed class StatObjEmissRef
        {
            public string Id { get; set; }
            public string ParentId { get; set; }
            public byte ApgEmiss { get; set; }
            public bool IsBranchCp { get; set; }
        }

        /// <summary>
        /// Projected row for water and waste payments; it has the same shape as StatObjEmissRef but
        /// no ApgEmiss.
        /// </summary>
        private sealed class PaymentRef
        {
            public string Id { get; set; }
            public string ParentId { get; set; }
            public bool IsBranchCp { get; set; }
        }

        private sealed partial class CpExportScope
        {
            /// <summary>
            /// Passed as the selector to GetCpStatObjEmissesByOkato. IsBranchCp compares the
            /// okato's calc payment with this scope's cpId.
            /// </summary>
            internal IQueryable<StatObjEmissRef> SelectStatObjEmisses(IQueryable<CpStatObjEmissEntity> t)
            {
                return t.Select(a => new StatObjEmissRef
                {
                    Id = a.Id,
                    ParentId = a.CpTotalOkato.Id,
                    ApgEmiss = a.ApgEmiss,
                    IsBranchCp = a.CpTotalOkato.CalcPayment.Id != cpId
                });
            }

            internal void ExportVehiclesEmisses(CpTotalOkato okato)
            {
                // One template sheet is appended for each vehicles emission under the okato, in
                // the order the business layer returns them.
                foreach (var vehiclesEmiss in TheBusinessLayer.CpVehiclesEmissLogic.GetCpVehiclesEmissesByOkato(okato.Id, SelectVehiclesEmisses))
                {
                    Page4 page4 = new Page4(pageCount);
                    page4.GetData(vehiclesEmiss.Id);
                    // The template is read whole into buf and opened as a scratch workbook, so its
                    // first sheet can be copied after the current last sheet, which then becomes
                    // ws.
                    s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.page4.xls");
                    buf = new byte[s.Length];
                    s.Read(buf, 0, (int)s.Length);
                    workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                    ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                    ws.Name = "атм.п. " + okato.Code + "-" + strCount.ToString();
                    if (!CommonHelper.SignAllCalcPages)
                        ws.Range["A13:AA16"].EntireRow.Delete();
                    // Reflection reads properties Okato1..Okato11 into zero-based row 5, columns
                    // 2..12, which is C6:M6. A missing property name would make GetProperty return
                    // null and the GetValue call fail.
                    for (int col = 1; col < 12; col++)
                        ws.Cells[5, 1 + col].Value = page4.GetType().GetProperty("Okato" + col.ToString()).GetValue(page4, null);
                    if (page4.Page4Facts.Count > 0)
                    {
                        // Data starts on template row 10. Inserting Count-1 rows above row 11
                        // (zero-based index 10) pushes the row under the table down. For example,
                        // 3 facts give rowEnd 12, rows A10:Y12, and the total in row 13.
                        rowStart = 10;
                        rowEnd = rowStart + page4.Page4Facts.Count - 1;
                        for (int row = 1; row < page4.Page4Facts.Count; row++)
                            ws.Cells[rowStart, 0].EntireRow.Insert();
                        range = ws.Cells["A" + rowStart + ":Y" + rowEnd];
                        range.Value = rp.List2Array<Page4FactRow>(page4.Page4Facts);
                        range.EntireRow.AutoFit();
                        // Zero-based [9,0] is A10. Seeding 1 there and linear-filling down numbers
                        // the rows 1, 2, 3… over whatever column A held.
                        ws.Range[9, 0].Value = 1;
                        if (page4.Page4Facts.Count > 1)
                            ws.Cells["A" + rowStart].AutoFill(ws.Cells["A" + rowStart + ":A" + rowEnd], AutoFillType.LinearTrend);
                        // Merges start at rowStart + 1, so the first data row keeps the cell
                        // layout the template gives it.
                        for (int row = rowStart + 1; row <= rowEnd; row++)
                        {
                            ws.Range["B" + row + ":C" + row].Merge();
                            ws.Range["D" + row + ":H" + row].Merge();
                            ws.Range["I" + row + ":L" + row].Merge();
                            ws.Range["M" + row + ":Q" + row].Merge();
                            ws.Range["R" + row + ":U" + row].Merge();
                            ws.Range["Y" + row + ":AA" + row].Merge();
                        }
                        // rowEnd + 1 is the row the insertions pushed down, so the total stays
                        // right under the last fact.
                        ws.Range["Y" + (rowEnd + 1)].Formula = string.Format("=SUM(Y{0}:Y{1})", rowStart, rowEnd);
                    }
                    strCount++;
                    // Row 1 is deleted only after all cells are filled, because every hard-coded
                    // address above counts it. Deleting it earlier would shift each target up one
                    // row.
                    ws.Range["A1"].EntireRow.Delete();
                }
            }

            /// <summary>
            /// Same projection as SelectWastePayments, applied to water payment entities.
            /// </summary>
            internal IQueryable<PaymentRef> SelectWaterPayments(IQueryable<CpWaterPaymentEntity> t)
            {
                return t.Select(a => new PaymentRef
                {
                    Id = a.Id,
                    ParentId = a.CpTotalOkato.Id,
                    IsBranchCp = a.CpTotalOkato.CalcPayment.Id != cpId
                });
            }

            internal IQueryable<PaymentRef> SelectWastePayments(IQueryable<CpWastePaymentEntity> t)
            {
                return t.Select(a => new PaymentRef
                {
                    Id = a.Id,
                    ParentId = a.CpTotalOkato.Id,
                    IsBranchCp = a.CpTotalOkato.CalcPayment.Id != cpId
                });
            }
        }

        private sealed partial class OkatoExportScope
        {
            public List<CpTotalOkato> OkatoList;
            /// <summary>
            /// The scope whose workbook, template assembly and scratch fields this scope reads and
            /// overwrites.
            /// </summary>
            public CpExportScope CpScope;

            internal void ExportStatObjEmisses(CpTotalOkato okato)
            {
                // Ordered by ApgEmiss, so sheets of the same emission kind come out next to each
                // other.
                foreach (var emiss in TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmissesByOkato(okato.Id, CpScope.SelectStatObjEmisses).OrderBy(t => t.ApgEmiss))
                {
                    Page3 page3 = new Page3(CpScope.pageCount);
                    page3.GetData(emiss.Id);
                    // Template and sheet-name prefix are both looked up in epn and wsn by
                    // ApgEmiss.
                    CpScope.s = CpScope.ResAssembly.GetManifestResourceStream("BelneVia.Resources.page" + CpScope.epn[emiss.ApgEmiss] + ".xls");
                    CpScope.buf = new byte[CpScope.s.Length];
                    CpScope.s.Read(CpScope.buf, 0, (int)CpScope.s.Length);
                    CpScope.workbookSet.Workbooks.OpenFromMemory(CpScope.buf).Worksheets[0].CopyAfter(CpScope.workbook.Worksheets[CpScope.workbook.Worksheets.Count - 1]);
                    CpScope.ws = CpScope.workbook.Worksheets[CpScope.workbook.Worksheets.Count - 1];
                    CpScope.ws.Name = CpScope.wsn[emiss.ApgEmiss] + okato.Code + "-" + CpScope.strCount.ToString();
                    if (!CommonHelper.SignAllCalcPages)
                        CpScope.ws.Range["A19:AE23"].EntireRow.Delete();
                    // The factor goes into B9 only for a nonzero ApgEmiss. Either ObjTerr (K8) or
                    // Org (W8) is written, never both.
                    if (emiss.ApgEmiss != 0)
                        CpScope.ws.Range["B9"].Value = page3.CmApgFactor;
                    if (page3.ObjTerr != null)
                        CpScope.ws.Range["K8"].Value = page3.ObjTerr;
                    else
                        CpScope.ws.Range["W8"].Value = page3.Org;
                    CpScope.ws.Range["O10"].Value = page3.LocAddr;
                    // The fact table's first row sits at template row 16 and moves down once for
                    // each inserted document row. With 3 documents, 2 rows go in above it, so
                    // rowStart = 15 + 3 = 18. With no documents nothing is inserted, and the else
                    // branch brings 15 up to 16.
                    CpScope.rowStart = 15 + page3.Page3Docs.Count;
                    if (page3.Page3Docs.Count > 0)
                    {
                        // The 18 array columns map onto D..U. Offsets 0, 1, 3, 4, 16 and 17 land
                        // in D, E, G, H, T and U.
                        CpScope.objData = new object[page3.Page3Docs.Count, 18];
                        for (int doc = 0; doc < page3.Page3Docs.Count; doc++)
                        {
                            CpScope.objData[doc, 0] = "Разрешение на выброс от";
                            CpScope.objData[doc, 1] = page3.Page3Docs[doc].Date;
                            CpScope.objData[doc, 3] = "№";
                            CpScope.objData[doc, 4] = page3.Page3Docs[doc].Number;
                            CpScope.objData[doc, 16] = "Срок действия";
                            CpScope.objData[doc, 17] = page3.Page3Docs[doc].Period;
                        }
                        // Rows are inserted at row 7, below the first document row 6, so the block
                        // D6:U(5+Count) holds one row per document.
                        for (int doc = 1; doc < page3.Page3Docs.Count; doc++)
                            CpScope.ws.Range["A7"].EntireRow.Insert();
                        CpScope.range = CpScope.ws.Cells["D6:U" + (5 + page3.Page3Docs.Count)];
                        // FillDown copies row 6 into the new rows first, and the values assignment
                        // then overwrites their contents.
                        if (page3.Page3Docs.Count > 1)
                            CpScope.range.FillDown();
                        CpScope.range.Value = CpScope.objData;
                    }
                    else
                    {
                        CpScope.rowStart++;
                    }
                    // ApgEmiss 2 uses the Page32Facts list, a table through AB instead of AC, its
                    // own merge layout and totals in D, T and AB. Every other kind uses Page3Facts
                    // with totals in Z, AA, AB and AC.
                    CpScope.d = emiss.ApgEmiss == 2 ? page3.Page32Facts.Count : page3.Page3Facts.Count;
                    if (CpScope.d > 0)
                    {
                        // Same insert-below-first-row scheme as the vehicles sheet. For example, d
                        // = 4 and rowStart = 16 give rowEnd 19, three rows inserted at row 17, and
                        // totals in row 20.
                        CpScope.rowEnd = CpScope.rowStart + CpScope.d - 1;
                        for (int row = 1; row < CpScope.d; row++)
                            CpScope.ws.Cells[CpScope.rowStart, 0].EntireRow.Insert();
                        CpScope.range = CpScope.ws.Cells["B" + CpScope.rowStart + (emiss.ApgEmiss == 2 ? ":AB" : ":AC") + CpScope.rowEnd];
                        CpScope.range.Value = emiss.ApgEmiss == 2
                            ? CpScope.rp.List2Array<Page32FactRow>(page3.Page32Facts)
                            : CpScope.rp.List2Array<Page3FactRow>(page3.Page3Facts);
                        // Inside horizontal borders are cleared on the data range and on AB:AE, so
                        // the rows show no lines between them.
                        CpScope.range.Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.None;
                        CpScope.ws.Cells["AB" + CpScope.rowStart + ":AE" + CpScope.rowEnd].Borders[BordersIndex.InsideHorizontal].LineStyle = LineStyle.None;
                        CpScope.range.EntireRow.AutoFit();
                        // Zero-based [rowStart - 1, 0] is A{rowStart}, the numbering seed for the
                        // linear fill.
                        CpScope.ws.Range[CpScope.rowStart - 1, 0].Value = 1;
                        if (CpScope.d > 1)
                            CpScope.ws.Cells["A" + CpScope.rowStart].AutoFill(CpScope.ws.Cells["A" + CpScope.rowStart + ":A" + CpScope.rowEnd], AutoFillType.LinearTrend);
                        for (int row = CpScope.rowStart + 1; row <= CpScope.rowEnd; row++)
                        {
                            if (emiss.ApgEmiss == 2)
                            {
                                CpScope.ws.Range["D" + row + ":E" + row].Merge();
                                CpScope.ws.Range["G" + row + ":I" + row].Merge();
                                CpScope.ws.Range["J" + row + ":L" + row].Merge();
                                CpScope.ws.Range["M" + row + ":O" + row].Merge();
                                CpScope.ws.Range["P" + row + ":Q" + row].Merge();
                                CpScope.ws.Range["U" + row + ":X" + row].Merge();
                                CpScope.ws.Range["Y" + row + ":Z" + row].Merge();
                                CpScope.ws.Range["AB" + row + ":AE" + row].Merge();
                            }
                            else
                            {
                                CpScope.ws.Range["G" + row + ":I" + row].Merge();
                                CpScope.ws.Range["J" + row + ":M" + row].Merge();
                                CpScope.ws.Range["N" + row + ":Q" + row].Merge();
                                CpScope.ws.Range["V" + row + ":W" + row].Merge();
                                CpScope.ws.Range["AC" + row + ":AE" + row].Merge();
                            }
                        }
                        if (emiss.ApgEmiss == 2)
                        {
                            CpScope.ws.Range["D" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(D{0}:D{1})", CpScope.rowStart, CpScope.rowEnd);
                            CpScope.ws.Range["T" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(T{0}:T{1})", CpScope.rowStart, CpScope.rowEnd);
                            CpScope.ws.Range["AB" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(AB{0}:AB{1})", CpScope.rowStart, CpScope.rowEnd);
                        }
                        else
                        {
                            CpScope.ws.Range["Z" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(Z{0}:Z{1})", CpScope.rowStart, CpScope.rowEnd);
                            CpScope.ws.Range["AA" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(AA{0}:AA{1})", CpScope.rowStart, CpScope.rowEnd);
                            CpScope.ws.Range["AB" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(AB{0}:AB{1})", CpScope.rowStart, CpScope.rowEnd);
                            CpScope.ws.Range["AC" + (CpScope.rowEnd + 1)].Formula = string.Format("=SUM(AC{0}:AC{1})", CpScope.rowStart, CpScope.rowEnd);
                        }
                    }
                    // The counter goes up after the name is set, so the next sheet, of either
                    // kind, gets the next number. Row 1 is removed last for the same address
                    // reason as in ExportVehiclesEmisses.
                    CpScope.strCount++;
                    CpScope.ws.Range["A1"].EntireRow.Delete();
                }
            }
        }
    }
}
