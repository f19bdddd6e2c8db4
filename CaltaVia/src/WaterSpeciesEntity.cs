using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    #region [ R_WATER_SPECIES ]
    /// <summary>
    /// Классификатор видов водопользования
    /// </summary>
    [Table("R_WATER_SPECIES")]
    public class WaterSpeciesEntity
    {
        /// <summary>
        /// ИД
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WS_ID")]
        public String Id { get; set; }

        /// <summary>
        /// Краткое наименование
        /// </summary>
        [Required]
        [MaxLength(200)]
        [Column("WS_DESCR")]
        public String Descr { get; set; }
    }
    #endregion [ R_WATER_SPECIES ]
}
