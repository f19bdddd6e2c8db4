using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Справочник ОКПД
    /// </summary>
    [Table ("R_OKPD")]
    public class OkpdEntity
    {
        /// <summary>
        /// Идентификатор ОКПД в системе
        /// </summary>
        [Key]
        [StringLength (32)]
        [Column ("OKPD_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Код ОКПД
        /// </summary>
        [Column ("OKPD_CODE")]
        [Required]
        [MaxLength (16)]
        public string Code { get; set; }

        /// <summary>
        /// Наименование ОКПД
        /// </summary>
        [Column ("OKPD_NAME")]
        [Required]
        [MaxLength (512)]
        public string Name { get; set; }

        /// <summary>
        /// Порядок сортировки
        /// </summary>
        [Column ("OKPD_ORDER")]
        public int Order { get; set; }

        /// <summary>
        /// Идентификатор группы (индексированный идентификатор для кластерных индексов)
        /// </summary>
        [Column ("GROUP_ID")]
        [Required]
        public Int16 GroupId { get; set; }

        /// <summary>
        /// Идентификатор upper-level ОКПД 
        /// </summary>
        [Column ("PARENT_OKPD_ID")]
        [StringLength (32)]
        public string ParentId { get; set; }

        /// <summary>
        /// Ссылка на upper-level ОКПД
        /// </summary>
        [ForeignKey ("ParentId")]
        public virtual OkpdEntity Parent { get; set; }
    }
}
