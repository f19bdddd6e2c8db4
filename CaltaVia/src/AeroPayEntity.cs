using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Плата за выбросы 344 ПНВ (атмосферный воздух)
    /// На основании приказа "Об утверждении ставок платы за выбросы ... в атмосферный воздух загрязняющих веществ ..."
    /// </summary>
    [Table("R_AERO_PAY")]
    public class AeroPayEntity
    {
        /// <summary>
        /// ИД таблицы
        /// </summary>
        [Key, StringLength(32), Column("AERO_PAY_ID")]
        public string Id { get; set; }

        #region реляционные ключи

        /// <summary>
        ///  ИД FM Загрязняющие вещества в атмосферном воздухе списка ПНВ (валидный ключ)
        /// </summary>
        [Column("AERO344_ID"), Required, StringLength(32)]
        public string AeroPollution344Id { get; set; }

        /// <summary>
        /// Each rate row belongs to exactly one listed air pollutant; AeroPollution344Id is
        /// Required, so EF rejects a rate saved without it.
        /// </summary>
        [ForeignKey("AeroPollution344Id")]
        public virtual AeroPollution344Entity AeroPollution344 { get; set; }

        #endregion реляционные ключи

        /// <summary>
        /// Дата начала действия ставок
        /// </summary>
        [Required, Column("AP_DATE")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Ставка платы за выбросы основных загрязняющих веществ
        /// </summary>
        [Column("AP_NPDV_PAY")]
        public decimal? NpdvPay { get; set; }

        /// <summary>
        /// Ставка платы за выбросы загрязняющих веществ сверх установленных нормативов
        /// </summary>
        [Column("AP_NVSV_PAY")]
        public decimal? NvsvPay { get; set; }

        /// <summary>
        /// Реквизиты документа (Приказ, Закон) - Расширение присвоено на основании расширения документа
        /// </summary>
        [MaxLength(255), Column("ORD_NUM")]
        public string OrdNum { get; set; } // ORD_NUM, //Доп.информация 

        /// <summary>
        /// Дата окончания действия ставок
        /// </summary>
        [Column("AP_END_DATE")]
        public DateTime? EndDate { get; set; }
    }
}
