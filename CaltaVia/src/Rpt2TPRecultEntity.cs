/*
 * Maps the header row of a 2TP recultivation report, adding fertile-soil amounts to BaseRptEntity:
 * stock at the start, removed soil as S and V figures, soil used in total and by purpose, improved
 * soil and stock at the end. Each amount is nullable and left out of the XML when null. Fact rows
 * are held twice, in a mapped collection hidden from XML and in a separate list that is
 * serialized.
 */
using System.Collections.Generic;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary> Отчет 2ТП рекультивация (заголовок) </summary>
    [Table("RPT_2TP_RECULT")]
    [XmlRoot("RPT_2TP_RECULT")]
    public class Rpt2TPRecultEntity : BaseRptEntity
    {        
        [Column("STORED_FERTILE_SOIL_BEGIN")]
        [XmlElement("STORED_FERTILE_SOIL_BEGIN")]
        public decimal? StoredBegin { get; set; }
        public bool ShouldSerializeStoredBegin() { return StoredBegin != null; }

        [Column("REMOVED_FERTILE_SOIL_S")]
        [XmlElement("REMOVED_FERTILE_SOIL_S")]
        public decimal? RemovedS { get; set; }
        public bool ShouldSerializeRemovedS() { return RemovedS != null; }

        [Column("REMOVED_FERTILE_SOIL_V")]
        [XmlElement("REMOVED_FERTILE_SOIL_V")]
        public decimal? RemovedV { get; set; }
        public bool ShouldSerializeRemovedV() { return RemovedV != null; }

        /// <summary>
        /// Stored as its own column; nothing here computes it from UsedRecult, UsedImprove and
        /// UsedOther.
        /// </summary>
        [Column("USED_FERTILE_SOIL_TOTAL")]
        [XmlElement("USED_FERTILE_SOIL_TOTAL")]
        public decimal? UsedTotal { get; set; }
        public bool ShouldSerializeUsedTotal() { return UsedTotal != null; }

        [Column("USED_FERTILE_SOIL_RECULT")]
        [XmlElement("USED_FERTILE_SOIL_RECULT")]
        public decimal? UsedRecult { get; set; }
        public bool ShouldSerializeUsedRecult() { return UsedRecult != null; }

        [Column("USED_FERTILE_SOIL_IMPROV")]
        [XmlElement("USED_FERTILE_SOIL_IMPROV")]
        public decimal? UsedImprove { get; set; }
        public bool ShouldSerializeUsedImprove() { return UsedImprove != null; }

        [Column("USED_FERTILE_SOIL_OTHER")]
        [XmlElement("USED_FERTILE_SOIL_OTHER")]
        public decimal? UsedOther { get; set; }
        public bool ShouldSerializeUsedOther() { return UsedOther != null; }

        [Column("IMPROVED_FERTILE_SOIL")]
        [XmlElement("IMPROVED_FERTILE_SOIL")]
        public decimal? Improved { get; set; }
        public bool ShouldSerializeImproved() { return Improved != null; }

        /// <summary>
        /// Closing stock, written only when set, like StoredBegin.
        /// </summary>
        [Column("STORED_FERTILE_SOIL_END")]
        [XmlElement("STORED_FERTILE_SOIL_END")]
        public decimal? StoredEnd { get; set; }
        public bool ShouldSerializeStoredEnd() { return StoredEnd != null; }

        [XmlIgnore]
        public virtual ICollection<Rpt2TPRecultFactEntity> Rpt2TPRecultFacts { get; set; }

        /// <summary>
        /// A plain auto-property with no link to Rpt2TPRecultFacts: it stays null, and writes no
        /// RPT_2TP_RECULT_FACT elements, until a caller fills it, and deserialization fills this
        /// list rather than the mapped collection.
        /// </summary>
        [NotMapped]
        [XmlElement("RPT_2TP_RECULT_FACT")]
        public virtual List<Rpt2TPRecultFactEntity> Rpt2TPRecultFactsXML { get; set; }

    }
}
