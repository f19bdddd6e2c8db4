using System;
using System.Data.Common;
using System.Dynamic;

namespace BelneVia.Model
{
    /// <summary>
    /// Organisation details for page 2. The codes are kept as strings, so leading zeros stay as
    /// they are and nothing is checked or converted here.
    /// </summary>
    public class Page2TPDocRow
    {
        /// <summary>
        /// Краткое название организации
        /// </summary>
        public string FName { get; set; }

        /// <summary>
        /// Полное название организации
        /// </summary>
        public string SName { get; set; }

        /// <summary>
        /// Головная организация
        /// </summary>
        public string ParentId { get; set; }

        /// <summary>
        /// Фактический адрес
        /// </summary>
        public string PostAddr { get; set; }

        /// <summary>
        /// ОКПО код 
        /// </summary>
        public string Okpo { get; set; }

        /// <summary>
        /// ОКАТО код 
        /// </summary>
        public string Okato { get; set; }

        /// <summary>
        /// ОКВЭД код 
        /// </summary>
        public string Okved { get; set; }

        /// <summary>
        /// ОГРН код 
        /// </summary>
        public string Ogrn { get; set; }

        /// <summary>
        /// ИНН код
        /// </summary>
        public string Inn { get; set; }

        /// <summary>
        /// Прекращение выполнения работ в сфере сбора, обработки и вывоза ТКО
        /// </summary>
        public bool RptClose { get; set; }

        /// <summary>
        /// Количество случаев оказания экспертной оценки фактического физического состояния сооружений по обезвреживанию и размещению / захоронению твердых коммунальных отходов (в том числе консервация или ликвидация СУЗ)
        /// </summary>
        public short? NExpDispFasil { get; set; }

        /// <summary>
        /// Количество случаев выдачи заключений об оценке физического состояния, не соответствующих требованиям природоохранного законодательства Российской Федерации
        /// </summary>
        public short? NExpBadDispFasil { get; set; }

        /// <summary>
        /// Площадь земли, на которых (или на части которых) расположены сооружения по обезвреживанию и размещению / захоронению твердых коммунальных отходов, в отношении которой вынесено заключение об оценке физического состояния
        ///  
        /// </summary>
        public decimal? SExpDispFasil { get; set; }

        /// <summary>
        /// Номер телефона
        /// </summary>
        public string Phone { get; set; }

        /// <summary>
        /// Должность исполнителя
        /// </summary>
        public string Official { get; set; }

        /// <summary>
        /// ФИО исполнителя
        /// </summary>
        public string FioOfficial { get; set; }

        /// <summary>
        /// Дата создания
        /// </summary>
        public DateTime? CreateDate { get; set; }

        /// <summary>
        /// Год, используемый при истечении валидности ОКТМО
        /// </summary>
        public short? DocYear { get; set; }

    }

    /// <summary>
    /// Строка данных по ОКВЭД
    /// </summary>
    public class Page2TPOkved
    {
        /// <summary>
        /// ИД из таблицы okved
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Код ОКВЭД
        /// </summary>
        public string Code { get; set; }
    }
}
