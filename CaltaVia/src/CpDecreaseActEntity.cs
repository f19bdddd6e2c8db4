/*
 * Maps a CP_DECREASE_ACT row that holds an optional decrease sum. The row is tied to a
 * CpTotalOkatoEntity and to a budget classification code. In XML the code appears through the
 * read-only KBK property, which reads the Code of the loaded BudgetClassCode.
 */
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace CaltaVia
{
    [Table("CP_DECREASE_ACT")]         
    public class CpDecreaseActEntity
    {
        [Key]
        [StringLength(32)]
        [Column("CDA_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// KBK is not a column. Its getter needs BudgetClassCode to be loaded, or reading it
        /// throws. The setter exists because XmlSerializer only writes public read/write
        /// properties. Any assignment throws, so deserializing a KBK element fails.
        /// </summary>
        [NotMapped]
        public string KBK { get { return BudgetClassCode.Code; } set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); } }

        [Column("SUM_DECR_ACT")]
        [XmlElement("SUM_DECR_ACT")]
        public decimal? Sum { get; set; }
        public bool ShouldSerializeSum()
        {
            return Sum != null;
        }


        /// <summary>
        /// Both foreign keys below are required and kept out of the XML, so each act must belong to
        /// an OKATO total and name a budget code.
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CpTotalOkatoId { get; set; }
        [ForeignKey("CpTotalOkatoId")]
        [XmlIgnore]
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string BudgetClassCodeId { get; set; }
        [ForeignKey("BudgetClassCodeId")]
        [XmlIgnore]
        public virtual BudgetClassCodeEntity BudgetClassCode { get; set; }
    }
}
