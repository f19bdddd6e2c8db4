/*
 * Document models a document attached to an object (OBJ_ID) within one MainCalc, and owns child
 * lists of DocPerm, DocLim and waste records that callers fill through the AddNew methods and read
 * back through the Get methods. CalcActiveTime turns the begin, end, stop and extension dates into
 * per-day flags for MainCalc.RPT_YEAR, sets ActiveDoc and computes the day count Dplr.
 * CalcActiveTimeWaste must run after it, because it narrows those flags using DOC_DATE, tech
 * reports and a control period. Both methods read MainCalc, so the document must be built with a
 * non-null MainCalc before either is called.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteVo;
using System.Diagnostics;

namespace BelteVo
{
    class Document : IDocument
    {
        /// <summary>
        /// Set only by constructors that receive a non-null MainCalc; the parameterless constructor
        /// leaves it null, and then neither calc method can run.
        /// </summary>
        private MainCalc MainCalc;
        /// <summary>
        /// Per-day flags for the report year, indexed by DayOfYear 1..366, with index 0 unused;
        /// filled by CalcActiveTime and replaced by CalcActiveTimeWaste.
        /// </summary>
        public bool[] ActiveTime;
        /// <summary>
        /// Allocated all false by CalcActiveTime; neither calc method in this class writes it
        /// afterwards.
        /// </summary>
        public bool[] SolvedActiveTime;
        /// <summary>
        /// True when CalcActiveTime marked at least one day; CalcActiveTimeWaste does not recompute
        /// it.
        /// </summary>
        public bool ActiveDoc;
        public bool SolvedActiveDoc;
        public string DOC_ID { get; set; }
        public string DOC_NUMBER { get; set; }
        public string OBJ_ID { get; set; }
        public int DOC_TYPE { get; set; }
        public DateTime DOC_DATE { get; set; }
        public DateTime DOC_BEGIN_DATE { get; set; }
        public DateTime DOC_END_DATE { get; set; }
        public bool IS_WRK { get; set; }
        public DateTime DOC_EXT_BDATE { get; set; }
        public DateTime DOC_EXT_EDATE { get; set; }
        public DateTime DOC_STOP_DATE { get; set; }
        public bool IS_RECALC { get; set; }
        public bool PERMANENT_FLAG { get; set; }
        public string MC_ID { get; set; }
        /// <summary>
        /// Ids of tech reports picked by CalcActiveTimeWaste, cleared at the start of each call.
        /// </summary>
        public List<string> TechRepIdList = new List<string>();
        public bool NeedTechRep;
        /// <summary>
        /// Days of the primary or extension period inside the report year, ignoring the stop date;
        /// stays 0 when IS_RECALC is true.
        /// </summary>
        public int Dplr;
        public IMainCalc GetMainCalc() { return MainCalc; }
        public Document() 
        {
            MainCalc = null;
        }
        /// <summary>
        /// MC_ID follows the calc; with a null calc both MC_ID and MainCalc stay unset.
        /// </summary>
        public Document(MainCalc CalcData)
        {
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData; 
            }
        }
        /// <summary>
        /// Copies only the document's own fields, so the child lists, flags and Dplr start empty.
        /// MC_ID comes from CalcData when given, otherwise from DocData, and in that case MainCalc
        /// stays null.
        /// </summary>
        public Document(IDocument DocData, MainCalc CalcData)
        {
            DOC_ID = DocData.DOC_ID;
            DOC_NUMBER = DocData.DOC_NUMBER;
            OBJ_ID = DocData.OBJ_ID;
            DOC_TYPE = DocData.DOC_TYPE;
            DOC_DATE = DocData.DOC_DATE;
            DOC_BEGIN_DATE = DocData.DOC_BEGIN_DATE;
            DOC_END_DATE = DocData.DOC_END_DATE;
            IS_WRK = DocData.IS_WRK;
            DOC_EXT_BDATE = DocData.DOC_EXT_BDATE;
            DOC_EXT_EDATE = DocData.DOC_EXT_EDATE;
            DOC_STOP_DATE = DocData.DOC_STOP_DATE;
            IS_RECALC = DocData.IS_RECALC;
            PERMANENT_FLAG = DocData.PERMANENT_FLAG;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData; 
            }
            else
            {
                MC_ID = DocData.MC_ID;
            }
        }
        /// <summary>
        /// Creates an empty DocPerm, appends it to a list made on first use and returns it for the
        /// caller to fill; the other AddNew methods follow the same pattern.
        /// </summary>
        public IDocPerm AddNewPerm()
        {
            DocPerm newDocPerm = new DocPerm();
            if (Perms == null) { Perms = new List<DocPerm>(); }
            Perms.Add(newDocPerm);
            return newDocPerm;
        }
        public IDocLim AddNewLim()
        {
            DocLim newDocLim = new DocLim();
            if (Limits == null) { Limits = new List<DocLim>(); }
            Limits.Add(newDocLim);
            return newDocLim;
        }
        private List<DocLim> Limits;
        private List<DocPerm> Perms;
        public IDocWasteLimitYear AddNewWasteLimitYear()
        {
            DocWasteLimitYear newDocWasteLimit = new DocWasteLimitYear();
            if (WasteLimits == null) { WasteLimits = new List<DocWasteLimitYear>(); }
            WasteLimits.Add(newDocWasteLimit);
            return newDocWasteLimit;
        }
        public IDocWasteTrLimitYear AddNewWasteTrLimitYear()
        {
            DocWasteTrLimitYear newDocWasteTrLimit = new DocWasteTrLimitYear();
            if (WasteTrLimits == null) { WasteTrLimits = new List<DocWasteTrLimitYear>(); }
            WasteTrLimits.Add(newDocWasteTrLimit);
            return newDocWasteTrLimit;
        }
        public IDocWasteNormy AddNewWasteNormy()
        {
            DocWasteNormy newDocWasteNormy = new DocWasteNormy();
            if (WasteNormys == null) { WasteNormys = new List<DocWasteNormy>(); }
            WasteNormys.Add(newDocWasteNormy);
            return newDocWasteNormy;
        }
        private List<DocWasteLimitYear> WasteLimits;
        private List<DocWasteTrLimitYear> WasteTrLimits;
        private List<DocWasteNormy> WasteNormys;
        public void CalcActiveTime()
        {
            try
            {
                // 367 slots make the index equal DayOfYear, with 366 covering leap years.
                ActiveTime = new bool[367];
                SolvedActiveTime = new bool[367];
                for (int i = 1; i < 367; i++) { ActiveTime[i] = false; }
                // Ends are exclusive: the day after DOC_END_DATE is the first inactive day.
                DateTime DocRealEnd = DOC_END_DATE.AddDays(1.0);
                // start is 1 if the document began in an earlier year, 367 (nothing marked) if it
                // begins in a later one, otherwise its begin day; e.g. begin 2023-03-01 with
                // RPT_YEAR 2023 gives 60.
                int start = MainCalc.RPT_YEAR > DOC_BEGIN_DATE.Year ? 1 : MainCalc.RPT_YEAR < DOC_BEGIN_DATE.Year ? 367 : DOC_BEGIN_DATE.DayOfYear;
                // end is 367 when the real end falls after the report year, 0 when it fell before
                // it, otherwise its day; e.g. end 2023-06-30 gives 182, so days 60..181 are
                // marked.
                int end = MainCalc.RPT_YEAR < DocRealEnd.Year ? 367 : MainCalc.RPT_YEAR > DocRealEnd.Year ? 0 : DocRealEnd.DayOfYear;
                // A stop date counts only when set and before the real end: a stop in an earlier
                // year blanks the year, one in the report year cuts off from the stop day itself,
                // and one in a later year changes nothing.
                if ((DOC_STOP_DATE >= MainCalc.DateMinValue) && (DOC_STOP_DATE < DocRealEnd))
                {
                    if (DOC_STOP_DATE.Year <= MainCalc.RPT_YEAR)
                    {
                        end = (DOC_STOP_DATE.Year < MainCalc.RPT_YEAR) ? 0 : DOC_STOP_DATE.DayOfYear;
                    }
                }
                for (int i = start; i < end; i++) { ActiveTime[i] = true; }
                // The extension period is marked on top of the primary range, so the flags become
                // the union of both; it is used only when both dates are set and its years reach
                // the report year.
                if ((DOC_EXT_BDATE >= MainCalc.DateMinValue) &&             // DOC_EXT_BDATE != null AND
                        (DOC_EXT_EDATE >= MainCalc.DateMinValue))           // DOC_EXT_EDATE != null
                {
                    if (DOC_EXT_BDATE.Year <= MainCalc.RPT_YEAR)          // ЕСЛИ DOC_EXT_BDATE <= RPT_YEAR
                    {
                        if (DOC_EXT_EDATE.Year >= MainCalc.RPT_YEAR)      // ЕСЛИ DOC_EXT_EDATE >= RPT_YEAR
                        {
                            DocRealEnd = DOC_EXT_EDATE.AddDays(1.0);   
                            start = (MainCalc.RPT_YEAR > DOC_EXT_BDATE.Year) ? 1 : DOC_EXT_BDATE.DayOfYear; 
                            end = MainCalc.RPT_YEAR < DocRealEnd.Year ? 367 : DocRealEnd.DayOfYear;
                            if ((DOC_STOP_DATE >= MainCalc.DateMinValue) && (DOC_STOP_DATE < DocRealEnd))
                            {
                                if (DOC_STOP_DATE.Year <= MainCalc.RPT_YEAR)
                                {
                                    end = (DOC_STOP_DATE.Year < MainCalc.RPT_YEAR) ? 0 : DOC_STOP_DATE.DayOfYear;
                                }
                            }
                            for (int i = start; i < end; i++) { ActiveTime[i] = true; }
                        }
                    }
                }
                Dplr = 0;
                if (!IS_RECALC)
                {
                    // 365 or 366; Dplr caps end at this plus one rather than 367 so only real days
                    // are counted.
                    int NumberOfDaysInRptYear = new DateTime(MainCalc.RPT_YEAR, 12, 31).DayOfYear;
                    DocRealEnd = DOC_END_DATE.AddDays(1.0);
                    // Same range as above but without the stop date, and an applicable extension
                    // replaces the primary range rather than adding to it.
                    start = MainCalc.RPT_YEAR > DOC_BEGIN_DATE.Year ? 1 : MainCalc.RPT_YEAR < DOC_BEGIN_DATE.Year ? 367 : DOC_BEGIN_DATE.DayOfYear;
                    end = MainCalc.RPT_YEAR < DocRealEnd.Year ? NumberOfDaysInRptYear + 1 : MainCalc.RPT_YEAR > DocRealEnd.Year ? 0 : DocRealEnd.DayOfYear;
                    if ((DOC_EXT_BDATE >= MainCalc.DateMinValue) &&         // DOC_EXT_BDATE != null AND
                        (DOC_EXT_EDATE >= MainCalc.DateMinValue))           //  DOC_EXT_EDATE != null
                    {
                        if (DOC_EXT_BDATE.Year <= MainCalc.RPT_YEAR)      // ЕСЛИ DOC_EXT_BDATE <= RPT_YEAR
                        {                                                               
                            if (DOC_EXT_EDATE.Year >= MainCalc.RPT_YEAR)  // ЕСЛИ DOC_EXT_EDATE >= RPT_YEAR
                            {
                                DocRealEnd = DOC_EXT_EDATE.AddDays(1.0);
                                start = (MainCalc.RPT_YEAR > DOC_EXT_BDATE.Year) ? 1 : DOC_EXT_BDATE.DayOfYear;
                                end = (MainCalc.RPT_YEAR < DocRealEnd.Year) ? (NumberOfDaysInRptYear + 1) : DocRealEnd.DayOfYear;
                            }
                        }
                    }
                    // Exclusive end minus start is the day count; e.g. begin 2023-03-01 and end
                    // 2023-12-31 give 366 - 60 = 306. Max turns the empty cases (start 367 or end
                    // 0) into 0.
                    Dplr = Math.Max(end - start, 0);
                }
                ActiveDoc = false;
                for (int i = 1; i < 367; i++)
                {
                    if (ActiveTime[i]) { ActiveDoc = true; break; }
                }
            }
            catch(Exception E)
            {
                // The new exception carries the message, plus the stack trace when
                // ExceptionDebugInfo is on, and the caught exception's InnerException rather than
                // the caught exception itself.
                string s = E.Message;
                if (MainCalc.ExceptionDebugInfo)
                {
                    s = s + Environment.NewLine + E.StackTrace;
                }
                throw new System.Exception(s, E.InnerException);
            }
        }
        /// <summary>
        /// Reads ActiveTime, so CalcActiveTime must have run; every day kept here must already be
        /// marked there. cpBegin and cpEnd bound which tech reports are listed and drive the
        /// NeedTechRep test.
        /// </summary>
        public void CalcActiveTimeWaste(List<DocTechReport> TechReports, DateTime cpBegin, DateTime cpEnd)
        {
            try
            {
                bool[] l_ActiveTime = new bool[367];
                for (int i = 1; i < 367; i++) { l_ActiveTime[i] = false; }
                // The document's own window ends, exclusively, one year after DOC_DATE.
                DateTime DocRealEnd = DOC_DATE.AddYears(1);
                // Count from MainCalc for that date and 10, used as the offset when no tech report
                // qualifies.
                int DaysWithoutWeekend = this.MainCalc.GetDaysWithoutWeekendsInPeriod(DocRealEnd, 10);
                // Unlike CalcActiveTime there is no 367 case for a later begin year; the
                // ActiveTime check below keeps only days CalcActiveTime marked.
                int start = this.MainCalc.RPT_YEAR > DOC_BEGIN_DATE.Year ? 1 : DOC_BEGIN_DATE.DayOfYear;
                int end = this.MainCalc.RPT_YEAR < DocRealEnd.Year ? 367 : this.MainCalc.RPT_YEAR > DocRealEnd.Year ? 0 : DocRealEnd.DayOfYear;
                for (int i = start; i < end; i++) { if (ActiveTime[i]) { l_ActiveTime[i] = true; } }
                TechRepIdList.Clear();
                // Qualifying reports have both dates set, years reaching the report year, an end
                // on or after DOC_DATE plus one year, and a begin no later than cpEnd.
                List<DocTechReport> MyTechReports = TechReports.Where(t => t.ExtBDate >= MainCalc.DateMinValue &&
                        t.ExtEDate >= MainCalc.DateMinValue && t.ExtBDate.Year <= this.MainCalc.RPT_YEAR &&
                        t.ExtEDate.Year >= this.MainCalc.RPT_YEAR && t.ExtEDate >= DocRealEnd && t.ExtBDate <= cpEnd).ToList();
                // With qualifying reports the offset is counted from the day after the latest
                // extension end; otherwise the DOC_DATE count is reused.
                int DaysWithoutWeekendTrep = MyTechReports.Any()
                    ? this.MainCalc.GetDaysWithoutWeekendsInPeriod(MyTechReports.Max(e => e.ExtEDate).AddDays(1.0), 10) : DaysWithoutWeekend;
                // The offset is added to DOC_DATE plus one year, not to a report date; NeedTechRep
                // becomes true when cpEnd is on or after the shifted date.
                DocRealEnd = DocRealEnd.AddDays(DaysWithoutWeekendTrep - 1);
                if (cpEnd < DocRealEnd)  { NeedTechRep = false; } 
                else { NeedTechRep = true; }
                foreach (DocTechReport tr in MyTechReports)
                {
                    // Only reports reaching cpBegin are listed, but every qualifying report's
                    // period is marked.
                    if (tr.ExtEDate >= cpBegin) { TechRepIdList.Add(tr.Id); }
                    // Each report period runs from its begin day to the day after its end, trimmed
                    // by the stop date as in CalcActiveTime; the filter guarantees DocRealEnd.Year
                    // is at least RPT_YEAR.
                    DocRealEnd = tr.ExtEDate.AddDays(1.0);
                    start = this.MainCalc.RPT_YEAR > tr.ExtBDate.Year ? 1 : tr.ExtBDate.DayOfYear;
                    end = this.MainCalc.RPT_YEAR < DocRealEnd.Year ? 367 : DocRealEnd.DayOfYear;
                    if ((DOC_STOP_DATE >= MainCalc.DateMinValue) && (DOC_STOP_DATE < DocRealEnd))
                    {
                        if (DOC_STOP_DATE.Year <= this.MainCalc.RPT_YEAR)
                        { end = (DOC_STOP_DATE.Year < this.MainCalc.RPT_YEAR) ? 0 : DOC_STOP_DATE.DayOfYear; }
                    }
                    for (int i = start; i < end; i++) { if (ActiveTime[i]) { l_ActiveTime[i] = true; } }
                }
                int MaxDay;
                // MaxDay is the last kept day, or 0 when nothing was kept.
                for (MaxDay = 366; MaxDay > 0; MaxDay--) { if (l_ActiveTime[MaxDay]) { break; } }
                // If the offset from the last kept day passes cpEnd's day of year, days from
                // MaxDay to year end keep their ActiveTime flags; e.g. MaxDay 300, offset 14,
                // cpEnd day 310: 314 > 310, so days 300..366 marked by CalcActiveTime survive. The
                // year of cpEnd is not compared.
                if ((MaxDay + DaysWithoutWeekendTrep) > cpEnd.DayOfYear)
                {
                    for (int i = MaxDay; i < 367; i++) { if (ActiveTime[i]) { l_ActiveTime[i] = true; } }
                }
                // Replacing ActiveTime means a second call narrows the already narrowed flags.
                ActiveTime = l_ActiveTime;
                // Recomputed exactly as in CalcActiveTime, from document and extension dates only.
                Dplr = 0;
                if (!IS_RECALC)
                {
                    int NumberOfDaysInRptYear = new DateTime(this.MainCalc.RPT_YEAR, 12, 31).DayOfYear;
                    DocRealEnd = DOC_END_DATE.AddDays(1.0);
                    start = this.MainCalc.RPT_YEAR > DOC_BEGIN_DATE.Year ? 1 : this.MainCalc.RPT_YEAR < DOC_BEGIN_DATE.Year ? 367 : DOC_BEGIN_DATE.DayOfYear;
                    end = this.MainCalc.RPT_YEAR < DocRealEnd.Year ? NumberOfDaysInRptYear + 1 : 
                        this.MainCalc.RPT_YEAR > DocRealEnd.Year ? 0 : DocRealEnd.DayOfYear;
                    if ((DOC_EXT_BDATE >= MainCalc.DateMinValue) && (DOC_EXT_EDATE >= MainCalc.DateMinValue))
                    {
                        if (DOC_EXT_BDATE.Year <= this.MainCalc.RPT_YEAR)
                        {
                            if (DOC_EXT_EDATE.Year >= this.MainCalc.RPT_YEAR)
                            {
                                DocRealEnd = DOC_EXT_EDATE.AddDays(1.0);
                                start = (this.MainCalc.RPT_YEAR > DOC_EXT_BDATE.Year) ? 1 : DOC_EXT_BDATE.DayOfYear;
                                end = (this.MainCalc.RPT_YEAR < DocRealEnd.Year) ? (NumberOfDaysInRptYear + 1) : DocRealEnd.DayOfYear;
                            }
                        }
                    }
                    Dplr = Math.Max((end - start), 0);
                }
            }
            catch(Exception E)
            {
                string s = E.Message;
                if (this.MainCalc.ExceptionDebugInfo)
                {
                    s = s + Environment.NewLine + E.StackTrace;
                }
                throw new System.Exception(s, E.InnerException);
            }
        }
        /// <summary>
        /// Each Get method creates an empty list on first use and returns the live list, so the
        /// caller's changes affect this document.
        /// </summary>
        public List<DocLim> GetLimits()
        {
            if (Limits == null) { Limits = new List<DocLim>(); }
            return Limits;
        }
        public List<DocPerm> GetPerms()
        {
            if (Perms == null) { Perms = new List<DocPerm>(); }
            return Perms;
        }
        public List<DocWasteLimitYear> GetWasteLimitYears()
        {
            if (WasteLimits == null) { WasteLimits = new List<DocWasteLimitYear>(); }
            return WasteLimits;
        }
        public List<DocWasteTrLimitYear> GetWasteTrLimitYears()
        {
            if (WasteTrLimits == null) { WasteTrLimits = new List<DocWasteTrLimitYear>(); }
            return WasteTrLimits;
        }
        public List<DocWasteNormy> GetWasteNormys()
        {
            if (WasteNormys == null) { WasteNormys = new List<DocWasteNormy>(); }
            return WasteNormys;
        }
    }

    /// <summary>
    /// PdvYears is a public field, so AddNewPermPdVYears recreates it if a caller set it to null.
    /// </summary>
    class DocPerm : IDocPerm
    {
        public string OBJ_ID { get; set; }
        public string WASTE_ID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public double EpdvTy { get; set; }
        public double EpdvGs { get; set; }
        public double EvsvTy { get; set; }
        public double EvsvGs { get; set; }
        public double Evsv1 { get; set; }
        public double Evsv2 { get; set; }
        public double Evsv3 { get; set; }
        public double Evsv4 { get; set; }
        public List<DocPermPdVYears> PdvYears;
        public DocPerm()
        {
            PdvYears = new List<DocPermPdVYears>();
        }
        public IDocPermPdVYears AddNewPermPdVYears()
        {
            DocPermPdVYears newDocPermPdV = new DocPermPdVYears();
            if (PdvYears == null) { PdvYears = new List<DocPermPdVYears>(); }
            PdvYears.Add(newDocPermPdV);
            return newDocPermPdV;
        }
    }
    class DocLim : IDocLim
    {
        public string OBJ_ID { get; set; }
        public string WASTE_ID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public double PermPDSY { get; set; }
        public double PermPDS1Q { get; set; }
        public double PermPDS2Q { get; set; }
        public double PermPDS3Q { get; set; }
        public double PermPDS4Q { get; set; }
        public double PermVSSY { get; set; }
        public double PermVSS1Q { get; set; }
        public double PermVSS2Q { get; set; }
        public double PermVSS3Q { get; set; }
        public double PermVSS4Q { get; set; }
        public DocLim() { }
    }
}
