using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    /// <summary>
    /// КБК
    /// </summary>

    [Table("R_BUDGET_CLASS_CODE")]
    public class BudgetClassCodeEntity
    {
        /// <summary>
        /// ИД КБК
        /// </summary>
        [Key, Column("BCC_ID"), StringLength(32)]
        public string Id { get; set; }

        /// <summary>
        /// Код КБК
        /// </summary>
        [Required, Column("BCC_CODE"), StringLength(20)]
        public string Code { get; set; }

        /// <summary>
        /// Наименование
        /// </summary>
        [Required, Column("BCC_NAME"), MaxLength(255)]
        public string Name { get; set; }


        /// <summary>
        /// Вид бюджета
        /// </summary>
        [Required, Column("BUDGET_KIND")]
        public byte BudgetKind { get; set; }


        /// <summary>
        /// Дата начала действия
        /// </summary>
        [Column("BCC_BEGIN")]
        public DateTime? Begin { get; set; }


        /// <summary>
        /// Дата окончания действия
        /// </summary>
        [Column("BCC_END")]
        public DateTime? End { get; set; }
    }
}
