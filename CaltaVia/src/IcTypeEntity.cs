using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Типы источников
    /// </summary>
    [Table ("IC_TYPES")]
    public class IcTypeEntity
    {
        /// <summary>
        /// Идентификатор типа источника
        /// </summary>
        [Key]
        [StringLength (32)]
        [Column ("IC_TYPE")]
        public string Id { get; set; }

        /// <summary>
        /// Наименование типа  источника
        /// </summary>
        [Column ("IC_TYPE_NAME")]
        [Required]
        [StringLength (250)]
        public string Name { get; set; }

        /// <summary>
        /// Категория источника
        /// </summary>
        [Column ("IC_CATEGORY")]
        [Required]
        [StringLength (32)]
        public string Category { get; set; }
    }
}
