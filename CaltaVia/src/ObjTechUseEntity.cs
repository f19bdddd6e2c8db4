using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DalsaZo;

namespace CaltaVia
{
    /// <summary>
    /// Сведения о реализуемых организационных мерах и технических мероприятиях.
    /// Повышение эффективности использования технологий
    /// </summary>
    [Table ("OBJ_TECH_USE")]
    public class ObjTechUseEntity
    {
        /// <summary>
        /// Id 
        /// </summary>
        [Key]
        [Column ("OTU_ID")]
        [XmlIgnore]
        [StringLength (32)]
        public string Id { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        [Column ("OTU_NAME")]
        [Required]
        [StringLength (1024)]
        [XmlElement ("OTU_NAME")]
        public string Name { get; set; }
        /// <summary>
        /// Даты начала и окончания работ
        /// </summary>
        [Column ("OTU_DATE")]
        [StringLength (1024)]
        [XmlElement ("OTU_DATE")]
        public string Date { get; set; }
        /// <summary>
        /// Обоснование лучшей доступной технологии
        /// </summary>
        [Column ("OTU_BEST_TECH")]
        [StringLength (1024)]
        [XmlElement ("OTU_BEST_TECH")]
        public string BestTech { get; set; }

        /// <summary>
        /// Id объекта
        /// </summary>
        [Column ("OBJ_ID")]
        [Required]
        [XmlIgnore]
        [StringLength (32)]
        public string CObjectId { get; set; }

        /// <summary>
        /// Объект
        /// </summary>
        [ForeignKey ("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }
    }
}
