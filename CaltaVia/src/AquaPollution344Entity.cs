using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Загрязняющие вещества в ВО списка ПНВ
    /// </summary>
    [Table("R_AQUA_POL_344")]
    public class AquaPollution344Entity
    {
        /// <summary>
        /// ИД загрязняющего вещества в ВО
        /// </summary>
        [Key, StringLength(32), Column("AQUA344_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Наименование загрязняющего вещества в ВО
        /// </summary>
        [Required, MaxLength(255), Column("AQP344_NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Код загрязняющего вещества в ВО
        /// </summary>
        [Required, Column("AQP344_CODE")]
        public int Code { get; set; }

        /// <summary>
        /// Признак загрязняющего вещества в ВО из Приложения № 1 к Постановлению Правительства РФ от 16.11.2019 № 1467
        /// Если вдруг нужно будет отображать историю, то крайним pdnv = 1 и distinct
        /// </summary>
        [Required, Column("IS_AQP2016")]
        public bool IsAQP2016 { get; set; }

        /// <summary>
        /// ИД загрязняющего вещества в ВО из Постановления 2016 года 
        /// </summary>
        [Column("AQUA2016_ID"), StringLength(32)]
        public string Aqua2016Id { get; set; }

        /// <summary>
        /// Загрязняющее вещество в ВО из Постановления 2016 года
        /// </summary>
        [ForeignKey("Aqua2016Id")]
        public virtual AquaPollution344Entity AquaPollution344 { get; set; }
    }
}
