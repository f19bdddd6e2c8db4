namespace PelveRel.View.Finder
{
    /// <summary>
    /// Тип справочника в окне поиска (ViewModelFindPollution.PollutionType): 3 - отходы, поиск по коду и наименованию
    /// </summary>
    public enum PollutionViewFindType
    {
        WasteDocCtrl = 3
    }
}
