/*
 * Carries one year's three waste limits, LimitSY, LimitSE and LimitTP, for a pollution on an
 * object and territory, as plain properties without logic.
 */
namespace BelteVo
{
    public class DocWasteLimitYear : IDocWasteLimitYear
    {
        public int LimYear { get; set; }
        public double LimitSY { get; set; }
        public double LimitSE { get; set; }
        public double LimitTP { get; set; }
        public string POL_ID { get; set; }
        public string OBJ_ID { get; set; }
        public string OBJ_TERID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public byte WSTYPE { get; set; }
    }
}
