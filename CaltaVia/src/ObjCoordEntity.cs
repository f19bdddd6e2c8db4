using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Координаты объектов
    /// </summary>
    [Table("OBJ_COORDINATES")]
    public class ObjCoordEntity
    {
        /// <summary>
        /// Id 
        /// </summary>
        [Key]
        [Column ("OC_ID")]
        [XmlIgnore]
        [StringLength (32)]
        public string Id { get; set; }

        /// <summary>
        /// Тип (пока нет справочника типов на данный момент)
        /// </summary>
        [Column ("OC_POINT_TYPE")]
        [Required]
        [XmlIgnore]
        public byte Type { get; set; }

        /// <summary>
        /// Координата X
        /// </summary>
        [Column ("POINT_X")]
        [Required]
        [XmlElement ("POINT_X")]
        public decimal X { get; set; }

        /// <summary>
        /// Координата Y
        /// </summary>
        [Column ("POINT_Y")]
        [Required]
        [XmlElement ("POINT_Y")]
        public decimal Y { get; set; }

        /// <summary>
        /// Порядок нанесения на план
        /// </summary>
        [Column ("OC_ORDER")]
        [Required]
        [XmlElement ("OC_ORDER")]
        public byte Order { get; set; }

        /// <summary>
        /// Id родительского объекта
        /// </summary>
        [Column ("OBJ_ID")]
        [Required]
        [XmlIgnore]
        [StringLength (32)]
        public string CObjectId { get; set; }
        /// <summary>
        /// Родительский объект
        /// </summary>
        [ForeignKey ("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }
    }
}
