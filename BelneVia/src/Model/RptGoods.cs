/*
 * Three report loaders share one shape. A static GetData fetches the report header through
 * RptGoods.Header, adds the main OKVED code with a second query, then loads the fact rows ordered
 * by goods group number and OKPD code. RptGoods reads goods and packaging quantities. RptGoodsUtil
 * adds the organisation's union and the utilisation figures, plus a supporting-document string per
 * row. RptCalcUtil adds the utilisation ratio, rate and eco-fee sum. Header copies organisation
 * details into any RptGoodsBase subclass and prefers the values kept in a closed report.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using DalsaZo;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    /// <summary>
    /// Goods and packaging quantity declaration (RptGoodsEntity) for the spreadsheet export.
    /// </summary>
    public class RptGoods : RptGoodsBase
    {
        public List<RptGoodsRow> Rows { get; set; }

        /// <summary>
        /// Returns a new RptGoods. Okved and Rows are filled by separate queries after the header,
        /// so the header lambda sets only what Header copies.
        /// </summary>
        public static RptGoods GetData(string rptId)
        {
            var rpt = TheBusinessLayer.RptGoodsLogic.GetRptGoods(rptId, r => Header(r, new RptGoods()));
            rpt.Okved = MainOkved(rptId);
            // GroupNum is cast to short? so a fact without a goods group can carry a null number.
            // Rows are sorted by group number, then by OKPD code.
            rpt.Rows = TheBusinessLayer.RptGoodsFactLogic.GetRptGoodsFacts(rptId, q => q.Select(f => new RptGoodsRow
            {
                Type = f.ProductType,
                OkpdName = f.Okpd.Name,
                OkpdCode = f.Okpd.Code,
                TnvdName = f.Tnvd.Name,
                TnvdCode = f.Tnvd.Code,
                GroupNum = (short?)f.GrpGoodsPack.Num,
                Group = f.GrpGoodsPack.Name,
                PackMaterial = f.PackMaterial.Name,
                PMLCode = f.PackMaterial.LCode,
                PMCCode = (short?)f.PackMaterial.CCode,
                GoodsValue = f.GoodsValue,
                PackValue = f.PackValue,
                RePackValue = f.RePackValue,
                TotalValue = f.TotalValue,
                InclExpValue = f.InclExpValue,
                Note = f.Note
            }).OrderBy(f => f.GroupNum).ThenBy(f => f.OkpdCode));
            return rpt;
        }

        /// <summary>
        /// Organisation details of a report: a closed report keeps those it was filed with.
        /// Type and UnionType: 1 producer, 2 importer, 3 both, 0 neither.
        /// </summary>
        internal static T Header<T>(BaseRptEntity r, T h) where T : RptGoodsBase
        {
            // Organization is read for every report, closed or not: the producer/importer type,
            // EgrulipNum and EgrulipDate always come from the current organisation record, never
            // from the report.
            var org = r.Organization;
            h.Year = r.DocYear;
            h.Type = (byte)((org.Manufacturer ? 1 : 0) + (org.Importer ? 2 : 0));
            h.RPN = r.RPN == null ? null : r.RPN.FName;
            h.FName = r.RptClose ? r.FName : org.Fname;
            h.SName = r.RptClose ? r.SName : org.Sname;
            h.Inn = r.RptClose ? r.Inn : org.Inn;
            h.Kpp = r.RptClose ? r.Kpp : org.Kpp;
            h.Ogrn = r.RptClose ? r.Ogrn : org.Ogrn;
            h.Address = r.AddrStr;
            h.EgrulipNum = org.EgrulipNum;
            h.EgrulipDate = org.EgrulipDate;
            // Okato and Oktmo come from the same linked record, and both stay null when the report
            // has none.
            h.Okato = r.Okato == null ? null : r.Okato.Code;
            h.Oktmo = r.Okato == null ? null : r.Okato.OktmoCode;
            h.Phone = r.Phone;
            h.Fax = r.Fax;
            h.Email = r.Email;
            // Contacts joins phone, fax and email with ", " through CommonHelper.Concat, while the
            // three values are also kept in their own fields.
            h.Contacts = CommonHelper.Concat(", ", r.Phone, r.Fax, r.Email);
            h.Official = r.Official;
            h.FioOfficial = r.FioOfficial;
            h.Chief = r.Chief;
            h.CreateDate = r.CreateDate;
            return h;
        }

        /// <summary>The lowest OKVED code of the report is its main activity.</summary>
        internal static string MainOkved(string rptId)
        {
            // FirstOrDefault gives null when the report has no OKVED codes. PageMSP runs the same
            // query inline.
            return TheBusinessLayer.RptBaseLogic.GetOkveds(rptId, q => q.Select(o => o.Code).OrderBy(c => c)).FirstOrDefault();
        }
    }

    /// <summary>
    /// Report on meeting the utilisation norms (RptGoodsUtilEntity) for the spreadsheet export.
    /// </summary>
    public class RptGoodsUtil : RptGoodsBase
    {
        public byte UnionType { get; set; }
        public string UnionName { get; set; }
        public List<RptGoodsUtilRow> Rows { get; set; }

        public static RptGoodsUtil GetData(string rptId)
        {
            // Header fills the common fields, and the union details are added in the same lambda,
            // where the organisation is reachable through r.
            var rpt = TheBusinessLayer.RptGoodsUtilLogic.GetRptGoodsUtil(rptId, r =>
            {
                var h = RptGoods.Header(r, new RptGoodsUtil());
                var union = r.Organization.Union;
                // Without a union, UnionName stays null and UnionType keeps its default 0, the
                // same value Header uses for neither producer nor importer.
                if (union != null)
                {
                    h.UnionName = union.Fname;
                    h.UnionType = (byte)((union.Manufacturer ? 1 : 0) + (union.Importer ? 2 : 0));
                }
                return h;
            });
            rpt.Okved = RptGoods.MainOkved(rptId);
            // Id is projected because the loop after this query fetches each row's documents by
            // it, one query per row. The documents are joined with "; ", giving an empty string
            // when a row has none. Ratio falls back to 0 when the fact has no Util: the decimal?
            // cast lets the missing value arrive as null before ?? 0.
            rpt.Rows = TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFacts(rptId, q => q.Select(f => new RptGoodsUtilRow
            {
                Id = f.Id,
                Type = f.ProductType,
                OkpdName = f.Okpd.Name,
                OkpdCode = f.Okpd.Code,
                TnvdName = f.Tnvd.Name,
                TnvdCode = f.Tnvd.Code,
                GroupNum = (short?)f.GrpGoodsPack.Num,
                Group = f.GrpGoodsPack.Name,
                PackMaterial = f.PackMaterial.Name,
                PMLCode = f.PackMaterial.LCode,
                PMCCode = (short?)f.PackMaterial.CCode,
                GoodsValue = f.GoodsValue,
                Ratio = (decimal?)f.Util.Ratio ?? 0,
                UtilGoods = f.UtilGoods,
                RePackValue = f.RePackValue,
                RePackRatio = f.RePackRatio,
                LowerCoeff = f.LowerCoeff,
                RePackLCValue = f.RePackLCValue,
                PackValue = f.PackValue,
                TotalPackValue = f.TotalPackValue,
                WasteValue = f.WasteValue,
                WasteOverValue = f.WasteOverValue,
                GoodsUtilValue = f.GoodsUtilValue,
                WasteUtilValue = f.WasteUtilValue,
                WasteNNUtilValue = f.WasteNNUtilValue,
                Note = f.Note
            }).OrderBy(f => f.GroupNum).ThenBy(f => f.OkpdCode));
            // The supporting documents of a row are listed as "№ number от date".
            foreach (var row in rpt.Rows)
                row.Docs = string.Join("; ", TheBusinessLayer.RptGoodsUtilFactLogic.GetRptGoodsUtilFactDocs(row.Id, q => q.Select(d => new { d.Number, d.Date }))
                    .Select(d => "№ " + d.Number + " от " + d.Date.ToString("dd.MM.yyyy")));
            return rpt;
        }
    }

    /// <summary>
    /// Eco-fee calculation report (RptCalcUtilEntity) for the spreadsheet export.
    /// </summary>
    public class RptCalcUtil : RptGoodsBase
    {
        public List<RptCalcUtilRow> Rows { get; set; }

        public static RptCalcUtil GetData(string rptId)
        {
            // Same header and OKVED steps as RptGoods. No follow-up query is made per row.
            var rpt = TheBusinessLayer.RptCalcUtilLogic.GetRptCalcUtil(rptId, r => RptGoods.Header(r, new RptCalcUtil()));
            rpt.Okved = RptGoods.MainOkved(rptId);
            // Ratio and Rate each fall back to 0 when the fact has no Util or Rec record, through
            // the same nullable cast and ?? 0. SumEco is copied as stored and is not computed
            // here.
            rpt.Rows = TheBusinessLayer.RptCalcUtilFactLogic.GetRptCalcUtilFacts(rptId, q => q.Select(f => new RptCalcUtilRow
            {
                Id = f.Id,
                Type = f.ProductType,
                OkpdName = f.Okpd.Name,
                OkpdCode = f.Okpd.Code,
                TnvdName = f.Tnvd.Name,
                TnvdCode = f.Tnvd.Code,
                GroupNum = (short?)f.GrpGoodsPack.Num,
                Group = f.GrpGoodsPack.Name,
                PackMaterial = f.PackMaterial.Name,
                GoodsValue = f.GoodsValue,
                Ratio = (decimal?)f.Util.Ratio ?? 0,
                GoodsUtilValue = f.GoodsUtilValue,
                WasteUtilValue = f.WasteUtilValue,
                WasteNNUtilValue = f.WasteNNUtilValue,
                Rate = (decimal?)f.Rec.Rate ?? 0,
                SumEco = f.SumEco
            }).OrderBy(f => f.GroupNum).ThenBy(f => f.OkpdCode));
            return rpt;
        }
    }
}
