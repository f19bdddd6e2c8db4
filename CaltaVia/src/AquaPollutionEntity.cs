using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// Загрязняющие вещества в ВО
    /// </summary>
    [Table("R_AQUA_POLUTION")]
    public class AquaPollutionEntity
    {
        #region Properties

        /// <summary>
        /// Primary key referenced by AQUA_ID in R_AQUA_344MAP; its length must stay in step with
        /// that composite key column.
        /// </summary>
        [Key, StringLength(32), Column("AQUA_ID")]
        public string Id { get; set; }

        /// <summary>
        /// Наименование загрязняющего вещества 
        /// </summary>
        [Required, MaxLength(450), Column("AQP_NAME")]
        public string Name { get; set; }

        /// <summary>
        /// Код по РФИ
        /// </summary>
        [Required, Column("AQP_CODE_RFI")]
        public int CodeRfi { get; set; }

        /// <summary>
        /// Дата начала использования кода в РФИ
        /// </summary>
        [Column("AQP_BDATE_RFI")]
        public DateTime? BDateRfi { get; set; }

        /// <summary>
        /// Дата окончания использования кода в РФИ
        /// </summary>
        [Column("AQP_EDATE_RFI")]
        public DateTime? EDateRfi { get; set; }

        /// <summary>
        /// ПДК, мг/дм3
        /// </summary>
        [MaxLength(120), Column("AQP_PDK")]
        public string Pdk { get; set; }

        /// <summary>
        /// ЛПВ
        /// </summary>
        [MaxLength(100), Column("AQP_LPV")]
        public string Lpv { get; set; }

        /// <summary>
        /// Методика измерений
        /// </summary>
        [MaxLength(100), Column("AQP_AMETHOD")]
        public string Amethod { get; set; }

        /// <summary>
        /// КАС номер 
        /// </summary>
        [MaxLength(60), Column("AQP_CAS_NUM")]
        public string CasNum { get; set; }

        /// <summary>
        /// Вид гидрохимического стандарта
        /// </summary>
        [Column("AQP_CODE_STAT")]
        public int? CodeStat { get; set; }

        /// <summary>
        /// Группа
        /// </summary>
        [MaxLength(50), Column("AQP_GROUP")]
        public string Group { get; set; }

        /// <summary>
        /// Организаця устанавливывающая норму
        /// </summary>
        [MaxLength(300), Column("AQP_FIRM_NAME")]
        public string FirmName { get; set; }

        /// <summary>
        /// Класс опасности 
        /// </summary>
        [Column("AQP_DCLASS")]
        public byte? DClass { get; set; }

        #endregion
    }
}
