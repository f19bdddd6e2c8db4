/*
 * Holds one fact row of land-reclamation figures for a report and keeps its derived totals current
 * as figures are edited. Each input figure has two public properties: an underscore-prefixed one
 * that only stores to its backing field and notifies, and a plain one that goes through it and
 * then asks Rpt2TPRecultFactLogic in the business layer to recompute totals. Edits flow from
 * Arable, Agricult, Forest or Waters into All, and from All, DisturbBeginAll, DisturbAll,
 * ProcessingBegin and WorkedDisturb into DisturbEndAll and ProcessingEnd. Every notification
 * passes through the RaisePropertyChanged override, which marks the row as changed, and IsValid
 * reports required and non-negative rules to a DevExpress error provider.
 */
namespace PelveRel.Model.RptWaste
{
  using System.Diagnostics;
  using System.Linq;
  using System.Security.Permissions;
  using FenbeZa.BusinessLayer.ApplicationFacade;
  using FenbeZa.BusinessLayer;

	/// <summary>
  /// Класс-модель для: Rpt2TPRecultFactModel
  /// </summary>
	public class Rpt2TPRecultFactModel : ModelBase, IRpt2TPRecultFactData
	{

    #region Fields

    /// <summary>
    /// Fields ending in DB hold the values; the underscore-prefixed properties read and write them
    /// directly, with no recalculation.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _Id;

    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private string _Rpt2TPRecultId;

    /// <summary>
    /// Zero, the default for a new row, fails the required check in IsValid.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private byte _DisturbType;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _DisturbBeginAllDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _ProcessingBeginDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _DisturbAllDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _WorkedDisturbDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _AllDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _ArableDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _AgricultDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _ForestDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _WatersDB;
		
    /// <summary>
    /// DisturbEndAll and ProcessingEnd have no underscore twin; their values come from the Calc
    /// methods or a direct set.
    /// </summary>
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _DisturbEndAllDB;
    [DebuggerBrowsable(DebuggerBrowsableState.Never)]
    private decimal? _ProcessingEndDB;
    
    #endregion

    #region Fields properties

    public string Id 
    { 
      get { return _Id; } 
      set
      {
        if(_Id != value)
        {
          this._Id = value;
          RaisePropertyChanged("Id"); 
        }  
      }
    }

    public string Rpt2TPRecultId 
    { 
      get { return _Rpt2TPRecultId; } 
      set
      {
        if(_Rpt2TPRecultId != value)
        {
          this._Rpt2TPRecultId = value;
          RaisePropertyChanged("Rpt2TPRecultId"); 
        }  
      }
    }

    public byte DisturbType 
    { 
      get { return _DisturbType; } 
      set
      {
        if(_DisturbType != value)
        {
          this._DisturbType = value;
          RaisePropertyChanged("DisturbType"); 
        }  
      }
    }

    /// <summary>
    /// Assigning here leaves DisturbEndAll as it was, so stored values can be loaded without
    /// triggering the business logic; the notification name "_DisturbBeginAll" is itself a public
    /// property, which RaisePropertyChanged's reflection lookup needs.
    /// </summary>
    public decimal? _DisturbBeginAll 
    { 
      get { return this._DisturbBeginAllDB; } 
      set
      {
        if(_DisturbBeginAll != value)
        {
          this._DisturbBeginAllDB = value;
          RaisePropertyChanged("_DisturbBeginAll"); 
        }  
      }
    }
    /// <summary>
    /// Routing through _DisturbBeginAll raises that name first, then CalcDisturbEndAll may raise
    /// DisturbEndAll, and DisturbBeginAll is raised last. Assigning the current value does nothing,
    /// so no recalculation happens.
    /// </summary>
    public decimal? DisturbBeginAll 
    { 
      get { return _DisturbBeginAll; } 
      set
      {
        if(DisturbBeginAll != value)
        {
          _DisturbBeginAll = value;
          CalcDisturbEndAll();
          RaisePropertyChanged("DisturbBeginAll"); 
        }  
      }
    }

    public decimal? _ProcessingBegin 
    { 
      get { return this._ProcessingBeginDB; } 
      set
      {
        if(_ProcessingBegin != value)
        {
          this._ProcessingBeginDB = value;
          RaisePropertyChanged("_ProcessingBegin"); 
        }  
      }
    }
    /// <summary>
    /// Same two-step pattern as DisturbBeginAll, but the change feeds CalcProcessingEnd.
    /// </summary>
    public decimal? ProcessingBegin 
    { 
      get { return _ProcessingBegin; } 
      set
      {
        if(ProcessingBegin != value)
        {
          _ProcessingBegin = value;
          CalcProcessingEnd();
          RaisePropertyChanged("ProcessingBegin"); 
        }  
      }
    }

    public decimal? _DisturbAll 
    { 
      get { return this._DisturbAllDB; } 
      set
      {
        if(_DisturbAll != value)
        {
          this._DisturbAllDB = value;
          RaisePropertyChanged("_DisturbAll"); 
        }  
      }
    }
    /// <summary>
    /// A change here recomputes DisturbEndAll only; ProcessingEnd is untouched.
    /// </summary>
    public decimal? DisturbAll 
    { 
      get { return _DisturbAll; } 
      set
      {
        if(DisturbAll != value)
        {
          _DisturbAll = value;
          CalcDisturbEndAll();
          RaisePropertyChanged("DisturbAll"); 
        }  
      }
    }

    public decimal? _WorkedDisturb 
    { 
      get { return this._WorkedDisturbDB; } 
      set
      {
        if(_WorkedDisturb != value)
        {
          this._WorkedDisturbDB = value;
          RaisePropertyChanged("_WorkedDisturb"); 
        }  
      }
    }
    /// <summary>
    /// A change here recomputes ProcessingEnd only; DisturbEndAll is untouched.
    /// </summary>
    public decimal? WorkedDisturb 
    { 
      get { return _WorkedDisturb; } 
      set
      {
        if(WorkedDisturb != value)
        {
          _WorkedDisturb = value;
          CalcProcessingEnd();
          RaisePropertyChanged("WorkedDisturb"); 
        }  
      }
    }

    public decimal? _All 
    { 
      get { return this._AllDB; } 
      set
      {
        if(_All != value)
        {
          this._AllDB = value;
          RaisePropertyChanged("_All"); 
        }  
      }
    }
    /// <summary>
    /// All is both an input and a result: CalcAll assigns it, and any change refreshes both
    /// end-of-period totals before All itself is reported, so listeners to All see DisturbEndAll
    /// and ProcessingEnd already updated.
    /// </summary>
    public decimal? All 
    { 
      get { return _All; } 
      set
      {
        if(All != value)
        {
          _All = value;
          CalcDisturbEndAll();
          CalcProcessingEnd();
          RaisePropertyChanged("All"); 
        }  
      }
    }

    /// <summary>
    /// Passes the raw underscore values to the business logic; the result goes through the
    /// DisturbEndAll setter, so a notification is raised only when the total actually changes.
    /// </summary>
    private void CalcDisturbEndAll()
    {
      this.DisturbEndAll = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.Rpt2TPRecultFactLogic.CalcDisturbEndAll(_DisturbBeginAll, _DisturbAll, _All);
    }

    /// <summary>
    /// Uses the same All as CalcDisturbEndAll, so both totals stay consistent after an All change.
    /// </summary>
    private void CalcProcessingEnd()
    {
      this.ProcessingEnd = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.Rpt2TPRecultFactLogic.CalcProcessingEnd(_ProcessingBegin, _WorkedDisturb, _All);
    }

    public decimal? _Arable 
    { 
      get { return this._ArableDB; } 
      set
      {
        if(_Arable != value)
        {
          this._ArableDB = value;
          RaisePropertyChanged("_Arable"); 
        }  
      }
    }
    /// <summary>
    /// Any of the four land categories triggers CalcAll, which can cascade: a new All recomputes
    /// DisturbEndAll and ProcessingEnd within the same set.
    /// </summary>
    public decimal? Arable 
    { 
      get { return _Arable; } 
      set
      {
        if(Arable != value)
        {
          _Arable = value;
          CalcAll();
          RaisePropertyChanged("Arable"); 
        }  
      }
    }
  
    public decimal? _Agricult 
    { 
      get { return this._AgricultDB; } 
      set
      {
        if(_Agricult != value)
        {
          this._AgricultDB = value;
          RaisePropertyChanged("_Agricult"); 
        }  
      }
    }
    public decimal? Agricult 
    { 
      get { return _Agricult; } 
      set
      {
        if(Agricult != value)
        {
          _Agricult = value;
          CalcAll();
          RaisePropertyChanged("Agricult"); 
        }  
      }
    }
  
    public decimal? _Forest 
    { 
      get { return this._ForestDB; } 
      set
      {
        if(_Forest != value)
        {
          this._ForestDB = value;
          RaisePropertyChanged("_Forest"); 
        }  
      }
    }
    public decimal? Forest 
    { 
      get { return _Forest; } 
      set
      {
        if(Forest != value)
        {
          _Forest = value;
          CalcAll();
          RaisePropertyChanged("Forest"); 
        }  
      }
    }

    public decimal? _Waters 
    { 
      get { return this._WatersDB; } 
      set
      {
        if(_Waters != value)
        {
          this._WatersDB = value;
          RaisePropertyChanged("_Waters"); 
        }  
      }
    }
    public decimal? Waters 
    { 
      get { return _Waters; } 
      set
      {
        if(Waters != value)
        {
          _Waters = value;
          CalcAll();
          RaisePropertyChanged("Waters"); 
        }  
      }
    }

    /// <summary>
    /// If the logic returns the same All as before, the All setter stops there and neither end
    /// total is recomputed.
    /// </summary>
    private void CalcAll()
    {
      this.All = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.Rpt2TPRecultFactLogic.CalcAll(_Arable, _Agricult, _Forest, _Waters);
    }
  
    /// <summary>
    /// Compares against the field itself; normally set by CalcDisturbEndAll, it can also be
    /// assigned directly and then holds until the next relevant input change.
    /// </summary>
    public decimal? DisturbEndAll 
    { 
      get { return this._DisturbEndAllDB; } 
      set
      {
        if(_DisturbEndAllDB != value)
        {
          this._DisturbEndAllDB = value;
          RaisePropertyChanged("DisturbEndAll"); 
        }  
      }
    }

    /// <summary>
    /// Normally set by CalcProcessingEnd; a direct assignment holds until ProcessingBegin,
    /// WorkedDisturb or All changes.
    /// </summary>
    public decimal? ProcessingEnd 
    { 
      get { return this._ProcessingEndDB; } 
      set
      {
        if(_ProcessingEndDB != value)
        {
          this._ProcessingEndDB = value;
          RaisePropertyChanged("ProcessingEnd"); 
        }  
      }
    }
  
    #endregion

    /// <summary>
    /// Marked with Cancel, which RaisePropertyChanged checks; as an auto-property it raises no
    /// notification itself.
    /// </summary>
    [Cancel]
    [StopNotify]
    public bool IsChanged { get; set; }

    /// <summary>
    /// Sets IsChanged on the first notification for a property without CancelAttribute (inherited
    /// attributes included); once IsChanged is true the reflection lookup is skipped. fieldName
    /// must be the name of a public property of this class, because the lookup result is
    /// dereferenced directly. IsChanged is set before the base call, so handlers already see the
    /// row as changed.
    /// </summary>
    public override void RaisePropertyChanged(string fieldName)
    {
      if (!IsChanged
        && !GetType()
        .GetProperty(fieldName)
        .GetCustomAttributes(typeof(CancelAttribute), true)
        .Any())
        IsChanged = true;

      base.RaisePropertyChanged(fieldName);
    }

    #region Data errors

    /// <summary>
    /// Runs every rule even after one fails, so all applicable messages are collected; info and
    /// propertyName go to ErrorInfoBuilder to decide which messages to record, while Result
    /// reflects all rules regardless.
    /// </summary>
    public override bool IsValid(DevExpress.XtraEditors.DXErrorProvider.ErrorInfo info = null, string propertyName = null)   //  Property error validation
    {
      bool Result = true;

      // A null propertyName becomes the empty string, which each rule's name list also contains.
      if (propertyName == null)
        propertyName = string.Empty;

      #region Rpt2TPRecultFactModel.DisturbType - Причина нарушения земель

      // byte cannot be null, so a row whose type was never set holds zero and fails here.
      if (this.DisturbType == 0)
      {
        Result = false;
        if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "DisturbType" }, propertyName))
        {
          ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
          {
            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
            ErrorText = "Причина нарушения земель - обязательное поле."
          }, null);
        };
      }

      #endregion

      #region Rpt2TPRecultFactModel.All - Рекультивировано земель, всего

      // Lifted comparison: a null _All yields false and passes; -1 fails, 0 passes.
      if (this._All < 0)
      {
        Result = false;
        if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "All" }, propertyName))
        {
          ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
          {
            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
            ErrorText = "'Рекультивировано земель, всего' не может быть меньше нуля."
          }, null);
        };
      }

      #endregion

      #region Rpt2TPRecultFactModel.DisturbEndAll - Наличие нарушенных земель на конец периода, всего

      // Checks the total as computed, so a negative value from CalcDisturbEndAll is caught here
      // rather than at set time; null passes.
      if (this.DisturbEndAll < 0)
      {
        Result = false;
        if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "DisturbEndAll" }, propertyName))
        {
          ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
          {
            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
            ErrorText = "'Наличие нарушенных земель на конец периода, всего' не может быть меньше нуля."
          }, null);
        };
      }

      #endregion

      #region Rpt2TPRecultFactModel.ProcessingEnd - Отработано нарушенных земель на конец периода

      // Same rule for the processing total: a negative result from CalcProcessingEnd is reported,
      // null passes.
      if (this.ProcessingEnd < 0)
      {
        Result = false;
        if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "ProcessingEnd" }, propertyName))
        {
          ErrorInfoBuilder.AddInfo(info, new DevExpress.XtraEditors.DXErrorProvider.ErrorInfo()
          {
            ErrorType = DevExpress.XtraEditors.DXErrorProvider.ErrorType.Critical,
            ErrorText = "'Отработано нарушенных земель на конец периода' не может быть меньше нуля."
          }, null);
        };
      }

      #endregion

      // False if any of the four rules failed, even when info received no message for it.
      return Result;
    }

    #endregion
  
  }
}
