/*
 * Holds one record of flat values under the IApgPolluter contract: string ids, integer and boolean
 * flags, and double quantities. It has no behaviour or checks. Each property is an auto-property,
 * so ids start as null, numbers as 0 and flags as false until a caller sets them.
 */
namespace BelteVo {
    class ApgPolluter : IApgPolluter {
        public string APG_ID { get; set; }
        public string ORG_ID { get; set; }
        public string OBJ_ID { get; set; }
        public int APG_TYPE { get; set; }
        public int APG_PLAN_STOP { get; set; }
        public bool APG_INITIAL_DEV { get; set; }
        public bool APG_REG_SYS { get; set; }
        public double APG_OUTPUT { get; set; }
        public double APG_BURNING { get; set; }
        public double APG_SCOPE_SUPP { get; set; }
        public double APG_VC_NONHC { get; set; }
        public double FACT_APG_FACTOR { get; set; }
        public double APG_STOTAL { get; set; }
        public double APG_STK { get; set; }
        public double APG_STOTAL_I { get; set; }
        public double APG_STK_I { get; set; }
        public double APG_BURNING_ZLE { get; set; }
        public double APG_BURNING_ZM { get; set; }
        public double APG_DEPL_LEV { get; set; }
        public double APG_SUM_EXPENSES { get; set; }
        public double APG_YEAR_OUTPUT { get; set; }
        public double APG_STOTAL_WOREG_SYS { get; set; }
    }

}
