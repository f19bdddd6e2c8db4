/*
 * Maps table VOLUME_MEASURE_RECORD, which holds a decimal emission sum for a CpTotalOkatoEntity
 * row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Учтенный (измеренный) объем выбросов по коду ОКАТО расчета
    /// </summary>
    [Table("VOLUME_MEASURE_RECORD")]
    public class VolumeMeasureRecord
    {
        /// <summary>
        /// The key is also the foreign key to CpTotalOkato, so at most one record can exist for
        /// each such row.
        /// </summary>
        [Key]
        [StringLength(32)]
        [ForeignKey("CpTotalOkato")]
        public string CpTotalOkatoId { get; set; }
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        [Column("SUM_EMISS")]
        public decimal SumEmiss { get; set; }
    }
}
