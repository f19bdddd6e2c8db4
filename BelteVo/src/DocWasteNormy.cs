/*
 * Holds one year's WsNormy value for a pollution on an object, as plain properties with no checks
 * or behaviour.
 */
namespace BelteVo
{
    // от сущности "Норматив использования, обезвреживания" 
    public class DocWasteNormy : IDocWasteNormy
    {
        public int WsnYear { get; set; }
        public double WsNormy { get; set; }
        // Норматив обезвреживания (5) 
        public string OBJ_ID { get; set; }
        public string POL_ID { get; set; }
        public string NONE_FKKO_NAME { get; set; }
        public byte WSTYPE { get; set; }
    }
}
