using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
#region [ R_WATERSHED ]
    /// <summary>
    /// Классификатор водных объектов
    /// </summary>
    [Table("R_WATERSHED")]
    public class WatershedEntity
    {
        /// <summary>
        /// ИД
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WSH_ID")]
        public String Id { get; set; }

        /// <summary>
        /// Краткое наименование
        /// </summary>
        [Required]
        [MaxLength(255)]
        [Column("WSH_NAME")]
        public String Name { get; set; }

        /// <summary>
        /// Код
        /// </summary>
        [Required]
        [Column("WSH_CODE")]
        public Int32 Code { get; set; }

        /// <summary>
        /// ИД родительского объекта
        /// </summary>
        [StringLength(32)]
        public String ParentId { get; set; }

        /// <summary>
        /// Родительский объект
        /// </summary>
        [ForeignKey("ParentId")]
        public virtual WatershedEntity Parent { get; set; }
    }
#endregion [ R_WATERSHED ]
}
