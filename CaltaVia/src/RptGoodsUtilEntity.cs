/*
 * Maps RPT_GOODS_UTIL, a recycling-standard report that inherits its common report fields from
 * BaseRptEntity and owns the report lines.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
	/// <summary>
	/// Отчет о выполнении нормативов утилизации
	/// </summary>
	[Table("RPT_GOODS_UTIL")]
	[XmlRoot("RPT_GOODS_UTIL")]
	public class RptGoodsUtilEntity :BaseRptEntity
	{
		[XmlIgnore]
		public virtual ICollection<RptGoodsUtilFactEntity> RptGoodsUtilFacts { get; set; }

		[NotMapped]
		[XmlElement("RPT_GOODS_UTIL_FACT")]
		public virtual List<RptGoodsUtilFactEntity> RptGoodsUtilFactsXML
		{
			// Copies the lines into a new list on each read, and XmlSerializer writes each one as
			// a repeated RPT_GOODS_UTIL_FACT element with no wrapper. A null collection writes
			// none.
			get { return RptGoodsUtilFacts != null ? RptGoodsUtilFacts.ToList() : null; }
			set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
		}
	}
}
