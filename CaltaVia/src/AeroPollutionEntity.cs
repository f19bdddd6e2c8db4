using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Загрязняющее вещество в атмосферном воздухе
    /// </summary>
    [Table("R_AERO_POLUTION")]
    public class AeroPollutionEntity
    {
        #region Поля

        /// <summary>
        /// Primary key referenced by AERO_ID in R_AERO_344MAP, so changing its length or column
        /// breaks the composite key of the mapping table.
        /// </summary>
        [Key, StringLength(32), Column("AERO_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Наименование загрязняющего вещества 
        /// </summary>
        [Required, MaxLength(450), Column("AP_NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Код по СПб
        /// </summary>
        [Required, Column("AP_CODE_SPB")]
        public int CodeSpb { get; set; }

        /// <summary>
        /// Дата начала использования кода в СПб
        /// </summary>
        [Column("AP_BDATE_SPB")]
        public DateTime? BDateSpb { get; set; }

        /// <summary>
        /// Дата окончания использования кода в СПб
        /// </summary>
        [Column("AP_EDATE_SPB")]
        public DateTime? EDateSpb { get; set; }

        /// <summary>
        /// КАС номер загрязняющего вещества 
        /// </summary>
        [StringLength(20), Column("AP_CAS_NUM")]
        public string CasNum { get; set; }

        /// <summary>
        /// Признак загрязняющего или радиоактивного вещества
        /// 1-Загрязняющее вещество в атмосферном воздухе
        /// 2-Радиоактивное вещество в атмосферном воздухе
        /// </summary>
        [Column("AP_SOURCE")]
        public byte? Source { get; set; }

        /// <summary>
        /// Класс опасности 
        /// </summary>
        [Column("AP_DCLASS")]
        public byte? DClass { get; set; }

        /// <summary>
        /// МаксРазРазДаж (мг/м3)
        /// </summary>
        [Column("AP_PDK_MR")]
        public decimal? PdkMr { get; set; }

        /// <summary>
        /// СрханнПДК (мг/м3)
        /// </summary>
        [Column("AP_PDK_SS")]
        public decimal? PdkSs { get; set; }
        
        /// <summary>
        /// ОБУВ (мг/м3)
        /// </summary>
        [Column("AP_OBUV")]
        public decimal? Obuv { get; set; }

        #endregion Поля
    }
}
