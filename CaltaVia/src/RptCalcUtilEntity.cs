/*
 * Maps the header of the utilisation calculation report to RPT_CALC_UTIL. Its fact rows are
 * exposed to the XML as RPT_CALC_FACT elements, in the collection's own enumeration order with no
 * sorting.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
namespace CaltaVia
{
    [System.ComponentModel.DataAnnotations.Schema.TableAttribute("RPT_CALC_UTIL")]
    [System.Xml.Serialization.XmlRoot("RPT_CALC_UTIL")]
    public class RptCalcUtilEntity : BaseRptEntity
    {
        [XmlIgnore]
        public virtual ICollection<RptCalcUtilFactEntity> RptCalcUtilFacts { get; set; }

        [XmlElement("RPT_CALC_FACT")]
        [NotMapped]
        public virtual List<RptCalcUtilFactEntity> RptCalcUtilFactsXML
        {
            get
            {
                // Returns a new list copy, or null when the collection is null.
                return RptCalcUtilFacts?.ToList();
            }
            // Assignment always throws. Edit RptCalcUtilFacts instead.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
    }
}
