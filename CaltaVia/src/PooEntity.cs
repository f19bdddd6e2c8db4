/*
 * Maps one row of the POO table and also defines the XML shape of a POO element, so most
 * properties carry both a column name and an XML name. Each nullable numeric column has a
 * ShouldSerialize method, so a null value is left out of the XML instead of being written as a nil
 * element. Related OKATO, OKVED and gas-cleaning rows are held as XML-ignored keys and
 * navigations. Read-only mirror properties flatten their codes and names into the output, and the
 * emission and fuel collections are exposed the same way as list copies. Assigning any mirror
 * throws, so deserializing XML that contains those elements fails.
 */
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("POO")]
    [XmlRoot("POO")]
    public class PooEntity
    {
        /// <summary>
        /// 32-character primary key, and the only key besides CObjectId that is written to the XML.
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("POO_ID")]
        [XmlElement("POO_ID")]
        public string Id { get; set; }

        [Required]
        [Column("POO_TYPE")]
        [XmlElement("POO_TYPE")]
        public byte Type { get; set; }

        [StringLength(1800)]
        [Column("POO_PROCESS")]
        [XmlElement("POO_PROCESS")]
        public string Process { get; set; }

        [Required]
        [StringLength(255)]
        [Column("POO_NOTE")]
        [XmlElement("POO_NOTE")]
        public string Note { get; set; }

        [Column("POO_LAT")]
        [XmlElement("POO_LAT")]
        public decimal? Lat { get; set; }
        /// <summary>
        /// XmlSerializer calls ShouldSerialize{Name} before writing Name; returning false for null
        /// keeps an empty Lat out of the output, where a null Nullable&lt;decimal&gt; would
        /// otherwise appear with xsi:nil.
        /// </summary>
        public bool ShouldSerializeLat() { return Lat != null; }

        [Column("POO_LON")]
        [XmlElement("POO_LON")]
        public decimal? Lon { get; set; }
        
        public bool ShouldSerializeLon() { return Lon != null; }

        /// <summary>
        /// Flattens the related OKATO row to its code under the OKATO element; when Okato is null
        /// the getter returns null and the element is omitted.
        /// </summary>
        [NotMapped]
        [XmlElement("OKATO")]
        public string OkatoXML 
        { 
            get { return Okato != null ? this.Okato.Code : null; }
            // The public setter exists because XmlSerializer only writes public read-write
            // properties; any assignment, including one made during deserialization, throws.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [StringLength(6)]
        [Column("ADDR_INDEX")]
        [XmlElement("ADDR_INDEX")]
        public string AddrIndex { get; set; }

        [StringLength(240)]
        [Column("ADDRESS")]
        [XmlElement("ADDRESS")]
        public string Address { get; set; }

        [StringLength(128)]
        [Column("ADDR_STREET")]
        [XmlElement("ADDR_STREET")]
        public string AddrStreet { get; set; }

        /// <summary>
        /// Has no XmlElement attribute, so it is written under the property name OKVED_CODE itself;
        /// yields null when Okved is not set.
        /// </summary>
        [NotMapped]
        public string OKVED_CODE
        {
            get { return Okved != null ? this.Okved.Code : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Pairs with OKVED_CODE, taking the OKVED row's Note as the name.
        /// </summary>
        [NotMapped]
        public string OKVED_NAME
        {
            get { return Okved != null ? this.Okved.Note : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("POO_NUM")]
        [XmlElement("POO_NUM")]
        public short? Num { get; set; }
        public bool ShouldSerializeNum() { return Num != null; }

        [Column("HEIGHT")]
        [XmlElement("HEIGHT")]
        public decimal? Height { get; set; }
        public bool ShouldSerializeHeight() { return Height != null; }

        [Column("SQUARE")]
        [XmlElement("SQUARE")]
        public decimal? Square { get; set; }
        public bool ShouldSerializeSquare() { return Square != null; }

        [Column("DIAMETER")]
        [XmlElement("DIAMETER")]
        public decimal? Diameter { get; set; }
        public bool ShouldSerializeDiameter() { return Diameter != null; }

        [StringLength(255)]
        [Column("AREA")]
        [XmlElement("AREA")]
        public string Area { get; set; }

        [Column("POO_SPEED")]
        [XmlElement("POO_SPEED")]
        public decimal? Speed { get; set; }
        public bool ShouldSerializeSpeed() { return Speed != null; }

        [Column("VOLUME_WASTE")]
        [XmlElement("VOLUME_WASTE")]
        public decimal? VolumeWaste { get; set; }
        public bool ShouldSerializeVolumeWaste() { return VolumeWaste != null; }

        [Column("GAS_TEMP")]
        [XmlElement("GAS_TEMP")]
        public decimal? GasTemp { get; set; }
        public bool ShouldSerializeGasTemp() { return GasTemp != null; }

        [StringLength(255)]
        [Column("CLEAN_NAME")]
        [XmlElement("CLEAN_NAME")]
        public string CleanName { get; set; }

        [Column("CLEAN_POWER")]
        [XmlElement("CLEAN_POWER")]
        public decimal? CleanPower { get; set; }

        /// <summary>
        /// Flattens the gas-cleaning row's Type, null without a GasClean, so the element is then
        /// omitted.
        /// </summary>
        [NotMapped]
        public string CLEAN_TYPE
        {
            get { return GasClean != null ? this.GasClean.Type : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string CLEAN_DESCR
        {
            get { return GasClean != null ? this.GasClean.Descr : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Belongs to CleanPower above; the serializer finds it by name, so its position among the
        /// members does not matter.
        /// </summary>
        public bool ShouldSerializeCleanPower() { return CleanPower != null; }

        [Column("CLEAN_EFFICIENCY")]
        [XmlElement("CLEAN_EFFICIENCY")]
        public decimal? CleanEfficiency { get; set; }
        public bool ShouldSerializeCleanEfficiency() { return CleanEfficiency != null; }

        [StringLength(1000)]
        [Column("REPAIR")]
        [XmlElement("REPAIR")]
        public string Repair { get; set; }

        [StringLength(600)]
        [Column("POO_COUNT")]
        [XmlElement("POO_COUNT")]
        public string Count { get; set; }

        [Column("POO_MOV_TYPE")]
        [XmlElement("POO_MOV_TYPE")]
        public byte? MovType { get; set; }
        public bool ShouldSerializeMovType() { return MovType != null; }

        [StringLength(50)]
        [Column("POO_MOV_NUM")]
        [XmlElement("POO_MOV_NUM")]
        public string MovNum { get; set; }

        [Column("ECO_CLASS")]
        [XmlElement("ECO_CLASS")]
        public byte? EcoClass { get; set; }
        public bool ShouldSerializeEcoClass() { return EcoClass != null; }

        [Column("PNG_VALUE")]
        [XmlElement("PNG_VALUE")]
        public decimal? PngValue { get; set; }
        public bool ShouldSerializePngValue() { return PngValue != null; }

        [Column("CO2_EMISS")]
        [XmlElement("CO2_EMISS")]
        public decimal? CO2Emiss { get; set; }
        public bool ShouldSerializeCO2Emiss() { return CO2Emiss != null; }

        /// <summary>
        /// Owning organization key, required for saving but kept out of the XML.
        /// </summary>
        [XmlIgnore]
        [Required]
        [StringLength(32)]
        [Column("ORG_ID")]
        public string OrganizationId { get; set; }

        [XmlIgnore]
        [ForeignKey("OrganizationId")]
        public virtual OrganizationEntity Organization { get; set; }

        /// <summary>
        /// The EMISS_OBJ_ID column is written to XML under the different name ID_EO; it is the only
        /// foreign key exported as a raw key.
        /// </summary>
        [StringLength(32)]
        [Column("EMISS_OBJ_ID")]
        [XmlElement("ID_EO")]
        public string CObjectId { get; set; }

        [XmlIgnore]
        [ForeignKey("CObjectId")]
        public virtual CObjectEntity CObject { get; set; }

        [XmlIgnore]
        [StringLength(32)]
        [Column("OKATO_ID")]
        public string OkatoId { get; set; }

        [XmlIgnore]
        [ForeignKey("OkatoId")]
        public virtual OkatoEntity Okato { get; set; }

        [XmlIgnore]
        [StringLength(32)]
        [Column("OKVED_ID")]
        public string OkvedId { get; set; }

        [XmlIgnore]
        [ForeignKey("OkvedId")]
        public virtual OkvedEntity Okved { get; set; }

        [XmlIgnore]
        [StringLength(32)]
        [Column("GC_ID")]
        public string GasCleanId { get; set; }

        [XmlIgnore]
        [ForeignKey("GasCleanId")]
        public virtual GasCleanEntity GasClean { get; set; }

        /// <summary>
        /// Mapped collection of emission rows, hidden from XML; the serializer reaches it through
        /// PooEmissesXML instead.
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<PooEmissEntity> PooEmisses { get; set; }

        /// <summary>
        /// XmlElement on a list writes each item as a repeated POO_EMISS element directly under
        /// POO, with no wrapper element.
        /// </summary>
        [NotMapped]
        [XmlElement("POO_EMISS")]
        public virtual List<PooEmissEntity> PooEmissesXML 
        {
            // ToList returns a new list, so changes to the result do not touch PooEmisses; a null
            // collection yields null and no POO_EMISS elements.
            get { return this.PooEmisses != null ? this.PooEmisses.ToList() : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [XmlIgnore]
        public virtual ICollection<PooFuelEntity> PooFuels { get; set; }

        [NotMapped]
        [XmlElement("POO_FUEL")]
        public virtual List<PooFuelEntity> PooFuelsXML
        {
            // Same copy-or-null rule as PooEmissesXML, giving one POO_FUEL element per fuel row.
            get { return this.PooFuels != null ? this.PooFuels.ToList() : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
    }
}
