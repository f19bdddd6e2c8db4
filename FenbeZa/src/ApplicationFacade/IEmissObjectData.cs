namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Emission source, with size and exhaust gas flow attributes added to the base object data.
    /// </summary>
    public interface IEmissObjectData : ICObjectBaseData
    {
        /// <summary>
        /// Вид объекта
        /// </summary>
        byte? EOType { get; set; }
        /// <summary>
        /// Высота, м
        /// </summary>
        decimal? Height { get; set; }
        /// <summary>
        /// Диаметр, м
        /// </summary>
        int? Diameter { get; set; }
        /// <summary>
        /// Длина, м
        /// </summary>
        int? Length { get; set; }
        /// <summary>
        /// Ширина, м
        /// </summary>
        int? Width { get; set; }
        /// <summary>
        /// Темп. ГВС, оС
        /// </summary>
        decimal? TempGVS { get; set; }
        /// <summary>
        /// Скор. ГВС, м/с
        /// </summary>
        decimal? SpeedGVS { get; set; }
        /// <summary>
        /// Объем ГВС, куб.м/с
        /// </summary>
        decimal? VolumeGVS { get; set; }
        /// <summary>
        /// Процент ПНГ в ПГ
        /// </summary>
        decimal? PercPng { get; set; }
        decimal? MogCO2 { get; set; }
    }
}
