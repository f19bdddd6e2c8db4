/*
 * Carries one year's LimitTR for a pollution on an object and territory, as plain properties
 * without logic.
 */
namespace BelteVo
{
    public class DocWasteTrLimitYear : IDocWasteTrLimitYear
    {
        public int LimYear { get; set; }
        public double LimitTR { get; set; }
        public string POL_ID { get; set; }
        public string OBJ_ID { get; set; }
        public string OBJ_TERID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public byte WSTYPE { get; set; }
}
}
