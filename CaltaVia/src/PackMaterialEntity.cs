/*
 * Maps rows of the R_PACK_MATERIAL table to objects through data annotations, with a string key of
 * up to 32 characters and required name, LCode and CCode columns.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    [Table("R_PACK_MATERIAL")]
    public class PackMaterialEntity
    {
        [Key]
        [StringLength(32)]
        [Column("PM_ID")]
        public string Id { get; set; }

        [Required]
        [Column("PM_NAME")]
        [StringLength(100)]
        public string Name { get; set; }

        [Required]
        [Column("PM_LCODE")]
        [StringLength(5)]
        public string LCode { get; set; }

        /// <summary>
        /// A short is never null, so Required still accepts zero here.
        /// </summary>
        [Required]
        [Column("PM_CCODE")]
        public short CCode { get; set; }
    }
}
