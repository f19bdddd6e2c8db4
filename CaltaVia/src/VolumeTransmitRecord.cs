/*
 * Maps table VOLUME_TRANSMIT_RECORD, which holds a decimal volume sum for a CpTotalOkatoEntity
 * row.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Переданный объем по коду ОКАТО расчета
    /// </summary>
    [Table("VOLUME_TRANSMIT_RECORD")]
    public class VolumeTransmitRecord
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

        [Column("SUM_VOLUME")]
        public decimal SumVolume { get; set; }
    }
}
