/*
 * Maps the ORG_OKVED link row that ties one organization to one activity code, keyed by the ORG_ID
 * and OKVED_ID pair, and shapes it for XML so that only the linked code and the main-activity flag
 * are written.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("ORG_OKVED")]
    public class OrgOkvedEntity
    {
        [NotMapped]
        public string OKVED_CODE 
        { 
            get
            {
                // Okved must be loaded or assigned before serializing, because the code is read
                // through it.
                return Okved.Code;
            }
            set
            {
                // Deserializing XML into this property throws; its value comes only from Okved.
                throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }
        /// <summary>
        /// Признак основного вида деятельности
        /// </summary>
        [Required]
        [Column("IS_MAIN")]
        [XmlElement("IS_MAIN")]
        public bool IsMain { get; set; }

        /// <summary>
        /// XmlSerializer writes IS_MAIN only when it is true; a false flag is left out.
        /// </summary>
        public bool ShouldSerializeIsMain()
        {
            return IsMain;
        }
        /// <summary>
        /// Идентификатор организации
        /// </summary>
        [Key, Column("ORG_ID", Order = 0)]
        [StringLength(32)]
        [XmlIgnore]
        public string OrganizationId { get; set; }
        [ForeignKey("OrganizationId")]
        [XmlIgnore]
        public virtual OrganizationEntity Organization { get; set; }
        /// <summary>
        /// Идентификатор ОКВЭД
        /// </summary>
        [Key, Column("OKVED_ID", Order = 1)]
        [StringLength(32)]
        [XmlIgnore]
        public string OkvedId { get; set; }
        [ForeignKey("OkvedId")]
        [XmlIgnore]
        public virtual OkvedEntity Okved { get; set; }

    }
}
