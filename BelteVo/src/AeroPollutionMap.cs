namespace BelteVo
{
    /// <summary>
    /// Links an air pollutant to its entry in the AERO344 table.
    /// </summary>
    internal class AeroPollutionMap : IAeroPollutionMap
    {
        /// <summary>
        /// Идентификатор загрязнения АЗВ
        /// </summary>
        public string AERO_ID { get; set; }

        /// <summary>
        /// Идентификатор вещества АЗВ из таблицы AERO344
        /// </summary>
        public string AERO344_ID { get; set; }

        public bool IS_AP2016 { get; set; }
    }
}
