using System;

namespace BelteVo
{
    /// <summary>
    /// Pay rate record for waste placement.
    /// </summary>
    class WastePayEntity
    {
        /// <summary>
        /// When set, the rate applies to one document only.
        /// </summary>
        public string WASTEPOLLUTION_ID { get; set; } //конкретное поле (если не NULL то только для конкретного документа), 
        public byte WP_CLASS { get; set; } //класс опасности отхода 
        public DateTime WP_DATE { get; set; } //время установки нормативов 
        public double WP_NORMPAY { get; set; } //норматив 
        public byte WP_INDTYPE { get; set; } //объект индивидуальный или сводный (0/1) 
        public byte WP_TKO { get; set; } //отходы ТКО 
    }
}
