namespace PelveRel.Model.CpVehiclesEmissEdit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;

    using PelveRel.Model.Shared;
    using PelveRel.ViewModel;

    using CaltaVia;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    /// <summary>
    /// Модель отображения документа 3-РПУ
    /// </summary>
    public class CpVehiclesEmissModel : ModelBase, ICpVehiclesEmissData, ISave
    {
        #region Свойства

        /// <summary>
        /// Признак изменения текущей записи
        /// </summary>
        [Cancel]
        [StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Первичный ключ
        /// </summary>
        public string Id { get; set; }

        /// <summary>
        /// Первичный ключ ЗФО
        /// </summary>
        public string OrganizationId { get; set; }

        /// <summary>
        /// Первичный ключ итога ОКАТО
        /// </summary>
        public string CpTotalOkatoId { get; set; }

        /// <summary>
        /// Номер строки
        /// </summary>
        public short LineNum { get; set; }

        /// <summary>
        /// Первичный ключ объекта расчета
        /// </summary>
        private string _CObjectId;

        /// <summary>
        /// Признак закрытия расчетного периода
        /// </summary>
        public bool IsCalcPaymentClose { get; set; }

        /// <summary>
        /// Модель справочника объекта расчета
        /// </summary>
        private CObjectShared _ListCobject;

        #region Вычисляемые свойства для формы редактирования

        /// <summary>
        /// Объекты расчета
        /// </summary>
        public CObjectShared ListCobject
        {
            get
            {
                // RefreshCobjects runs on first read, so it uses whatever OrganizationId and close
                // flag are set at that moment.
                if (_ListCobject == null)
                    RefreshCobjects();

                return _ListCobject;
            }
        }

#pragma warning disable CS0108, CS0114 // Член скрывает унаследованный член: отсутствует ключевое слово Overrides или New.

        /// <summary>
        /// Первичный ключ объекта расчета
        /// </summary>
        public string CObjectId
#pragma warning restore CS0108, CS0114 // Член скрывает унаследованный член: отсутствует ключевое слово Overrides или New.
        {
            get
            {
                return _CObjectId;
            }

            set
            {
                if (_CObjectId == value)
                    return;

                _CObjectId = value;
                // Notifying these before CObjectId itself means any Cancel-free name in the list,
                // such as IsEnableReCalcFact, already sets IsChanged through the overridden
                // RaisePropertyChanged.
                RaisePropertyChanged("IsCObject");
                RaisePropertyChanged("IsOrg");
                RaisePropertyChanged("IsEnableReCalcFact");
                RaisePropertyChanged("CObjectId");
            }
        }

        /// <summary>
        /// Признак ввода объекта расчета
        /// </summary>
        [Cancel]
        public bool IsCObject
        {
            get
            {
                return !IsOrg;
            }
        }

        /// <summary>
        /// Признак выполнения фактических расчетов
        /// </summary>
        [Cancel]
        public bool IsOrg
        {
            get
            {
                // An empty calculation object means the entry is at organization level; IsCObject
                // is its inverse.
                return String.IsNullOrEmpty(CObjectId);
            }
        }

        /// <summary>
        /// Признак доступности выполнения перерасчета загрязнений
        /// </summary>
        public bool IsEnableReCalcFact
        {
            get
            {
                // Recalculation is enabled only when at least one fuel row exists.
                return FactData.Any();
            }
        }

        /// <summary>
        /// Список видов топлива
        /// </summary>
        public IEnumerable<RowModelBase> ListFuel { get { return FuelModel.Data; } }

        #endregion

        #endregion Свойства

        /// <summary>
        /// Вычисляемое свойство - начало расчетного периода по Id итога ОКАТО
        /// </summary>
        protected DateTime? _cpBegin;

        /// <summary>
        /// Вычисляемое свойство - начало расчетного периода по Id итога ОКАТО
        /// </summary>
        public DateTime? cpBegin
        {
            get
            {
                // Loads lazily and only once a total id is known; a null result leaves it empty
                // and it is requested again on the next read.
                if (!_cpBegin.HasValue && CpTotalOkatoId != null)
                    RefreshCpBegin();

                return _cpBegin;
            }
        }

        /// <summary>
        /// Вычисляемое свойство - дата расчетного периода для бизнес процедуры
        /// </summary>
        protected List<decimal> _CfPaList;

        /// <summary>
        /// Вычисляемое свойство - дата расчетного периода для бизнес процедуры
        /// </summary>
        public List<decimal> CfPaList
        {
            get
            {
                // If cpBegin has no value, the list stays null and the getter returns null.
                if (_CfPaList == null)
                    RefreshCfPaList();

                return _CfPaList;
            }
        }

        /// <summary>
        /// Вычисляемое свойство - дата расчетного периода для бизнес процедуры
        /// </summary>
        protected List<decimal> _CfUaList;

        /// <summary>
        /// Вычисляемое свойство - дата расчетного периода для бизнес процедуры
        /// </summary>
        public List<decimal> CfUaList
        {
            get
            {
                // If cpBegin has no value, the list stays null and the getter returns null.
                if (_CfUaList == null)
                    RefreshCfUaList();

                return _CfUaList;
            }
        }

        /// <summary>
        /// Получить данные
        /// </summary>
        /// <param name="Id">первичный ключ</param>
        /// <param name="cpTotalOkatoId">первичный ключ итога по ОКАТО</param>
        public void GetData(string Id, string cpTotalOkatoId)
        {
            // начальные значение
            var model = TheBusinessLayer.CalcPaymentLogic.GetRptPeriodIsClose<CalcPaymentRowModel>(cpTotalOkatoId, o => new CalcPaymentRowModel
            {
                CpmClose = o.CpmClose,
                OrgId = o.Organization.Id
            });

            OrganizationId = model.OrgId;
            CpTotalOkatoId = cpTotalOkatoId;
            IsCalcPaymentClose = model.CpmClose;

            // Called after OrganizationId, CpTotalOkatoId and IsCalcPaymentClose are set, because
            // RefreshCobjects picks its query from them.
            RefreshCobjects();

            // проверка на новый
            if (String.IsNullOrEmpty(Id))
            {
                this.Id = null;
                // Setting CObjectId to null leaves IsOrg true, meaning no calculation object is
                // chosen yet.
                CObjectId = null;

                // With Id null the rows are read for a null key, so FactData holds whatever the
                // logic returns for no parent.
                RefreshFactData();

                // A new record counts as changed from the start, so it can be saved without any
                // edit.
                IsChanged = true;
                return;
            }

            // существующий
            var cpVehiclesEmissModel = TheBusinessLayer.CpVehiclesEmissLogic.GetCpVehiclesEmiss<CpVehiclesEmissModel>(Id, cpVE => new CpVehiclesEmissModel
            {
                CObjectId = cpVE.CObjectId,
                LineNum = cpVE.LineNum
            });

            this.Id = Id;
            CObjectId = cpVehiclesEmissModel.CObjectId;
            LineNum = cpVehiclesEmissModel.LineNum;

            // The period start must load before the coefficient lists, since both lists are keyed
            // on it.
            RefreshCpBegin();
            RefreshCfPaList();
            RefreshCfUaList();
            RefreshFactData();

            // Reset after the loads, because setting CObjectId and refreshing FactData raise
            // notifications that set IsChanged along the way.
            IsChanged = false;

            // These loads run only for an existing record, after its flags are read and IsChanged
            // is reset; a new record returns earlier without them.
            TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(CpTotalOkatoId, false);
            TheBusinessLayer.CpVehiclesEmissLogic.CLLoadCalc(Id);
        }

        /// <summary>
        /// Таблица ДТ и РК для текущего кол объекта
        /// </summary>
        protected ObservableCollection<CpVehiclesEmissFactDataModel> _factData;

        /// <summary>
        /// Таблица ДТ и РК для текущего кол объекта
        /// </summary>
        public ObservableCollection<CpVehiclesEmissFactDataModel> FactData
        {
            get
            {
                if (_factData == null)
                    RefreshFactData();

                return _factData;
            }
        }

        /// <summary>
        /// Обновить строки ДТ и РК для текущего кол объекта
        /// </summary>
        public void RefreshFactData()
        {
            // Rebuilds the whole collection instead of filling the old one, so bindings follow
            // through the FactData notification. Every row starts with recalculation allowed.
            _factData = new ObservableCollection<CpVehiclesEmissFactDataModel>(TheBusinessLayer.CpVehiclesEmissFactLogic.GetCpVehiclesEmissFacts(Id, t => t.Select(a => new CpVehiclesEmissFactDataModel()
            {
                Id = a.Id,
                CpVehiclesEmissId = a.CpVehiclesEmiss.Id,
                LineNum = a.LineNum,
                Rasx = a.Rasx,
                NPlataFu = a.NPlataFu,
                CfEsEm = a.CpVehiclesEmiss.CpTotalOkato.CfEsEm,
                CfPa = a.CfPa,
                CfUa = a.CfUa,
                CfFb = a.CfFb,
                FuelId = a.Fuel.Id,
                UnitMeasureId = a.UnitMeasure.Id,
                UnitMeasureName = a.UnitMeasure.Name,
                SVEmiss = a.SVEmiss,
                IsRecalcAllowed = true
            })));

            // SVEmissTotal and IsEnableReCalcFact are computed from FactData, so they are notified
            // together with it.
            RaisePropertyChanged("FactData");
            RaisePropertyChanged("SVEmissTotal");
            RaisePropertyChanged("IsEnableReCalcFact");
        }

        /// <summary>
        /// Итоговая сумма загрязнения
        /// </summary>
        [StopNotify]
        public decimal SVEmissTotal
        {
            get
            {
                // Sums over FactData, which may load the rows on first read. An empty table gives
                // 0.
                return FactData.Sum(t => t.SVEmiss);
            }

            // The setter does nothing; the total is derived from the rows only.
            set
            {
                // ничего не делать
            }
        }

        #region Обновление временных данных

        /// <summary>
        /// Обновить справочник объекта расчета
        /// </summary>
        private void RefreshCobjects()
        {
            // The same CObjectShared instance is reused, so later refreshes fill the object that
            // bindings already hold.
            if (_ListCobject == null)
                _ListCobject = new CObjectShared();

            // A closed period loads the organization's objects without the total-id filter, while
            // an open period limits them by CpTotalOkatoId.
            if (IsCalcPaymentClose)
                _ListCobject.GetDataTerritoryByOrg(OrganizationId, false);
            else
                _ListCobject.GetDataTerritoryByOrg(OrganizationId, CpTotalOkatoId, true);

            RaisePropertyChanged("ListCobject");
        }

        /// <summary>
        /// Обновить CfUaList
        /// </summary>
        private void RefreshCfUaList()
        {
            if (cpBegin.HasValue)
                _CfUaList = TheBusinessLayer.CalculateLogic.GetCfUaList(cpBegin.Value);
        }

        /// <summary>
        /// Обновить CfPaList
        /// </summary>
        private void RefreshCfPaList()
        {
            if (cpBegin.HasValue)
                _CfPaList = TheBusinessLayer.CalculateLogic.GetCfPaList(cpBegin.Value);
        }

        /// <summary>
        /// Обновить начало расчетного периода по Id итога ОКАТО
        /// </summary>
        private void RefreshCpBegin()
        {
            _cpBegin = TheBusinessLayer.CpVehiclesEmissLogic.GetCpBegin(CpTotalOkatoId);
        }

        #endregion

        /// <summary>
        /// переопределенный метод RaisePropertyChanged для установки признака изменения сущности
        /// </summary>
        /// <param name="fieldName">Название свойства</param>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);

            // Sets IsChanged only for properties without the Cancel attribute, so derived flags
            // such as IsOrg or IsCObject do not mark the record as edited. The name is looked up
            // by reflection, so every name passed to RaisePropertyChanged must match a public
            // property of this type, or GetProperty returns null.
            if (!IsChanged && !GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
                IsChanged = true;
        }
    }
}
