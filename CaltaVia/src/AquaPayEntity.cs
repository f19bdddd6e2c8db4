using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Плата за сбросы 344 ПНВ (вода)
    /// На основании приказа "Об утверждении ставок платы за сбросы ... в водные объекты загрязняющих веществ ..."
    /// </summary>
    [Table("R_AQUA_PAY")]
    public class AquaPayEntity
    {
        /// <summary>
        /// ИД таблицы
        /// </summary>
        [Key, StringLength(32), Column("AQUA_PAY_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Дата начала действия ставок
        /// </summary>
        [Required, Column("AQP_DATE")]
        public DateTime Date { get; set; }

        /// <summary>
        /// Ставка платы за сбросы основных загрязняющих веществ
        /// </summary>
        [Column("AQP_NPDV_PAY")]
        public decimal? NpdvPay { get; set; }

        /// <summary>
        /// Ставка платы за сбросы загрязняющих веществ сверх установленных нормативов
        /// </summary>
        [Column("AQP_NVSV_PAY")]
        public decimal? NvsvPay { get; set; }

        /// <summary>
        /// Реквизиты документа (Приказ, Закон) - Расширение присвоено на основании расширения документа
        /// </summary>
        [MaxLength(255), Column("ORD_NUM")]
        public string OrdNum { get; set; }

        /// <summary>
        /// Дата окончания действия ставок
        /// </summary>
        [Column("AQP_END_DATE")]
        public DateTime? EndDate { get; set; }

        /// <summary>
        /// ИД FM Загрязняющие вещества в составе сбросов списка ПНВ (валидный ключ)
        /// </summary>
        [Required, Column("AQUA344_ID"), StringLength(32)]
        public string AquaPollution344Id { get; set; }
        /// <summary>
        /// Required foreign key: every water rate row points to one listed pollutant, and several
        /// rows for the same pollutant differ by Date and EndDate.
        /// </summary>
        [ForeignKey("AquaPollution344Id")]
        public virtual AquaPollution344Entity AquaPollution344 { get; set; }
    }
}
