using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Search result row for choosing pollutants; IsChecked and IsExists hold the selection and
    /// whether the pollutant is already stored.
    /// </summary>
    public class PollutionFinder : IPollutionFinder
    {
        /// <summary>
        /// Идентификатор Загрязняющего вещества
        /// </summary>
        public String Id { get; set; }

        /// <summary>
        /// Идентификатор жидкости для газа
        /// </summary>
        public String Id344 { get; set; }

        /// <summary>
        /// Id913 refers to the 913 reference version; its code and name are Code913 and Name913.
        /// </summary>
        public String Id913 { get; set; }

        /// <summary>
        /// Код ЗВ
        /// </summary>
        public Int32 Code { get; set; }

        /// <summary>
        /// Код ЗВ в формате строки
        /// </summary>
        public String CodeStr { get; set; }

        /// <summary>
        /// Наименование ЗВ
        /// </summary>
        public String Name { get; set; }

        /// <summary>
        /// Код ЗВ
        /// </summary>
        public Int32? Code344 { get; set; }

        /// <summary>
        /// Наименование ЗВ
        /// </summary>
        public String Name344 { get; set; }

        /// <summary>
        /// Код ЗВ 2002
        /// </summary>
        public Int32? Code913 { get; set; }

        /// <summary>
        /// Наименование ЗВ 2002
        /// </summary>
        public String Name913 { get; set; }

        /// <summary>
        /// Дата начала действия справочника
        /// </summary>
        public DateTime? MapBeginDate { get; set; }

        /// <summary>
        /// Класс   
        /// </summary>
        public Byte? Class { get; set; }

        /// <summary>
        /// Признак что отмечен
        /// </summary>
        public Boolean IsChecked { get; set; }

        /// <summary>
        /// Признак что в базе уже существуует
        /// </summary>
        public Boolean IsExists { get; set; }
    }

}
