/*
 * Maps a COBJECT row with Entity Framework attributes and shapes the same object for
 * XmlSerializer. Scalar columns carry both a column name and an XML element name, and the nullable
 * ones pair with ShouldSerialize methods so that a null value leaves its element out. Navigation
 * properties and interface-typed collections are hidden from XML. Read-only twins (OkatoXML and
 * the *XML lists) expose them instead, built from whatever related data is loaded. Every twin
 * setter throws, so the object can be written to XML but not read back from it.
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
	/// Объект негативного воздействия (территория, цех, источник). Водные, отходные и
	/// выбросные объекты хранят свои поля в WATER_OBJECT, WASTE_OBJECT и EMISS_OBJECT.
	/// </summary>
	[Table("COBJECT")]
	public class CObjectEntity
	{
		/// <summary>
		/// Значения OBJ_TYPE
		/// </summary>
		public static class CObjectType
		{
			/// <summary>
			/// Value of OBJ_TYPE (the Type property) for a waste object.
			/// </summary>
			public const byte Waste = 3;
		}

		/// <summary>
		/// The key is a string of at most 32 characters, the same length as every foreign-key id in
		/// this class.
		/// </summary>
		[Key]
		[StringLength(32)]
		[Column("OBJ_ID")]
		public string Id { get; set; }

		/// <summary>
		/// Type is stored in the table but left out of XML, so the object kind is not written to
		/// the document.
		/// </summary>
		[Required]
		[Column("OBJ_TYPE")]
		[XmlIgnore]
		public byte Type { get; set; }

		[Required]
		[MaxLength(500)]
		[Column("OBJ_NAME")]
		public string Name { get; set; }

		[MaxLength(500)]
		[Column("LOC_ADDR")]
		public string Location { get; set; }

		[Required]
		[Column("EXPLOITATION")]
		[XmlElement("EXPLOITATION")]
		public byte Exploitation { get; set; }

		[Required]
		[Column("URBAN_AIR")]
		[XmlElement("URBAN_AIR")]
		public bool UrbanAir { get; set; }

		[Required]
		[Column("PROTECT_AREA")]
		[XmlElement("PROTECT_AREA")]
		public bool ProtectArea { get; set; }

		[Required]
		[Column("MED_AREA")]
		[XmlElement("MED_AREA")]
		public bool MedArea { get; set; }

		[Required]
		[Column("NORTH_AREA")]
		[XmlElement("NORTH_AREA")]
		public bool NorthArea { get; set; }

		[Required]
		[Column("BAIKAL_AREA")]
		[XmlElement("BAIKAL_AREA")]
		public bool BaikalArea { get; set; }

		[Required]
		[Column("ECODIS_ZONE")]
		[XmlElement("ECODIS_ZONE")]
		public bool EcoDisZone { get; set; }

		[Column("FISH_CAT")]
		[XmlElement("FISH_CAT")]
		public byte? FishCat { get; set; }
		/// <summary>
		/// XmlSerializer calls ShouldSerializeFishCat before it writes FishCat, and returning false
		/// for null drops the element. Every ShouldSerialize method below follows the same rule for
		/// its own property.
		/// </summary>
		public bool ShouldSerializeFishCat() { return FishCat.HasValue; }

		[Column("POPUL_LOC")]
		[XmlElement("POPUL_LOC")]
		public bool? PopulLoc { get; set; }
		public bool ShouldSerializePopulLoc() { return PopulLoc.HasValue; }

		[Column("DRINK_WTS")]
		[XmlElement("DRINK_WTS")]
		public bool? DrinkWTS { get; set; }
		public bool ShouldSerializeDrinkWTS() { return DrinkWTS.HasValue; }

		[Column("MG_FON")]
		[XmlElement("MG_FON")]
		public decimal? MGFon { get; set; }
		public bool ShouldSerializeMGFon() { return MGFon.HasValue; }

		[Column("WSIND_TYPE")]
		[XmlElement("WSIND_TYPE")]
		public byte? WsIndType { get; set; }
		public bool ShouldSerializeWsIndType() { return WsIndType.HasValue; }

		/// <summary>
		/// Iski is a string, so XmlSerializer leaves it out when it is null without a
		/// ShouldSerialize method. The same holds for the other string fields.
		/// </summary>
		[MaxLength(17)]
		[Column("ISKI")]
		[XmlElement("ISKI")]
		public string Iski { get; set; }

		[Column("EXPL_DATE")]
		[XmlElement("EXPL_DATE")]
		public DateTime? ExplDate { get; set; }
		public bool ShouldSerializeExplDate() { return ExplDate.HasValue; }

		[MaxLength(500)]
		[Column("DOC_NAME")]
		[XmlElement("DOC_NAME")]
		public string DocName { get; set; }

		[MaxLength(50)]
		[Column("DOC_NUM")]
		[XmlElement("DOC_NUM")]
		public string DocNum { get; set; }

		[Column("DOC_DATE")]
		[XmlElement("DOC_DATE")]
		public DateTime? DocDate { get; set; }
		public bool ShouldSerializeDocDate() { return DocDate.HasValue; }

		[MaxLength(50)]
		[Column("GEE_NUM")]
		[XmlElement("GEE_NUM")]
		public string GEENum { get; set; }

		[Column("GEE_DATE")]
		[XmlElement("GEE_DATE")]
		public DateTime? GEEDate { get; set; }
		public bool ShouldSerializeGEEDate() { return GEEDate.HasValue; }

		[MaxLength(500)]
		[Column("GEE_ORG")]
		[XmlElement("GEE_ORG")]
		public string GEEOrg { get; set; }

		[MaxLength(500)]
		[Column("GEE_NAME_ZAK")]
		[XmlElement("GEE_NAME_ZAK")]
		public string GEENameZak { get; set; }

		[Column("OBJ_AREA_TYPE")]
		[XmlElement("OBJ_AREA_TYPE")]
		public byte? AreaType { get; set; }
		public bool ShouldSerializeAreaType() { return AreaType.HasValue; }

		[Column("OBJ_DECL_CATEGORY")]
		[XmlElement("OBJ_DECL_CATEGORY")]
		public byte? DeclCategory { get; set; }
		public bool ShouldSerializeDeclCategory() { return DeclCategory.HasValue; }

		[Column("OBJ_ENV_MON_LEVEL")]
		[XmlElement("OBJ_ENV_MON_LEVEL")]
		public byte? EnvMonLevel { get; set; }
		public bool ShouldSerializeEnvMonLevel() { return EnvMonLevel.HasValue; }

		[Column("OBJ_ORD_NUMB")]
		[XmlElement("OBJ_ORD_NUMB")]
		public int? OrdNum { get; set; }
		public bool ShouldSerializeOrdNum() { return OrdNum.HasValue; }

		[MaxLength(1024)]
		[Column("OBJ_PROG_IE_CTRL")]
		[XmlElement("OBJ_PROG_IE_CTRL")]
		public string ProgIECtrl { get; set; }

		/// <summary>
		/// Code holds at most 13 characters, the same limit as OBJ_CODE in CP_STATOBJ_EMISS.
		/// </summary>
		[MaxLength(13)]
		[Column("OBJ_CODE")]
		[XmlElement("OBJ_CODE")]
		public string Code { get; set; }

		[MaxLength(1024)]
		[Column("OBJ_USE_WATER_REC")]
		[XmlElement("OBJ_USE_WATER_REC")]
		public string UseWaterRec { get; set; }

		[MaxLength(1024)]
		[Column("ENV_MONITOR")]
		[XmlElement("ENV_MONITOR")]
		public string EnvMonitor { get; set; }

		[Column("NOT_REG_OBJ")]
		[XmlElement("NOT_REG_OBJ")]
		public bool? NotRegObj { get; set; }
		public bool ShouldSerializeNotRegObj() { return NotRegObj.HasValue; }

		[Column("SEA_TYPE")]
		[XmlElement("SEA_TYPE")]
		public byte? SeaType { get; set; }
		public bool ShouldSerializeSeaType() { return SeaType.HasValue; }

		/// <summary>
		/// Every object belongs to exactly one organisation. The id is required and, like the other
		/// foreign keys, hidden from XML.
		/// </summary>
		[Required]
		[StringLength(32)]
		[Column("ORG_ID")]
		[XmlIgnore]
		public string OrganizationId { get; set; }

		[ForeignKey("OrganizationId")]
		[XmlIgnore]
		public virtual OrganizationEntity Organization { get; set; }

		[StringLength(32)]
		[Column("OKATO_ID")]
		[XmlIgnore]
		public string OkatoId { get; set; }

		[ForeignKey("OkatoId")]
		[XmlIgnore]
		public virtual OkatoEntity Okato { get; set; }

		/// <summary>
		/// Код ОКТМО (ОКАТО, если ОКТМО нет) места нахождения; пусто без загруженного Okato.
		/// </summary>
		[NotMapped]
		[XmlElement("OKATO")]
		public string OkatoXML
		{
			// The element is named OKATO even when the value written is an OKTMO code, because
			// OktmoCode is tried first.
			get { return Okato == null ? null : Okato.OktmoCode ?? Okato.Code; }
			// Deserialising an OKATO element calls this setter and throws, so XML written from
			// this class cannot be loaded back into it.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[StringLength(32)]
		[Column("WSH_ID")]
		[XmlIgnore]
		public string WatershedId { get; set; }

		[ForeignKey("WatershedId")]
		[XmlIgnore]
		public virtual WatershedEntity Watershed { get; set; }

		[StringLength(32)]
		[Column("SEA_ID")]
		[XmlIgnore]
		public string SeaId { get; set; }

		[ForeignKey("SeaId")]
		[XmlIgnore]
		public virtual SeaEntity Sea { get; set; }

		/// <summary>
		/// ParentId links an object to another row of the same table, which gives the territory,
		/// workshop and source levels. An object with a null ParentId has no parent.
		/// </summary>
		[StringLength(32)]
		[Column("PARENT_ID")]
		[XmlIgnore]
		public string ParentId { get; set; }

		[ForeignKey("ParentId")]
		[XmlIgnore]
		public virtual CObjectEntity Parent { get; set; }

		/// <summary>
		/// ICollection&lt;T&gt; is an interface type, which XmlSerializer cannot write, so the
		/// relation is ignored and OkvedsXML exposes it as a List.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<OkvedEntity> Okveds { get; set; }

		[NotMapped]
		[XmlElement("OKVED")]
		public virtual List<OkvedEntity> OkvedsXML
		{
			// ToList copies the loaded relation into a new list each time the getter runs. When
			// the relation is null, the getter returns null and no OKVED elements are written.
			get { return Okveds != null ? Okveds.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ObjCatClassifCriteriaEntity> ObjCatClassifCriteries { get; set; }

		[NotMapped]
		[XmlElement("OBJCAT_CLASSIF_CRITERIA")]
		public virtual List<ObjCatClassifCriteriaEntity> ObjCatClassifCriteriesXML
		{
			get { return ObjCatClassifCriteries != null ? ObjCatClassifCriteries.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		/// <summary>
		/// OrgPollutants has no XML twin, so pollutants are not written with the object.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<OrgPollutantEntity> OrgPollutants { get; set; }

		/// <summary>
		/// Coords, ProductionValues, TechUses, ReduceActions, DispMeanses and ObjMeasurings follow
		/// the Okveds pattern: a hidden collection plus a List twin that copies it.
		/// </summary>
		[XmlIgnore]
		public virtual ICollection<ObjCoordEntity> Coords { get; set; }

		[NotMapped]
		[XmlElement("OBJ_COORDINATES")]
		public virtual List<ObjCoordEntity> CoordsXML
		{
			get { return Coords != null ? Coords.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ProductionValueEntity> ProductionValues { get; set; }

		[NotMapped]
		[XmlElement("PRODUCTION_VALUE")]
		public virtual List<ProductionValueEntity> ProductionValuesXML
		{
			get { return ProductionValues != null ? ProductionValues.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ObjTechUseEntity> TechUses { get; set; }

		[NotMapped]
		[XmlElement("OBJ_TECH_USE")]
		public virtual List<ObjTechUseEntity> TechUsesXML
		{
			get { return TechUses != null ? TechUses.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ObjReduceActionEntity> ReduceActions { get; set; }

		[NotMapped]
		[XmlElement("OBJ_REDUCE_ACTION")]
		public virtual List<ObjReduceActionEntity> ReduceActionsXML
		{
			get { return ReduceActions != null ? ReduceActions.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ObjDispMeansEntity> DispMeanses { get; set; }

		[NotMapped]
		[XmlElement("OBJ_DISP_MEANS")]
		public virtual List<ObjDispMeansEntity> DispMeansesXML
		{
			get { return DispMeanses != null ? DispMeanses.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}

		[XmlIgnore]
		public virtual ICollection<ObjMeasuringEntity> ObjMeasurings { get; set; }

		[NotMapped]
		[XmlElement("OBJ_MEASURING")]
		public virtual List<ObjMeasuringEntity> ObjMeasuringsXML
		{
			get { return ObjMeasurings != null ? ObjMeasurings.ToList() : null; }
			// Like every twin above, this returns null rather than an empty list when the relation
			// is null, so the output carries no OBJ_MEASURING element.
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
