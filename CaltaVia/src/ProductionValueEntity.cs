/*
 * Maps a PRODUCTION_VALUE row: a quantity for an OKPD product, tied to an organization and an
 * object, with an actual and a projected value, each in its own unit of measure. Only the two
 * values and the flattened code-and-name pairs of the product and both units reach the XML, while
 * every key and navigation is ignored. With no XmlRoot, serializing it on its own uses the class
 * name as the root element.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("PRODUCTION_VALUE")]
    public class ProductionValueEntity
    {
        [Key]
        [StringLength(32)]
        [Column("PV_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        [NotMapped]
        public string OKPD_CODE
        {
            // Unlike the unit mirrors, this reads Okpd with no null check; OkpdId is required, but
            // the Okpd navigation itself must still be set before serializing.
            get { return Okpd.Code; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string OKPD_NAME
        {
            get { return Okpd.Name; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string UM_CODE
        {
            // Yields null when no unit is set, so UM_CODE is then omitted.
            get { return this.UnitMeasure != null ? this.UnitMeasure.Code : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string UM_NAME
        {
            get { return this.UnitMeasure != null ? this.UnitMeasure.Name : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string PROJ_UM_CODE
        {
            // Unit of the projected ProjValue, kept separate from UnitMeasure, which goes with
            // Value.
            get { return this.ProjUnitMeasure != null ? this.ProjUnitMeasure.Code : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string PROJ_UM_NAME
        {
            get { return this.ProjUnitMeasure != null ? this.ProjUnitMeasure.Name : null; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("VALUE")]
        [XmlElement("VALUE")]
        public decimal? Value { get; set; }
        public bool ShouldSerializeValue() { return Value != null; }

        [Column("PROJ_VALUE")]
        [XmlElement("PROJ_VALUE")]
        public decimal? ProjValue { get; set; }
        public bool ShouldSerializeProjValue() { return ProjValue != null; }

        /// <summary>
        /// Optional, unlike OkpdId, so a value may be stored without an organization or an object.
        /// </summary>
        [StringLength(32)]
        [Column("ORG_ID")]
        [XmlIgnore]
        public string OrganizationId { get; set; }

        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }

        [StringLength(32)]
        [Column("OBJ_ID")]
        [XmlIgnore]
        public string CObjectId { get; set; }

        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }

        [Required]
        [StringLength(32)]
        [Column("OKPD_ID")]
        [XmlIgnore]
        public string OkpdId { get; set; }

        [ForeignKey("OkpdId")]
        [XmlIgnore]
        public virtual OkpdEntity Okpd { get; set; }

        [StringLength(32)]
        [Column("UM_ID")]
        [XmlIgnore]
        public string UnitMeasureId { get; set; }

        [ForeignKey("UnitMeasureId")]
        [XmlIgnore]
        public virtual UnitMeasureEntity UnitMeasure { get; set; }

        [StringLength(32)]
        [Column("PROJ_UM_ID")]
        [XmlIgnore]
        public string ProjUMId { get; set; }

        /// <summary>
        /// Second navigation to UnitMeasureEntity; the ForeignKey names tell the mapper which key
        /// column feeds each of the two.
        /// </summary>
        [ForeignKey("ProjUMId")]
        [XmlIgnore]
        public virtual UnitMeasureEntity ProjUnitMeasure { get; set; }
    }
}
