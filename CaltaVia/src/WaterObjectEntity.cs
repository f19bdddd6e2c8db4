/*
 * Maps the WATER_OBJECT table for Entity Framework and shapes the same entity for XmlSerializer.
 * Foreign-key ids and navigation properties are hidden from XML, and unmapped properties write the
 * purpose and species descriptions and the water facts in their place. The string ones need
 * setters for XmlSerializer to write them, but those setters throw, so these properties only work
 * for output.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
#region [ WATER_OBJECT ]
    /// <summary>
    /// Объекты водопользования
    /// таблица WATER_OBJECT
    /// </summary>
    [Table("WATER_OBJECT")]
    public class WaterObjectEntity : CObjectEntity
    {
        [Column("OWF_LIMG")]
        [XmlElement("OWF_LIMG")]
        public Decimal? LimG { get; set; }

        /// <summary>
        /// XmlSerializer finds ShouldSerializeLimG by its name, and returning false leaves the
        /// OWF_LIMG element out when LimG is null; ShouldSerializeSVLimG does the same for
        /// OWF_SVLIMG.
        /// </summary>
        public bool ShouldSerializeLimG()
        {
            return LimG.HasValue;
        }

        [Column("OWF_SVLIMG")]
        [XmlElement("OWF_SVLIMG")]
        public Decimal? SVLimG { get; set; }

        public bool ShouldSerializeSVLimG()
        {
            return SVLimG.HasValue;
        }

        #region [ для xml ]
        /// <summary>
        /// NotMapped keeps EF from expecting a WP_DESCR column. When WaterPurpose is null the
        /// getter returns null, and the element is omitted.
        /// </summary>
        [NotMapped]
        public String WP_DESCR
        {
            get
            {
                if (WaterPurpose != null)
                {
                    return WaterPurpose.Descr;
                }
                return null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        [NotMapped]
        public String WS_DESCR
        {
            get
            {
                if (WaterSpecies != null)
                {
                    return WaterSpecies.Descr;
                }
                return null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        #endregion [ для xml ]

        /// <summary>
        /// ИД цели использования
        /// </summary>
        [Column("WP_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public String WaterPurposeId { get; set; }

        /// <summary>
        /// Цель использования
        /// </summary>
        [ForeignKey("WaterPurposeId")]
        [XmlIgnore]
        public virtual WaterPurposeEntity WaterPurpose { get; set; }

        /// <summary>
        /// ИД вида водопользования
        /// </summary>
        [Column("WS_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public String WaterSpeciesId { get; set; }

        /// <summary>
        /// Вид водопользования
        /// </summary>
        [ForeignKey("WaterSpeciesId")]
        [XmlIgnore]
        public virtual WaterSpeciesEntity WaterSpecies { get; set; }

        /// <summary>
        /// Физические характеристики объекта водопользования
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<ORegWaterFactEntity> ORegWaterFacts { get; set; }

        [NotMapped]
        [XmlElement("OREG_WATER_FACT")]
        public virtual List<ORegWaterFactEntity> ORegWaterFactsXml
        {
            get
            {
                if (ORegWaterFacts != null)
                {
                    // ToList builds a new List on every get, so items added to the returned list
                    // never reach ORegWaterFacts. A null collection gives null, and no
                    // OREG_WATER_FACT elements are written.
                    return ORegWaterFacts.ToList();
                }
                return null;
            }
            set
            {
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
    }
#endregion [ WATER_OBJECT ]
}
