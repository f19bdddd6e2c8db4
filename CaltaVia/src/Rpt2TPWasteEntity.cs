/*
 * Maps the header of the waste report to RPT_2TP_WASTE, building on BaseRptEntity. Three nullable
 * counters and sums are written to the XML only when set. The child fact rows are hidden from XML
 * as an Entity Framework collection and exposed instead through an unmapped list, which is sorted
 * before it is written as RPT_2TP_WASTE_FACT elements.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
namespace CaltaVia
{
    [System.ComponentModel.DataAnnotations.Schema.TableAttribute("RPT_2TP_WASTE")]
    [System.Xml.Serialization.XmlRoot("RPT_2TP_WASTE")]
    public class Rpt2TPWasteEntity : BaseRptEntity
    {
        [Column("NEXP_DISPFASIL")]
        [XmlElement("NEXP_DISPFASIL")]
        public short? NExpDispFasil { get; set; }

        public bool ShouldSerializeNExpDispFasil()
        {
            return NExpDispFasil.HasValue;
        }
    	
        [Column("NEXP_BADDISPFASIL")]
        [XmlElement("NEXP_BADDISPFASIL")]
        public short? NExpBadDispFasil { get; set; }

        public bool ShouldSerializeNExpBadDispFasil()
        {
            return NExpBadDispFasil.HasValue;
        }

        [Column("SEXP_DISPFASIL")]
        [XmlElement("SEXP_DISPFASIL")]
        public decimal? SExpDispFasil { get; set; }

        public bool ShouldSerializeSExpDispFasil()
        {
            return SExpDispFasil.HasValue;
        }
      
        [XmlIgnore]
        public virtual ICollection<Rpt2TPWasteFactEntity> Rpt2TPWasteFacts { get; set; }

        [XmlElement("RPT_2TP_WASTE_FACT")]
        [NotMapped]
        public virtual List<Rpt2TPWasteFactEntity> Rpt2TPWasteFactsXML
        {
            get
            {
                // Sorts by WSType, then Code, then NoneFKKOName. For example, facts (2,"A") and
                // (1,"B") come out as (1,"B") then (2,"A"). A null collection returns null, so no
                // fact elements are written. Each call builds a new list, so adding items to the
                // result does not change the entity.
                return Rpt2TPWasteFacts?.OrderBy(t => t.WSType).ThenBy(t => t.Code).ThenBy(t => t.NoneFKKOName).ToList();
            }
            // Any assignment throws InvalidOperationException. To change the facts, change
            // Rpt2TPWasteFacts.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
    }
}
