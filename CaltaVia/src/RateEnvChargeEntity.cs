/*
 * Maps an R_RATE_ENV_CHARGE reference row: a charge rate for one year and one goods-pack group,
 * with the group reachable through GrpGoodsPack.
 */
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace CaltaVia
{
    [Table("R_RATE_ENV_CHARGE")]
    public class RateEnvChargeEntity
    {
        [Key]
        [StringLength(32)]
        [Column("REC_ID")]
        public string Id { get; set; }

        [Required]
        [Column("REC_YEAR")]
        public short Year { get; set; }

        [Required]
        [Column("CHARGE_RATE")]
        public decimal Rate { get; set; }

        /// <summary>
        /// Numeric group key that joins to GrpGoodsPackEntity through the navigation below.
        /// </summary>
        [Required]
        [Column("GROUP_ID")]
        public short GroupId { get; set; }
        
        [ForeignKey("GroupId")]
        public virtual GrpGoodsPackEntity GrpGoodsPack { get; set; }
    }
}
