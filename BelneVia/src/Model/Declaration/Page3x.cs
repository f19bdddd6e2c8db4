/*
 * Builds one page of an emissions payment declaration: object header fields, page-wide totals and
 * two object grids laid out cell by cell. The territory overload of GetData selects a territory's
 * emission lines and passes their calculation and object ids to the main overload. For each
 * calculation, the main overload adds up the gas factors in thousands, gathers permit documents
 * and pulls the fact lines for the chosen layout. Fact lines are framed per calculation by a
 * heading row (LineNum -1) and a total row (LineNum -2), and those totals feed the page sums. Both
 * overloads add to the numeric properties rather than reset them, so each call expects a fresh
 * instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer;
using DalsaZo;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model.Declaration
{
    public class Page3x
    {
        /// <summary>
        /// Each holds one digit of the two-digit page number set by the counting constructor; the
        /// parameterless constructor leaves both null.
        /// </summary>
        public string PageNum1 { get; set; }
        public string PageNum2 { get; set; }

        public string CmApgFactor { get; set; }
        public string ObjCategory { get; set; }
        public string ObjName { get; set; }
        public string ObjCode { get; set; }
        public string ObjAddr { get; set; }
        /// <summary>
        /// Output, Burning, Using and TechLosses are page sums of the gas factors of every listed
        /// object, each divided by 1000 as it is added.
        /// </summary>
        public decimal Output { get; set; }
        public decimal Burning { get; set; }
        public decimal Using { get; set; }
        public decimal TechLosses { get; set; }
        public decimal UseLevel { get; set; }
        /// <summary>
        /// Page sums of the per-calculation total rows; SumRsg1 and SumRsg2 grow only in the
        /// ApgEmiss 1 layout.
        /// </summary>
        public decimal SumRsg1 { get; set; }
        public decimal SumRsg2 { get; set; }
        public decimal SumLimG { get; set; }
        public decimal SEmiss { get; set; }
        
        /// <summary>
        /// Permit grid with two rows per document, 19 columns for ApgEmiss 1 and 17 otherwise; it
        /// stays null when no calculation has documents, and unwritten cells stay null.
        /// </summary>
        public object[,] Page3Docs { get; set; }
        /// <summary>
        /// Fact grid with one row per heading, fact line and total row, 25 columns for ApgEmiss 1
        /// and 21 otherwise; it stays null when no calculation has fact lines.
        /// </summary>
        public object[,] Page3Facts { get; set; }

        public Page3x()
        {
        }
        
        /// <summary>
        /// Splits a count into two digit characters: 7 formats as "07", giving PageNum1 "0" and
        /// PageNum2 "7". From 100 up the format yields three digits and only the first two are
        /// kept, so 123 gives "1" and "2".
        /// </summary>
        public Page3x(int strCount)
        {
            string strCount1 = strCount.ToString("00"); 
            PageNum1 = strCount1[0].ToString();
            PageNum2 = strCount1[1].ToString();
        }

        /// <summary>
        /// Territory page of the declaration. Without lists it covers the emission lines of the
        /// territory cpTotalOkatoId: those of gas flaring when kind is ConstModelLib.ConvOkato (laid
        /// out as ApgEmiss 1), the others otherwise (as ApgEmiss 2). The territory code stands as
        /// the object code.
        /// </summary>
        public void GetData(string cpId, string cpTotalOkatoId, List<string> cpIdList, List<string> objIdList, byte? apgEmiss, string okatoCode, byte? kind)
        {
            bool conv = kind == ConstModelLib.ConvOkato;
            var lines = ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmissesByOkato(cpTotalOkatoId,
                t => t.Where(a => conv ? a.ApgEmiss != 0 : a.ApgEmiss == 0).OrderBy(a => a.LineNum).Select(a => new { a.Id, a.CObjectId }));
            // Lists passed by the caller take precedence; otherwise both come from the same
            // LineNum-ordered query, so calculation and object ids stay paired by index. The query
            // runs even when both lists are given.
            cpIdList = cpIdList ?? lines.Select(a => a.Id).ToList();
            bool isClosed = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(cpId, a => a.CpmClose);
            // The closed flag is passed only when there is at least one calculation, because the
            // main overload reads the first calculation's stored header when closed. HeadObjId is
            // null, so for an open calculation the header fields stay unset.
            GetData(cpId, null, cpIdList, objIdList ?? lines.Select(a => a.CObjectId).ToList(), apgEmiss ?? (byte)(conv ? 1 : 2), isClosed && cpIdList.Count > 0);
            // Assigned after the call so the territory code replaces any object code the main
            // overload derived from a closed header.
            ObjCode = okatoCode;
        }

        /// <summary>
        /// Получение данных для страницы
        /// </summary>
        /// <param name="cpId">Id расчета</param>
        /// <param name="HeadObjId">Id головного объекта</param>
        /// <param name="cpIdList">Список расчетов в том же порядке, что и следующий список</param>
        /// <param name="objIdList">Список Id всех сооружений, попавших страницу. Первый элемент - Id головного объекта</param>
        /// <param name="ApgEmiss">1-получить данные для платы за превышение ЛВ, 2-для платы за сверхлимитные выбросы</param>
        public void GetData(string cpId, string HeadObjId, List<string> cpIdList, List<string> objIdList, byte ApgEmiss, bool isClosed)
        {
            // A closed calculation takes its header from the stored record of its first
            // calculation, an open one from the live head object. With an open calculation and no
            // head object, objInfo is null and the header properties are left untouched.
            var objInfo = isClosed ? ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmiss(cpIdList[0], _ => new { ObjCategory = _.ObjCategory, ObjName = _.ObjName, ObjCode = _.ObjCode, ObjAddr = _.ObjLocAddr })
                : (HeadObjId == null ? null : ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(HeadObjId, _ => new { ObjCategory = _.DeclCategory, ObjName = _.Name, ObjCode = _.Code, ObjAddr = _.Location }));

            if (objInfo != null)
            {
                if (objInfo.ObjCategory != null)
                {
                    // Turns the numeric category into its name through entity-type list 23; First
                    // expects a matching entry and throws if there is none.
                    ObjCategory = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes(t => t.Where(a => a.Code == (int)objInfo.ObjCategory), 23).First().Name;
                }
                ObjName = objInfo.ObjName;
                ObjCode = CommonHelper.GetObjCode(objInfo.ObjCode);
                ObjAddr = objInfo.ObjAddr;
            }

            var docRows = new List<DocRow>();
            var facts = new List<Page3xFactRow>();
            
            // Index l pairs cpIdList with objIdList, so objIdList needs at least as many entries
            // as cpIdList.
            for (byte l = 0; l < cpIdList.Count; l++)
            {
                // Factors are read for the page's calculation cpId and the l-th object, with a
                // null object id passed as an empty string. Each sum is converted to thousands, so
                // outputs 1500 and 2500 add 4 to Output.
                var factors = ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetFactorsForAPG<ApgFactor>(cpId, objIdList[l] ?? "", t => t.Select(f => new ApgFactor { Output = f.Output, Burning = f.Burning, Using = f.Using, TechLosses = f.TechLosses }));
                
                decimal outp = (factors.Sum(t => t.Output ?? 0)) / 1000;
                Output += outp;
                Burning += (factors.Sum(t => t.Burning ?? 0)) / 1000;
                Using += (factors.Sum(t => t.Using ?? 0)) / 1000;
                TechLosses += (factors.Sum(t => t.TechLosses ?? 0)) / 1000;

                // The use level is that of the running totals, so after the last calculation it is
                // the page's Using / Output; it stays 0 while no calculation has added output.
                UseLevel = (Output > 0 ? Using / Output * 100 : 0);
                
                // Each calculation's permit documents are appended in date order; across
                // calculations they keep calculation order.
                docRows.AddRange(ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetDocumentsByStat(cpIdList[l], t=>t.Select(a => new DocRow { Number = a.Number, DocDate = a.Date, DocBeginDate = a.BeginDate, DocEndDate = a.EndDate, DocExtEDate = a.ExtEDate, DocStopDate = a.StopDate }).OrderBy(f => f.DocDate)));

                // In both layouts the name comes from the stored NoneSPBName when the calculation
                // is closed. Otherwise it is the pollutant's NoneFKKOName or, when that is empty,
                // its air-pollution name. The Rsg sums are projected only for ApgEmiss 1.
                var factsList = ApgEmiss == 1 ? ApplicationFacade.TheBusinessLayer.CpStatObjEmissFactLogic.GetCpStatObjEmissFactsFilter(cpIdList[l], t => t.Select(a => new Page3xFactRow { 
                                        LineNum = (int)a.LineNum, ApName = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CpmClose ? a.NoneSPBName : string.IsNullOrEmpty(a.OrgPollutant.NoneFKKOName) ? (a.OrgPollutant.AeroPollution != null ? a.OrgPollutant.AeroPollution.Name : null) : a.OrgPollutant.NoneFKKOName, 
                                        PDV = a.PDV, VSV = a.VSV, MOG = a.MOG, Rsg1 = a.Rsg1, Rsg2 = a.Rsg2, LimG = a.LimG, NPlata = a.NPlataPDV, 
                                        CfNd = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CfNd, CfVr = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CfVr, CfSr = a.CfSr, CfPa = a.CpStatObjEmiss.CfPa, SumRsg1 = a.SumRsg1 ?? 0, 
                                        SumRsg2 = a.SumRsg2 ?? 0, SumLimG = a.SumLimG ?? 0, SEmiss = a.SEmiss}).OrderBy(t1 => t1.LineNum))
                    : ApplicationFacade.TheBusinessLayer.CpStatObjEmissFactLogic.GetCpStatObjEmissFactsFilter(cpIdList[l], t => t.Select(a => new Page3xFactRow { 
                                            LineNum = (int)a.LineNum, ApName = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CpmClose ? a.NoneSPBName : string.IsNullOrEmpty(a.OrgPollutant.NoneFKKOName) ? (a.OrgPollutant.AeroPollution != null ? a.OrgPollutant.AeroPollution.Name : null) : a.OrgPollutant.NoneFKKOName,
                                            MOG = a.MOG, NPlata = a.NPlataPDV, CfSr = a.CfSr, CfPa = a.CpStatObjEmiss.CfPa, CfK = a.CpStatObjEmiss.CfK, SumLimG = a.SumLimG ?? 0,
                                            CcApgFactor = a.CpStatObjEmiss.CpTotalOkato.CalcPayment.CcApgFactor, CfKI = a.CpStatObjEmiss.CfKI, SEmiss = a.SEmiss}).OrderBy(t1 => t1.LineNum));
                
                // A calculation without fact lines adds no rows and nothing to the emission sums,
                // although its factors and documents were already counted above.
                if (factsList.Any())
                {
                    // The heading row names the sub-object. With no object id it refers to the
                    // business entity as a whole; type 1 shows its name. Other types are shown as
                    // a combustion or dispersion source by number, or by name when there is no
                    // number, followed by the OKTMO code.
                    var subObjInfo = objIdList[l] == null ? null : isClosed ? ApplicationFacade.TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmiss(cpIdList[l], _ => new { _.CObject.Type, OrdNum = _.ObjOrdNum, Name = _.ObjName, Oktmo = _.CObject.Okato.OktmoCode })
                        : ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(objIdList[l], _ => new { _.Type, _.OrdNum, _.Name, Oktmo = _.Okato.OktmoCode });

                    facts.Add(new Page3xFactRow { LineNum = -1, 
                        ApName = subObjInfo == null ? "По хозяйствующему субъекту в целом" : 
                            (subObjInfo.Type == (byte) 1 ? subObjInfo.Name : "Источник сжигания и (или) рассеивания " + (subObjInfo.OrdNum == null ? subObjInfo.Name : "№ " + subObjInfo.OrdNum)) + " ОКТМО " + subObjInfo.Oktmo});

                    facts.AddRange(factsList);

                    // The total row sums only this calculation's lines, so lines with SEmiss 2.5
                    // and 4 give 6.5. The Rsg sums stay 0 outside ApgEmiss 1.
                    facts.Add(new Page3xFactRow {
                        LineNum = -2,
                        ApName = "Итого:",
                        SumRsg1 = ApgEmiss == 1 ? factsList.Sum(t => t.SumRsg1) : 0,
                        SumRsg2 = ApgEmiss == 1 ? factsList.Sum(t => t.SumRsg2) : 0,
                        SumLimG = factsList.Sum(t => t.SumLimG),
                        SEmiss = factsList.Sum(t => t.SEmiss)
                    });

                    // facts.Last() is the total row just added, so the page sums grow by one
                    // calculation total at a time.
                    if (ApgEmiss == 1)
                    {
                        SumRsg1 += facts.Last().SumRsg1;
                        SumRsg2 += facts.Last().SumRsg2;
                    }

                    SumLimG += facts.Last().SumLimG;
                    SEmiss += facts.Last().SEmiss;
                }
            }

            if (docRows.Count > 0)
            {
                // Each document fills a title row k*2 and a detail row k*2+1. The date, number
                // mark, number, term label and term go to columns 4, 10, 11, 17 and 18 in the
                // 19-column layout, and to 1, 2, 3, 15 and 16 in the 17-column one.
                Page3Docs = new object[docRows.Count * 2, ApgEmiss == 1 ? 19 : 17];

                for (byte k = 0; k < docRows.Count; k++)
                {
                    Page3Docs[k * 2, 0] = "Разрешение на выброс вредных (загрязняющих) веществ";
                    Page3Docs[k * 2 + 1, 0] = "в атмосферный воздух от";
                    Page3Docs[k * 2 + 1, ApgEmiss == 1 ? 4 : 1] = docRows[k].Date;
                    Page3Docs[k * 2 + 1, ApgEmiss == 1 ? 10 : 2] = "№";
                    Page3Docs[k * 2 + 1, ApgEmiss == 1 ? 11 : 3] = docRows[k].Number;
                    Page3Docs[k * 2 + 1, ApgEmiss == 1 ? 17 : 15] = "Срок действия";
                    Page3Docs[k * 2 + 1, ApgEmiss == 1 ? 18 : 16] = docRows[k].Period;
                }
            }

            if (facts.Count > 0)
            {
                Page3Facts = new object[facts.Count, ApgEmiss == 1 ? 25 : 21];

                for (short j = 0; j < facts.Count; j++)
                {
                    Page3Facts[j, 1] = facts[j].ApName;

                    // Heading rows (LineNum -1) carry only the name in column 1.
                    if (facts[j].LineNum != -1)
                    {
                        if (ApgEmiss == 1)
                        {
                            Page3Facts[j, 21] = facts[j].SumRsg1;
                            Page3Facts[j, 22] = facts[j].SumRsg2;
                            Page3Facts[j, 23] = facts[j].SumLimG;
                            Page3Facts[j, 24] = facts[j].SEmiss;

                            // Fact lines have a positive LineNum. Total rows, and any line
                            // numbered 0, get X in columns 2 to 20 and keep only the sums in
                            // columns 21 to 24.
                            if (facts[j].LineNum > 0)
                            {
                                Page3Facts[j, 0] = facts[j].LineNum;
                                Page3Facts[j, 2] = facts[j].PDV;
                                Page3Facts[j, 3] = facts[j].VSV;
                                Page3Facts[j, 4] = facts[j].MOG;
                                Page3Facts[j, 5] = facts[j].Rsg1;
                                Page3Facts[j, 8] = facts[j].Rsg2;
                                Page3Facts[j, 12] = facts[j].LimG;
                                Page3Facts[j, 16] = facts[j].NPlata;
                                Page3Facts[j, 17] = facts[j].CfNd;
                                Page3Facts[j, 18] = facts[j].CfVr;
                                Page3Facts[j, 19] = facts[j].CfSr;
                                Page3Facts[j, 20] = facts[j].CfPa;
                            }
                            else
                            {
                                for (byte k = 2; k < 21; k++)
                                {
                                    Page3Facts[j, k] = "X";
                                }
                            }
                        }
                        else
                        {
                            // Layout 2 puts SEmiss in column 20 for every non-heading row; the X
                            // fill below stops at column 19, so this value is not overwritten.
                            Page3Facts[j, 20] = facts[j].SEmiss;

                            if (facts[j].LineNum > 0)
                            {
                                Page3Facts[j, 0] = facts[j].LineNum;
                                Page3Facts[j, 2] = facts[j].MOG;
                                Page3Facts[j, 3] = facts[j].NPlata;
                                Page3Facts[j, 5] = facts[j].CfSr;
                                Page3Facts[j, 10] = facts[j].CfPa;
                                Page3Facts[j, 15] = facts[j].CfK;
                                Page3Facts[j, 17] = facts[j].CcApgFactor;
                                Page3Facts[j, 18] = facts[j].Cc1ApgFactor;
                                Page3Facts[j, 19] = facts[j].CfKI;
                            }
                            else
                            {
                                for (byte k = 2; k < 20; k++)
                                {
                                    Page3Facts[j, k] = "X";
                                }
                            }
                            
                            // Written after the X fill so that total rows show their SumLimG in
                            // column 16 instead of X.
                            Page3Facts[j, 16] = facts[j].SumLimG;
                        }
                    }
                }
            }
        }
    }
}
