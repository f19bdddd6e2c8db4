/*
 * Builds the figures of a declaration page for a group of OKTMO entries. GetData takes the first
 * entry's code as the main one. For each entry it then adds that entry's 5×9 sum table into a
 * running total, collects object OKTMO codes per category, and merges advance payments by budget
 * code. Everything is written into digit arrays and two character grids. Numbers pass through
 * Dec2Array, which gives one string per character, and AddData right-aligns them into twelve slots
 * three columns apart in Data110140 or Data150160. Data110140 is not cleared between entries, so
 * later passes write over the same cells, while Data150160 is recreated on each pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model.Declaration
{
    public class Page2
    {
        /// <summary>
        /// The grid is 73 rows by 34 columns; AddData uses rows up to 72 and columns 0 to 33.
        /// </summary>
        public object[,] Data110140 = new object[73, 34];

        public object[,] Data150160 = new object[23, 34];

        public string PageNum1 { get; set; }

        public string PageNum2 { get; set; }

        public byte[] MainOktmo { get; set; }

        /// <summary>
        /// Each list gets one digit array per code returned for each group entry, and entries
        /// append to it without a reset.
        /// </summary>
        public List<byte[]> EmissOktmo = new List<byte[]>();

        public List<byte[]> ApgOktmo = new List<byte[]>();

        public List<byte[]> WaterOktmo = new List<byte[]>();

        public List<byte[]> WasteOktmo = new List<byte[]>();

        public string[] Sum020 { get; set; }

        public string[] Sum021 { get; set; }

        public string[] Sum022 { get; set; }

        public string[] Sum023 { get; set; }

        public string[] Sum024 { get; set; }

        public string[] Sum040 { get; set; }

        public string[] Sum041 { get; set; }

        public string[] Sum042 { get; set; }

        public string[] Sum043 { get; set; }

        public string[] Sum060 { get; set; }

        public string[] Sum061 { get; set; }

        public string[] Sum062 { get; set; }

        public string[] Sum063 { get; set; }

        public string[] Sum080 { get; set; }

        public string[] Sum081 { get; set; }

        public string[] Sum082 { get; set; }

        public string[] Sum083 { get; set; }

        public string[] Sum100 { get; set; }

        public string[] Sum101 { get; set; }

        public string[] Sum102 { get; set; }

        public decimal Sum150 { get; set; }

        public decimal Sum160 { get; set; }

        public Page2()
        {

        }

        /// <summary>
        /// The count is shown as two digits, so 7 gives "0" and "7"; a count of 100 or more keeps
        /// only its first two digits.
        /// </summary>
        public Page2(int strCount)
        {
            var numStr = strCount.ToString("00");
            PageNum1 = numStr[0].ToString();
            PageNum2 = numStr[1].ToString();
        }

        public void GetData(List<CpTotalOkato> okatoList)
        {
            // An empty list throws at okatoList[0], and a null OktmoCode falls back to Code.
            var mainOktmoCode = okatoList[0].OktmoCode != null ? okatoList[0].OktmoCode : okatoList[0].Code;
            MainOktmo = Str2Array(mainOktmoCode);

            // The group's figures add up over its entries: each pass writes the totals so far, and
            // the last pass those of the whole group.
            var cps = new decimal[5, 9];
            var advPayments = new List<AdvPayment>();
            foreach (var okato in okatoList)
            {
                // The returned table is added cell by cell into cps, so it must be at least 5 by
                // 9.
                var okatoCps = TheBusinessLayer.CpTotalOkatoLogic.GetCpSum(okato.Id, true);
                for (int i = 0; i < cps.GetLength(0); i++)
                    for (int j = 0; j < cps.GetLength(1); j++)
                        cps[i, j] += okatoCps[i, j];
                // Sum020 totals column 4 over rows 0 to 3, and each block below reads one row, for
                // example Sum040 to Sum043 from row 0.
                Sum020 = Dec2Array(cps[0, 4] + cps[1, 4] + cps[2, 4] + cps[3, 4]);
                Sum021 = Dec2Array(cps[0, 4]);
                Sum022 = Dec2Array(cps[1, 4]);
                Sum023 = Dec2Array(cps[2, 4]);
                Sum024 = Dec2Array(cps[3, 4]);
                // Category numbers 1 to 4 fetch the code lists in the same order as the row blocks
                // 0 to 3 written below.
                var oktmoEmiss = TheBusinessLayer.CpTotalOkatoLogic.GetCobjOktmoByCalc(okato.Id, 1);
                foreach (var oktmo in oktmoEmiss)
                {
                    EmissOktmo.Add(Str2Array(oktmo));
                }

                Sum040 = Dec2Array(cps[0, 4]);
                Sum041 = Dec2Array(cps[0, 0]);
                Sum042 = Dec2Array(cps[0, 1]);
                Sum043 = Dec2Array(cps[0, 2]);
                var oktmoApg = TheBusinessLayer.CpTotalOkatoLogic.GetCobjOktmoByCalc(okato.Id, 2);
                foreach (var oktmo in oktmoApg)
                {
                    ApgOktmo.Add(Str2Array(oktmo));
                }

                Sum060 = Dec2Array(cps[1, 4]);
                Sum061 = Dec2Array(cps[1, 0]);
                Sum062 = Dec2Array(cps[1, 1]);
                Sum063 = Dec2Array(cps[1, 2]);
                var oktmoWater = TheBusinessLayer.CpTotalOkatoLogic.GetCobjOktmoByCalc(okato.Id, 3);
                foreach (var oktmo in oktmoWater)
                {
                    WaterOktmo.Add(Str2Array(oktmo));
                }

                Sum080 = Dec2Array(cps[2, 4]);
                Sum081 = Dec2Array(cps[2, 0]);
                Sum082 = Dec2Array(cps[2, 1]);
                Sum083 = Dec2Array(cps[2, 2]);
                var oktmoWaste = TheBusinessLayer.CpTotalOkatoLogic.GetCobjOktmoByCalc(okato.Id, 4);
                foreach (var oktmo in oktmoWaste)
                {
                    WasteOktmo.Add(Str2Array(oktmo));
                }

                Sum100 = Dec2Array(cps[3, 4]);
                Sum101 = Dec2Array(cps[3, 0]);
                Sum102 = Dec2Array(cps[3, 2]);

                // The Data110140 rows are laid out as follows: the column 5 total goes to row 0
                // and rows 0 to 3 of cps go to rows 5, 7, 9 and 11; column 6 goes to row 14 and
                // rows 18 to 24; column 7 goes to row 27 and rows 31 to 37.
                AddData(cps[0, 5] + cps[1, 5] + cps[2, 5] + cps[3, 5], 0);
                for (byte i = 0; i < 4; i++)
                {
                    AddData(cps[i, 5], 5 + i * 2);
                }

                AddData(cps[0, 6] + cps[1, 6] + cps[2, 6] + cps[3, 6], 14);
                for (byte i = 0; i < 4; i++)
                {
                    AddData(cps[i, 6], 18 + i * 2);
                }

                AddData(cps[0, 7] + cps[1, 7] + cps[2, 7] + cps[3, 7], 27);
                for (byte i = 0; i < 4; i++)
                {
                    AddData(cps[i, 7], 31 + i * 2);
                }

                // Position j in this list selects the row block starting at 42 + 8j, so the list
                // order fixes the layout; the fourth code depends on okato.Year.
                var BccIdList = new List<string>
                {
                    "2012_10",
                    "88F498DCD2EBC5C3E9DBC92812C3C782",
                    "2012_12",
                    okato.Year > 2016 ? "04811201041016000120" : "2012_13"                  
                };

                foreach (var adv in TheBusinessLayer.CpTotalOkatoLogic.GetCpAdvPayments
                    (okato.Id, t => t.Select(a => new AdvPayment
                        {
                            BccId = a.BudgetClassCodeId,
                            Q1 = a.Q1 ?? 0,
                            Q2 = a.Q2 ?? 0,
                            Q3 = a.Q3 ?? 0
                        })))
                {
                    // Payments with the same BccId, whether within one entry or across entries,
                    // are merged by adding their quarters into the first object found.
                    var same = advPayments.Find(t => t.BccId == adv.BccId);
                    if (same == null) advPayments.Add(adv);
                    else { same.Q1 += adv.Q1; same.Q2 += adv.Q2; same.Q3 += adv.Q3; }
                }
                if (advPayments.Count > 0)
                {
                    byte j = 0;
                    while (j < 4)
                    {
                        // For j = 3 the rows are 66, 68, 70 and 72, the last rows of the grid.
                        var cp = advPayments.Find(t => t.BccId == BccIdList[j]);
                        if (cp != null)
                        {
                            // Sum is set only here, so payments whose codes are not in BccIdList
                            // add zero to the total on row 39.
                            cp.Sum = cp.Q1 + cp.Q2 + cp.Q3;
                            AddData(cp.Sum, 42 + j * 8);
                            AddData(cp.Q1, 44 + j * 8);
                            AddData(cp.Q2, 46 + j * 8);
                            AddData(cp.Q3, 48 + j * 8);
                        }
                        j++;
                    }

                    AddData(advPayments.Sum(t => t.Sum), 39);
                }

                // Column 8 is split by sign: positive amounts add to Sum150, zero and negative
                // ones are negated into Sum160. Each pass splits the totals so far afresh.
                Sum150 = Sum160 = 0;
                // The Data150160 rows are laid out as follows: positive values go to rows 4, 6, 8
                // and 10, negated values to rows 16, 18, 20 and 22, and the totals to rows 0 and
                // 12. Recreating the grid clears the previous pass's cells, because a row may
                // switch sign as totals grow.
                Data150160 = new object[23, 34];
                for (byte i = 0; i < 4; i++)
                {
                    var num = cps[i, 8];

                    if (num > 0)
                    {
                        Sum150 += num;
                        AddData(num, 4 + i * 2, 2);
                    }
                    else
                    {
                        num = -num;
                        Sum160 += num;
                        AddData(num, 16 + i * 2, 2);
                    }
                }

                AddData(Sum150, 0, 2);
                AddData(Sum160, 12, 2);
            }
        }

        private byte[] Str2Array(string str)
        {
            // Each character is parsed as one digit, so a code holding anything but digits makes
            // byte.Parse throw.
            return str.ToArray().Select(t => byte.Parse(t.ToString())).ToArray();
        }

        private string[] Dec2Array(decimal dec)
        {
            // The value is formatted with the current culture, and a comma separator becomes a
            // period; 1234.50 gives "1","2","3","4",".","5","0" with its scale kept, and a
            // negative value starts with "-".
            return dec.ToString().Replace(",", ".").ToArray().Select(t => t.ToString()).ToArray();
        }

        /// <summary>
        /// A dataType of 1 writes to Data110140, and any other value writes to Data150160.
        /// </summary>
        private void AddData(decimal num, int row, byte dataType = 1)
        {
            var ws = dataType == 1 ? Data110140 : Data150160;
            var numStr = Dec2Array(num);
            int j = 0;
            // Values are right-aligned into twelve slots three columns apart: "1234.50" has length
            // 7 and delta 5, so its characters land at columns 15, 18, ..., 33.
            var delta = 12 - numStr.Length;
            // Longer strings spill into column 0: with length 14, delta is -2, so the first three
            // characters are concatenated into column 0 and the other eleven fill columns 3 to 33.
            if (delta < 0)
                do
                {
                    ws[row, 0] += numStr[j].ToString();
                    j++;
                }
                while (j + delta < 1);

            while (j < numStr.Length)
            {
                ws[row, (j + delta) * 3] = numStr[j];
                j++;
            }
        }
    }

    /// <summary>
    /// Holds the advance payment for one budget code: the quarter amounts Q1 to Q3 and their Sum,
    /// which Page2.GetData sets.
    /// </summary>
    public class AdvPayment
    {
        public string BccId { get; set; }

        public decimal Q1 { get; set; }

        public decimal Q2 { get; set; }

        public decimal Q3 { get; set; }

        public decimal Sum { get; set; }

        public AdvPayment Clone()
        {
            // MemberwiseClone copies the string reference and the decimal values, so the copy's
            // amounts can change without affecting the source.
            return (AdvPayment) MemberwiseClone();
        }
    }
}
