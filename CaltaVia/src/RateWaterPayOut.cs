using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Итог выплат по ставкам платы за сбросы по коду ОКАТО расчета
    /// </summary>
    [Table("RATE_WATER_PAY_OUT")]
    public class RateWaterPayOut
    {
        [Key]
        [StringLength(32)]
        [ForeignKey("CpTotalOkato")]
        public string CpTotalOkatoId { get; set; }
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        [Column("SUMMARY")]
        public decimal Summary { get; set; }
    }
}
