namespace PelveRel.Model.CalcPaymentEdit
{
    using DevExpress.XtraEditors.DXErrorProvider;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// ApgFactor Equipment data wrapper
    /// </summary>
    public class ApgFactorModel : ModelBase, IApgFactorData
    {
        /// <summary>
        /// Each setter below compares the new value with the stored one and raises the change
        /// notification only when they differ. Assigning an equal value is therefore silent, so
        /// bound editors do not refresh or mark the record changed.
        /// </summary>
        private string _id;
        /// <summary>
        /// Nullable decimals keep "not entered" apart from zero. With lifted comparison, null to 0
        /// counts as a change and raises a notification, while null to null does not.
        /// </summary>
        private decimal? _output;
        private decimal? _burning;
        private decimal? _scopeSupp;
        /// <summary>
        /// PlanStop is a short, so values outside -32768..32767 cannot be stored. Any conversion
        /// from a wider input has to happen before assignment.
        /// </summary>
        private short? _planStop;
        /// <summary>
        /// InitialDev and RegSys are plain bools with no null state. A new record starts false, and
        /// an unset flag cannot be told apart from an explicit false.
        /// </summary>
        private bool _initialDev;
        private decimal? _vcNonHc;
        private bool _regSys;
        private decimal? _factFactor;
        private decimal? _sTotal;
        private decimal? _stk;
        private decimal? _sTotalI;
        private decimal? _stkI;
        private decimal? _burningZle;
        private decimal? _burningZm;
        private decimal? _deplLev;
        private decimal? _sumExpenses;
        private decimal? _yearOutput;
        private decimal? _sTotalWoRegSys;
        private decimal? _using;
        private decimal? _techLosses;
        /// <summary>
        /// CalcPaymentId, CObjectId and OrganizationId are string keys compared by value with !=.
        /// Setting a key to an equal string raises no notification.
        /// </summary>
        private string _calcPaymentId;
        private string _cObjectId;
        private string _organizationId;
        /// <summary>
        /// IsOrg decides which key IsValid requires. It is false by default, so a new record is
        /// validated against CObjectId until IsOrg is set.
        /// </summary>
        private bool _isOrg;

        #region Properties

        /// <summary>
        /// Gets or sets key (Id)
        /// </summary>
        public string Id
        {
            get
            {
                return _id;
            }

            set
            {
                if (_id != value)
                {
                    _id = value;
                    // The notification name is a literal and must match the property name exactly.
                    // If the property is renamed without updating this string, bindings stop
                    // updating silently; the same holds for every setter in this file.
                    RaisePropertyChanged("Id");
                }
            }
        }

        /// <summary>
        /// Gets or sets Выпуск дефектов за год на единицу оборудования (Output)
        /// </summary>
        public decimal? Output
        {
            get
            {
                return _output;
            }

            set
            {
                if (_output != value)
                {
                    _output = value;
                    RaisePropertyChanged("Output");
                }
            }
        }

        /// <summary>
        /// Gets or sets Действительные эксплуатационные потери (Burning)
        /// </summary>
        public decimal? Burning
        {
            get
            {
                return _burning;
            }

            set
            {
                if (_burning != value)
                {
                    _burning = value;
                    RaisePropertyChanged("Burning");
                }
            }
        }

        /// <summary>
        /// Gets or sets Охват ремонтом, % (ScopeSupp)
        /// </summary>
        public decimal? ScopeSupp
        {
            get
            {
                return _scopeSupp;
            }

            set
            {
                if (_scopeSupp != value)
                {
                    _scopeSupp = value;
                    RaisePropertyChanged("ScopeSupp");
                }
            }
        }

        /// <summary>
        /// Gets or sets Длительность остановок на трубопроводе, ожидающих ремонта/чистки,с (PlanStop)
        /// </summary>
        public short? PlanStop
        {
            get
            {
                return _planStop;
            }

            set
            {
                if (_planStop != value)
                {
                    _planStop = value;
                    RaisePropertyChanged("PlanStop");
                }
            }
        }

        /// <summary>
        /// Gets or sets Первичный - признак первичного одеяния (InitialDev)
        /// </summary>
        public bool InitialDev
        {
            get
            {
                return _initialDev;
            }

            set
            {
                if (_initialDev != value)
                {
                    _initialDev = value;
                    RaisePropertyChanged("InitialDev");
                }
            }
        }

        /// <summary>
        /// Gets or sets Коэффициент действительной работы ВС без ХК (VcNonHc)
        /// </summary>
        public decimal? VcNonHc
        {
            get
            {
                return _vcNonHc;
            }

            set
            {
                if (_vcNonHc != value)
                {
                    _vcNonHc = value;
                    RaisePropertyChanged("VcNonHc");
                }
            }
        }

        /// <summary>
        /// Gets or sets Регламентная дефектоскопия (RegSys)
        /// </summary>
        public bool RegSys
        {
            get
            {
                return _regSys;
            }

            set
            {
                if (_regSys != value)
                {
                    _regSys = value;
                    RaisePropertyChanged("RegSys");
                }
            }
        }

        /// <summary>
        /// Gets or sets Расчетный фактический уровень (FactFactor)
        /// </summary>
        public decimal? FactFactor
        {
            get
            {
                return _factFactor;
            }

            set
            {
                if (_factFactor != value)
                {
                    _factFactor = value;
                    RaisePropertyChanged("FactFactor");
                }
            }
        }

        /// <summary>
        /// Gets or sets Итоговый параметр качества диагностики (STotal)
        /// </summary>
        public decimal? STotal
        {
            get
            {
                return _sTotal;
            }

            set
            {
                if (_sTotal != value)
                {
                    _sTotal = value;
                    RaisePropertyChanged("STotal");
                }
            }
        }

        /// <summary>
        /// Gets or sets Коэффициент выполнения мероприятий к (Stk)
        /// </summary>
        public decimal? Stk
        {
            get
            {
                return _stk;
            }

            set
            {
                if (_stk != value)
                {
                    _stk = value;
                    RaisePropertyChanged("Stk");
                }
            }
        }

        /// <summary>
        /// Gets or sets Скорректированная итоговая оценка результатов ВТД (STotalI)
        /// </summary>
        public decimal? STotalI
        {
            get
            {
                return _sTotalI;
            }

            set
            {
                if (_sTotalI != value)
                {
                    _sTotalI = value;
                    RaisePropertyChanged("STotalI");
                }
            }
        }

        /// <summary>
        /// Gets or sets Коэффициент выполнения требований (StkI)
        /// </summary>
        public decimal? StkI
        {
            get
            {
                return _stkI;
            }

            set
            {
                if (_stkI != value)
                {
                    _stkI = value;
                    RaisePropertyChanged("StkI");
                }
            }
        }

        /// <summary>
        /// Gets or sets Эксплуатационные потери из-за отличия числа застойных зон от планового (BurningZle)
        /// </summary>
        public decimal? BurningZle
        {
            get
            {
                return _burningZle;
            }

            set
            {
                if (_burningZle != value)
                {
                    _burningZle = value;
                    RaisePropertyChanged("BurningZle");
                }
            }
        }

        /// <summary>
        /// Gets or sets Эксплуатационные потери из -за отличия экстенсометрии от планового (BurningZm)
        /// </summary>
        public decimal? BurningZm
        {
            get
            {
                return _burningZm;
            }

            set
            {
                if (_burningZm != value)
                {
                    _burningZm = value;
                    RaisePropertyChanged("BurningZm");
                }
            }
        }

        /// <summary>
        /// Gets or sets Глубина залегания трубопровода в точках планового контроля однониточного трубопровода (DeplLev)
        /// </summary>
        public decimal? DeplLev
        {
            get
            {
                return _deplLev;
            }

            set
            {
                if (_deplLev != value)
                {
                    _deplLev = value;
                    RaisePropertyChanged("DeplLev");
                }
            }
        }

        /// <summary>
        /// Gets or sets Прямые затраты всех организаций на выполнение ремонтных плановых работ, покупку труб тех. участков, непланового ремонта технологического участка, экологических мероприятий, плановых работ СПП по участку (SumExpenses)
        /// </summary>
        public decimal? SumExpenses
        {
            get
            {
                return _sumExpenses;
            }

            set
            {
                if (_sumExpenses != value)
                {
                    _sumExpenses = value;
                    RaisePropertyChanged("SumExpenses");
                }
            }
        }

        /// <summary>
        /// Gets or sets При годовом исчислении - продолжительность операционного периода в году (при суточном (YearOutput)
        /// </summary>
        public decimal? YearOutput
        {
            get
            {
                return _yearOutput;
            }

            set
            {
                if (_yearOutput != value)
                {
                    _yearOutput = value;
                    RaisePropertyChanged("YearOutput");
                }
            }
        }

        /// <summary>
        /// Gets or sets (STotalWoRegSys)
        /// </summary>
        public decimal? STotalWoRegSys
        {
            get
            {
                return _sTotalWoRegSys;
            }

            set
            {
                if (_sTotalWoRegSys != value)
                {
                    _sTotalWoRegSys = value;
                    RaisePropertyChanged("STotalWoRegSys");
                }
            }
        }

        /// <summary>
        /// Gets or sets Использование резервов изоляционного покрытия (не более 30 % фактич) (Using)
        /// </summary>
        public decimal? Using
        {
            get
            {
                return _using;
            }

            set
            {
                if (_using != value)
                {
                    _using = value;
                    RaisePropertyChanged("Using");
                }
            }
        }

        /// <summary>
        /// Gets or sets (TechLosses)
        /// </summary>
        public decimal? TechLosses
        {
            get
            {
                return _techLosses;
            }

            set
            {
                if (_techLosses != value)
                {
                    _techLosses = value;
                    RaisePropertyChanged("TechLosses");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (CalcPaymentId)
        /// </summary>
        public string CalcPaymentId
        {
            get
            {
                return _calcPaymentId;
            }

            set
            {
                if (_calcPaymentId != value)
                {
                    _calcPaymentId = value;
                    RaisePropertyChanged("CalcPaymentId");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (CObjectId)
        /// </summary>
        public string CObjectId
        {
            get
            {
                return _cObjectId;
            }

            set
            {
                if (_cObjectId != value)
                {
                    _cObjectId = value;
                    RaisePropertyChanged("CObjectId");
                }
            }
        }

        /// <summary>
        /// Gets or sets External key (OrganizationId)
        /// </summary>
        public string OrganizationId
        {
            get
            {
                return _organizationId;
            }

            set
            {
                if (_organizationId != value)
                {
                    _organizationId = value;
                    RaisePropertyChanged("OrganizationId");
                }
            }
        }

        /// <summary>
        /// Gets or sets Признак записи по организации (IsOrg)
        /// </summary>
        public bool IsOrg
        {
            get
            {
                return _isOrg;
            }

            set
            {
                if (_isOrg != value)
                {
                    _isOrg = value;
                    RaisePropertyChanged("IsOrg");
                }
            }
        }

        #endregion

        /// <summary>
        /// Валидация полей модели
        /// </summary>
        /// <param name="info">Инфо ошибки</param>
        /// <param name="propertyName">Название свойства, если необходимо валидировать 1 свойство</param>
        /// <returns>Результат валидации</returns>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            // Validation starts as passed and only a missing required key can fail it. All numeric
            // fields are accepted as they are, including null, zero and negative values.
            bool result = true;

            // A null propertyName is normalised to the empty string. That way a whole-record check
            // matches the string.Empty entry in the name lists passed to IsNeedToWriteInfo below.
            if (propertyName == null) propertyName = string.Empty;

            // Exactly one key is checked, picked by IsOrg. An organisation record needs
            // OrganizationId and a site record needs CObjectId. The key that is not checked may
            // hold a value or be empty and is not inspected here.
            if (IsOrg)
            {
                //-----------------------------------------------------------------------------------------
                // OrganizationId
                //-----------------------------------------------------------------------------------------
                if (string.IsNullOrEmpty(OrganizationId))
                {
                    // Both null and "" fail. The result is set before the message is written, so
                    // the method returns false even when info is null or no message is recorded
                    // for the requested property.
                    result = false;
                    // The pair { string.Empty, "OrganizationId" } lets the message reach info for
                    // a whole-record check and for a check of this single property. Checks of
                    // other properties still return false here, since result has already been set.
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "OrganizationId" }, propertyName))
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Пользователь недр - обязательное поле." }, null);
                }
            }
            else
            {
                //-----------------------------------------------------------------------------------------
                // CObjectId
                //-----------------------------------------------------------------------------------------
                if (string.IsNullOrEmpty(CObjectId))
                {
                    // This mirrors the organisation branch for site records: CObjectId null or ""
                    // makes the record invalid whatever propertyName was requested.
                    result = false;
                    // The message is tied to CObjectId and to the whole-record check. It is not
                    // tied to IsOrg, so changing IsOrg alone does not match this name list.
                    if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "CObjectId" }, propertyName))
                        ErrorInfoBuilder.AddInfo(info, new ErrorInfo() { ErrorType = ErrorType.Critical, ErrorText = "Участок недр - обязательное поле." }, null);
                }
            }

            // The value is true only when the key required by the current IsOrg is non-empty.
            // Because the branches exclude each other, at most one error message is added per
            // call.
            return result;
        }
    }
}
