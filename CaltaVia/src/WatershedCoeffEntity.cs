using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    #region [ R_WSHED_COEFF ]
    /// <summary>
    /// Водохозяйственный коэффициент
    /// </summary>
    [Table("R_WSHED_COEFF")]
    public class WatershedCoeffEntity
    {
        /// <summary>
        /// ИД
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WSHED_COEFF_ID")]
        public String Id { get; set; }

        /// <summary>
        /// ИД ОКАТО
        /// </summary>
        [StringLength(32)]
        [Column("OKATO_ID")]
        public String OkatoId { get; set; }

        /// <summary>
        /// ОКАТО
        /// </summary>
        [ForeignKey("OkatoId")]
        public virtual OkatoEntity Okato { get; set; }

        /// <summary>
        /// ИД водного объекта
        /// </summary>
        [Required]
        [StringLength(32)]
        [Column("WSH_ID")]
        public String WatershedId { get; set; }

        /// <summary>
        /// Водный объект
        /// </summary>
        [ForeignKey("WatershedId")]
        public virtual WatershedEntity Watershed { get; set; }

        /// <summary>
        /// Год
        /// </summary>
        [Required]
        [Column("WCF_DATE")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Норматив платы за допустимые сбросы в водный объект (руб./1 тыс. куб.м.)
        /// </summary>
        [Required]
        [Column("PAY_AQUA")]
        public Decimal PayAqua { get; set; }

        /// <summary>
        /// Реквизиты нормативного правового акта РФ, устанавливающего коэффициент
        /// </summary>
        [MaxLength(255)]
        [Column("ORD_NUM")]
        public String OrdNum { get; set; }
    }
    #endregion [ R_WSHED_COEFF ]
}
