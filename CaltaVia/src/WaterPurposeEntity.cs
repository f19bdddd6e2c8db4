using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    #region [ R_WATER_PURPOSE ]
    /// <summary>
    /// Классификатор целей использования водных объектов
    /// </summary>
    [Table("R_WATER_PURPOSE")]
    public class WaterPurposeEntity
    {
        /// <summary>
        /// ИД
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WP_ID")]
        public String Id { get; set; }

        /// <summary>
        /// Краткое наименование
        /// </summary>
        [Required]
        [MaxLength(50)]
        [Column("WP_DESCR")]
        public String Descr { get; set; }
    }
    #endregion [ R_WATER_PURPOSE ]
}
