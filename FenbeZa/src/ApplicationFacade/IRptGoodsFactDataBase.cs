/*
 * Declares the fields shared by goods facts. IRptGoodsFactData, IRptGoodsUtilFactData and
 * IRptCalcUtilFactData all extend it, so the same members exist on each.
 */
namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Базовые данные факта по товарам
    /// </summary>
    public interface IRptGoodsFactDataBase
    {
        string Id { get; set; }
        string RptId { get; set; }
        short? GroupId { get; set; }
        string PackMaterialId { get; set; }
        string OkpdId { get; set; }
        string TnvdId { get; set; }
        byte ProductType { get; set; }
        string UnitMeasureId { get; set; }
        decimal? GoodsValue { get; set; }
    }
}
