/*
 * Maps one substance line of a stationary-source emission (CP_STATOBJ_EMISS_FACT): permitted and
 * actual amounts, coefficients and computed sums, each written to XML under its column name. KDZV
 * and EI are not stored but read through the linked OrgPollutant and UnitMeasure, so they come out
 * empty unless those relations are loaded before serialising. Supporting documents go out as
 * DOC_EMISS_FACT elements through a list twin.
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
	/// Выброс вещества стационарным объектом в расчете платы
	/// </summary>
	[Table("CP_STATOBJ_EMISS_FACT")]
	public class CpStatObjEmissFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("SOEF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		/// <summary>
		/// Код вещества, как в EMISS_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public int? KDZV
		{
			// The ?. chain yields null when either OrgPollutant or its AeroPollution is missing,
			// and ShouldSerializeKDZV then drops the element.
			get { return OrgPollutant?.AeroPollution?.CodeSpb; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
		public bool ShouldSerializeKDZV() { return KDZV.HasValue; }

		/// <summary>
		/// Единица измерения, как EI в RPT_CALC_UTIL_FACT; пусто без загруженной UnitMeasure.
		/// </summary>
		[NotMapped]
		public string EI
		{
			// With no XmlElement attribute the element is named EI after the property, and a null
			// Code leaves it out.
			get { return UnitMeasure?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[Column("PDV")]
		[XmlElement("PDV")]
		public decimal? PDV { get; set; }
		public bool ShouldSerializePDV() { return PDV.HasValue; }

		[Column("VSV")]
		[XmlElement("VSV")]
		public decimal? VSV { get; set; }
		public bool ShouldSerializeVSV() { return VSV.HasValue; }

		[Column("MOG")]
		[XmlElement("MOG")]
		public decimal? MOG { get; set; }
		public bool ShouldSerializeMOG() { return MOG.HasValue; }

		[Column("RSG1")]
		[XmlElement("RSG1")]
		public decimal? Rsg1 { get; set; }
		public bool ShouldSerializeRsg1() { return Rsg1.HasValue; }

		[Column("RSG2")]
		[XmlElement("RSG2")]
		public decimal? Rsg2 { get; set; }
		public bool ShouldSerializeRsg2() { return Rsg2.HasValue; }

		[Column("LIMG")]
		[XmlElement("LIMG")]
		public decimal? LimG { get; set; }
		public bool ShouldSerializeLimG() { return LimG.HasValue; }

		[Column("NPLATA_PDV")]
		[XmlElement("NPLATA_PDV")]
		public decimal? NPlataPDV { get; set; }
		public bool ShouldSerializeNPlataPDV() { return NPlataPDV.HasValue; }

		[Column("NPLATA_VSV")]
		[XmlElement("NPLATA_VSV")]
		public decimal? NPlataVSV { get; set; }
		public bool ShouldSerializeNPlataVSV() { return NPlataVSV.HasValue; }

		[Column("CF_SP")]
		[XmlElement("CF_SP")]
		public decimal? CfSp { get; set; }
		public bool ShouldSerializeCfSp() { return CfSp.HasValue; }

		/// <summary>
		/// CfFb and SEmiss are required and non-nullable, so they are always written, zero
		/// included, while the nullable coefficients and sums drop out when null.
		/// </summary>
		[Required]
		[Column("CF_FB")]
		[XmlElement("CF_FB")]
		public decimal CfFb { get; set; }

		[Column("CF_SR")]
		[XmlElement("CF_SR")]
		public decimal? CfSr { get; set; }
		public bool ShouldSerializeCfSr() { return CfSr.HasValue; }

		[Column("SUM_RSG1")]
		[XmlElement("SUM_RSG1")]
		public decimal? SumRsg1 { get; set; }
		public bool ShouldSerializeSumRsg1() { return SumRsg1.HasValue; }

		[Column("SUM_RSG2")]
		[XmlElement("SUM_RSG2")]
		public decimal? SumRsg2 { get; set; }
		public bool ShouldSerializeSumRsg2() { return SumRsg2.HasValue; }

		[Column("SUM_LIMG")]
		[XmlElement("SUM_LIMG")]
		public decimal? SumLimG { get; set; }
		public bool ShouldSerializeSumLimG() { return SumLimG.HasValue; }

		[Required]
		[Column("S_EMISS")]
		[XmlElement("S_EMISS")]
		public decimal SEmiss { get; set; }

		/// <summary>
		/// Stored as NONE_SPB_NAME but written as KDZV_REFNAME. Being a string, it is omitted when
		/// null.
		/// </summary>
		[MaxLength(450)]
		[Column("NONE_SPB_NAME")]
		[XmlElement("KDZV_REFNAME")]
		public string NoneSPBName { get; set; }

		/// <summary>
		/// CalcMode is stored but never written to XML.
		/// </summary>
		[Required]
		[Column("CALC_MODE")]
		[XmlIgnore]
		public byte CalcMode { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string CpStatObjEmissId { get; set; }

		[ForeignKey("CpStatObjEmissId")]
		[XmlIgnore]
		public virtual CpStatObjEmissEntity CpStatObjEmiss { get; set; }

		/// <summary>
		/// OrgPollutantId is required, yet the KDZV getter still returns null when the OrgPollutant
		/// relation is not loaded.
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		[ForeignKey("OrgPollutantId")]
		[XmlIgnore]
		public virtual OrgPollutantEntity OrgPollutant { get; set; }

		[StringLength(32)]
		[Column("UM_ID")]
		[XmlIgnore]
		public string UnitMeasureId { get; set; }

		[ForeignKey("UnitMeasureId")]
		[XmlIgnore]
		public virtual UnitMeasureEntity UnitMeasure { get; set; }

		[XmlIgnore]
		public virtual ICollection<CpStatObjEmissFactDocEntity> CpStatObjEmissFactDocs { get; set; }

		[NotMapped]
		[XmlElement("DOC_EMISS_FACT")]
		public virtual List<CpStatObjEmissFactDocEntity> CpStatObjEmissFactDocsXML
		{
			// Returns null when no document links were set; otherwise a new list copied from the
			// loaded links.
			get { return CpStatObjEmissFactDocs != null ? CpStatObjEmissFactDocs.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
