/*
 * Holds one editable row of vehicle emission fact data. It combines plain data properties that
 * notify on change with correction properties (Rasx, FuelId, CfPa, CfUa) whose setters pass the
 * whole model to TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss. Setter recalculation runs
 * only while IsRecalcAllowed is true, and Initialize calls the same calculation directly. Changing
 * FuelId also copies the matching unit of measure into UnitMeasureId and UnitMeasureName before
 * recalculating. IsEdited follows the BeginEdit to EndEdit or CancelEdit cycle. IsValid reports a
 * missing fuel or a non-positive Rasx as critical errors.
 */
using DevExpress.XtraEditors.DXErrorProvider;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using System;
using System.Windows;
#region using DraroRo;
using DraroRo;
#endregion
#region using DalsaZo;
using DalsaZo;
#endregion
#region using DalsaZo.Control;
#endregion

namespace PelveRel.Model.CpVehiclesEmissEdit
{
    /// <summary>
    /// Модель данных для CpVehiclesEmissFact.
    /// </summary>
    public class CpVehiclesEmissFactDataModel : ModelBase, ICpVehiclesEmissFactData
    {
        #region Data Properties

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _id =default( System.String);
public  System.String  Id
        {
            get { return _id; }
            set
            {
                // Equality guard: assigning the current value returns early, so no PropertyChanged
                // is raised for a no-op; the other data properties below follow the same pattern.
                if ((_id == value)) return;

                _id = value;
                RaisePropertyChanged("Id");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private string _cpVehiclesEmissId =default( System.String);
public  System.String  CpVehiclesEmissId
        {
            get { return _cpVehiclesEmissId; }
            set
            {
                if ((_cpVehiclesEmissId == value)) return;

                _cpVehiclesEmissId = value;
                RaisePropertyChanged("CpVehiclesEmissId");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Int16 _lineNum =default( System.Int16);
public  System.Int16  LineNum
        {
            get { return _lineNum; }
            set
            {
				if (_lineNum == value) return;
                
                _lineNum = value;
                RaisePropertyChanged("LineNum");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Decimal _nPlataFu =default( System.Decimal);
public  System.Decimal  NPlataFu
        {
            get { return _nPlataFu; }
            set
            {
				if (_nPlataFu == value) return;
                
                _nPlataFu = value;
                RaisePropertyChanged("NPlataFu");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.Decimal _cfFb =default( System.Decimal);
public  System.Decimal  CfFb
        {
            get { return _cfFb; }
            set
            {
				if (_cfFb == value) return;
                
                _cfFb = value;
                RaisePropertyChanged("CfFb");
            }
        }

        /// <summary>
        /// Выбросы загрязняющих веществ передвижными источниками, всего (сумма в кг)
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private decimal _sVEmiss =default( decimal);
        public System.Decimal SVEmiss
        {
            get { return _sVEmiss; }
            set
            {
				if (_sVEmiss == value) return;
                
                _sVEmiss = value;
                RaisePropertyChanged("SVEmiss");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.String _unitMeasureId =default( System.String);
public  System.String  UnitMeasureId
        {
            get { return _unitMeasureId; }
            set
            {
                if ((_unitMeasureId == value)) return;

                _unitMeasureId = value;
                RaisePropertyChanged("UnitMeasureId");
            }
        }

        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private System.String _unitMeasureName =default( System.String);
public  System.String  UnitMeasureName
        {
            get { return _unitMeasureName; }
            set
            {
                if ((_unitMeasureName == value)) return;

                _unitMeasureName = value;
                RaisePropertyChanged("UnitMeasureName");
            }
        }

        /// <summary>
        /// Норма выбросов , кг/ед
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private decimal _cfEsEm =default( decimal);
        public System.Decimal CfEsEm
        {
            get { return _cfEsEm; }
            set
            {
				if (_cfEsEm == value) return;
                
                _cfEsEm = value;
                RaisePropertyChanged("CfEsEm");
            }
        }
        
        

         #endregion

        #region Logic Properties

        /// <summary>
        /// Gates the recalculation in the Rasx, FuelId, CfPa and CfUa setters. It defaults to
        /// false, so a newly constructed row only stores values until this is switched on.
        /// </summary>
        [System.Diagnostics.DebuggerBrowsable(System.Diagnostics.DebuggerBrowsableState.Never)]
    private bool _isRecalcAllowed =default( bool);
public System.Boolean IsRecalcAllowed
{
    get { return _isRecalcAllowed; }
    set
    {
        if (_isRecalcAllowed == value) return;

        _isRecalcAllowed = value;
        RaisePropertyChanged("IsRecalcAllowed");
    }
}


        /// <summary>
        /// Строка редактируется в таблице (между BeginEdit и EndEdit/CancelEdit).
        /// </summary>
        public bool IsEdited { get; private set; }

        /// <summary>
        /// The base call runs before the flag changes, so if the base throws, IsEdited keeps its
        /// previous value; EndEdit and CancelEdit follow the same order.
        /// </summary>
        public override void BeginEdit() { base.BeginEdit(); IsEdited = true; }

        public override void EndEdit() { base.EndEdit(); IsEdited = false; }

        public override void CancelEdit() { base.CancelEdit(); IsEdited = false; }

        /// <summary>
        /// Пересчитывает выброс по данным, заданным до включения пересчета (IsRecalcAllowed).
        /// </summary>
        public void Initialize()
        {
            // Calls CalcSVEmiss without checking IsRecalcAllowed and without catching exceptions,
            // so it recomputes even while setter recalculation is off, and any failure reaches the
            // caller.
            TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(this);
        }

        #endregion

        #region Correction Properties

        /// <summary>
        /// рассход топлива фактический (кг, литров, тонн) 
        /// </summary>
        private decimal _Rasx;
        /// <summary>
        /// рассход топлива фактический (кг, литров, тонн), null для выбрасывания ошибки
        /// </summary>
        [StopNotify, Cancel]
        public decimal? Rasx
        {

            get
            {
                // A stored 0 is reported as null. For example, after Rasx = 0 the getter yields
                // null, which IsValid then treats as a missing fuel amount.
                if (_Rasx == 0)
                    return null;
                return _Rasx;
            }
            set
            {
                // check for data-changes
                if (value == _Rasx) return;

                // Null is stored as 0, so reading back after setting null also gives null. The
                // guard above compares a nullable with a decimal, so setting null while 0 is
                // stored counts as a change and still recalculates and raises.
                _Rasx = value ?? 0m;

                // recalculate this item.
                if (IsRecalcAllowed)
                {
                    // A failure in the calculation is shown in a message box and swallowed, so the
                    // new Rasx stays stored and Raise still runs.
                    try
                    {
                        TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(this);
                    }
                    catch (Exception ex)
                    {
                        MessageBox.Show(ex.Message);
                    }

                }
                // raise property changed
                Raise();
            }
        }

        /// <summary>
        /// id топлива
        /// </summary>
        private string _FuelId;

        /// <summary>
        /// fuel id
        /// </summary>
        [StopNotify, Cancel]
        public string FuelId
        {
            get { return _FuelId; }
            set
            {
                // check for data-changes
                if (value == _FuelId) return;


                // The new id is stored before the lookup, so GetUnitMeasure and CalcSVEmiss both
                // work with the new fuel.
                _FuelId = value;

                // recalculate this item.
                if (IsRecalcAllowed)
                {
                    try
                    {
                        // get unitMeasureId from DtvGetMobilePolluteTransportFuel.
                        var um = TheBusinessLayer.CpVehiclesEmissFactLogic.GetUnitMeasure<PelveRel.Model.Shared.UnitMeasureRowModel>(_FuelId,
                            t => new PelveRel.Model.Shared.UnitMeasureRowModel
                            {
                                Id = t.Id,
                                Name = t.Name
                            });
                        // When the lookup yields null, UnitMeasureId and UnitMeasureName keep the
                        // previous fuel's values. Otherwise they are set through their own
                        // properties, each raising its notification, before the recalculation.
                        if (um != null)
                        {
                            // save unitmeasure.
                            this.UnitMeasureId = um.Id;
                            this.UnitMeasureName = um.Name;
                        }


                        TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(this);
                    }
                    catch (Exception ex)
                    {
                        // As in Rasx, the error is only shown; the fuel id and any unit already
                        // copied stay changed.
                        MessageBox.Show(ex.Message);
                    }

                }

                // raise property changed
                Raise();
            }
        }

        /// <summary>
        /// Коэффициент, учитывающий аэродинамическое сопротивление и привода колес; CfPa = 1,0 для пассажирских вагонов
        /// </summary>
        private decimal _CfPa;

        [Cancel, StopNotify]
        public decimal CfPa
        {
            get { return _CfPa; }
            set
            {
                // check for data-changes
                if (value == _CfPa) return;

                // Unlike Rasx and FuelId, this setter has no try/catch and no Raise call. An
                // exception from CalcSVEmiss propagates to the caller after the new value is
                // already stored.
                _CfPa = value;

                // recalculate this item.
                if (IsRecalcAllowed)
                    TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(this);

            }
        }

        /// <summary>
        /// Средняя скорость движения (для грузовиков и автобусов; CfUa = 1 для остальных видов грузового транспорта), км/ч;
        /// </summary>
        private decimal _CfUa;

        /// <summary>
        /// CfUa
        /// </summary>
        [StopNotify, Cancel]
        public decimal CfUa
        {
            get { return _CfUa; }
            set
            {
                // check for data-changes
                if (value == _CfUa) return;

                // Same flow as CfPa: the value is stored first, then CalcSVEmiss runs only when
                // IsRecalcAllowed is true, with no exception handling or Raise here.
                _CfUa = value;

                // recalculate this item.
                if (IsRecalcAllowed)
                    TheBusinessLayer.CpVehiclesEmissFactLogic.CalcSVEmiss(this);

            }
        }



        #endregion

        #region Data validation

        /// <summary>
        /// Проверка правильности заполнения.
        /// </summary>
        /// <param name="info">Структура для реагирования при ошибке.</param>   
        /// <param name="propertyName">Название свойства (если информацию записать нужно только по нему).</param>
        /// <returns>True - если данные правильны.</returns>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            var isOk = true;
            // A null propertyName becomes string.Empty, the same value listed first in each name
            // array handed to ErrorInfoBuilder.IsNeedToWriteInfo alongside the field's own name.
            if (propertyName == null)
                propertyName = string.Empty;
            
            // Only null fails here; an empty string id passes this check.
            if (FuelId == null)
            {
                // isOk is cleared whether or not a message is written, so the result does not
                // depend on info or propertyName.
                isOk = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] {string.Empty, "FuelId"}, propertyName))
                    ErrorInfoBuilder.AddInfo(info,
                        new ErrorInfo {ErrorType = ErrorType.Critical, ErrorText = "Вид топлива - обязательное поле."});
            }
            // Both checks always run. Because the getter maps a stored 0 to null, the null test
            // covers a zero amount and the <= 0 test covers a negative one. For example, Rasx = -2
            // fails and Rasx = 0.5 passes.
            if (Rasx == null || Rasx <= 0m)
            {
                isOk = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, "Rasx" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info,
                        new ErrorInfo
                        {
                            ErrorType = ErrorType.Critical,
                            ErrorText = "Фактически израсходовано топлива - обязательное поле, больше 0."
                        });
            }
            
            return isOk;
        }

        #endregion

    }
}
