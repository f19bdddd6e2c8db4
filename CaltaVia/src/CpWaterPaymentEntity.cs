/*
 * Maps one water-use payment row to the CP_WATER_PAYMENT table and also shapes the same object for
 * XmlSerializer output. Stored columns carry both database and XML attributes, while keys, line
 * numbers and navigation properties are hidden from XML. Read-only computed properties add a
 * sorted WATER_FACT list and four monthly totals. Each total is summed on every read from
 * CpWaterFactsXML, and that property re-sorts CpWaterFacts on every read, so both the totals and
 * the fact list depend on CpWaterFacts being populated before serialization. ShouldSerialize
 * methods leave nullable values out of the XML when they are null.
 */
using CaltaVia.ApplicationFacade;
using DalsaZo;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Entity mapped to CP_WATER_PAYMENT. Its public read/write properties not marked XmlIgnore
	/// become XML elements.
	/// </summary>
	[Table("CP_WATER_PAYMENT")]
	public class CpWaterPaymentEntity : ICObjectInfo
	{
        /// <summary>
        /// ID водопользования
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("WTP_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Номер строки
        /// </summary>
        [Required]
        [Column("LINE_NUM")]
        [XmlIgnore]
        public short LineNum { get; set; }

        /// <summary>
        /// Required and non-nullable, so it always holds a value, but XmlIgnore keeps it out of the
        /// XML.
        /// </summary>
        [Required]
        [Column("WO_LIM")]
        [XmlIgnore]
        public byte WoLim { get; set; }

        /// <summary>
        /// Required decimal with no ShouldSerialize method, so CF_ES_WT is written for every
        /// payment, including when it is 0.
        /// </summary>
        [Required]
        [Column("CF_ES_WT")]
        [XmlElement("CF_ES_WT")]
        public decimal CfEsWt { get; set; }

        /// <summary>
        /// Written on every payment in the same way as CF_ES_WT, here as CF_PA.
        /// </summary>
        [Required]
        [Column("CF_PA")]
        [XmlElement("CF_PA")]
        public decimal CfPa { get; set; }

        /// <summary>
        /// Also always written, as CF_PI.
        /// </summary>
        [Required]
        [Column("CF_PI")]
        [XmlElement("CF_PI")]
        public decimal CfPi { get; set; }

        /// <summary>
        /// МГ фон
        /// </summary>
        [Column("MG_FON")]
        [XmlElement("MG_FON")]
        public decimal? MgFon { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize{Property} before writing a member. Returning false
        /// for a null MgFon leaves MG_FON out of the payment element.
        /// </summary>
        public bool ShouldSerializeMgFon() { return MgFon != null; }
        
        /// <summary>
        /// Местоположение объекта
        /// </summary>
        [MaxLength(500)]
        [Column("LOC_ADDR")]
        [XmlElement("ADDR_WO")]
        public string LocAddr { get; set; }

        /// <summary>
        /// Суммарный Сдс за месяц
        /// </summary>
        [NotMapped]
        public decimal? SPDS
        {
            // Null only when CpWaterFacts is null. An empty fact collection sums to 0, so SPDS is
            // then written as 0. For facts with SPDS 1.5 and 2.0 the result is 3.5.
            get 
            {
                if (CpWaterFactsXML != null)
                    return CpWaterFactsXML.Sum(t => t.SPDS);
                return null;
            }
            // The setter exists so XmlSerializer treats the property as read/write and includes
            // it. Any real assignment, such as during XML deserialization, throws
            // InvalidOperationException.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        /// <summary>
        /// Runs the whole sum again. With a null CpWaterFacts no SPDS element is written.
        /// </summary>
        public bool ShouldSerializeSPDS() { return SPDS != null; }
        
        /// <summary>
        /// Суммарный Слимит за месяц
        /// </summary>
        [NotMapped]
        public decimal? SLIM
        {
            // Same null and empty behaviour as SPDS, summing each fact's SLim.
            get
            {
                if (CpWaterFactsXML != null)
                    return CpWaterFactsXML.Sum(t => t.SLim);
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        public bool ShouldSerializeSLIM() { return SLIM != null; }

        /// <summary>
        /// Суммарный СсвЛимит за месяц
        /// </summary>
        [NotMapped]
        public decimal? SSVLIM
        {
            // Sums each fact's SSvLim, with the same null and empty rules as SPDS.
            get 
            {
                if (CpWaterFactsXML != null)
                    return CpWaterFactsXML.Sum(t => t.SSvLim);
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        public bool ShouldSerializeSSVLIM() { return SSVLIM != null; }
        
        /// <summary>
        /// Суммарный S за месяц
        /// </summary>
        [NotMapped]
        public decimal? S_WATER
        {
            // Sums SWater. No XmlElement attribute renames it, so it is written under the property
            // name S_WATER.
            get 
            {
                if (CpWaterFactsXML != null)
                    return CpWaterFactsXML.Sum(t => t.SWater);
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        public bool ShouldSerializeS_WATER() { return S_WATER != null; }

        /// <summary>
        /// Порядковый номер в договоре
        /// </summary>
        [Column("OBJ_ORD_NUMB")]
        [XmlElement("OBJ_ORD_NUMB")]
        public int? ObjOrdNum { get; set; }
        /// <summary>
        /// Omits OBJ_ORD_NUMB when the order number is null.
        /// </summary>
        public bool ShouldSerializeObjOrdNum() { return ObjOrdNum != null; }
        
        /// <summary>
        /// Наименование объекта воздействия
        /// </summary>
        [MaxLength(500)]
        [Column("OBJ_NAME")]
        [XmlElement("OBJ_NAME")]
        public string ObjName { get; set; }
        
        /// <summary>
        //Категория вододействия
        /// </summary>
        [Column("OBJ_CATEGORY")]
        [XmlElement("OBJ_CATEGORY")]
        public byte? ObjCategory { get; set; }
        /// <summary>
        /// Omits OBJ_CATEGORY when the category is null.
        /// </summary>
        public bool ShouldSerializeObjCategory() { return ObjCategory != null; }
        
        /// <summary>
        /// Объект размещения объекта воздействия (ОСОВ)
        /// </summary>
        [MaxLength(500)]
        [Column("EO_OBJ_NAME")]
        [XmlElement("EO_OBJ_NAME")]
        public string EoObjName { get; set; }
        
        /// <summary>
        /// Код объекта (объекта воздействия)
        /// </summary>
        [StringLength(13)]
        [Column("OBJ_CODE")]
        [XmlIgnore]
        public string ObjCode { get; set; }
        /// <summary>
        /// ObjCode itself is XmlIgnore. This unmapped property writes the value returned by
        /// CommonHelper.GetObjCode(ObjCode) as the OBJ_CODE element instead, and it has no
        /// ShouldSerialize method.
        /// </summary>
        [NotMapped]
        public string OBJ_CODE 
        { 
            get { return CommonHelper.GetObjCode(ObjCode); } 
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Объект размещения (ОР)
        /// </summary>
        [MaxLength(500)]
        [Column("EO_LOC_ADDR")]
        [XmlElement("EO_LOC_ADDR")]
        public string ObjLocAddr { get; set; }

        /// <summary>
        /// ID карточки объекта воздействия
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CpTotalOkatoId { get; set; }

        /// <summary>
        /// Navigation through the required CpTotalOkatoId, kept out of the XML.
        /// </summary>
        [ForeignKey("CpTotalOkatoId")]
        [XmlIgnore]
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        /// <summary>
        /// UID (объекта воздействия)
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlElement("ID_WO")]
        public string CObjectId { get; set; }

        /// <summary>
        /// Required link to the CObjectEntity whose id is written as ID_WO.
        /// </summary>
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        /// <summary>
        /// UID (объекта размещения)
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_EO_OBJ")]
        public string CObjectParentId { get; set; }

        /// <summary>
        /// Second CObjectEntity link, through the optional CObjectParentId, which is written as
        /// ID_EO_OBJ. Unlike CObjectId, it may be null.
        /// </summary>
        [ForeignKey("CObjectParentId")]
        [XmlIgnore]
        public virtual CObjectEntity CObjectParent { get; set; }
        
        #region связанные сущности
        /// <summary>
        /// Database-side fact collection. It is interface-typed, so XmlSerializer cannot write it,
        /// and it is exposed through CpWaterFactsXML instead.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpWaterFactEntity> CpWaterFacts { get; set; }

        /// <summary>
        /// Builds a new list sorted by LineNum on each read, so WATER_FACT elements come out in
        /// line order however CpWaterFacts was loaded. XmlElement on a list writes each fact as a
        /// repeated WATER_FACT element with no wrapper. Returns null, not an empty list, when
        /// CpWaterFacts is null.
        /// </summary>
        [NotMapped]
        [XmlElement("WATER_FACT")]
        public virtual List<CpWaterFactEntity> CpWaterFactsXML
        {
            get
            {
                if (CpWaterFacts != null)
                    return CpWaterFacts.OrderBy(t => t.LineNum).ToList();
                return null;
            }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        #endregion Связанные сущности

    }
}
