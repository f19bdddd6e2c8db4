using System;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// Строка списка отчетов одного вида организации (RptJoinModel).
    /// </summary>
    public class RptJoinRowModel
    {
        public string Id { get; set; }
        public byte Type { get; set; }
        public short Year { get; set; }
        public DateTime? Date { get; set; }
        public string Inn { get; set; }
        public string OkatoCode { get; set; }
        public string Rosprir { get; set; }
        public bool RptClose { get; set; }
    }

    /// <summary>
    /// Вид отчетов списка RptJoinModel (номера, с которыми ViewModelReport открывает группы отчетов).
    /// </summary>
    public enum RptJoinTypeEnum : byte
    {
        RptTechWaste = 1,
        RptMSP = 2,
        Rpt2TP = 3,
        RptGoods = 4,
        RptGoodsUtil = 5,
        RptCalcUtil = 6,
        Rpt2TPRecult = 25
    }
}
