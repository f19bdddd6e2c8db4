/*
 * Extends ICObjectBaseData with water object fields; IWaterObjectLogic.CreateOrUpdate takes it as
 * input.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface IWaterObjectData : ICObjectBaseData
    {
        decimal? LimG { get; set; }
        decimal? SVLimG { get; set; }
        string WaterPurposeId { get; set; }
        string WaterSpeciesId { get; set; }
    }
}
