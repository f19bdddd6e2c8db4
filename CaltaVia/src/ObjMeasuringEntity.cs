using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Информация о фактических измерениях
    /// </summary>
    [Table ("OBJ_MEASURING")]
    public class ObjMeasuringEntity
    {
        /// <summary>
        /// Id 
        /// </summary>
        [Key]
        [Column ("OM_ID")]
        [XmlIgnore]
        [StringLength (32)]
        public string Id { get; set; }
        /// <summary>
        /// Относится ли к ПСП?
        /// </summary>
        [Column ("POL_KIND")]
        [Required]
        [XmlElement ("POL_KIND")]
        public byte PolKind { get; set; }
        /// <summary>
        /// Наименование
        /// </summary>
        [Column ("OM_NAME")]
        [Required]
        [StringLength (1024)]
        [XmlElement ("OM_NAME")]
        public string Name { get; set; }
        /// <summary>
        /// Тип действующей установки
        /// </summary>
        [Column ("OM_TYPE")]
        [StringLength (1024)]
        [XmlElement ("OM_TYPE")]
        public string Type { get; set; }
        /// <summary>
        /// Год ввода в эксплуатацию
        /// </summary>
        [Column ("OM_INCT_YEAR")]
        [XmlElement ("OM_INCT_YEAR")]
        public short? Year { get; set; }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeYear()

        {
            // XmlSerializer picks this up by name, so a missing commissioning year drops
            // OM_INCT_YEAR from the output instead of writing an empty element for a nullable
            // short.
            return Year.HasValue;
        }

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
