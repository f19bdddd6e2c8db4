using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Pollutant with its identifiers and codes in the 2010, 2002, 344 and 913 reference versions.
    /// </summary>
    public class Pollutant : IPollutant
    {
        public String Id { get; set; }

        /// <summary>
        /// Идентификатор Загрязняющего вещёства 2010
        /// </summary>
        public String PolId { get; set; }

        /// <summary>
        /// Идентификатор Загрязняющего вещёства 2002
        /// </summary>
        public string PolId2002 { get; set; }

        /// <summary>
        /// Идентификатор Жидкости для газа
        /// </summary>
        public String Pol344Id { get; set; }

        /// <summary>
        /// Pol913Id refers to the 913 reference version, alongside PolId, PolId2002 and Pol344Id.
        /// </summary>
        public String Pol913Id { get; set; }

        /// <summary>
        /// Код ЗВ
        /// </summary>
        public Int32? PolCode { get; set; }

        /// <summary>
        /// Код ЗВ в формате строки
        /// </summary>
        public String PolCodeStr { get; set; }

        /// <summary>
        /// Наименование ЗВ
        /// </summary>
        public String PolName { get; set; }

        /// <summary>
        /// Код ЗВ 2002
        /// </summary>
        public String PolCode2002Str { get; set; }

        /// <summary>
        /// Наименование ЗВ 2002
        /// </summary>
        public String PolName2002 { get; set; }

        /// <summary>
        /// ПДВ
        /// </summary>
        public Decimal Pdv { get; set; }

        /// <summary>
        /// ВСВ
        /// </summary>
        public Decimal Vsv { get; set; }

        /// <summary>
        /// НПДВ
        /// </summary>
        public Decimal NPdv { get; set; }

        /// <summary>
        /// Код ЗВ
        /// </summary>
        public Int32? PolCode344 { get; set; }

        /// <summary>
        /// Наименование ЗВ
        /// </summary>
        public String PolName344 { get; set; }

        /// <summary>
        /// Дата
        /// </summary>
        public DateTime? Date { get; set; }

        /// <summary>
        /// Дата
        /// </summary>
        public String DateStr { get; set; }

        /// <summary>
        /// Класс   
        /// </summary>
        public Byte? Class { get; set; }
    }
}
