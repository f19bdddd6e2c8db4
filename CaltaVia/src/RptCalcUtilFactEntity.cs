/*
 * Maps one calculation fact row to RPT_CALC_UTIL_FACT. The row stores foreign keys to reference
 * entities and only a few numbers of its own. Most of its XML content is read from the loaded
 * navigations through unmapped, read-only properties, so those navigations must be loaded, lazily
 * or eagerly, before the object is serialized. The properties for OKPD and TNVD tolerate a missing
 * reference. The unit, ratio and rate properties do not. The group and packing-material properties
 * are guarded by ShouldSerialize checks.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
namespace CaltaVia
{
    [System.ComponentModel.DataAnnotations.Schema.TableAttribute("RPT_CALC_UTIL_FACT")]
    [System.Xml.Serialization.XmlRoot("RPT_CALC_UTIL_FACT")]
    public class RptCalcUtilFactEntity
    {
        [Key]
        [StringLength(32)]
        [Column("CUF_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Has no XmlElement attribute, so the element name is the property name. A null Okpd gives
        /// a null code. OKPD_NAME, TNVD_CODE and TNVD_NAME below behave the same way.
        /// </summary>
        [NotMapped]
        public string OKPD_CODE
        {
            get { return Okpd?.Code; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string OKPD_NAME
        {
            get { return Okpd?.Name; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string TNVD_CODE
        {
            get { return Tnvd?.Code; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string TNVD_NAME
        {
            get { return Tnvd?.Name; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Required]
        [Column("PRODUCT_TYPE")]
        [XmlElement("PRODUCT_TYPE")]
        public byte ProductType { get; set; }

        /// <summary>
        /// Reads UnitMeasure without a null check. UnitMeasureId is required, but the navigation
        /// itself must be loaded, or the getter throws NullReferenceException during serialization.
        /// </summary>
        [NotMapped]
        public string EI
        {
            get { return UnitMeasure.Code; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("GOODS_VALUE")]
        [XmlElement("GOODS_VALUE")]
        public decimal? GoodsValue { get; set; }

        /// <summary>
        /// A null GoodsValue omits GOODS_VALUE. The other nullable values in this class follow the
        /// same pattern.
        /// </summary>
        public bool ShouldSerializeGoodsValue()
        {
            return GoodsValue.HasValue;
        }

        /// <summary>
        /// Copies the ratio from the linked Util record, which must be loaded. UtilId is required,
        /// so a saved row always has the key.
        /// </summary>
        [NotMapped]
        public decimal UTIL_RATIO
        {
            get { return Util.Ratio; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Copies the rate from the linked Rec record under the same condition as UTIL_RATIO.
        /// </summary>
        [NotMapped]
        public decimal CHARGE_RATE
        {
            get { return Rec.Rate; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("GOODS_UTIL_VALUE")]
        [XmlElement("GOODS_UTIL_VALUE")]
        public decimal? GoodsUtilValue { get; set; }

        public bool ShouldSerializeGoodsUtilValue()
        {
            return GoodsUtilValue.HasValue;
        }
        
        [Column("WASTE_UTIL_VALUE")]
        [XmlElement("WASTE_UTIL_VALUE")]
        public decimal? WasteUtilValue { get; set; }

        public bool ShouldSerializeWasteUtilValue()
        {
            return WasteUtilValue.HasValue;
        }
        
        [Column("WASTE_NN_UTIL_VALUE")]
        [XmlElement("WASTE_NN_UTIL_VALUE")]
        public decimal? WasteNNUtilValue { get; set; }

        public bool ShouldSerializeWasteNNUtilValue()
        {
            return WasteNNUtilValue.HasValue;
        }

        [Column("SUM_ECO")]
        [XmlElement("SUM_ECO")]
        public decimal? SumEco { get; set; }

        public bool ShouldSerializeSumEco()
        {
            return SumEco.HasValue;
        }

        /// <summary>
        /// Optional short key of the goods and packing group. It is not written to the XML
        /// directly. GRP_NUM carries the group's number instead.
        /// </summary>
        [Column("GROUP_ID")]
        [XmlIgnore]
        public short? GroupId { get; set; }

        /// <summary>
        /// The getter dereferences GrpGoodsPack, which may be null because GroupId is nullable. The
        /// ShouldSerialize method below keeps the serializer from reading it in that case.
        /// </summary>
        [NotMapped]
        public short GRP_NUM
        {
            get { return GrpGoodsPack.Num; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Returns false when no group is linked, so GRP_NUM is omitted rather than read.
        /// </summary>
        public bool ShouldSerializeGRP_NUM()
        {
            return GrpGoodsPack != null;
        }

        /// <summary>
        /// Reads the material's CCode. It depends on the PackMaterial guard below, the same way
        /// GRP_NUM depends on its guard.
        /// </summary>
        [NotMapped]
        public short PM_CCODE
        {
            get { return PackMaterial.CCode; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        public bool ShouldSerializePM_CCODE()
        {
            return PackMaterial != null;
        }

        /// <summary>
        /// Required foreign key to the parent calculation report.
        /// </summary>
        [Required]
        [StringLength(32)]
        [Column("RPT_ID")]
        [XmlIgnore]
        public string RptCalcUtilId { get; set; }

        [ForeignKey("RptCalcUtilId")]
        [XmlIgnore]
        public virtual RptCalcUtilEntity RptCalcUtil { get; set; }

        /// <summary>
        /// Optional OKPD key. When it is null, Okpd is null and OKPD_CODE and OKPD_NAME come out
        /// null.
        /// </summary>
        [Column("OKPD_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string OkpdId { get; set; }

        [ForeignKey("OkpdId")]
        [XmlIgnore]
        public virtual OkpdEntity Okpd { get; set; }

        [Column("TNVD_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string TnvdId { get; set; }

        [ForeignKey("TnvdId")]
        [XmlIgnore]
        public virtual TnvdEntity Tnvd { get; set; }

        /// <summary>
        /// Required unit key that EI depends on.
        /// </summary>
        [Required]
        [Column("UM_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string UnitMeasureId { get; set; }

        [ForeignKey("UnitMeasureId")]
        [XmlIgnore]
        public virtual UnitMeasureEntity UnitMeasure { get; set; }

        [Required]
        [Column("UTL_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string UtilId { get; set; }

        [ForeignKey("UtilId")]
        [XmlIgnore]
        public virtual UtilEntity Util { get; set; }

        [Required]
        [Column("REC_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string RecId { get; set; }

        [ForeignKey("RecId")]
        [XmlIgnore]
        public virtual RateEnvChargeEntity Rec { get; set; }

        /// <summary>
        /// Navigation resolved through the nullable GroupId, so it is null when no group is set.
        /// </summary>
        [ForeignKey("GroupId")]
        [XmlIgnore]
        public virtual GrpGoodsPackEntity GrpGoodsPack { get; set; }

        [Column("PM_ID")]
        [StringLength(32)]
        [XmlIgnore]
        public string PackMaterialId { get; set; }

        [ForeignKey("PackMaterialId")]
        [XmlIgnore]
        public virtual PackMaterialEntity PackMaterial { get; set; }

    }
}
