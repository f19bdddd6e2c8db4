/*
 * Maps one waste placement line of a payment calculation to table CP_WASTE_FACT and serializes it
 * to XML. Nearly all amounts are nullable decimals, each paired with a ShouldSerialize method so
 * that a null value produces no element at all. CfFb and SWaste are required and are always
 * written. The waste code and unit come from loaded navigations, and the linked documents are
 * written through CpWasteFactDocsXML as repeated DOC_WASTE_FACT elements.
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
	/// Размещение отхода в расчете платы
	/// </summary>
	[Table("CP_WASTE_FACT")]
	public class CpWasteFactEntity
	{
		[Key]
		[StringLength(32)]
		[Column("WSF_ID")]
		[XmlIgnore]
		public string Id { get; set; }

		[Required]
		[Column("LINE_NUM")]
		[XmlIgnore]
		public short LineNum { get; set; }

		/// <summary>
		/// Код ФККО отхода, как в WASTE_POLLUTANT; пусто без загруженного OrgPollutant.
		/// </summary>
		[NotMapped]
		public string WST_CODE
		{
			// The current Waste is used first, and Waste2002 only when Waste is null. A pollutant
			// with only Waste2002 set yields that code; one with neither, or no loaded
			// OrgPollutant, yields null and no element.
			get { return (OrgPollutant?.Waste ?? OrgPollutant?.Waste2002)?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// Единица измерения, как EI в RPT_CALC_UTIL_FACT; пусто без загруженной UnitMeasure.
		/// </summary>
		[NotMapped]
		public string EI
		{
			get { return UnitMeasure?.Code; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// NoneFKKOName is limited to 450 characters and is written whenever it is not null.
		/// </summary>
		[MaxLength(450)]
		[Column("NONE_FKKO_NAME")]
		[XmlElement("NONE_FKKO_NAME")]
		public string NoneFKKOName { get; set; }

		[Column("WSF_LIMIT")]
		[XmlElement("WSF_LIMIT")]
		public decimal? Limit { get; set; }
		/// <summary>
		/// XmlSerializer looks for a method named ShouldSerialize plus the exact property name; if
		/// a property is renamed without its method, the method is no longer found and this
		/// omission of null values stops.
		/// </summary>
		public bool ShouldSerializeLimit() { return Limit.HasValue; }

		[Column("FRAZM_LIMIT")]
		[XmlElement("FRAZM_LIMIT")]
		public decimal? FRazmLimit { get; set; }
		public bool ShouldSerializeFRazmLimit() { return FRazmLimit.HasValue; }

		[Column("FRAZM_SVLIMIT")]
		[XmlElement("FRAZM_SVLIMIT")]
		public decimal? FRazmSVLimit { get; set; }
		public bool ShouldSerializeFRazmSVLimit() { return FRazmSVLimit.HasValue; }

		[Column("FORMING")]
		[XmlElement("FORMING")]
		public decimal? Forming { get; set; }
		public bool ShouldSerializeForming() { return Forming.HasValue; }

		[Column("ARRIVAL")]
		[XmlElement("ARRIVAL")]
		public decimal? Arrival { get; set; }
		public bool ShouldSerializeArrival() { return Arrival.HasValue; }

		[Column("ISPOTX")]
		[XmlElement("ISPOTX")]
		public decimal? ISPOTX { get; set; }
		public bool ShouldSerializeISPOTX() { return ISPOTX.HasValue; }

		[Column("SOTX")]
		[XmlElement("SOTX")]
		public decimal? SOTX { get; set; }
		public bool ShouldSerializeSOTX() { return SOTX.HasValue; }

		[Column("DRPRED")]
		[XmlElement("DRPRED")]
		public decimal? Drpred { get; set; }
		public bool ShouldSerializeDrpred() { return Drpred.HasValue; }

		[Column("DRPRED_ISP")]
		[XmlElement("DRPRED_ISP")]
		public decimal? DrpredIsp { get; set; }
		public bool ShouldSerializeDrpredIsp() { return DrpredIsp.HasValue; }

		[Column("DRPRED_OB")]
		[XmlElement("DRPRED_OB")]
		public decimal? DrpredOb { get; set; }
		public bool ShouldSerializeDrpredOb() { return DrpredOb.HasValue; }

		[Column("DRPRED_HR")]
		[XmlElement("DRPRED_HR")]
		public decimal? DrpredHr { get; set; }
		public bool ShouldSerializeDrpredHr() { return DrpredHr.HasValue; }

		[Column("DRPRED_ZAH")]
		[XmlElement("DRPRED_ZAH")]
		public decimal? DrpredZah { get; set; }
		public bool ShouldSerializeDrpredZah() { return DrpredZah.HasValue; }

		[Column("DRPRED_RAZ")]
		[XmlElement("DRPRED_RAZ")]
		public decimal? DrpredRaz { get; set; }
		public bool ShouldSerializeDrpredRaz() { return DrpredRaz.HasValue; }

		[Column("DRPRED_TKO")]
		[XmlElement("DRPRED_TKO")]
		public decimal? DrpredTko { get; set; }
		public bool ShouldSerializeDrpredTko() { return DrpredTko.HasValue; }

		[Column("ACCUM_WASTE")]
		[XmlElement("ACCUM_WASTE")]
		public decimal? AccumWaste { get; set; }
		public bool ShouldSerializeAccumWaste() { return AccumWaste.HasValue; }

		[Column("ACCUM_WASTE_11")]
		[XmlElement("ACCUM_WASTE_11")]
		public decimal? AccumWaste11 { get; set; }
		public bool ShouldSerializeAccumWaste11() { return AccumWaste11.HasValue; }

		[Column("BP_ACCUM_WASTE")]
		[XmlElement("BP_ACCUM_WASTE")]
		public decimal? BpAccumWaste { get; set; }
		public bool ShouldSerializeBpAccumWaste() { return BpAccumWaste.HasValue; }

		[Column("RAZM")]
		[XmlElement("RAZM")]
		public decimal? Razm { get; set; }
		public bool ShouldSerializeRazm() { return Razm.HasValue; }

		[Column("RAZM_LIMIT")]
		[XmlElement("RAZM_LIMIT")]
		public decimal? RazmLimit { get; set; }
		public bool ShouldSerializeRazmLimit() { return RazmLimit.HasValue; }

		[Column("RAZM_SVLIMIT")]
		[XmlElement("RAZM_SVLIMIT")]
		public decimal? RazmSVLimit { get; set; }
		public bool ShouldSerializeRazmSVLimit() { return RazmSVLimit.HasValue; }

		[Column("ACCUMUL_3Y")]
		[XmlElement("ACCUMUL_3Y")]
		public decimal? ACCUMUL_3Y { get; set; }
		public bool ShouldSerializeACCUMUL_3Y() { return ACCUMUL_3Y.HasValue; }

		[Column("NPLATA_LIMIT")]
		[XmlElement("NPLATA_LIMIT")]
		public decimal? NPlataLimit { get; set; }
		public bool ShouldSerializeNPlataLimit() { return NPlataLimit.HasValue; }

		[Column("CF_SP")]
		[XmlElement("CF_SP")]
		public decimal? CfSp { get; set; }
		public bool ShouldSerializeCfSp() { return CfSp.HasValue; }

		[Column("CF_SL")]
		[XmlElement("CF_SL")]
		public decimal? CfSl { get; set; }
		public bool ShouldSerializeCfSl() { return CfSl.HasValue; }

		[Column("CF_WS2016")]
		[XmlElement("CF_WS2016")]
		public decimal? CfWs2016 { get; set; }
		public bool ShouldSerializeCfWs2016() { return CfWs2016.HasValue; }

		/// <summary>
		/// Non-nullable and required, so CF_FB is always emitted, as 0 if never assigned.
		/// </summary>
		[Required]
		[Column("CF_FB")]
		[XmlElement("CF_FB")]
		public decimal CfFb { get; set; }

		[Column("TOTALLCOST_LIM")]
		[XmlElement("TOTALLCOST_LIM")]
		public decimal? TotalLCostLim { get; set; }
		public bool ShouldSerializeTotalLCostLim() { return TotalLCostLim.HasValue; }

		[Column("TOTALLCOST_SVLIM")]
		[XmlElement("TOTALLCOST_SVLIM")]
		public decimal? TotalLCostSVLim { get; set; }
		public bool ShouldSerializeTotalLCostSVLim() { return TotalLCostSVLim.HasValue; }

		/// <summary>
		/// Like CfFb, S_WASTE has no ShouldSerialize method and is always written.
		/// </summary>
		[Required]
		[Column("S_WASTE")]
		[XmlElement("S_WASTE")]
		public decimal SWaste { get; set; }

		/// <summary>
		/// WSType, WSindType and WsDispType are byte codes, and each is omitted when null.
		/// </summary>
		[Column("WSTYPE")]
		[XmlElement("WSTYPE")]
		public byte? WSType { get; set; }
		public bool ShouldSerializeWSType() { return WSType.HasValue; }

		[Column("WSIND_TYPE")]
		[XmlElement("WSIND_TYPE")]
		public byte? WSindType { get; set; }
		public bool ShouldSerializeWSindType() { return WSindType.HasValue; }

		[Column("WSDISP_TYPE")]
		[XmlElement("WSDISP_TYPE")]
		public byte? WsDispType { get; set; }
		public bool ShouldSerializeWsDispType() { return WsDispType.HasValue; }

		[Required]
		[Column("CALC_MODE")]
		[XmlIgnore]
		public byte CalcMode { get; set; }

		/// <summary>
		/// Without a Column attribute, the column name is the property name.
		/// </summary>
		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string CpWastePaymentId { get; set; }

		[ForeignKey("CpWastePaymentId")]
		[XmlIgnore]
		public virtual CpWastePaymentEntity CpWastePayment { get; set; }

		[Required]
		[StringLength(32)]
		[XmlIgnore]
		public string OrgPollutantId { get; set; }

		/// <summary>
		/// MainContext turns off cascade delete for this link, so an OrgPollutant referenced here
		/// cannot be deleted while the row exists.
		/// </summary>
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

		/// <summary>
		/// XmlIgnore is needed here because XmlSerializer cannot handle a property typed as an
		/// interface such as ICollection and would fail when it builds the serializer.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<CpWasteFactDocEntity> CpWasteFactDocs { get; set; }

		[NotMapped]
		[XmlElement("DOC_WASTE_FACT")]
		public virtual List<CpWasteFactDocEntity> CpWasteFactDocsXML
		{
			// ToList copies the current items into a new list on every read, so the XML shows the
			// documents as repeated DOC_WASTE_FACT elements without a wrapper; a null collection
			// gives null and no elements.
			get { return CpWasteFactDocs != null ? CpWasteFactDocs.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
