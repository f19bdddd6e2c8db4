using System;

namespace BelteVo
{
    /// <summary>
    /// Payment rates for one water pollutant, valid between AQ_BEGIN_DATE and AQ_END_DATE.
    /// </summary>
    internal class AquaPayEntity
    {
        /// <summary>
        /// Дата начала периода привязки
        /// </summary>
        public DateTime AQ_BEGIN_DATE { get; set; }

        /// <summary>
        /// Дата конца периода привязки
        /// </summary>
        public DateTime AQ_END_DATE { get; set; }

        /// <summary>
        /// Норматив платы за сброс загрязняющего вещества в пределах допустимого
        /// Норматив платы за сброс загрязняющего вещества в пределах временно разрешенного сброса
        /// </summary>
        public double AQ_NPDVPAY { get; set; }

        /// <summary>
        /// Норматив платы за сброс загрязняющего вещества в пределах установленного лимита
        /// </summary>
        public double AQ_NVSVPAY { get; set; }

        /// <summary>
        /// Идентификатор загрязнения ГРЗВ
        /// </summary>
        public string AQUAPOLLUTION_ID { get; set; }
    }
}
