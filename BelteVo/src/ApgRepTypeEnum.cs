namespace BelteVo
{
    /// <summary>
    /// Значения APG_TYPE источника загрязнения ПНГ.
    /// </summary>
    public enum ApgRepTypeEnum
    {
        /// <summary>
        /// Корректирующий отчет по справочнику АПГ (как TypeDoc 2 - корректирующий расчет).
        /// </summary>
        calcCorrR = 2
    }
}
