using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;
using System.Linq;
using System.Xml.Serialization;

namespace CaltaVia
{
    /// <summary>
    /// Итоговые суммы по коду ОКАТО
    /// </summary>
    [Table("CP_TOTAL_OKATO")]
    public class CpTotalOkatoEntity
    {
        /// <summary>
        /// Идентификатор
        /// </summary>
        [Key]
        [StringLength(32)]
        [Column("TOK_ID")]
        [XmlIgnore]
        public string Id { get; set; }

        #region Поля соответствующие полям XML

        /// <summary>
        /// Код ОКАТО
        /// </summary>
        [NotMapped]
        [XmlElement("OKATO")]
        public string OkatoXML
        {
            get
            {   
                // Before report year 2014 the OKATO code is always written; from 2014 on the OKTMO
                // code is preferred, falling back to the OKATO code when OktmoCode is null. Needs
                // CalcPayment and Okato loaded, or this throws.
                if (CalcPayment.RptYear < 2014)
                    return Okato.Code;
                else
                    return Okato.OktmoCode != null ? Okato.OktmoCode : Okato.Code;
            }
            set
            {
                // The setter exists only so XmlSerializer includes the property; any attempt to
                // set it, including during deserialization, throws.
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }


        /// <summary>
        /// номер строки в XML
        /// </summary>
        [Required]
        [Column("LINE_NUM")]
        [XmlIgnore]
        public short LineNum { get; set; }

        /// <summary>
        /// коэффициента экологической ситуации для выбросов
        /// </summary>
        [Required]
        [Column("CF_ES_EM")]
        [XmlElement("CF_ES_EM")]
        public decimal CfEsEm { get; set; }

        /// <summary>
        /// коэффициента экологической ситуации для сбросов
        /// </summary>
        [Required]
        [Column("CF_ES_WS")]
        [XmlElement("CF_ES_WS")]
        public decimal CfEsWs { get; set; }


        /// <summary>
        /// КБК
        /// </summary>
        [NotMapped]
        public string KBK
        {
            get
            {
                // Needs BudgetClassCode loaded; the property has no XmlElement attribute, so it is
                // serialized under its own name KBK.
                return BudgetClassCode.Code;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Стоимость атмосферных выбросов/СПДВ
        /// </summary>
        [NotMapped]
        public decimal S_AIRPDV { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/ВССВ
        /// </summary>
        [NotMapped]
        public decimal S_AIRVSV { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/лимит
        /// </summary>
        [NotMapped]
        public decimal S_AIRLIM { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/СПДВ/АПГ
        /// </summary>
        [NotMapped]
        public decimal S_AIRPDV_APG { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/ВССВ/АПГ
        /// </summary>
        [NotMapped]
        public decimal S_AIRVSV_APG { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/лимит/АПГ
        /// </summary>
        [NotMapped]
        public decimal S_AIRLIM_APG { get; set; }

        /// <summary>
        /// Стоимость атмосферных выбросов/лимит/АПГ/ЗМ
        /// </summary>
        [NotMapped]
        public decimal S_AIRLIM_APG_ZM { get; set; }

        /// <summary>
        /// Стоимость выбросов автотранспорта
        /// </summary>
        [NotMapped]
        public decimal S_TRANSP { get; set; }

        /// <summary>
        /// Стоимость сбросов/ВС СПДС
        /// </summary>
        [NotMapped]
        public decimal S_WTPDS { get; set; }

        /// <summary>
        /// Стоимость сбросов/ВС ВССС
        /// </summary>
        [NotMapped]
        public decimal S_WTVSS { get; set; }

        /// <summary>
        /// Стоимость сбросов/ВС лимит
        /// </summary>
        [NotMapped]
        public decimal S_WTLIM { get; set; }
        /// <summary>
        /// Стоимость сбросов/ ПСВ лимит
        /// </summary>
        [NotMapped]
        public decimal S_WSINLIM { get; set; }
        /// <summary>
        /// Стоимость сбросов/ ПСВ превышение
        /// </summary>
        [NotMapped]
        public decimal S_WSNOLIM { get; set; }

        /// <summary>
        /// Сумма платежа, непревышающего ПДВ
        /// </summary>
        [NotMapped]
        public decimal S_NOPRIV {
            get
            {
                // The sum of all cost components except S_AIRLIM_APG_ZM, which is left out of this
                // total. Example: S_AIRPDV 100, S_TRANSP 20, S_WTPDS 30, everything else 0, gives
                // 150.
                return S_AIRPDV +
              S_AIRVSV +
              S_AIRLIM +
              S_AIRPDV_APG +
              S_AIRVSV_APG +
              S_AIRLIM_APG +
              S_TRANSP +
              S_WTPDS + S_WTVSS + S_WTLIM +
              S_WSINLIM + S_WSNOLIM;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");

            }
        }

        /// <summary>
        /// Итого к уплате
        /// </summary>
        [NotMapped]
        public decimal S_PAY
        {
            get
            {
                // A missing transfer counts as zero, so with S_NOPRIV 150, SAction 40, SSocial
                // null and SSewage 10 the result is 100. Nothing stops the result from going below
                // zero.
                return S_NOPRIV -
                (SAction ?? 0) -
                (SSocial ?? 0) -
                (SSewage ?? 0);
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Перечисленные по акциям
        /// </summary>
        [Column("S_ACTION")]
        [XmlElement("S_ACTION")]
        public decimal? SAction { get; set; }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeSAction()
        {
            // Omits the S_ACTION element when no value is set, instead of writing an empty nil
            // element.
            return SAction.HasValue;
        }

        /// <summary>
        /// Перечислено в счет оплаты социально-значимых объектов
        /// </summary>
        [Column("S_SOCIAL")]
        [XmlElement("S_SOCIAL")]
        public decimal? SSocial { get; set; }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeSSocial()
        {
            // Omits the S_SOCIAL element when there is no value.
            return SSocial.HasValue;
        }

        /// <summary>
        /// Перечислено в счет исполнения контракта
        /// </summary>
        [Column("S_SEWAGE")]
        [XmlElement("S_SEWAGE")]
        public decimal? SSewage { get; set; }

        /// <summary>
        /// условие сериализации
        /// </summary>
        public bool ShouldSerializeSSewage()
        {
            // Omits the S_SEWAGE element when there is no value.
            return SSewage.HasValue;
        }

        #endregion

        #region Foreign keys

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string CalcPaymentId { get; set; }
        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        [ForeignKey("CalcPaymentId")]
        [XmlIgnore]
        public virtual CalcPaymentEntity CalcPayment { get; set; }

        /// <summary>
        /// Идентификатор Код ОКАТО
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string OkatoId { get; set; }
        /// <summary>
        /// Идентификатор Код ОКАТО
        /// </summary>
        [ForeignKey("OkatoId")]
        [XmlIgnore]
        public virtual OkatoEntity Okato { get; set; }

        /// <summary>
        /// Идентификатор бюджетной классификации КБК
        /// </summary>
        [Required]
        [StringLength(32)]
        [XmlIgnore]
        public string BudgetClassCodeId { get; set; }
        /// <summary>
        /// Идентификатор бюджетной классификации КБК
        /// </summary>
        [ForeignKey("BudgetClassCodeId")]
        [XmlIgnore]
        public virtual BudgetClassCodeEntity BudgetClassCode { get; set; }

        /// <summary>
        /// Коллекция Акты снижения
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpDecreaseActEntity> CpDecreaseActs { get; set; }
        /// <summary>
        /// Коллекция Акты снижения
        /// </summary>
        [NotMapped]
        [XmlElement("CP_DECREASE_ACT")]
        public virtual List<CpDecreaseActEntity> CpDecreaseActsXML
        {
            get
            {
                if (CpDecreaseActs != null)
                {
                    // XmlSerializer cannot write an ICollection interface, so each call copies
                    // into a new List; changes to the returned list do not reach CpDecreaseActs. A
                    // null collection means no elements are written.
                    return CpDecreaseActs.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Коллекция Авансовые платежи
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpAdvPaymentEntity> CpAdvPayments { get; set; }
        /// <summary>
        /// Коллекция Авансовые платежи
        /// </summary>
        [NotMapped]
        [XmlElement("CP_ADV_PAYMENTS")]
        public virtual List<CpAdvPaymentEntity> CpAdvPaymentsXML
        {
            get
            {
                if (CpAdvPayments != null)
                {
                    // Copies into a new List for XmlSerializer; a null collection writes no
                    // CP_ADV_PAYMENTS elements.
                    return CpAdvPayments.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Коллекция Стационарный источник выбросов в ред.2013
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpStatObjEmissEntity> CpStatObjEmisses { get; set; }
        /// <summary>
        /// Коллекция сумма для платежа, которые будут задезерализованы в ред.2013
        /// </summary>
        [NotMapped]
        [XmlElement("CP_OKATO_SUM")]
        public virtual List<CpOkatoSum> CpOkatoSumXml { get; set; }


        /// <summary>
        /// Коллекция Стационарный источник выбросов в ред.2013
        /// </summary>
        [NotMapped]
        [XmlElement("STATOBJ_EMISS")]
        public virtual List<CpStatObjEmissEntity> CpStatObjEmissesXML
        {
            get
            {
                if (CpStatObjEmisses != null)
                {
                    // Copy for XmlSerializer; the order follows the collection as loaded, since no
                    // sort is applied here.
                    return CpStatObjEmisses.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Коллекция Выбросы от автотранспортных средств
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpVehiclesEmissEntity> CpVehiclesEmisses { get; set; }
        /// <summary>
        /// Коллекция Выбросы от автотранспортных средств
        /// </summary>
        [NotMapped]
        [XmlElement("VEHICLES_EMISS")]
        public virtual List<CpVehiclesEmissEntity> CpVehiclesEmissesXML
        {
            get
            {
                if (CpVehiclesEmisses != null)
                {
                    // Copy for XmlSerializer; a null collection writes no VEHICLES_EMISS elements,
                    // and the order is as loaded.
                    return CpVehiclesEmisses.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Коллекция Сброс сточных вод
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpWaterPaymentEntity> CpWaterPayments { get; set; }
        /// <summary>
        /// Коллекция Сброс сточных вод
        /// </summary>
        [NotMapped]
        [XmlElement("WATER_PAYMENT")]
        public virtual List<CpWaterPaymentEntity> CpWaterPaymentsXML
        {
            get
            {
                if (CpWaterPayments != null)
                {
                    // Copy for XmlSerializer; a null collection writes no WATER_PAYMENT elements.
                    return CpWaterPayments.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        /// <summary>
        /// Коллекция Отходы
        /// </summary>
        [XmlIgnore]
        public virtual ICollection<CpWastePaymentEntity> CpWastePayments { get; set; }
        /// <summary>
        /// Коллекция Отходы
        /// </summary>
        [NotMapped]
        [XmlElement("WASTE_PAYMENT")]
        public virtual List<CpWastePaymentEntity> CpWastePaymentsXML
        {
            get
            {
                if (CpWastePayments != null)
                {
                    // Copy for XmlSerializer; a null collection writes no WASTE_PAYMENT elements.
                    return CpWastePayments.ToList();
                }
                else
                    return null;
            }
            set
            {
                throw new System.InvalidOperationException("set добавлен только для корректной работы сериалайзера");
            }
        }

        #endregion
    }

    /// <summary>
    /// A plain holder for one CP_OKATO_SUM element. It has no table attribute or key, and
    /// CpOkatoSumXml is NotMapped, so it is not loaded from the database here.
    /// </summary>
    public class CpOkatoSum
    {
        public byte SUM_TYPE { get; set; }
        public string KBK { get; set; }
        public decimal SUM_TOTAL { get; set; }

    }
}
