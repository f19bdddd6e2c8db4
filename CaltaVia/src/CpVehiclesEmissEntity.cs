using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Выбросы от автотранспортных средств
    /// </summary>
    [Table("CP_VEHICLES_EMISS")]
    public class CpVehiclesEmissEntity
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("VCE_ID")]
        [XmlIgnore]
        public string Id { get; set; }



        /// <summary>
        /// номер строки в XML
        /// </summary>
        [Required]
        [Column("LINE_NUM")]
        [XmlIgnore]
        public short LineNum { get; set; }



        /// <summary>
        /// Выбросы автотранспорта в пересчете на ОВП
        /// </summary>
        [NotMapped]
        public decimal? S_VEMISS {
            get
            {
                // Null only when the collection is not loaded or not set. Then
                // ShouldSerializeS_VEMISS leaves the element out.
                if (CpVehiclesEmissFacts != null)
                {
                    // Sum over nullable values skips nulls; an empty collection gives 0 rather
                    // than null, so the element is still written. Example: facts of 1.5, null and
                    // 2 give 3.5.
                    return CpVehiclesEmissFacts.Sum(t => t.SVEmiss);
                }
                else
                    return null;
            }
            set
            {
                // The setter lets XmlSerializer see the property; assigning to it always throws.
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeS_VEMISS()
        {
            // Tied to the getter: true whenever CpVehiclesEmissFacts is non-null, even when that
            // collection is empty.
            return S_VEMISS.HasValue;
        }




        #region Foreign keys

        /// <summary>
        /// Идентификатор ОКАТО
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CpTotalOkatoId { get; set; }
        /// <summary>
        /// Идентификатор ОКАТО
        /// </summary>
        [ForeignKey("CpTotalOkatoId")]
        [XmlIgnore]
        public virtual CpTotalOkatoEntity CpTotalOkato { get; set; }

        /// <summary>
        /// Идентификатор Юридического лица
        /// </summary>
        [StringLength(32)]
        [XmlElement("ID_EO")]
        public string CObjectId { get; set; }
        /// <summary>
        /// Идентификатор Юридического лица
        /// </summary>
        [ForeignKey("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }


        /// <summary>
        /// Коллекция Работа по выбросам автоТС
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpVehiclesEmissFactEntity> CpVehiclesEmissFacts { get; set; }
        /// <summary>
        /// Коллекция  Работа по выбросам автоТС
        /// </summary>
        [NotMapped]
        [XmlElement("VEHICLES_EMISS_FACT")]
        public virtual List<CpVehiclesEmissFactEntity> CpVehiclesEmissFactsXML
        {
            get
            {
                if (CpVehiclesEmissFacts != null)
                {
                    // Sorted by LineNum so the VEHICLES_EMISS_FACT elements come out in line order
                    // regardless of the order the collection was loaded in. Equal LineNum values
                    // keep their loaded order.
                    return CpVehiclesEmissFacts.OrderBy(t => t.LineNum).ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        #endregion
    }
}
