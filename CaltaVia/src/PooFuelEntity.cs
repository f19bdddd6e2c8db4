/*
 * Maps a POO_FUEL row that links a POO to a fuel with a quantity, and shapes each POO_FUEL element
 * of the POO XML as the fuel's code, name and value. Every key and navigation is excluded from the
 * XML.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("POO_FUEL")]
    public class PooFuelEntity
    {
        [Key]
        [StringLength(32)]
        [Column("PF_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        [NotMapped]
        public string FUEL_CODE
        {
            // Reads Fuel with no null check, so Fuel must be set before this is read or
            // serialized.
            get { return this.Fuel.Code; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [NotMapped]
        public string FUEL_NAME
        {
            get { return this.Fuel.Name; }
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        [Column("VALUE")]
        [XmlElement("VALUE")]
        public decimal? Value { get; set; }
        /// <summary>
        /// Omits VALUE when no quantity is recorded.
        /// </summary>
        public bool ShouldSerializeValue() { return Value != null; }

        [Required]
        [StringLength(32)]
        [Column("POO_ID")]
        [XmlIgnore]
        public string PooId { get; set; }

        /// <summary>
        /// Ignoring the back-reference keeps the serializer from walking from each fuel back to its
        /// POO.
        /// </summary>
        [XmlIgnore]
        [ForeignKey("PooId")]
        public virtual PooEntity Poo { get; set; }

        [Required]
        [StringLength(32)]
        [Column("FUEL_ID")]
        [XmlIgnore]
        public string FuelId { get; set; }

        [XmlIgnore]
        [ForeignKey("FuelId")]
        public virtual FuelEntity Fuel { get; set; }
    }
}
