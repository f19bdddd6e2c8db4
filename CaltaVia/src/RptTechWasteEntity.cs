using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using DalsaZo;

namespace CaltaVia
{
    /// <summary>
    /// Таблица технологических нормативов ссылки на разрешения
    /// </summary>
    [Table("RPT_TECH_WASTE_DOCS")]
    public class RptTechWasteDocEntity
    {

        /// <summary>
        /// Идентификатор разрешения на обработки, обезвреживания и утилизации отходов
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("RPT_DOC_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        /// <summary>
        /// Идентификатор разрешения для exml
        /// </summary>
        [NotMapped]
        public string DOC_ID
        {
            // Doc is not null-checked. Serializing a row whose Doc navigation is not loaded
            // throws, even though DocId is Required. Unlike ID_LIC in RptMspWasteEntity, this
            // never yields null.
            get { return Doc.Id; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        /// <summary>
        /// Знак отсутствия данных за отчетный отрезок времени (0- данные есть, выполнены в полном объеме, 2 – данные не заполнены оператором; 3 – не заполняются, технологический норматив поставлен на постоянный режим в утвержденном разрешении; 4 – не заполняются в связи с наступлением срока очередного периода поставки технологических нормативов за 2 года согласно постановлению Правительства РФ от 12.03.2015г. №238; 5 – не заполняются, отсутствия оборотов за один или более месяц отчетного периода в размере и на объекте указанным в разрешении на обработку, обезвреживание и утилизацию отходов)
        /// </summary>
        [Column("SIGN_CONST")]
        [XmlElement("SIGN_CONST")]
        public byte SignConst { get; set; }

        /// <summary>
        /// Дата начала для данного разрешения в контексте Отчетности. Ex. Дата начала действия разрешения 2016-01-01. Год отчета 2017. Отчет по тех.нормативам за первое полугодие. 
        /// Тогда TWD_EXT_BDATE = 2017-01-01
        /// </summary>
        [Column("TWD_EXT_BDATE")]
        [XmlIgnore]
        public DateTime? ExtBDate { get; set; }

        /// <summary>
        /// The element name is TWD_EXT_BDATE, taken from the property name. Example: a permit valid
        /// from 2016-01-01, reported for the first half of 2017, has ExtBDate 2017-01-01, which is
        /// written in CommonHelper.XMLDateFormat.
        /// </summary>
        [NotMapped]
        public string TWD_EXT_BDATE
        {
            // A null start date leaves TWD_EXT_BDATE out of the output.
            get { return (ExtBDate.HasValue) ? ExtBDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }


        /// <summary>
        /// Дата окончания для данного разрешения в контексте Отчетности.
        /// </summary>
        [Column("TWD_EXT_EDATE")]
        [XmlIgnore]
        public DateTime? ExtEDate { get; set; }

        [NotMapped]
        public string TWD_EXT_EDATE
        {
            // A null end date leaves TWD_EXT_EDATE out. The start and end dates are independent,
            // so either one can appear alone.
            get { return (ExtEDate.HasValue) ? ExtEDate.Value.ToString(CommonHelper.XMLDateFormat) : null; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        #region Ссылка на разрешение
        /// <summary>
        /// Идентификатор разрешения
        /// </summary>
        [Column("DOC_ID")]
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string DocId { get; set; }

        /// <summary>
        /// Разрешение
        /// </summary>
        [ForeignKey("DocId")]
        [XmlIgnore]
        public virtual DocEntity Doc { get; set; }
        #endregion

        #region Ссылка на вложенный контейнер
        /// <summary>
        /// Идентификатор отчета
        /// </summary>
        [Column("RPT_ID")]
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string RptTechWasteId { get; set; }

        /// <summary>
        /// Отчет
        /// </summary>
        [ForeignKey("RptTechWasteId")]
        [XmlIgnore]
        public virtual RptTechWasteEntity RptTechWaste { get; set; }
        #endregion
    }

    /// <summary>
    /// Технологические нормативы отчета (к исполнению разрешения на обработку отходов)
    /// </summary>
    [Table("RPT_TECH_WASTE")]
    [XmlRoot("DOC_TECH_RPT")]
    public class RptTechWasteEntity : BaseRptEntity
    {
        /// <summary>
        /// Идентификатор отчет за отчетный период
        /// </summary>
        [NotMapped]
        public string DTR_ID 
        {
            // The report's own Id is repeated as the DTR_ID element so the root carries its
            // identifier in the XML.
            get { return this.Id; }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }

        #region перечень разрешений
        /// <summary>
        /// Коллекция разрешений (для сериализации в XML)
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<RptTechWasteDocEntity> RptTechWasteDocs { get; set; }

        /// <summary>
        /// Each permit link is written as a repeated TECH_RPT_DOCS element under DOC_TECH_RPT, with
        /// no wrapper element.
        /// </summary>
        [NotMapped]
        [XmlElement("TECH_RPT_DOCS")]
        public virtual List<RptTechWasteDocEntity> RptTechWasteDocsXML
        {
            // The list is unsorted and copied on each read, so changes to the result are not saved
            // to the collection.
            get { return (RptTechWasteDocs == null) ? null : RptTechWasteDocs.ToList(); }
            set { throw new InvalidOperationException("set добавлен только для корректной работы сериалайзера"); }
        }
        #endregion
    }
}
