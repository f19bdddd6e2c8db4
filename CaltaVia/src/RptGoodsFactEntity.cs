/*
 * Maps RPT_GOODS_FACT, one line of a report on goods released into circulation, tied to its report
 * by the required RPT_ID key. Quantities for goods, packaging, repackaging, the total and the
 * export share are stored as nullable decimals and left out of the XML when null. Catalogue values
 * are read through navigations when serializing and throw if assigned: the OKPD and TN VED codes
 * and names, the unit code, the group number and the material code.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Строка отчета о товарах, выпущенных в обращение
	/// </summary>
	[Table("RPT_GOODS_FACT")]
	public class RptGoodsFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("RGF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		/// <summary>
		/// Коды и наименования ОКПД и ТН ВЭД, единица, группа и материал, как в RPT_CALC_UTIL_FACT;
		/// пусто без загруженных справочников.
		/// </summary>
		[NotMapped]
		public string OKPD_CODE
		{
			// Each lookup below returns null when its navigation is null. XmlSerializer then omits
			// the string elements, while nullable numbers rely on the matching ShouldSerialize
			// method.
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
		/// This is required and non-nullable, so PRODUCT_TYPE is always written, as 0 when never
		/// set.
		/// </summary>
		[Required]
		[Column("PRODUCT_TYPE")]
		[XmlElement("PRODUCT_TYPE")]
		public byte ProductType { get; set; }

		[NotMapped]
		public string EI
		{
			// EI comes from the required unit link, so it is present whenever UnitMeasure is
			// loaded, unless the unit's own Code is null.
			get { return UnitMeasure?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[Column("GOODS_VALUE")]
		[XmlElement("GOODS_VALUE")]
		public decimal? GoodsValue { get; set; }
		public bool ShouldSerializeGoodsValue() { return GoodsValue.HasValue; }

		[Column("PACK_VALUE")]
		[XmlElement("PACK_VALUE")]
		public decimal? PackValue { get; set; }
		public bool ShouldSerializePackValue() { return PackValue.HasValue; }

		[Column("REPACK_VALUE")]
		[XmlElement("REPACK_VALUE")]
		public decimal? RePackValue { get; set; }
		public bool ShouldSerializeRePackValue() { return RePackValue.HasValue; }

		[Column("TOTAL_VALUE")]
		[XmlElement("TOTAL_VALUE")]
		public decimal? TotalValue { get; set; }
		public bool ShouldSerializeTotalValue() { return TotalValue.HasValue; }

		[Column("INCL_EXP_VALUE")]
		[XmlElement("INCL_EXP_VALUE")]
		public decimal? InclExpValue { get; set; }
		public bool ShouldSerializeInclExpValue() { return InclExpValue.HasValue; }

		[MaxLength(1024)]
		[Column("GDF_NOTE")]
		[XmlElement("GDF_NOTE")]
		public string Note { get; set; }

		[NotMapped]
		public short? GRP_NUM
		{
			// GRP_NUM reads the group's Num rather than the stored GroupId key, so it is null
			// until GrpGoodsPack is loaded.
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
		/// Unlike the other keys here, the group key is a nullable short rather than a 32-character
		/// string.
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
		/// UnitMeasureId and RptGoodsId are the only required keys. The OKPD, TN VED, group and
		/// material links are optional.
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
		[Column("RPT_ID")]
		[XmlIgnore]
		public string RptGoodsId { get; set; }

		[ForeignKey("RptGoodsId")]
		[XmlIgnore]
		public virtual RptGoodsEntity RptGoods { get; set; }
	}
}
