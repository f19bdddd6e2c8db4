/*
 * Maps one fact row of the land recultivation report to the RPT_2TP_RECULT_FACT table and to an
 * XML element of the same name. Each row belongs to one parent Rpt2TPRecultEntity, linked through
 * the RPT_ID column. Most land measures are nullable decimals, each with a matching
 * ShouldSerialize method, so XmlSerializer writes an element only for a value that is set. The
 * key, the parent id and the navigation are marked XmlIgnore, so the XML carries only the
 * disturbance type and the land figures.
 */
namespace CaltaVia
{
    using System.ComponentModel.DataAnnotations;
    using System.ComponentModel.DataAnnotations.Schema;
    using System.Data.Entity.Spatial;
    using System.Xml.Serialization;
    
    [Table("RPT_2TP_RECULT_FACT")]
    [XmlRoot("RPT_2TP_RECULT_FACT")]
    public class Rpt2TPRecultFactEntity
    {
        /// <summary>
        /// Primary key of up to 32 characters. It is kept out of the XML, so a row read back from
        /// XML has no id.
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("TPR_ID")]
        [XmlIgnore]
        public string Id { get; set; }
    
        /// <summary>
        /// Required foreign key to the parent report row. The Rpt2TPRecult navigation below
        /// resolves through it.
        /// </summary>
        [Required]
        [StringLength(32)]
        [Column("RPT_ID")]
        [XmlIgnore]
        public string Rpt2TPRecultId { get; set; }
    
        /// <summary>
        /// Non-nullable byte with no ShouldSerialize method, so it is always written to the XML. A
        /// value that was never set is written as 0.
        /// </summary>
        [Column("LANDS_DISTURB_TYPE")]
        [XmlElement("LANDS_DISTURB_TYPE")]
        public byte DisturbType { get; set; }

        [Column("LANDS_DISTURB_BEGIN_ALL")]
        [XmlElement("LANDS_DISTURB_BEGIN_ALL")]
        public decimal? DisturbBeginAll { get; set; }

        /// <summary>
        /// XmlSerializer looks for a ShouldSerialize&lt;Property&gt; method and omits the element
        /// when it returns false. For example, a null DisturbBeginAll gives no
        /// LANDS_DISTURB_BEGIN_ALL element. Every nullable measure below follows the same pattern.
        /// </summary>
        public bool ShouldSerializeDisturbBeginAll()
        {
            return DisturbBeginAll.HasValue;
        }

        [Column("PROCESSING_LANDS_BEGIN")]
        [XmlElement("PROCESSING_LANDS_BEGIN")]
        public decimal? ProcessingBegin { get; set; }

        public bool ShouldSerializeProcessingBegin()
        {
            return ProcessingBegin.HasValue;
        }

        [Column("LANDS_DISTURB_ALL")]
        [XmlElement("LANDS_DISTURB_ALL")]
        public decimal? DisturbAll { get; set; }

        public bool ShouldSerializeDisturbAll()
        {
            return DisturbAll.HasValue;
        }

        [Column("WORKED_DISTURB_LAND")]
        [XmlElement("WORKED_DISTURB_LAND")]
        public decimal? WorkedDisturb { get; set; }

        public bool ShouldSerializeWorkedDisturb()
        {
            return WorkedDisturb.HasValue;
        }

        [Column("RECULT_LANDS_ALL")]
        [XmlElement("RECULT_LANDS_ALL")]
        public decimal? All { get; set; }

        public bool ShouldSerializeAll()
        {
            return All.HasValue;
        }

        [Column("RECULT_LANDS_ARABLE")]
        [XmlElement("RECULT_LANDS_ARABLE")]
        public decimal? Arable { get; set; }

        public bool ShouldSerializeArable()
        {
            return Arable.HasValue;
        }

        [Column("RECULT_LANDS_AGRICULT")]
        [XmlElement("RECULT_LANDS_AGRICULT")]
        public decimal? Agricult { get; set; }

        public bool ShouldSerializeAgricult()
        {
            return Agricult.HasValue;
        }

        [Column("RECULT_LANDS_FOREST")]
        [XmlElement("RECULT_LANDS_FOREST")]
        public decimal? Forest { get; set; }

        public bool ShouldSerializeForest()
        {
            return Forest.HasValue;
        }
    
        [Column("RECULT_LANDS_WATERS")]
        [XmlElement("RECULT_LANDS_WATERS")]
        public decimal? Waters { get; set; }

        public bool ShouldSerializeWaters()
        {
            return Waters.HasValue;
        }
    
        [Column("LANDS_DISTURB_END_ALL")]
        [XmlElement("LANDS_DISTURB_END_ALL")]
        public decimal? DisturbEndAll { get; set; }

        public bool ShouldSerializeDisturbEndAll()
        {
            return DisturbEndAll.HasValue;
        }
    
        [Column("PROCESSING_LANDS_END")]
        [XmlElement("PROCESSING_LANDS_END")]
        public decimal? ProcessingEnd { get; set; }

        public bool ShouldSerializeProcessingEnd()
        {
            return ProcessingEnd.HasValue;
        }

        /// <summary>
        /// Navigation to the parent report, resolved through Rpt2TPRecultId. It is virtual so
        /// Entity Framework can load it lazily.
        /// </summary>
        [ForeignKey("Rpt2TPRecultId")]
        [XmlIgnore]
        public virtual Rpt2TPRecultEntity Rpt2TPRecult { get; set; }
    }
}
