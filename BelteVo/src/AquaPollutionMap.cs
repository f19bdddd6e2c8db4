namespace BelteVo
{
    /// <summary>
    /// Links a water pollutant to its entry in the AQUA344 table.
    /// </summary>
    internal class AquaPollutionMap : IAquaPollutionMap
    {
        /// <summary>
        /// Идентификатор загрязнения ГРЗВ
        /// </summary>
        public string AQUA_ID { get; set; }

        /// <summary>
        /// Идентификатор вещества ГРЗВ из таблицы AQUA344
        /// </summary>
        public string AQUA344_ID { get; set; }

        public bool IS_AQP2016 { get; set; }
    }
}
