using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Загрязняющие вещества в атмосферном воздухе списка ПНВ
    /// Список загрязняющих веществ в атмосферном воздухе, для которых установлены нормативы допустимых выбросов, ПДК и (или) ОБУВ
    /// </summary>
    [Table("R_AERO_POL_344")]
    public class AeroPollution344Entity
    {
        /// <summary>
        /// ИД загрязняющего вещества в атмосферном воздухе
        /// </summary>
        [Key, StringLength(32), Column("AERO344_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Наименование Загрязняющего вещества в атмосферном воздухе
        /// MAX MB_NAME_LEN
        /// </summary>
        [Required, MaxLength(255), Column("AP344_NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Код Загрязняющего вещества в атмосферном воздухе
        /// </summary>
        [Required, Column("AP344_CODE")]
        public int Code { get; set; }

        /// <summary>
        /// Признак загрязняющего вещества в атмосферном воздухе из Приложения № 1 к Постановлению Правительства РФ от 16.11.2019 № 1467
        /// Если вдруг нужно будет отображать историю, то крайним pdnv = 1 и distinct
        /// </summary>
        [Required, Column("IS_AP2016")]
        public bool IsAP2016 { get; set; }

        /// <summary>
        /// ИД загрязняющего вещества в атмосферном воздухе списка из Постановления 2016 года 
        /// </summary>
        [Column("AERO2016_ID"), StringLength(32)]
        public string Aero2016Id { get; set; }

        /// <summary>
        /// Загрязняющее вещество в атмосферном воздухе из  Постановления 2016 года
        /// </summary>
        [ForeignKey("Aero2016Id")]
        public virtual AeroPollution344Entity AeroPollution344 { get; set; }
    }
}
