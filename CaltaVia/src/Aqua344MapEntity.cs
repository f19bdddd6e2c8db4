using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Таблица соответствия загрязняющих вещества в водном объекте списку ПНВ
    /// Если вдруг нужно будет отображать историю, то крайним pdnv = 1 и distinct
    /// </summary>
    [Table("R_AQUA_344MAP")]
    public class Aqua344MapEntity
    {
        /// <summary>
        /// Aqua_id FM Aqua_Pollution расширенного списка (невалидный ключ)
        /// </summary>
        [Key, Column("AQUA_ID", Order = 0), StringLength(32)]
        public string AquaPollutionId { get; set; }
        /// <summary>
        /// Navigation to the extended-list water pollutant; AquaPollutionId is both part of the
        /// composite key and the foreign key, so a mapping row needs an existing pollutant row.
        /// </summary>
        [ForeignKey("AquaPollutionId")]
        public virtual AquaPollutionEntity AquaPollution { get; set; }

        /// <summary>
        ///  ИД FM Загрязняющие вещества в составе сбросов списка ПНВ (валидный ключ)
        /// </summary>
        [Key, Column("AQUA344_ID", Order = 1), StringLength(32)]
        public string AquaPollution344Id { get; set; }
        /// <summary>
        /// Second half of the composite key, so each pair appears once; BeginDate is outside the
        /// key, so a pair cannot have two start dates.
        /// </summary>
        [ForeignKey("AquaPollution344Id")]
        public virtual AquaPollution344Entity AquaPollution344 { get; set; }

        ///<summary>
        /// Дата начала действия 
        ///</summary>
        [Column("AQMP_BEGIN_DATE"), Required]
        public DateTime BeginDate { get; set; }
    }
}
