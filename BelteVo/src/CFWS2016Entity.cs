using System;

namespace BelteVo
{
    /// <summary>
    /// Coefficient value chosen by disposal type, waste type, hazard class and the date from which
    /// it applies.
    /// </summary>
    class CFWS2016Entity
    {
        public byte WSDISP_TYPE { get; set; } //тип переработки отхода 
        public byte WSIND_TYPE { get; set; } //тип отхода 
        public byte WSTYPE { get; set; } //класс опасности отхода 
        public DateTime CFWS_DATE { get; set; } //дата, с которой применимо новое значение CF_WS2016 
        public double CF_WS2016 { get; set; } //значение коэффициента 
        public string ORD_NUM { get; set; } //номер значения 
    }
}
