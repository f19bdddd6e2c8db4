using System.Data.Common;

namespace BelneVia.Model
{
    /// <summary>
    /// One line of the page 7 report. It is written out as a cell array with a fixed column order.
    /// </summary>
    public class Page7FactRow
    {
        /// <summary>
        /// Наименование отхода на основании отчетности
        /// </summary>
        public string WstName { get; set; }

        /// <summary>
        /// Код группы отходов
        /// </summary>
        public byte? WSType { get; set; }

        /// <summary>
        /// Goes into the first column of the row, ahead of the split within and above the limit.
        /// </summary>
        public decimal? Razm { get; set; }

        /// <summary>
        /// Фактическое размещение в объекте (на полигоне) ФО1 в пределах лимита
        /// 
        /// </summary>
        public decimal? RazmLimit { get; set; }

        /// <summary>
        /// Фактическое размещение в объекте (на полигоне) ФО1 cверх лимита
        /// 
        /// </summary>
        public decimal? RazmSVLimit { get; set; }

        /// <summary>
        /// ФО1 на населенных пунктов ХМАО-Югры за 3 календарных года предшествующему году составления отчета включительно
        /// </summary>
        public decimal? ACCUMUL_3Y { get; set; }

        /// <summary>
        /// ФО1 в пределах лимита в текущем календарном году и рассчитанные по формуле
        /// </summary>
        public decimal? NPlataLimit { get; set; }

        /// <summary>
        /// Фактическое размещение в специализированный организации  или в объекты, предназначенные для размещения отходов (не полигоны) ФО2
        /// </summary>
        public decimal? CfSp { get; set; }

        /// <summary>
        /// Фактическое размещение на объекте Владельца ФО3
        /// </summary>
        public decimal CfEsWs { get; set; }

        /// <summary>
        /// В специализированные организации ФО4
        /// </summary>
        public decimal CfPa { get; set; }

        /// <summary>
        /// В организации, использующие отходы ФО5
        /// </summary>
        public decimal CfFb { get; set; }

        /// <summary>
        /// В специализированные организации, в том числе региональным операторам ФО6
        /// </summary>
        public decimal CfWf { get; set; }

        /// <summary>
        /// Отходы, по которым плата взимается в полном размере ФО7
        /// </summary>
        public decimal? CfWs2016 { get; set; }

        /// <summary>
        /// Плата за размещение отходов в полном объеме (в пределах лимита)
        /// </summary>
        public decimal? TotalLCostLim { get; set; }

        /// <summary>
        /// Плата за размещение отходов в полном объеме (сверх лимита)
        /// </summary>
        public decimal? TotalLCostSVLim { get; set; }

        /// <summary>
        /// SWaste is not nullable, so the cell always holds a number, 0 when unset. The same holds
        /// for CfEsWs, CfPa, CfFb and CfWf.
        /// </summary>
        public decimal SWaste { get; set; }

        /// <summary>
        /// Places the values by index into the page 7 columns, with nulls for the columns left
        /// empty.
        /// </summary>
        public object[] GetRow()
        {
            // The waste name comes last, at index 26, after four empty columns. The amounts start
            // at index 0, so adding or removing any entry moves every value that follows into
            // another column.
            var res = new object[]
            {
                Razm, RazmLimit, RazmSVLimit, ACCUMUL_3Y, NPlataLimit, null, null, CfSp, null, null, null, null,
                CfEsWs, null, null, CfPa, CfFb, CfWf,
                CfWs2016, TotalLCostLim, TotalLCostSVLim,
                SWaste, null, null, null, null,
                WstName // Название Waste
            };
            // The array always has 27 entries, and nullable amounts stay null when they are not
            // set.
            return res;
        }
    }
}
