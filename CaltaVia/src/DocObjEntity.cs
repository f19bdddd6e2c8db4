/*
 * Maps a DOC_OBJ row linking one DocEntity to one CObjectEntity, with per-object dates, design
 * water capacities and pollutant lists. The row is serialized as a DOC_OBJ element inside its
 * document's XML. Key and foreign-key columns are hidden, and the object id is re-exposed as
 * ObjId. Dates are exposed as formatted strings and the three pollutant collections as List
 * copies. Doc is hidden so that writing a document does not loop back into it through DocObjsXML.
 */
using DalsaZo;
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	[Table("DOC_OBJ")]
    public class DocObjEntity
    {
        #region Свойства, отражающие колонки таблиц БД

        /// <summary>
        ///  UID документа/объекта воздействия
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("DOC_OBJ_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// UID объекта воздействия
        /// </summary>
        [NotMapped]
        public string ObjId
        {
            // Reads CObjectId, which is XmlIgnore, so the object id reaches XML only through this
            // property, as an element named ObjId.
            get { return CObjectId; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        /// <summary>
        /// Дата начала использования объекта воздействия
        /// </summary>
        [Column("DATE_BEGIN_WO")]
        [XmlIgnore]
        public DateTime ? DateBeginWO { get; set; }

        [NotMapped]
        [XmlElement("DATE_BEGIN")]
        public string DateBeginWOXML
        {
            // A null DateBeginWO gives null and no DATE_BEGIN element. Otherwise the date is
            // formatted with CommonHelper.XMLDateFormat.
            get { return DateBeginWO.HasValue ? DateBeginWO.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        
        /// <summary>
        /// Дата окончания использования объекта воздействия
        /// </summary>
        [Column("DATE_END_WO")]
        [XmlIgnore]
        public DateTime ? DateEndWO { get; set; }

        [NotMapped]
        [XmlElement("DATE_END")]
        public string DateEndWOXML
        {
            // Same rule for DateEndWO, written as DATE_END.
            get { return DateEndWO.HasValue ? DateEndWO.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Наименование труб в КДЛ
        /// </summary>
        [MaxLength(500)]
        [XmlElement("NAME_WB")]
        [Column("NAME_WB")]
        public string NameWB { get; set; }
        
        /// <summary>
        /// Проектная мощность по забору (сбросу) воды (м3/ч)
        /// </summary>
        [XmlElement("APPR_WW_M3H")]
        [Column("APPR_WW_M3H")]
        public decimal? ApprWWM3H { get; set; }
        /// <summary>
        /// Проектная мощность по забору (сбросу) воды (тыс.м3/год)
        /// </summary>
        [XmlElement("APPR_WW_M3Y")]
        [Column("APPR_WW_M3Y")]
        public decimal? ApprWWM3Y { get; set; }
        /// <summary>
        /// Each capacity element is written only when its own value is non-null, so a row may carry
        /// the hourly value, the yearly value, both or neither.
        /// </summary>
        public bool ShouldSerializeApprWWM3H() { return ApprWWM3H != null; }
        public bool ShouldSerializeApprWWM3Y() { return ApprWWM3Y != null; }

        /// <summary>
        /// Дата начала действия документа (продления, переоформления)
        /// </summary>
        [Column("DOC_EXT_BDATE")]
        [XmlIgnore]
        public DateTime? ExtBDate { get; set; }

        [NotMapped]
        [XmlElement("DOC_EXT_BDATE")]
        public string ExtBDateXML
        {
            // Uses the same element name as the DocEntity property with the same column name, and
            // is absent when ExtBDate is null.
            get { return ExtBDate.HasValue ? ExtBDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        

        /// <summary>
        /// Дата окончания действия документа (продления, переоформления)
        /// </summary>
        [Column("DOC_EXT_EDATE")]
        [XmlIgnore]
        public DateTime? ExtEDate { get; set; }

        [NotMapped]
        [XmlElement("DOC_EXT_EDATE")]
        public string ExtEDateXML
        {
            // Written as DOC_EXT_EDATE, and absent when ExtEDate is null.
            get { return ExtEDate.HasValue ? ExtEDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion Свойства, отражающие колонки таблиц БД

        #region Ключи

        /// <summary>
        /// UID объекта
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CObjectId { get; set; }

        /// <summary>
        /// Required link to the object. CObjectId itself reaches the XML only through ObjId.
        /// </summary>
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        /// <summary>
        /// UID документа
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string DocId { get; set; }

        /// <summary>
        /// Back-reference to the owning document. XmlIgnore stops the serializer from re-entering
        /// the document while it writes the document's DOC_OBJ elements.
        /// </summary>
        [ForeignKey("DocId")]
        [XmlIgnore]
        public virtual DocEntity Doc { get; set; }

        #endregion
        
        #region связанные сущности

        /// <summary>
        /// Interface-typed, so it is hidden from XmlSerializer and exposed through
        /// EmissPollutantsXML.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<EmissPollutantEntity> EmissPollutants { get; set; }

        [NotMapped]
        [XmlElement("EMISS_POLLUTANT")]
        public virtual List<EmissPollutantEntity> EmissPollutantsXML
        {
            // Returns a fresh copy in enumeration order, or null when EmissPollutants is null.
            get
            {
                if (EmissPollutants != null)
                    return EmissPollutants.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [XmlIgnore]
        public virtual ICollection<WaterLimitEntity> WaterLimits { get; set; }

        /// <summary>
        /// WaterLimitEntity items are written under the element name WATER_POLLUTANT, not a name
        /// derived from their type. The list is null when WaterLimits is null.
        /// </summary>
        [NotMapped]
        [XmlElement("WATER_POLLUTANT")]
        public virtual List<WaterLimitEntity> WaterLimitsXML
        {
            get
            {
                if (WaterLimits != null)
                    return WaterLimits.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [XmlIgnore]
        public virtual ICollection<WastePollutantEntity> WastePollutants { get; set; }

        /// <summary>
        /// Copy written as repeated WASTE_POLLUTANT elements, null when WastePollutants is null.
        /// </summary>
        [NotMapped]
        [XmlElement("WASTE_POLLUTANT")]
        public virtual List<WastePollutantEntity> WastePollutantsXML
        {
            get
            {
                if (WastePollutants != null)
                    return WastePollutants.ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        #endregion Связанные сущности
    }
}
