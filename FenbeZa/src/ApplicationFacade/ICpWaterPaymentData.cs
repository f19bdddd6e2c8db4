/*
 * Describes a water payment row as passed to ICpWaterPaymentLogic create and update. It holds an
 * id and line number, WoLim, coefficients, MgFon, an address, and links by CpTotalOkatoId and
 * CObjectId.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpWaterPaymentData
    {
        /// <summary>
        /// Id
        /// </summary>
        string Id { get; set; }
        /// <summary>
        ///  номер строки
        /// </summary>
        short LineNum { get; set; }
        byte WoLim { get; set; }
        decimal CfEsWt { get; set; }
        decimal CfPa { get; set; }
        decimal CfPi { get; set; }
        decimal? MgFon { get; set; }
        string LocAddr { get; set; }
        string CpTotalOkatoId { get; set; }
        string CObjectId { get; set; }
   
    }
}
