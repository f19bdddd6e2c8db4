namespace FenbeZa.BusinessLayer.BusinessEntities
{
    /// <summary>
    /// Вид строки отчета о товарах и упаковке (ProductType): 0 - товары, 1 - упаковка.
    /// </summary>
    public enum RptGoodsProductType
    {
        Goods = 0,
        PackGoods = 1
    }

    /// <summary>
    /// Объект обращения с отходами статьи платы (FRof): 0 - не указан (плата по нормативам
    /// организации, признаки IndSpec/IndZone вводятся в статье); 1 и 2 - свой и сторонний
    /// объект размещения; поле для обезвреживания не имеет СЗЗ.
    /// </summary>
    public enum WasteManagementObjectType
    {
        Unknown = 0,
        WasteField = 3
    }
}
