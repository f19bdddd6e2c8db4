using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Информация о применяемых средствах диспетчеризации
    /// </summary>
    [Table ("OBJ_DISP_MEANS")]
    public class ObjDispMeansEntity
    {
        /// <summary>
        /// Id 
        /// </summary>
        [Key]
        [Column ("ODM_ID")]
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
        [Column ("ODM_NAME")]
        [Required]
        [StringLength (1024)]
        [XmlElement ("ODM_NAME")]
        public string Name { get; set; }
        /// <summary>
        /// Подающая мощность
        /// </summary>
        [Column ("ODM_POWER")]
        [XmlElement ("ODM_POWER")]
        public decimal? Power { get; set; }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializePower()

        {
            // XmlSerializer calls this ShouldSerialize{Name} method by convention, so a null Power
            // produces no ODM_POWER element instead of an empty or nil one.
            return Power.HasValue;
        }

        /// <summary>
        /// Код единицы измерения
        /// </summary>
        [NotMapped]
        public string UM_CODE
        {
            // Exported as a flat UM_CODE element taken from the related unit; when UnitMeasure is
            // null the getter returns null and the element is left out of the XML.
            get
            {
                if (UnitMeasure != null)
                    return UnitMeasure.Code;
                else
                    return null;
            }
            // XmlSerializer only writes public properties that have a setter, so this one has to
            // exist; it throws, so reading such XML back into this type fails whenever UM_CODE is
            // present.
            set
            {
                throw (new InvalidOperationException ("set добавлен только для корректной работы сериалайзера"));
            }
        }

        /// <summary>
        /// Наименование единицы измерения
        /// </summary>
        [NotMapped]
        public string UM_NAME
        {
            // Gives the same flattening for the unit name; it returns null while the unit is not
            // loaded or not set.
            get
            {
                if (UnitMeasure != null)
                    return UnitMeasure.Name;
                else
                    return null;
            }
            // Needed only so XmlSerializer includes the property; assigning it always throws
            // InvalidOperationException.
            set
            {
                throw (new InvalidOperationException ("set добавлен только для корректной работы сериалайзера"));
            }
        }

        /// <summary>
        /// Тип средства диспетчеризации
        /// </summary>
        [Column ("ODM_TYPE")]
        [StringLength (1024)]
        [XmlElement ("ODM_TYPE")]
        public string Type { get; set; }

        /// <summary>
        /// Фактическая эффективность при времени задержки срабатывании 10 сек
        /// </summary>
        [Column ("ODM_FACT_EFFIC")]
        [XmlElement ("ODM_FACT_EFFIC")]
        public decimal? FactEffic { get; set; }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeFactEffic()

        {
            // Leaves ODM_FACT_EFFIC out of the XML when no efficiency is recorded.
            return FactEffic.HasValue;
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

        /// <summary>
        /// Id единицы измерения
        /// </summary>
        [StringLength (32)]
        [Column ("UM_ID")]
        [XmlIgnore]
        public string UnitMeasureId { get; set; }

        /// <summary>
        /// Единица измерения
        /// </summary>
        [ForeignKey ("UnitMeasureId")]
        [XmlIgnore]
        public virtual UnitMeasureEntity UnitMeasure { get; set; }
    }
}
