/*
 * Maps the header of the goods report to RPT_GOODS. Its fact rows stay hidden as an Entity
 * Framework collection and are written as RPT_GOODS_FACT elements through an unmapped list copy.
 */
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;
namespace CaltaVia
{
    [System.ComponentModel.DataAnnotations.Schema.TableAttribute("RPT_GOODS")]
    [System.Xml.Serialization.XmlRoot("RPT_GOODS")]
    public class RptGoodsEntity : BaseRptEntity
    {
        [XmlIgnore]
        public virtual ICollection<RptGoodsFactEntity> RptGoodsFacts { get; set; }

        [XmlElement("RPT_GOODS_FACT")]
        [NotMapped]
        public virtual List<RptGoodsFactEntity> RptGoodsFactsXML
        {
            get
            {
                // Keeps the collection's order with no sorting. A null collection returns null, so
                // no fact elements are written.
                return RptGoodsFacts?.ToList();
            }
            // Assignment always throws. Change RptGoodsFacts instead.
            set { throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
    }
}
