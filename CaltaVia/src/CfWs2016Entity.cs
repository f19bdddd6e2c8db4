#region Using

using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

#endregion

namespace CaltaVia
{
    /// <summary>
    /// Коэффициенты вредности условий труда
    /// </summary>
    [Table("R_CFWS2016")]
    public class CfWs2016Entity
    {
        /// <summary> Id </summary>
        [Key]
        [StringLength(32)]
        [Column("CFW_ID")]
        public String Id { get; set; }

        /// <summary> Тип отрасли /1 – реабилитационные учреждения, 2 – специальные учреждения для лиц, нуждающихся в социальной помощи, 3 – домашние хозяйства с наемными работниками/ </summary>  
        [Required]
        [Column("WSDISP_TYPE")]
        public byte WsDispType { get; set; }

        /// <summary> Вид деятельности по общероссийскому классификатору видов экономической деятельности ОК 029-2014 (КДЕС Ред.2) </summary>  
        [Column("WSIND_TYPE")]
        public byte? WsIndType { get; set; }

        /// <summary> Вредные условия труда </summary>  
        [Required]
        [Column("WSTYPE")]
        public byte WsType { get; set; }

        /// <summary> Дата принятия документа </summary>  
        [Required]
        [Column("CFWS_DATE")]
        public DateTime Date { get; set; }

        /// <summary> Коэффициент вредности условий труда, отражающий уровень индивидуального регионального тарифа 2016 года, распространяемый на все отрасли и виды деятельности (кроме АПК) </summary>  
        [Required]
        [Column("CF_WS2016")]
        public decimal Value { get; set; }

        /// <summary> Реквизиты </summary>  
        [MaxLength(255)]
        [Column("ORD_NUM")]
        public string OrdNum { get; set; }
    }
}
