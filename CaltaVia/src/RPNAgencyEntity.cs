/*
 * Maps an R_RPN_AGENCY reference row: an agency with full and short names, a type and a numeric
 * code, optionally nested under a parent agency and linked to OKATO rows. It serializes as an RPN
 * element whose children take the property names. The dates, the parent and the links stay out of
 * the XML.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{       
    [Table("R_RPN_AGENCY")]
    [XmlRoot("RPN")]
    [XmlInclude(typeof(RPNAgencyEntity))]
    public class RPNAgencyEntity
    {
        [Key]
        [StringLength(32)]
        [Column("RPN_ID")]
        public string Id { get; set; }
        
        [Required]
        [MaxLength(500)]
        [Column("FNAME")]
        public string FName { get; set; }

        [Required]
        [MaxLength(255)]
        [Column("SNAME")]
        public string SName { get; set; }

        [Required]
        [Column("RPN_TYPE")]
        public byte RpnType { get; set; }

        /// <summary>
        /// Has no ShouldSerializeCode, so a null Code is written as a nil element rather than
        /// omitted.
        /// </summary>
        [Column("RPN_CODE")]
        public int? Code { get; set; }

        [Column("BEGIN_DATE")]
        [XmlIgnore]
        public DateTime? BeginDate { get; set; }

        [Column("END_DATE")]
        [XmlIgnore]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// Has no Column attribute, so its column name follows the property name.
        /// </summary>
        [XmlIgnore]
        [StringLength(32)]
        public string ParentId { get; set; }

        /// <summary>
        /// Self-reference to the parent agency; it is XML-ignored so serializing does not follow
        /// the hierarchy.
        /// </summary>
        [XmlIgnore]
        [ForeignKey("ParentId")]
        public virtual RPNAgencyEntity Parent { get; set; }

        [XmlIgnore]
        public virtual ICollection<OkatoEntity> Okatos { get; set; }
    }
}
