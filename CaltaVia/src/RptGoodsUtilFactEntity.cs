/*
 * Maps RPT_GOODS_UTIL_FACT, one line of a recycling-standard report, tied to its report and to a
 * recycling standard through required keys. Stored nullable decimals cover goods, repackaging and
 * packaging quantities, ratios, a lowering coefficient and waste amounts, and each is dropped from
 * the XML when null. The catalogue codes and names, the unit code, the standard's ratio, the group
 * number and the material code are read through navigations and cannot be assigned. Supporting
 * documents are written as repeated RPT_GOODS_UTIL_DOC elements.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Строка отчета о выполнении нормативов утилизации
	/// </summary>
	[Table("RPT_GOODS_UTIL_FACT")]
	public class RptGoodsUtilFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("RGUF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Коды и наименования ОКПД и ТН ВЭД, единица, группа и материал, как в RPT_CALC_UTIL_FACT;
		/// пусто без загруженных справочников.
		/// </summary>
		[NotMapped]
		public string OKPD_CODE
		{
			// Returns null when Okpd is not loaded, and XmlSerializer then leaves OKPD_CODE out.
			// The same holds for the other string lookups below.
			get { return Okpd?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string OKPD_NAME
		{
			get { return Okpd?.Name; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string TNVD_CODE
		{
			get { return Tnvd?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public string TNVD_NAME
		{
			get { return Tnvd?.Name; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// This is a non-nullable byte, so PRODUCT_TYPE is written even when never assigned, as 0.
		/// </summary>
		[Required]
		[Column("PRODUCT_TYPE")]
		[XmlElement("PRODUCT_TYPE")]
		public byte ProductType { get; set; }

		[NotMapped]
		public string EI
		{
			get { return UnitMeasure?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[NotMapped]
		public decimal? UTIL_RATIO
		{
			// UTIL_RATIO is the ratio of the linked UtilEntity, not a stored column. RePackRatio
			// below is a separate stored value.
			get { return Util?.Ratio; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		/// <summary>
		/// Without this check, a missing Util would produce a nil UTIL_RATIO element instead of no
		/// element.
		/// </summary>
		public bool ShouldSerializeUTIL_RATIO() { return UTIL_RATIO.HasValue; }

		[Column("GOODS_VALUE")]
		[XmlElement("GOODS_VALUE")]
		public decimal? GoodsValue { get; set; }
		public bool ShouldSerializeGoodsValue() { return GoodsValue.HasValue; }

		[Column("UTIL_GOODS")]
		[XmlElement("UTIL_GOODS")]
		public decimal? UtilGoods { get; set; }
		public bool ShouldSerializeUtilGoods() { return UtilGoods.HasValue; }

		[Column("REPACK_VALUE")]
		[XmlElement("REPACK_VALUE")]
		public decimal? RePackValue { get; set; }
		public bool ShouldSerializeRePackValue() { return RePackValue.HasValue; }

		[Column("REPACK_RATIO")]
		[XmlElement("REPACK_RATIO")]
		public decimal? RePackRatio { get; set; }
		public bool ShouldSerializeRePackRatio() { return RePackRatio.HasValue; }

		[Column("LOWER_COEFF")]
		[XmlElement("LOWER_COEFF")]
		public decimal? LowerCoeff { get; set; }
		public bool ShouldSerializeLowerCoeff() { return LowerCoeff.HasValue; }

		[Column("REPACK_LC_VALUE")]
		[XmlElement("REPACK_LC_VALUE")]
		public decimal? RePackLCValue { get; set; }
		public bool ShouldSerializeRePackLCValue() { return RePackLCValue.HasValue; }

		[Column("PACK_VALUE")]
		[XmlElement("PACK_VALUE")]
		public decimal? PackValue { get; set; }
		public bool ShouldSerializePackValue() { return PackValue.HasValue; }

		[Column("TOTAL_PACK_VALUE")]
		[XmlElement("TOTAL_PACK_VALUE")]
		public decimal? TotalPackValue { get; set; }
		public bool ShouldSerializeTotalPackValue() { return TotalPackValue.HasValue; }

		[Column("WASTE_VALUE")]
		[XmlElement("WASTE_VALUE")]
		public decimal? WasteValue { get; set; }
		public bool ShouldSerializeWasteValue() { return WasteValue.HasValue; }

		[Column("WASTE_OVER_VALUE")]
		[XmlElement("WASTE_OVER_VALUE")]
		public decimal? WasteOverValue { get; set; }
		public bool ShouldSerializeWasteOverValue() { return WasteOverValue.HasValue; }

		[Column("GOODS_UTIL_VALUE")]
		[XmlElement("GOODS_UTIL_VALUE")]
		public decimal? GoodsUtilValue { get; set; }
		public bool ShouldSerializeGoodsUtilValue() { return GoodsUtilValue.HasValue; }

		[Column("WASTE_UTIL_VALUE")]
		[XmlElement("WASTE_UTIL_VALUE")]
		public decimal? WasteUtilValue { get; set; }
		public bool ShouldSerializeWasteUtilValue() { return WasteUtilValue.HasValue; }

		[Column("WASTE_NN_UTIL_VALUE")]
		[XmlElement("WASTE_NN_UTIL_VALUE")]
		public decimal? WasteNNUtilValue { get; set; }
		public bool ShouldSerializeWasteNNUtilValue() { return WasteNNUtilValue.HasValue; }

		/// <summary>
		/// SelfUtil is a non-nullable bool, so SELF_UTIL is always written, as false when unset.
		/// </summary>
		[Required]
		[Column("SELF_UTIL")]
		[XmlElement("SELF_UTIL")]
		public bool SelfUtil { get; set; }

		[MaxLength(1024)]
		[Column("GUF_NOTE")]
		[XmlElement("GUF_NOTE")]
		public string Note { get; set; }

		[NotMapped]
		public short? GRP_NUM
		{
			// Reads the group's Num through GrpGoodsPack. With no group loaded,
			// ShouldSerializeGRP_NUM leaves the element out.
			get { return GrpGoodsPack?.Num; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeGRP_NUM() { return GRP_NUM.HasValue; }

		[NotMapped]
		public short? PM_CCODE
		{
			get { return PackMaterial?.CCode; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializePM_CCODE() { return PM_CCODE.HasValue; }

		/// <summary>
		/// The group key is a nullable short, unlike the 32-character string keys used for every
		/// other link here.
		/// </summary>
		[Column("GROUP_ID")]
		[XmlIgnore]
		public short? GroupId { get; set; }

		[ForeignKey("GroupId")]
		[XmlIgnore]
		public virtual GrpGoodsPackEntity GrpGoodsPack { get; set; }

		[StringLength(32)]
		[Column("OKPD_ID")]
		[XmlIgnore]
		public string OkpdId { get; set; }

		[ForeignKey("OkpdId")]
		[XmlIgnore]
		public virtual OkpdEntity Okpd { get; set; }

		[StringLength(32)]
		[Column("TNVD_ID")]
		[XmlIgnore]
		public string TnvdId { get; set; }

		[ForeignKey("TnvdId")]
		[XmlIgnore]
		public virtual TnvdEntity Tnvd { get; set; }

		[StringLength(32)]
		[Column("PM_ID")]
		[XmlIgnore]
		public string PackMaterialId { get; set; }

		[ForeignKey("PackMaterialId")]
		[XmlIgnore]
		public virtual PackMaterialEntity PackMaterial { get; set; }

		/// <summary>
		/// UnitMeasureId, UtilId and RptGoodsUtilId are required. The OKPD, TN VED, group and
		/// material links may be null.
		/// </summary>
		[Required]
		[StringLength(32)]
		[Column("UM_ID")]
		[XmlIgnore]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		[XmlIgnore]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }

		[Required]
		[StringLength(32)]
		[Column("UTL_ID")]
		[XmlIgnore]
		public string UtilId { get; set; }

		/// <summary>
		/// Util supplies UTIL_RATIO, so it must be loaded before serializing or the ratio is
		/// missing from the output.
		/// </summary>
		[ForeignKey("UtilId")]
		[XmlIgnore]
		public virtual UtilEntity Util { get; set; }

		[Required]
		[StringLength(32)]
		[Column("RPT_ID")]
		[XmlIgnore]
		public string RptGoodsUtilId { get; set; }

		[ForeignKey("RptGoodsUtilId")]
		[XmlIgnore]
		public virtual RptGoodsUtilEntity RptGoodsUtil { get; set; }

		/// <summary>
		/// Docs holds the supporting documents. The XML serializer ignores it, and DocsXML exports
		/// it instead.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<DocEntity> Docs { get; set; }

		[NotMapped]
		[XmlElement("RPT_GOODS_UTIL_DOC")]
		public virtual List<DocEntity> DocsXML
		{
			// Builds a fresh list from Docs on every read, and each document becomes its own
			// RPT_GOODS_UTIL_DOC element. A null collection gives null, and no document elements
			// are written.
			get { return Docs != null ? Docs.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
