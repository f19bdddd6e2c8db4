/*
 * Builds a multi-sheet .xls declaration for one payment record from templates embedded in the
 * assembly. The title sheet comes from page1.xls and is filled from a Page1 model. Each further
 * sheet is the first sheet of another template, opened into the same workbook set and copied after
 * the current last sheet; `ws` is then pointed at that copy. OKATO rows are grouped, and each
 * group gets one summary sheet, followed by emission, water, waste and APG-connection detail
 * sheets. `pageCount`, `strCount`, `s`, `buf` and `ws` are reused across all of these steps, and
 * the finished workbook is saved under the given file name.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        /// <summary>
        /// `cpId` identifies the payment record that every model and business-layer call below
        /// reads. `fileName` is the path passed to SaveAs. Sheets are only ever appended, so their
        /// order in the workbook is the order in which the steps below run.
        /// </summary>
        private void ExportDeclaration(string cpId, string fileName)
        {
            // Starts at 2 because the title sheet comes first. It is passed to every Page2 and
            // Page3x constructor but is advanced only after a summary sheet. As a result, all
            // detail sheets are created with the value left after the last summary sheet.
            int pageCount = 2;
            // Numbered suffix for detail sheet names. It is reset to 1 before each kind of detail
            // page in each group, so names are unique only together with their prefix and group
            // code.
            int strCount = 1;
            // Indexed by the APG emission type to pick the detail template; type 1 loads
            // page31.xls and type 2 loads page32.xls; index 3 is the water page, page5.xls.
            string[] epn = new string[] { "3", "31", "32", "5" };
            // Sheet name prefixes, indexed by the APG emission type in the same way as epn;
            // index 4 names the waste pages and index 5 the APG-connection pages.
            string[] wsn = new string[] { "атм.с. ", "пнг. ", "пнг.п. ", "вод. ", "отх. ", "тех.пр. " };
            // The assembly is loaded by name so its manifest resources, the .xls templates, can be
            // read.
            var ResAssembly = Assembly.Load("BelneVia");

            // GetManifestResourceStream returns null for an unknown resource name, and the next
            // line would then throw. The same read pattern repeats for every template below.
            var s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page1.xls");
            var buf = new byte[s.Length];
            s.Read(buf, 0, (int)s.Length);

            // All templates are opened into this one workbook set; their first sheets are copied
            // into `workbook`, which is the only workbook saved.
            var workbookSet = SpreadsheetGear.Factory.GetWorkbookSet();
            var workbook = workbookSet.Workbooks.OpenFromMemory(buf);

            Model.Declaration.Page1 page1 = new Model.Declaration.Page1();
            page1.GetData(cpId);
            // The first sheet of page1.xls is the title page; the A1-style addresses below are
            // fixed positions in that template.
            var ws = workbook.Worksheets[0];
            ws.Range["AX9"].Value = page1.RptPeriod;
            ws.Range["AJ12"].Value = page1.TypeFirst;
            ws.Range["BJ12"].Value = page1.TypeCorr;
            ws.Range["BT12"].Value = page1.NumbCorRpt;
            ws.Range["F15"].Value = page1.Rosprir;
            ws.Range["AK18"].Value = page1.OrgName;
            ws.Range["BT20"].Value = page1.PhisName;
            ws.Range["BL22"].Value = page1.AddrStr;
            ws.Range["BQ24"].Value = page1.Phone;
            ws.Range["BX26:DP26"].Value = page1.Inn;
            ws.Range["CJ28:DP28"].Value = page1.Kpp;
            ws.Range["CU31:DG31"].Value = page1.AppStr;
            ws.Range["AN36"].Value = page1.Chief;
            // Each of these date arrays must have at least six elements, one per cell: CI, CM, CS,
            // CW, DK, DO on the same row. A null array leaves the template cells untouched.
            if (page1.ChiefDate != null)
            {
                ws.Range["CI38"].Value = page1.ChiefDate[0];
                ws.Range["CM38"].Value = page1.ChiefDate[1];
                ws.Range["CS38"].Value = page1.ChiefDate[2];
                ws.Range["CW38"].Value = page1.ChiefDate[3];
                ws.Range["DK38"].Value = page1.ChiefDate[4];
                ws.Range["DO38"].Value = page1.ChiefDate[5];
            }
            ws.Range["AZ41"].Value = page1.ChiefDiv;
            if (page1.ChiefDivDate != null)
            {
                ws.Range["CI43"].Value = page1.ChiefDivDate[0];
                ws.Range["CM43"].Value = page1.ChiefDivDate[1];
                ws.Range["CS43"].Value = page1.ChiefDivDate[2];
                ws.Range["CW43"].Value = page1.ChiefDivDate[3];
                ws.Range["DK43"].Value = page1.ChiefDivDate[4];
                ws.Range["DO43"].Value = page1.ChiefDivDate[5];
            }
            ws.Range["Z45"].Value = page1.Performer;
            if (page1.PerfSDate != null)
            {
                ws.Range["CI47"].Value = page1.PerfSDate[0];
                ws.Range["CM47"].Value = page1.PerfSDate[1];
                ws.Range["CS47"].Value = page1.PerfSDate[2];
                ws.Range["CW47"].Value = page1.PerfSDate[3];
                ws.Range["DK47"].Value = page1.PerfSDate[4];
                ws.Range["DO47"].Value = page1.PerfSDate[5];
            }
            ws.Range["AL54"].Value = page1.Acntg;
            if (page1.AcntgDate != null)
            {
                ws.Range["CI56"].Value = page1.AcntgDate[0];
                ws.Range["CM56"].Value = page1.AcntgDate[1];
                ws.Range["CS56"].Value = page1.AcntgDate[2];
                ws.Range["CW56"].Value = page1.AcntgDate[3];
                ws.Range["DK56"].Value = page1.AcntgDate[4];
                ws.Range["DO56"].Value = page1.AcntgDate[5];
            }

            // A null APG factor is read as 0. IsClosed is passed on to every emission-page model
            // below.
            var cp = TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId, a => new { CmApgFactor = a.CmApgFactor ?? 0, IsClosed = a.CpmClose });
            // The type name is fetched only when the APG factor is positive; First throws if set
            // 28 has no type with that code.
            var sEntype = cp.CmApgFactor > 0 ? TheBusinessLayer.GeneralLogic.GetEntypes(a => a.Where(b => b.Code == cp.CmApgFactor), 28).First().Name : null;
            // The common Moscow OKATO record supplies the code and OKTMO that replace those of the
            // first "45" row and that name its summary sheet.
            var Okato = TheBusinessLayer.GeneralLogic.GetOkato(CommonHelper.CommonOkatoMskId, a => a.Select(o => new { o.Code, o.OktmoCode }));
            // Rows are ordered by LineNum, so groups, and the sheets built from them, follow line
            // order.
            List<Model.CpTotalOkato> SortedOkatoList = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkatosByCp(cpId, a => a.Select(o => new Model.CpTotalOkato() { LineNum = o.LineNum, Code = o.Okato.Code, OktmoCode = o.Okato.OktmoCode, Id = o.Id })).OrderBy(t => t.LineNum).ToList();
            List<List<Model.CpTotalOkato>> OkatoListGroup = new List<List<Model.CpTotalOkato>>();
            foreach (Model.CpTotalOkato t in SortedOkatoList)
            {
                List<Model.CpTotalOkato> t1 = null;
                // Codes must be at least two characters long, or Substring throws. With
                // UseCommonOkatoMsk off, t1 stays null and every row forms its own group.
                if (CommonHelper.UseCommonOkatoMsk && t.Code.Substring(0, 2) == "45")
                {
                    // A row starting with "45" joins the first group whose first row's code starts
                    // with "45". If there is none yet, this row opens a new group and first takes
                    // the common code and OKTMO.
                    t1 = OkatoListGroup.FirstOrDefault(o => o[0].Code.Substring(0, 2) == "45");
                    if (t1 == null)
                    {
                        t.Code = Okato.Code;
                        t.OktmoCode = Okato.OktmoCode;
                    }
                }
                if (t1 == null)
                {
                    OkatoListGroup.Add(new List<Model.CpTotalOkato> { t });
                }
                else
                {
                    t1.Add(t);
                }
            }
            foreach (var lOkato in OkatoListGroup)
            {
                // The `break` after a sheet is built stops this loop, so each group yields at most
                // one summary sheet; a group with no payment data of any kind yields none.
                foreach (var okatoRow in lOkato)
                {
                    // One summary page is added for the group, at its first row that has at least
                    // one kind of payment data; its figures come from the whole group through
                    // dd.GetData(lOkato).
                    if ((TheBusinessLayer.CpStatObjEmissLogic.IsExist(okatoRow.Id, false)) || (TheBusinessLayer.CpWaterPaymentLogic.IsExist(okatoRow.Id)) || (TheBusinessLayer.CpWastePaymentLogic.IsExist(okatoRow.Id)) || (TheBusinessLayer.CpStatObjEmissLogic.IsExist(okatoRow.Id, true)))
                    {
                        Model.Declaration.Page2 dd = new Model.Declaration.Page2(pageCount);
                        dd.GetData(lOkato);

                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page2.xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);

                        // The copied sheet becomes the last one, and `ws` is re-pointed to it;
                        // every write below goes to that copy.
                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        // For a "45" group under the common-Moscow option, the sheet is named with
                        // the common code instead of the group's first code.
                        ws.Name = "стр.2 " + (CommonHelper.UseCommonOkatoMsk && lOkato[0].Code.Substring(0, 2) == "45" ? Okato.Code : lOkato[0].Code);

                        // This A1 address refers to the template's own layout, so it is written
                        // before any rows are inserted below.
                        if (okatoRow.Year < 2017) ws.Range["CX85"].Value = 0;

                        ws.Range["AE1"].Value = dd.PageNum1;
                        ws.Range["AF1"].Value = dd.PageNum2;
                        // Range[row, column] is zero-based here, so [5, 71] is cell BT6.
                        // Consecutive values go to every third column (71, 74, 77, ...).
                        for (byte i = 0; i < dd.MainOktmo.Length; i++) ws.Range[5, 71 + i * 3].Value = dd.MainOktmo[i];
                        // The k offset right-aligns a value within 12 slots. Example: a Sum020 of
                        // length 5 gives k = 7, so its elements land in columns 92, 95, 98, 101
                        // and 104. More than 12 elements would make k negative and start left of
                        // column 71.
                        int k = 12 - dd.Sum020.Length;
                        for (byte i = 0; i < dd.Sum020.Length; i++) ws.Range[8, 71 + (i + k) * 3].Value = dd.Sum020[i];
                        k = 12 - dd.Sum021.Length;
                        for (byte i = 0; i < dd.Sum021.Length; i++) ws.Range[12, 71 + (i + k) * 3].Value = dd.Sum021[i];
                        k = 12 - dd.Sum022.Length;
                        for (byte i = 0; i < dd.Sum022.Length; i++) ws.Range[17, 71 + (i + k) * 3].Value = dd.Sum022[i];
                        k = 12 - dd.Sum023.Length;
                        for (byte i = 0; i < dd.Sum023.Length; i++) ws.Range[22, 71 + (i + k) * 3].Value = dd.Sum023[i];
                        k = 12 - dd.Sum024.Length;
                        for (byte i = 0; i < dd.Sum024.Length; i++) ws.Range[26, 71 + (i + k) * 3].Value = dd.Sum024[i];

                        // Each OKTMO entry takes two rows and the template has room for one, so
                        // Count*2-2 rows are inserted. Because of the 34/36 choice followed by the
                        // decrement, zero or one entry both leave rowStart at 35 after the loop.
                        // Example: three entries insert 4 rows, fill zero-based rows 33, 35 and
                        // 37, and end at 39, exactly 4 below 35.
                        var rowStart = dd.EmissOktmo.Count > 0 ? 34 : 36;
                        for (int i = 2; i < dd.EmissOktmo.Count * 2; i++) ws.Range[rowStart, 0].EntireRow.Insert();
                        rowStart--;
                        int v = dd.EmissOktmo.Count;
                        for (int i = 0; i < v; i++)
                        {
                            // Rows after the first are freshly inserted, so CreateCells is applied
                            // to their columns 71 to 103 before the digits are written.
                            if (i > 0) CreateCells(ws.Range[rowStart, 71, rowStart, 103]);
                            for (byte j = 0; j < dd.EmissOktmo[i].Length; j++) ws.Range[rowStart, 71 + j * 3].Value = dd.EmissOktmo[i][j];
                            rowStart += 2;
                        }
                        // The +4, +3 and +3 steps that follow match the fixed spacing of the sum
                        // lines in the template. They hold only because rowStart already counts
                        // every row inserted above.
                        k = 12 - dd.Sum040.Length;
                        for (byte i = 0; i < dd.Sum040.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum040[i];
                        rowStart += 4;
                        k = 12 - dd.Sum041.Length;
                        for (byte i = 0; i < dd.Sum041.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum041[i];
                        rowStart += 3;
                        k = 12 - dd.Sum042.Length;
                        for (byte i = 0; i < dd.Sum042.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum042[i];
                        rowStart += 3;
                        k = 12 - dd.Sum043.Length;
                        for (byte i = 0; i < dd.Sum043.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum043[i];
                        // Same scheme as the emission list: with no entries rowStart ends 9 rows
                        // past the 043 line, and with one entry 8 - 1 + 2 also gives 9. Every
                        // extra entry adds two rows.
                        rowStart += dd.ApgOktmo.Count > 0 ? 8 : 10;
                        for (int i = 2; i < dd.ApgOktmo.Count * 2; i++) ws.Range[rowStart, 0].EntireRow.Insert();
                        rowStart--;
                        v = dd.ApgOktmo.Count;
                        for (int i = 0; i < v; i++)
                        {
                            if (i > 0) CreateCells(ws.Range[rowStart, 71, rowStart, 103]);
                            for (byte j = 0; j < dd.ApgOktmo[i].Length; j++) ws.Range[rowStart, 71 + j * 3].Value = dd.ApgOktmo[i][j];
                            rowStart += 2;
                        }
                        k = 12 - dd.Sum060.Length;
                        for (byte i = 0; i < dd.Sum060.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum060[i];
                        rowStart += 4;
                        k = 12 - dd.Sum061.Length;
                        for (byte i = 0; i < dd.Sum061.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum061[i];
                        rowStart += 3;
                        k = 12 - dd.Sum062.Length;
                        for (byte i = 0; i < dd.Sum062.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum062[i];
                        rowStart += 3;
                        k = 12 - dd.Sum063.Length;
                        for (byte i = 0; i < dd.Sum063.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum063[i];
                        // For the water list, zero or one entry both leave rowStart 7 rows past
                        // the 063 line.
                        rowStart += dd.WaterOktmo.Count > 0 ? 6 : 8;
                        for (int i = 2; i < dd.WaterOktmo.Count * 2; i++) ws.Range[rowStart, 0].EntireRow.Insert();
                        rowStart--;
                        v = dd.WaterOktmo.Count;
                        for (int i = 0; i < v; i++)
                        {
                            if (i > 0) CreateCells(ws.Range[rowStart, 71, rowStart, 103]);
                            for (byte j = 0; j < dd.WaterOktmo[i].Length; j++) ws.Range[rowStart, 71 + j * 3].Value = dd.WaterOktmo[i][j];
                            rowStart += 2;
                        }
                        k = 12 - dd.Sum080.Length;
                        for (byte i = 0; i < dd.Sum080.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum080[i];
                        rowStart += 4;
                        k = 12 - dd.Sum081.Length;
                        for (byte i = 0; i < dd.Sum081.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum081[i];
                        rowStart += 2;
                        k = 12 - dd.Sum082.Length;
                        for (byte i = 0; i < dd.Sum082.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum082[i];
                        rowStart += 3;
                        k = 12 - dd.Sum083.Length;
                        for (byte i = 0; i < dd.Sum083.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum083[i];
                        // For the waste list, zero or one entry both leave rowStart 9 rows past
                        // the 083 line.
                        rowStart += dd.WasteOktmo.Count > 0 ? 8 : 10;
                        for (int i = 2; i < dd.WasteOktmo.Count * 2; i++) ws.Range[rowStart, 0].EntireRow.Insert();
                        rowStart--;
                        v = dd.WasteOktmo.Count;
                        for (int i = 0; i < v; i++)
                        {
                            if (i > 0) CreateCells(ws.Range[rowStart, 71, rowStart, 103]);
                            for (byte j = 0; j < dd.WasteOktmo[i].Length; j++) ws.Range[rowStart, 71 + j * 3].Value = dd.WasteOktmo[i][j];
                            rowStart += 2;
                        }
                        k = 12 - dd.Sum100.Length;
                        for (byte i = 0; i < dd.Sum100.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum100[i];
                        rowStart += 4;
                        k = 12 - dd.Sum101.Length;
                        for (byte i = 0; i < dd.Sum101.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum101[i];
                        rowStart += 3;
                        k = 12 - dd.Sum102.Length;
                        for (byte i = 0; i < dd.Sum102.Length; i++) ws.Range[rowStart, 71 + (i + k) * 3].Value = dd.Sum102[i];
                        rowStart += 3;
                        // The range bounds are inclusive, so Data110140 must fit 73 rows by 34
                        // columns (71–104). Data150160 fills 23 rows by 34 columns (73–106),
                        // starting 75 rows lower.
                        ws.Range[rowStart, 71, rowStart + 72, 104].Value = dd.Data110140;
                        ws.Range[rowStart + 75, 73, rowStart + 97, 106].Value = dd.Data150160;

                        // pageCount advances only when a summary sheet was actually added.
                        pageCount++;
                        break;
                    }
                }
            }

            // The emission query below covers the whole payment, not one group, so this flag lets
            // it run only during the first group's pass. Those sheets are therefore named with the
            // first group's code.
            bool IsstatExec = false;
            List<string> ProcessedObjIdListStat = new List<string>();
            List<string> ProcessedObjIdListWater = new List<string>();

            foreach (var OkatoList in OkatoListGroup)
            {
                var ccc = OkatoList.Select(t => t.Id).ToList();
                strCount = 1;

                if (!IsstatExec)
                {
                    IsstatExec = true;
                    strCount = 1;
                    // Only records with ApgEmiss above 0 are kept. They are sorted by ApgEmiss and
                    // then by object type, and grouped by parent object, whether the object id is
                    // null, and ApgEmiss. Each group becomes one sheet.
                    var StatGroups = TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmissesByCp(cpId, a => a.Select(x => new { HeadObjId = x.CObjectParentId, ObjId = x.CObjectId, ObjType = (byte?)x.CObject.Type, x.Id, NullObj = x.CObjectId == null, x.ApgEmiss }))
                        .Where(t => t.ApgEmiss > 0)
                        .OrderBy(t => t.ApgEmiss)
                        .ThenBy(t => t.ObjType)
                        .GroupBy(t => new { t.HeadObjId, t.NullObj, t.ApgEmiss });
                    foreach (var statGroup in StatGroups)
                    {
                        // Since 0 is filtered out and epn has four entries, only types 1 to 3 can
                        // index it; a larger type would throw.
                        byte apgType = statGroup.Key.ApgEmiss;
                        Model.Declaration.Page3x tt = new Model.Declaration.Page3x(pageCount);
                        tt.GetData(cpId, statGroup.Key.HeadObjId, statGroup.Select(t => t.Id).ToList(), statGroup.Select(t => t.ObjId).ToList(), apgType, cp.IsClosed);

                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page" + epn[apgType] + ".xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);

                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        ws.Name = wsn[apgType] + OkatoList[0].Code + "-" + strCount.ToString();
                        // These rows are deleted before the other writes, and all addresses used
                        // before the inserts lie above row 29, so they are not shifted.
                        if (!CommonHelper.SignAllCalcPages) ws.Range["A29:AE32"].EntireRow.Delete();
                        // The type 1 template is laid out differently, so several cells are chosen
                        // by apgType.
                        ws.Range[apgType == 1 ? "O5" : "E5"].Value = tt.ObjCategory;
                        ws.Range["C7"].Value = tt.ObjName;
                        ws.Range["C9"].Value = tt.ObjCode;
                        ws.Range[apgType == 1 ? "E11" : "C11"].Value = tt.ObjAddr;
                        ws.Range[apgType == 1 ? "F16" : "C16"].Value = sEntype;
                        ws.Range[apgType == 1 ? "E18" : "C18"].Value = tt.Output;
                        ws.Range[apgType == 1 ? "S18" : "O18"].Value = tt.Burning;
                        ws.Range[apgType == 1 ? "Y18" : "U18"].Value = tt.Using;
                        ws.Range["C20"].Value = tt.TechLosses;
                        ws.Range[apgType == 1 ? "S20" : "Q20"].Value = tt.UseLevel;
                        ws.Range["B9"].Value = tt.CmApgFactor;
                        if (apgType == 1)
                        {
                            ws.Range["V26"].Value = tt.SumRsg1;
                            ws.Range["W26"].Value = tt.SumRsg2;
                        }
                        ws.Range[apgType == 1 ? "X26" : "Q26"].Value = tt.SumLimG;
                        ws.Range[apgType == 1 ? "Y26" : "U26"].Value = tt.SEmiss;
                        var rowStart = 25;
                        // A null document array counts as zero rows.
                        int v = tt.Page3Docs == null ? 0 : tt.Page3Docs.GetLength(0);
                        if (v > 0)
                        {
                            // The template holds two document rows, so v-2 rows are inserted and
                            // rowStart moves down by the same amount. Example: v = 5 inserts 3
                            // rows, fills zero-based rows 12 to 16, and moves rowStart to 28.
                            rowStart += v - 2;
                            for (int i = 2; i < v; i++) ws.Range["A15"].EntireRow.Insert();
                            ws.Range[12, 1, 11 + v, apgType == 1 ? 19 : 17].Value = tt.Page3Docs;
                        }

                        v = tt.Page3Facts == null ? 0 : tt.Page3Facts.GetLength(0);
                        if (v > 0)
                        {
                            // Facts get the same treatment: v-2 rows are inserted inside the fact
                            // area. The A1 range runs from rowStart to rowStart+v-1, so with
                            // rowStart 25 and v = 4 it is A25:Y28 (or A25:U28).
                            for (int i = 2; i < v; i++) ws.Cells[rowStart, 0].EntireRow.Insert();
                            int rowEnd = rowStart + v - 1;
                            var range = ws.Cells["A" + rowStart.ToString() + (apgType == 1 ? ":Y" : ":U") + rowEnd.ToString()];
                            range.Value = tt.Page3Facts;
                            range.Borders[SpreadsheetGear.BordersIndex.InsideHorizontal].LineStyle = SpreadsheetGear.LineStyle.Continuous;
                            range.EntireRow.AutoFit();
                            // A row with an empty last cell (Y for type 1, U otherwise) is merged
                            // across from B so its text spans the sheet. Other rows merge only the
                            // column pairs that the template's headers span.
                            for (int i = rowStart; i <= rowEnd; i++)
                            {
                                if (apgType == 1)
                                {
                                    if (ws.Range["Y" + i.ToString()].Value == null)
                                        ws.Range["B" + i.ToString() + ":Y" + i.ToString()].Merge();
                                    else
                                    {
                                        ws.Range["F" + i.ToString() + ":H" + i.ToString()].Merge();
                                        ws.Range["I" + i.ToString() + ":L" + i.ToString()].Merge();
                                        ws.Range["M" + i.ToString() + ":P" + i.ToString()].Merge();
                                    }
                                }
                                else
                                {
                                    if (ws.Range["U" + i.ToString()].Value == null)
                                        ws.Range["B" + i.ToString() + ":U" + i.ToString()].Merge();
                                    else
                                    {
                                        ws.Range["D" + i.ToString() + ":E" + i.ToString()].Merge();
                                        ws.Range["F" + i.ToString() + ":J" + i.ToString()].Merge();
                                        ws.Range["K" + i.ToString() + ":O" + i.ToString()].Merge();
                                    }
                                }
                            }
                            // The total row directly under the facts sums rows rowStart+1 to
                            // rowEnd and halves the result. Example: rowStart 25 and rowEnd 28
                            // give =SUM(V26:V28)/2 in V29. Type 3 sheets get no total formula.
                            if (apgType == 1)
                            {
                                ws.Range["V" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(V{0}:V{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                                ws.Range["W" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(W{0}:W{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                                ws.Range["X" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(X{0}:X{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                                ws.Range["Y" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(Y{0}:Y{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                            }
                            else if (apgType == 2)
                            {
                                ws.Range["Q" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(Q{0}:Q{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                                ws.Range["U" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(U{0}:U{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                            }
                        }

                        strCount++;
                        // Row 1 is deleted last, after every address above has been used against
                        // the template layout; deleting it earlier would shift all of them by one.
                        ws.Range["A1"].EntireRow.Delete();
                    }
                }

                strCount = 1;
                // One water page is added for each row of the group that has water payments,
                // filled from that row's data.
                OkatoList.ForEach(OkatoRow =>
                {
                    if (TheBusinessLayer.CpWaterPaymentLogic.IsExist(OkatoRow.Id))
                    {
                        Model.Declaration.Page3x tt = new Model.Declaration.Page3x(pageCount);
                        tt.GetData(cpId, OkatoRow.Id,  null, null,null,  OkatoRow.Code, null);

                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page" + epn[3] + ".xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);

                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        // The group's first code is used for every row, so within a group only
                        // strCount tells the water sheets apart.
                        ws.Name = wsn[3] + OkatoList[0].Code + "-" + strCount.ToString();
                        if (!CommonHelper.SignAllCalcPages) ws.Range["A29:AE32"].EntireRow.Delete();
                        ws.Range[ConstModel.DeclPage3ObjCategoryWater].Value = tt.ObjCategory;
                        ws.Range[ConstModel.DeclPage3ObjNameWater].Value = tt.ObjName;
                        ws.Range[ConstModel.DeclPage3ObjCodeWater].Value = tt.ObjCode;
                        ws.Range[ConstModel.DeclPage3ObjAddrWater].Value = tt.ObjAddr;
                        ws.Range[ConstModel.DeclPage3ChargedCoefWater].Value = sEntype;
                        ws.Range[ConstModel.DeclPage3OutputWater].Value = tt.Output;
                        ws.Range[ConstModel.DeclPage3BurningWater].Value = tt.Burning;
                        ws.Range[ConstModel.DeclPage3UsingWater].Value = tt.Using;
                        ws.Range[ConstModel.DeclPage3TechLossesWater].Value = tt.TechLosses;
                        ws.Range[ConstModel.DeclPage3ApgFactorWater].Value = tt.CmApgFactor;
                        ws.Range[ConstModel.DeclPage3SumLimGWater].Value = tt.SumLimG;
                        ws.Range[ConstModel.DeclPage3SEmissWater].Value = tt.SEmiss;
                        var rowStart = 25;
                        int v = tt.Page3Docs == null ? 0 : tt.Page3Docs.GetLength(0);
                        if (v > 0)
                        {
                            rowStart += v - 2;
                            // Document rows start at ConstModel.DeclPage3NPP, and the extra rows
                            // are inserted there, so the same v-2 shift of rowStart applies.
                            for (int i = 2; i < v; i++) ws.Range[ConstModel.DeclPage3NPP, 1].EntireRow.Insert();
                            ws.Range[ConstModel.DeclPage3NPP, 1, ConstModel.DeclPage3NPP - 1 + v, ConstModel.DeclPage3NDAtm].Value = tt.Page3Docs;
                        }

                        v = tt.Page3Facts == null ? 0 : tt.Page3Facts.GetLength(0);
                        if (v > 0)
                        {
                            for (int i = 2; i < v; i++) ws.Cells[rowStart, 0].EntireRow.Insert();
                            int rowEnd = rowStart + v - 1;
                            var range = ws.Cells["A" + rowStart.ToString() + ":U" + rowEnd];
                            range.Value = tt.Page3Facts;
                            range.Borders[SpreadsheetGear.BordersIndex.InsideHorizontal].LineStyle = SpreadsheetGear.LineStyle.Continuous;
                            range.EntireRow.AutoFit();
                            for (int i = rowStart; i <= rowEnd; i++)
                            {
                                // Water sheets use the same row test and merges as type 2 emission
                                // sheets, with the last cell checked in U.
                                if (ws.Range["U" + i.ToString()].Value == null)
                                    ws.Range["B" + i.ToString() + ":U" + i.ToString()].Merge();
                                else
                                {
                                    ws.Range["D" + i.ToString() + ":E" + i.ToString()].Merge();
                                    ws.Range["F" + i.ToString() + ":J" + i.ToString()].Merge();
                                    ws.Range["K" + i.ToString() + ":O" + i.ToString()].Merge();
                                }
                            }
                            ws.Range["Q" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(Q{0}:Q{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                            ws.Range["U" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(U{0}:U{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                        }

                        strCount++;
                        ws.Range["A1"].EntireRow.Delete();
                    }
                });

                strCount = 1;
                // One waste page is added per row of the group with waste payments, again filled
                // from that row.
                OkatoList.ForEach(OkatoRow =>
                {
                    if (TheBusinessLayer.CpWastePaymentLogic.IsExist(OkatoRow.Id))
                    {
                        Model.Declaration.Page3x tt = new Model.Declaration.Page3x(pageCount);
                        tt.GetData(cpId, OkatoRow.Id, null,  null, null, OkatoRow.Code ,null);

                        // Waste pages use the epn[2] template but name their sheets with the
                        // wsn[4] prefix.
                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page" + epn[2] + ".xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);

                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        ws.Name = wsn[4] + OkatoList[0].Code + "-" + strCount.ToString();
                        if (!CommonHelper.SignAllCalcPages) ws.Range["A29:AE32"].EntireRow.Delete();
                        ws.Range[ConstModel.DeclPage3ObjCategoryWaste].Value = tt.ObjCategory;
                        ws.Range[ConstModel.DeclPage3ObjNameWaste].Value = tt.ObjName;
                        ws.Range[ConstModel.DeclPage3ObjCodeWaste].Value = tt.ObjCode;
                        ws.Range[ConstModel.DeclPage3ObjAddrWaste].Value = tt.ObjAddr;
                        ws.Range[ConstModel.DeclPage3ChargedCoefWaste].Value = sEntype;
                        ws.Range[ConstModel.DeclPage3OutputWaste].Value = tt.Output;
                        ws.Range[ConstModel.DeclPage3BurningWaste].Value = tt.Burning;
                        ws.Range[ConstModel.DeclPage3UsingWaste].Value = tt.Using;
                        ws.Range[ConstModel.DeclPage3TechLossesWaste].Value = tt.TechLosses;
                        ws.Range[ConstModel.DeclPage3ApgFactorWaste].Value = tt.CmApgFactor;
                        ws.Range[ConstModel.DeclPage3SumTrGrWaste].Value = tt.SumLimG;
                        var rowStart = 25;
                        int v = tt.Page3Docs == null ? 0 : tt.Page3Docs.GetLength(0);
                        if (v > 0)
                        {
                            rowStart += v - 2;
                            for (int i = 2; i < v; i++) ws.Range[ConstModel.DeclPage3NPP, 1].EntireRow.Insert();
                            ws.Range[ConstModel.DeclPage3NPP, 1, ConstModel.DeclPage3NPP - 1 + v, ConstModel.DeclPage3NDMasl].Value = tt.Page3Docs;
                        }

                        v = tt.Page3Facts == null ? 0 : tt.Page3Facts.GetLength(0);
                        if (v > 0)
                        {
                            for (int i = 2; i < v; i++) ws.Cells[rowStart, 0].EntireRow.Insert();
                            int rowEnd = rowStart + v - 1;
                            var range = ws.Cells["A" + rowStart.ToString() + ":U" + rowEnd];
                            range.Value = tt.Page3Facts;
                            range.Borders[SpreadsheetGear.BordersIndex.InsideHorizontal].LineStyle = SpreadsheetGear.LineStyle.Continuous;
                            range.EntireRow.AutoFit();
                            for (int i = rowStart; i <= rowEnd; i++)
                            {
                                // On waste sheets the emptiness test and the full-row merge use
                                // column Q, and the column pairs merged are shifted one column
                                // right compared with water sheets.
                                if (ws.Range["Q" + i.ToString()].Value == null)
                                    ws.Range["B" + i.ToString() + ":Q" + i.ToString()].Merge();
                                else
                                {
                                    ws.Range["E" + i.ToString() + ":F" + i.ToString()].Merge();
                                    ws.Range["G" + i.ToString() + ":K" + i.ToString()].Merge();
                                    ws.Range["L" + i.ToString() + ":P" + i.ToString()].Merge();
                                }
                            }
                            ws.Range["Q" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(Q{0}:Q{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                            ws.Range["U" + (rowEnd + 1).ToString()].Formula = String.Format("=SUM(U{0}:U{1})/2", (rowStart + 1).ToString(), rowEnd.ToString());
                        }

                        strCount++;
                        ws.Range["A1"].EntireRow.Delete();
                    }
                });

                strCount = 1;
                OkatoList.ForEach(OkatoRow =>
                {
                    // APG-connection pages are added per row whose emission records are found by
                    // the `true` form of IsExist.
                    if (TheBusinessLayer.CpStatObjEmissLogic.IsExist(OkatoRow.Id, true))
                    {
                        Model.Declaration.Page3x tt = new Model.Declaration.Page3x(pageCount);
                        tt.GetData(cpId, OkatoRow.Id, null, null, null, OkatoRow.Code, ConstModelLib.ConvOkato);

                        s = ResAssembly.GetManifestResourceStream("BelneVia.Resources.Declaration.page" + epn[1] + ".xls");
                        buf = new byte[s.Length];
                        s.Read(buf, 0, (int)s.Length);

                        workbookSet.Workbooks.OpenFromMemory(buf).Worksheets[0].CopyAfter(workbook.Worksheets[workbook.Worksheets.Count - 1]);
                        ws = workbook.Worksheets[workbook.Worksheets.Count - 1];
                        ws.Name = wsn[5] + OkatoList[0].Code + "-" + strCount.ToString();
                        if (!CommonHelper.SignAllCalcPages) ws.Range["A29:AE32"].EntireRow.Delete();
                        // The category cell gets fixed text instead of a model value.
                        ws.Range[ConstModel.DeclPage3ObjCategoryMun].Value = "ТЕХНОЛОГИЧЕСКОЕ ПРИСОЕДИНЕНИЕ";
                        ws.Range[ConstModel.DeclPage3ObjNameMun].Value = tt.ObjName;
                        ws.Range[ConstModel.DeclPage3ObjCodeMun].Value = tt.ObjCode;
                        ws.Range[ConstModel.DeclPage3ObjAddrMun].Value = tt.ObjAddr;
                        ws.Range[ConstModel.DeclPage3ChargedCoefMun].Value = sEntype;
                        ws.Range[ConstModel.DeclPage3OutputMun].Value = tt.Output;
                        ws.Range[ConstModel.DeclPage3BurningMun].Value = tt.Burning;
                        ws.Range[ConstModel.DeclPage3UsingMun].Value = tt.Using;
                        ws.Range[ConstModel.DeclPage3TechLossesMun].Value = tt.TechLosses;
                        ws.Range[ConstModel.DeclPage3UseLevelMun].Value = tt.UseLevel;
                        ws.Range[ConstModel.DeclPage3ApgFactorMun].Value = tt.CmApgFactor;
                        ws.Range[ConstModel.DeclPage3SumLimGMun].Value = tt.SumLimG;
                        ws.Range[ConstModel.DeclPage3SEmissMun].Value = tt.SEmiss;
                        var rowStart = 25;
                        int v = tt.Page3Docs == null ? 0 : tt.Page3Docs.GetLength(0);
                        if (v > 0)
                        {
                            rowStart += v - 2;
                            for (int i = 2; i < v; i++) ws.Range[ConstModel.DeclPage3NPP, 1].EntireRow.Insert();
                            ws.Range[ConstModel.DeclPage3NPP, 1, ConstModel.DeclPage3NPP - 1 + v, ConstModel.DeclPage3NDMasl].Value = tt.Page3Docs;
                        }

                        v = tt.Page3Facts == null ? 0 : tt.Page3Facts.GetLength(0);
                        if (v > 0)
                        {
                            // Unlike the other pages, one row is inserted per fact, directly below
                            // rowStart, and each fact is written into its own inserted row. A1 row
                            // rowStart+i+2 is zero-based row rowStart+i+1, the row inserted for
                            // fact i.
                            for (int j = 0; j < v; j++) ws.Cells[rowStart + j + 1, 0].EntireRow.Insert();
                            int rowEnd = rowStart + v;
                            var range = ws.Cells["A" + rowStart.ToString() + ":U" + rowEnd];
                            // Facts are written from the last one back to the first. `vv` starts
                            // as the code in column 1 of the first fact.
                            int i = v - 1;
                            var vv = tt.Page3Facts.GetValue(new int[] { 0, 1 }).ToString();
                            while (v > 0)
                            {
                                tt.Page3Facts.SetValue(i + 1, new int[] { 0, 0 });
                                ws.Range[ConstModel.DeclPage3PFactDate + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 2 });
                                ws.Range[ConstModel.DeclPage3PFactKOGU + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 3 });
                                ws.Range[ConstModel.DeclPage3PFactKT + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 4 });
                                ws.Range[ConstModel.DeclPage3PFactKZ + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 5 });
                                ws.Range[ConstModel.DeclPage3PFactKU + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 6 });
                                ws.Range[ConstModel.DeclPage3PFactNPriz + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 7 });
                                ws.Range[ConstModel.DeclPage3PFactVPriz + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 8 });
                                ws.Range[ConstModel.DeclPage3PFactNRb + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 9 });
                                ws.Range[ConstModel.DeclPage3PFactVRb + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 10 });
                                ws.Range[ConstModel.DeclPage3PFactNTr + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 11 });
                                ws.Range[ConstModel.DeclPage3PFactVTr + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 12 });
                                ws.Range[ConstModel.DeclPage3PFactSumTr + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 13 });
                                ws.Range[ConstModel.DeclPage3PFactLimTr + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 14 });
                                ws.Range[ConstModel.DeclPage3PFactSumLimIT + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 15 });
                                // A bottom border is drawn when this fact's code differs from the
                                // code seen on the previous step, which separates runs of equal
                                // codes. Example with codes A, A, B: i = 2 compares B with A and
                                // draws a border; i = 1 compares A with B and draws one; i = 0
                                // compares A with A and draws none.
                                if (vv != tt.Page3Facts.GetValue(new int[] { i, 1 }).ToString()) ws.Range[ConstModel.DeclPage3PFactLine + rowStart + i + 1, 0, ConstModel.DeclPage3PFactLine + rowStart + i + 1, ConstModel.DeclPage3FEnd].Borders[SpreadsheetGear.BordersIndex.EdgeBottom].LineStyle = SpreadsheetGear.LineStyle.Continuous;
                                ws.Range[ConstModel.DeclPage3PFactCodeCell + (rowStart + i + 2)].Value = tt.Page3Facts.GetValue(new int[] { i, 1 });
                                // `vv` then holds this row's code, so the next, higher row is
                                // compared against it.
                                if (vv != tt.Page3Facts.GetValue(new int[] { i, 1 }).ToString()) vv = tt.Page3Facts.GetValue(new int[] { i, 1 }).ToString();
                                i--;
                                v--;
                            }
                        }

                        strCount++;
                        ws.Range["A1"].EntireRow.Delete();
                    }
                });

            }
            
            //Окончательно сохраняем сформированный документ по указанному пользователе имени
            ((SpreadsheetGear.ISheet)workbook.Worksheets[0]).Select();
            // Excel8 writes the binary 97–2003 .xls format used by the templates. Selecting the
            // first sheet just before saving makes the title page the active sheet when the file
            // is opened.
            workbook.SaveAs(fileName, SpreadsheetGear.FileFormat.Excel8);
  
        }
    }
}
