namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>Интерфейс для карточки объекта, оказывающего негативное воздействие на окружающую среду </summary>
    public interface ICObjectData : ICObjectBaseData
    {
        byte? DeclCategory { get; set; }
        byte? EnvMonLevel { get; set; }
        string ProgIECtrl { get; set; }
        string UseWaterRec { get; set; }
        string EnvMonitor { get; set; }
        /// <summary>Информация об объекте НЕ внесена в ГРОС</summary>
        bool? NotRegObj { get; set; }
    }
}
