using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;
using DalsaZo;

namespace CaltaVia
{
    /// <summary>
    /// Сведения о реализуемых организационных мерах и технических мероприятиях.
    /// Программа снижения
    /// </summary>
    [Table ("OBJ_REDUCE_ACTION")]
    public class ObjReduceActionEntity
    {
        /// <summary>
        /// Id 
        /// </summary>
        [Key]
        [Column ("ORA_ID")]
        [XmlIgnore]
        [StringLength (32)]
        public string Id { get; set; }
        /// <summary>
        /// Наименование программы
        /// </summary>
        [Column ("ORA_PROG_NAME")]
        [Required]
        [StringLength (1024)]
        [XmlElement ("ORA_PROG_NAME")]
        public string ProgName { get; set; }
        /// <summary>
        /// Плановая дата начала реализации Программы
        /// </summary>
        [XmlIgnore]
        [Column ("ORA_PLAN_DATE_BEGIN")]
        public DateTime? PlanDateBegin { get; set; }

        /// <summary>
        /// PlanDateBegin is XmlIgnore, and this string stands in for it in the XML so the date is
        /// written in the CommonHelper.XMLDateFormat pattern instead of the serializer's default
        /// DateTime form. Because it is NotMapped, Entity Framework does not try to store it.
        /// </summary>
        [NotMapped]
        public string ORA_PLAN_DATE_BEGIN
        {
            get
            {
                // A null date returns null, so the ORA_PLAN_DATE_BEGIN element is omitted.
                if (PlanDateBegin.HasValue)
                    return PlanDateBegin.Value.ToString (CommonHelper.XMLDateFormat);
                else
                    return null;
            }
            // The setter only lets XmlSerializer include the property; deserializing a document
            // that contains this element throws.
            set
            {
                throw (new InvalidOperationException ("set добавлен только для корректной работы сериалайзера"));
            }
        }

        /// <summary>
        /// Плановая дата окончания реализации Программы
        /// </summary>
        [XmlIgnore]
        [Column ("ORA_PLAN_DATE_END")]
        public DateTime? PlanDateEnd { get; set; }

        /// <summary>
        /// This does the same formatting for the end date, with the same XML name as the database
        /// column.
        /// </summary>
        [NotMapped]
        public string ORA_PLAN_DATE_END
        {
            get
            {
                if (PlanDateEnd.HasValue)
                    return PlanDateEnd.Value.ToString (CommonHelper.XMLDateFormat);
                else
                    return null;
            }
            // Assigning this always throws, so it is serialize-only.
            set
            {
                throw (new InvalidOperationException ("set добавлен только для корректной работы сериалайзера"));
            }
        }

        /// <summary>
        /// Финансирование по Программе (тыс. руб., в ценах соответствующих лет)
        /// </summary>
        [Column ("ORA_CAPITAL_COST")]
        [XmlElement ("ORA_CAPITAL_COST")]
        public decimal? CapitalCost { get; set; }

        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeCapitalCost()

        {
            // Omits ORA_CAPITAL_COST when funding is not specified.
            return CapitalCost.HasValue;
        }

        /// <summary>
        /// Техническое направление Программы (координально-структурные, конструктивно-технологические, организационные мероприятия)
        /// 1 - организационные мероприятия (1 тип мер)
        /// 1,2 - конструктивнео-технологические меропрятия (1 и второй тип мер)
        /// 0 - совокупность мер (организационные + конструктивно-технологические)
        /// </summary>
        [Column ("ORA_ACT_DIRECT")]
        [XmlElement ("ORA_ACT_DIRECT")]
        public byte? ActDirect { get; set; }
        /// <summary>
        /// Сериализация
        /// </summary>
        /// <returns></returns>
        public bool ShouldSerializeActDirect()

        {
            // Omits ORA_ACT_DIRECT when no direction is set, so a null is not confused with the
            // value 0.
            return ActDirect.HasValue;
        }

        /// <summary>
        /// Id объекта
        /// </summary>
        [Column ("OBJ_ID")]
        [Required]
        [XmlIgnore]
        [StringLength (32)]
        public string CObjectId { get; set; }

        /// <summary>
        /// Объект
        /// </summary>
        [ForeignKey ("CObjectId")]
        [XmlIgnore]
        public virtual CObjectEntity CObject { get; set; }
    }
}
