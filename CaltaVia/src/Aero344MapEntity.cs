using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Таблица соответствия загрязняющих атмосферу веществ списку ПНВ
    /// Если вдруг нужно будет отображать историю, то крайним pdnv = 1 и distinct
    /// </summary>
    [Table("R_AERO_344MAP")]
    public class Aero344MapEntity
    {
        /// <summary>
        /// Aero_id FM Pollution расширенного списка (невалидный ключ)
        /// </summary>
        [Key, Column("AERO_ID", Order = 0), StringLength(32)]
        public string AeroPollutionId { get; set; }
        /// <summary>
        /// Navigation to the extended-list pollutant; AeroPollutionId is both part of the composite
        /// key and the foreign key, so a mapping row cannot exist without that pollutant row.
        /// </summary>
        [ForeignKey("AeroPollutionId")]
        public virtual AeroPollutionEntity AeroPollution { get; set; }

        /// <summary>
        ///  ИД FM Загрязняющие вещества в атмосферном воздухе списка ПНВ (валидный ключ)
        /// </summary>
        [Key, Column("AERO344_ID", Order = 1), StringLength(32)]
        public string AeroPollution344Id { get; set; }
        /// <summary>
        /// Second half of the composite key, so the same pair can be stored only once; BeginDate is
        /// not in the key, so a pair cannot carry two start dates.
        /// </summary>
        [ForeignKey("AeroPollution344Id")]
        public virtual AeroPollution344Entity AeroPollution344 { get; set; }

        ///<summary>
        /// Дата начала действия 
        ///</summary>
        [Column("AMP_BEGIN_DATE"), Required]
        public DateTime BeginDate { get; set; }
    }
}
