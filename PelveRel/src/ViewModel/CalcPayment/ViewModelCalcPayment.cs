/*
 * View model for an edit screen over one CalcPaymentModel, exposing that model, derived visibility
 * and read-only flags, and commands that the view binds to. Three correction-coefficient grids,
 * two factor grids and two expense grids share one pattern: the view sets a Current… property to
 * the focused row, and a command or Save… call picks which row to act on from a numeric type
 * parameter. Rows and the calculation itself are persisted through
 * TheBusinessLayer.CalcPaymentLogic and CalculateLogic. Saving on tab switch, before a table gets
 * focus and after closing goes through ViewModelCalculate.CalculateInstance.SaveInView. The
 * calculation-method switch guards against re-entry with a shared depth counter.
 */
using System;
using System.Collections.Generic;
using System.Windows.Input;
using DalsaZo;
using PelveRel.Model.CalcPaymentEdit;
using System.Collections.ObjectModel;
using System.Windows;
using DevExpress.Xpf.Core;
using PelveRel.Model.Shared;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Diagnostics;
using System.IO;
using System.Windows.Forms;
using PelveRel.ViewModel.CalculateTree;
using DevExpress.Xpf.Grid;
using PelveRel.Utils;
using DevExpress.Xpf.Editors;
using BelneVia;


namespace PelveRel.ViewModel.CalcPayment
{
  /// <summary>
  /// Implements ISave so the surrounding screen can save, validate, report errors and delete this
  /// calculation through one interface.
  /// </summary>
  public class ViewModelCalcPayment : ViewModelBase, ISave
  {
    #region Свойства

    private CalcPaymentModel _Model;
    public CalcPaymentModel Model
    {
      get { return _Model; }
      set
      {
        if (_Model != value)
        {
          _Model = value;
          RaisePropertyChanged("Model");
        }
      }
    }

    /// <summary>
    /// Изменились ли данные в коллекциях
    /// </summary>
    public Boolean IsChanged
    {
      get
      {
        // The view model keeps no flag of its own: it reads the model's flag, and the setter only
        // raises a change notice when the value differs from it.
        return Model.IsChanged;
      }
      set
      {
        if (IsChanged != value)
          RaisePropertyChanged("IsChanged");
      }
    }

    /// <summary>
    /// Старый индекс вкладки
    /// </summary>
    private byte _TabIndexOld;
    public byte TabIndexOld
    {
      get { return _TabIndexOld; }
      set
      {
        if (_TabIndexOld != value)
        {
          _TabIndexOld = value;
          RaisePropertyChanged("TabIndexOld");
        }
      }
    }

    /// <summary>
    /// Новый индекс вкладки
    /// </summary>
    private byte _TabIndex;
    public byte TabIndex
    {
      get { return _TabIndex; }
      set
      {
        if (_TabIndex != value)
        {
          _TabIndex = value;
          RaisePropertyChanged("TabIndex");
        }
      }
    }

    ///<summary>
    ///Текущий коэффициент объекта выбросы
    ///</summary>
    private CpSumCorrectModel _CurrentSumCorrectEmiss;
    public CpSumCorrectModel CurrentSumCorrectEmiss
    {
      get { return _CurrentSumCorrectEmiss; }
      set
      {
        if (_CurrentSumCorrectEmiss != value)
        {
          _CurrentSumCorrectEmiss = value;
          RaisePropertyChanged("CurrentSumCorrectEmiss");
        }
      }
    }

    ///<summary>
    ///Текущий коэффициент объекта вода
    ///</summary>
    private CpSumCorrectModel _CurrentSumCorrectWater;
    public CpSumCorrectModel CurrentSumCorrectWater
    {
      get { return _CurrentSumCorrectWater; }
      set
      {
        if (_CurrentSumCorrectWater != value)
        {
          _CurrentSumCorrectWater = value;
          RaisePropertyChanged("CurrentSumCorrectWater");
        }
      }
    }

    ///<summary>
    ///Текущий коэффициент объекта отходы
    ///</summary>
    private CpSumCorrectModel _CurrentSumCorrectWaste;
    public CpSumCorrectModel CurrentSumCorrectWaste
    {
      get { return _CurrentSumCorrectWaste; }
      set
      {
        if (_CurrentSumCorrectWaste != value)
        {
          _CurrentSumCorrectWaste = value;
          RaisePropertyChanged("CurrentSumCorrectWaste");
        }
      }
    }

    ///<summary>
    ///Текущий коэффициент организации
    ///</summary>
    private ApgFactorModel _CurrentFactorOrg;
    public ApgFactorModel CurrentFactorOrg
    {
      get { return _CurrentFactorOrg; }
      set
      {
        if (_CurrentFactorOrg != value)
        {
          _CurrentFactorOrg = value;
          RaisePropertyChanged("CurrentFactorOrg");
        }
      }
    }

    ///<summary>
    ///Текущий коэффициент объекта
    ///</summary>
    private ApgFactorModel _CurrentFactorObj;
    public ApgFactorModel CurrentFactorObj
    {
      get { return _CurrentFactorObj; }
      set
      {
        if (_CurrentFactorObj != value)
        {
          _CurrentFactorObj = value;
          RaisePropertyChanged("CurrentFactorObj");
        }
      }
    }

    ///<summary>
    ///Текущие затраты организации
    ///</summary>
    private ApgExpenseModel _CurrentExpenseOrg;
    public ApgExpenseModel CurrentExpenseOrg
    {
      get { return _CurrentExpenseOrg; }
      set
      {
        if (_CurrentExpenseOrg != value)
        {
          _CurrentExpenseOrg = value;
          RaisePropertyChanged("CurrentExpenseOrg");
        }
      }
    }

    ///<summary>
    ///Текущие затраты объекта
    ///</summary>
    private ApgExpenseModel _CurrentExpenseObj;
    public ApgExpenseModel CurrentExpenseObj
    {
      get { return _CurrentExpenseObj; }
      set
      {
        if (_CurrentExpenseObj != value)
        {
          _CurrentExpenseObj = value;
          RaisePropertyChanged("CurrentExpenseObj");
        }
      }
    }
    #endregion

    #region Конструктор
    /// <summary>
    /// Starts from an empty CalcPaymentModel, so Model is never null after construction.
    /// </summary>
    public ViewModelCalcPayment()
      : this(new CalcPaymentModel())
    {
    }

    /// <summary>
    /// Re-entry counter for ChangeCmApgFactor; a nested call raises it past 1 and is refused.
    /// </summary>
    private byte _changeDepth = 0;

    public ViewModelCalcPayment(CalcPaymentModel model)
    {
      Model = model;

      // All grid, calculation, export and tab commands are created here, while CopyOrgAttr is
      // created lazily on first read.
      InitSumCorrect = new RelayCommand(initSumCorrect);
      DeleteSumCorrect = new RelayCommand(deleteSumCorrect);

      InitFactor = new RelayCommand(initFactor);
      DeleteFactor = new RelayCommand(deleteFactor);

      InitExpense = new RelayCommand(initExpense);
      DeleteExpense = new RelayCommand(deleteExpense);

      CalcApg = new RelayCommand(calcApg);
      ExportXLS = new RelayCommand(exportXLS);
      ChangeTab = new RelayCommand(changeTab);
    }
    #endregion

    #region Тип учета

    public Visibility IsAcntgVisible
    {
      // The accounting block is collapsed for an individual calculation (Model.Findivid true) and
      // shown otherwise.
      get { return Model.Findivid ? Visibility.Collapsed : Visibility.Visible; }
    }

    public Visibility IsDeclarationVisible
    {
      get
      {
        // Shown only for report years after 2015: 2016 gives Visible, 2015 gives Collapsed.
        return Model.RptYear > 2015 ? Visibility.Visible : Visibility.Collapsed;
      }
    }

    #endregion

    #region ISave

    public string Save()
    {
      // An invalid model is not written, but Model.Id is still returned, so callers get the
      // current id either way.
      if (CanSave())
      {
        TheBusinessLayer.CalcPaymentLogic.CreateOrUpdate(Model);
        // Cleared only after CreateOrUpdate returns; if it throws, the model stays marked as
        // changed.
        Model.IsChanged = false;
      }
      return Model.Id;
    }

    /// <summary>
    /// Проверка валидных полей
    /// </summary>
    public bool CanSave()
    {
      return Model.IsValid();
    }

    public void ShowValidMessage()
    {
      // Shows the model's accumulated error text only when validation fails; a valid model
      // produces no message.
      if (!CanSave())
        DXMessageBox.Show(Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
    }

    public void Delete()
    {
      TheBusinessLayer.CalcPaymentLogic.Delete(Model.Id);
    }

    #endregion

    #region Свойства
    private RelayCommand _CopyOrgAttr;


    /// <summary>
    ///     Скопировать адрес из организации
    /// </summary>
    public ICommand CopyOrgAttr
    {
      get
      {
        return _CopyOrgAttr ??
               (_CopyOrgAttr = new RelayCommand(param => OnCopyOrgAttr()));
      }
    }

    public void OnCopyOrgAttr()
    {
      // Loads the organization by Model.OrganizationId and copies its AddressJur value into the
      // calculation's AddrStr.
      var orgShared = new OrganizationShared();
      var rowModel = orgShared.GetOrganization(Model.OrganizationId);
      Model.AddrStr = rowModel.AddressJur;
    }

    /// <summary>
    /// Editing is locked either by the model's own read-only state or by the calculation being
    /// closed.
    /// </summary>
    public bool IsReadOnly { get { return Model.IsReadOnly || Model.CpmClose; } }

    /// <summary>
    /// Активность кнопки закрытия/открытия расчета
    /// </summary>
    public bool IsCloseEnabled
    {
      // The close/open toggle needs a calculation that already has an id, so an unsaved new
      // calculation cannot be closed.
      get { return !Model.IsReadOnly && !String.IsNullOrEmpty(Model.Id); }
    }

    /// <summary>
    /// Расчет закрыт
    /// </summary>
    public bool CpmClose
    {
      get { return Model.CpmClose; }
      set
      {
        if (CpmClose != value)
        {
          if (value == Model.CpmClose) return;
          String
            message;

          try
          {
            // Closing runs two server checks first: a non-empty CheckCloseCalcPayment message
            // refuses the close, while a non-empty GetCpWarning message is only shown before the
            // user confirms.
            if (value)
            {
              message = TheBusinessLayer.CalculateLogic.CheckCloseCalcPayment(Model.Id, Model.RPNId);
              if (!String.IsNullOrEmpty(message))
              {
                DXMessageBox.Show(message, "Закрытие расчета невозможно", MessageBoxButton.OK,
                                  MessageBoxImage.Error);
                return;
              }

              message = TheBusinessLayer.CalculateLogic.GetCpWarning(Model.Id, false);
              if (!String.IsNullOrEmpty(message))
                DXMessageBox.Show(message, "Внимание", MessageBoxButton.OK, MessageBoxImage.Exclamation);
            }

            // The confirmation text differs by direction; reopening warns that organization and
            // object data used in the calculation will be updated.
            message = value
                        ? "Вы уверены, что хотите закрыть расчет? После закрытия изменение расчета будет невозможно."
                        : "Вы уверены, что хотите открыть расчет для изменения?" + Environment.NewLine +
                          "После открытия будут автоматически изменены данные по организации и объектам, учитываемые в расчете.";

            if (DXMessageBox.Show(message, "Подтверждение", MessageBoxButton.YesNo, MessageBoxImage.Question) ==
                MessageBoxResult.No)
              return;

            // The status change is stored before the in-memory flag is set, so an exception here
            // leaves Model.CpmClose unchanged.
            TheBusinessLayer.CalculateLogic.AfterChangeStatusCalcPayment(Model.Id, value);

            // On reopening, the whole model is reloaded from the store so the data changed by
            // AfterChangeStatusCalcPayment is shown; the reloaded model then gets CpmClose set to
            // false.
            if (!value)
              Model = CalcPaymentModel.GetData(Model.Id);
            Model.CpmClose = value;

            // IsReadOnly derives from CpmClose, so bound editors are told to re-read it, and the
            // calculation is then saved through the shared calculate view model.
            RaisePropertyChanged("IsReadOnly");
            ViewModelCalculate.CalculateInstance.SaveInView();
          }
          catch (Exception ex)
          {
            DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                              MessageBoxImage.Error);
          }
          finally
          {
            // Raised even when the user cancels, the close is refused or an exception occurs, so a
            // bound checkbox snaps back to the real Model.CpmClose value.
            RaisePropertyChanged("CpmClose");
          }
        }
      }
    }

    public byte? CmApgFactor
    {
      get { return Model.CmApgFactor; }
      set
      {
        if (CmApgFactor != value)
        {
          // The change notice is raised only when ChangeCmApgFactor accepts the value, so a
          // refused change leaves the bound editor to be reset from the model.
          if (ChangeCmApgFactor(value))
            RaisePropertyChanged("CmApgFactor");

        }
      }
    }

    private bool ChangeCmApgFactor(byte? value)
    {
      // Если выбирают способ "по показателям приведенного сжигания", без указания объекта, будет рекурсия
      _changeDepth++;
      // A nested call while the first is still running returns false at once; the Russian comment
      // above names the recursion this prevents.
      if (_changeDepth>1)
        return false;

      if (value == Model.CmApgFactor)
        return false;
      // Leaving method 1 is blocked while organization factor or expense rows exist. Example:
      // CmApgFactor 1 with two rows in FactorsOrg gives result true, a message, and no change to
      // the model.
      var result = ((int?)Model.CmApgFactor == 1) && ((Model.FactorsOrg != null && Model.FactorsOrg.Count > 0) || (Model.ExpensesOrg != null && Model.ExpensesOrg.Count > 0));

      if (result)
        DXMessageBox.Show("Невозможно изменить способ расчета показателя сжигания, так как указаны"+Environment.NewLine +
                          "прочие пользователи недр в расчете показателей, или отчете о затратах на проекты ПНГ",
                          "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);

      // The counter is cleared here, after the check and any message box, so nested calls raised
      // during the dialog are still refused.
      _changeDepth = 0;
      if (!result)
      {
        // On success the model takes the new method, and the organization grid's visibility is
        // recomputed because it depends on that method.
        Model.CmApgFactor = value;
        RaisePropertyChanged("IsFactorsOrgVisible");
      }
      return !result;
    }

    public Visibility IsFactorsOrgVisible
    {
      // The organization factors grid is hidden only for method 2; null, 1 or any other value
      // shows it.
      get { return ((int?)CmApgFactor == 2)?Visibility.Collapsed:Visibility.Visible; }
    }
    #endregion

    #region Поправочные коэффициенты для расчета приведенного сжигания

    private ICommand _InitSumCorrect;
    public ICommand InitSumCorrect
    {
      get { return _InitSumCorrect; }
      private set
      {
        if (_InitSumCorrect != value)
        {
          _InitSumCorrect = value;
          RaisePropertyChanged("InitSumCorrect");
        }
      }
    }

    /// <summary>
    /// Инициализация кэффициента
    /// </summary>
    /// <param name="param">
    /// тип: 1 - коэффициент объекта выбросы,
    /// 2 - коэффициент объекта сброс,
    /// 3 - коэффициент объекта отходы,
    /// </param>
    private void initSumCorrect(object param)
    {
      // The parameter comes from the view as text or a number; a value that is not a byte makes
      // Byte.Parse throw.
      var type = Byte.Parse(param.ToString());

      CpSumCorrectModel cpSumCorrect;
      // 1 selects the emissions row and 2 the water row; any other number falls through to the
      // waste row.
      switch (type)
      {
        case 1:
          cpSumCorrect = CurrentSumCorrectEmiss;
          break;
        case 2:
          cpSumCorrect = CurrentSumCorrectWater;
          break;
        default:
          cpSumCorrect = CurrentSumCorrectWaste;
          break;
      }

      // Stamps the current row with this calculation's id and with its kind, taken from the type
      // parameter, before it is stored.
      cpSumCorrect.CalcPaymentId = Model.Id;
      cpSumCorrect.Kind = type;
    }

    /// <summary>
    /// Called from the view's row validation with the same 1/2/other type mapping as
    /// initSumCorrect; the row is written without a validity check.
    /// </summary>
    public void SaveSumCorrect(GridRowValidationEventArgs e, byte type)
    {
      CpSumCorrectModel cpSumCorrect;
      switch (type)
      {
        case 1:
          cpSumCorrect = CurrentSumCorrectEmiss;
          break;
        case 2:
          cpSumCorrect = CurrentSumCorrectWater;
          break;
        default:
          cpSumCorrect = CurrentSumCorrectWaste;
          break;
      }

      //Получается, что текущего коэффициента нет
      if (cpSumCorrect == null)
        return;

      TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateCpSumCorrect(cpSumCorrect);
    }

    private ICommand _DeleteSumCorrect;
    public ICommand DeleteSumCorrect
    {
      get { return _DeleteSumCorrect; }
      private set
      {
        if (_DeleteSumCorrect != value)
        {
          _DeleteSumCorrect = value;
          RaisePropertyChanged("DeleteSumCorrect");
        }
      }
    }

    private void deleteSumCorrect(object param)
    {
      try
      {
        // Same type mapping as initSumCorrect: 1 is emissions, 2 is water, anything else is waste.
        var type = Byte.Parse(param.ToString());

        CpSumCorrectModel cpSumCorrect;
        switch (type)
        {
          case 1:
            cpSumCorrect = CurrentSumCorrectEmiss;
            break;
          case 2:
            cpSumCorrect = CurrentSumCorrectWater;
            break;
          default:
            cpSumCorrect = CurrentSumCorrectWaste;
            break;
        }

        if (cpSumCorrect == null)
          return;


        // The row is deleted in the store first and removed from the in-memory list afterwards, so
        // a failed delete leaves the grid unchanged and ends in the message box below.
        TheBusinessLayer.CalcPaymentLogic.DeleteCpSumCorrect(cpSumCorrect.Id);
        ObservableCollection<CpSumCorrectModel> cpSumCorrs;
        // The list is chosen with the same mapping again, so the row is removed from the grid it
        // came from.
        switch (type)
        {
          case 1:
            cpSumCorrs = Model.SumCorrectEmissList;
            break;
          case 2:
            cpSumCorrs = Model.SumCorrectWaterList;
            break;
          default:
            cpSumCorrs = Model.SumCorrectWasteList;
            break;
        }

        cpSumCorrs.Remove(cpSumCorrect);
      }
      catch (Exception ex)
      {
        // Every failure here, including a bad type parameter, is reported as a failed delete with
        // the exception text.
        AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
      }
    }
    #endregion

    #region Прочие пользователи недр, в ведении которых находятся объекты, учитываемые в расчетах показателя приведенного сжигания ПНГ при проведении фактического и нормативного расчетов платежей
    private ICommand _InitFactor;
    public ICommand InitFactor
    {
      get { return _InitFactor; }
      private set
      {
        if (_InitFactor != value)
        {
          _InitFactor = value;
          RaisePropertyChanged("InitFactor");
        }
      }
    }


    private void initFactor(object param)
    {
      var type = Byte.Parse(param.ToString());
      // Type 1 selects the object-level row; any other value selects the organization row, and
      // IsOrg is set true only for exactly 2.
      var apgFactor = type == 1 ? CurrentFactorObj : CurrentFactorOrg;
      apgFactor.CalcPaymentId = Model.Id;
      apgFactor.IsOrg = type == 2;
    }

    public void SaveFactor(GridRowValidationEventArgs e, byte type)
    {
      var apgFactor = type == 1 ? CurrentFactorObj : CurrentFactorOrg;

      //Получается, что текущего "прочего" нет
      if (apgFactor == null)
        return;

      // An invalid row sets e.IsValid to false and throws with the row's Error text, so the grid
      // is refused the row and nothing is stored.
      if (apgFactor.IsValid())
      {
        TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateFactor(apgFactor);
        // Organization rows feed the check in ChangeCmApgFactor, so changing one re-raises
        // IsCmApgFactorEditable.
        if (type == 2)
          RaisePropertyChanged("IsCmApgFactorEditable");
      }
      else
      {
        e.IsValid = false;
        throw new Exception(apgFactor.Error);
      }
    }

    private ICommand _DeleteFactor;
    public ICommand DeleteFactor
    {
      get { return _DeleteFactor; }
      private set
      {
        if (_DeleteFactor != value)
        {
          _DeleteFactor = value;
          RaisePropertyChanged("DeleteFactor");
        }
      }
    }

    private void deleteFactor(object param)
    {
      try
      {
        var type = Byte.Parse(param.ToString());
        // Type 1 selects the object-level row; any other value selects the organization row and
        // its list.
        var apgFactor = type == 1 ? CurrentFactorObj : CurrentFactorOrg;

        if (apgFactor == null)
          return;

        // Store delete comes before the list removal, as for the correction rows; organization
        // deletions again re-raise IsCmApgFactorEditable.
        TheBusinessLayer.CalcPaymentLogic.DeleteFactor(apgFactor.Id);
        var objs = type == 1 ? Model.FactorsObj : Model.FactorsOrg;
        objs.Remove(apgFactor);
        if (type == 2)
          RaisePropertyChanged("IsCmApgFactorEditable");
      }
      catch (Exception ex)
      {
        AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
      }
    }
    #endregion

    #region Затраты на проекты ПНГ
    private ICommand _InitExpense;
    public ICommand InitExpense
    {
      get { return _InitExpense; }
      private set
      {
        if (_InitExpense != value)
        {
          _InitExpense = value;
          RaisePropertyChanged("InitExpense");
        }
      }
    }


    private void initExpense(object param)
    {
      var type = Byte.Parse(param.ToString());
      // Same selection as initFactor: 1 is the object-level row, anything else the organization
      // row, with IsOrg true only for 2.
      var apgExpense = type == 1 ? CurrentExpenseObj : CurrentExpenseOrg;
      apgExpense.CalcPaymentId = Model.Id;
      apgExpense.IsOrg = type == 2;
    }

    public void SaveExpense(GridRowValidationEventArgs e, byte type)
    {
      var apgExpense = type == 1 ? CurrentExpenseObj : CurrentExpenseOrg;

      //Получается, что текущего "прочего" нет
      if (apgExpense == null)
        return;

      // As in SaveFactor: an invalid row marks the grid event invalid and throws with the row's
      // Error text; a valid organization row re-raises IsCmApgFactorEditable.
      if (apgExpense.IsValid())
      {
        TheBusinessLayer.CalcPaymentLogic.CreateOrUpdateExpense(apgExpense);
        if (type == 2)
          RaisePropertyChanged("IsCmApgFactorEditable");
      }
      else
      {
        e.IsValid = false;
        throw new Exception(apgExpense.Error);
      }
    }

    private ICommand _DeleteExpense;
    public ICommand DeleteExpense
    {
      get { return _DeleteExpense; }
      private set
      {
        if (_DeleteExpense != value)
        {
          _DeleteExpense = value;
          RaisePropertyChanged("DeleteExpense");
        }
      }
    }

    private void deleteExpense(object param)
    {
      try
      {
        var type = Byte.Parse(param.ToString());
        // Type 1 selects the object-level row and ExpensesObj; any other value selects the
        // organization row and ExpensesOrg.
        var apgExpense = type == 1 ? CurrentExpenseObj : CurrentExpenseOrg;

        if (apgExpense == null)
          return;

        // Deletes in the store before removing from the list, so a thrown delete keeps the row
        // visible and shows the failure message.
        TheBusinessLayer.CalcPaymentLogic.DeleteExpense(apgExpense.Id);
        var objs = type == 1 ? Model.ExpensesObj : Model.ExpensesOrg;
        objs.Remove(apgExpense);
        if (type == 2)
          RaisePropertyChanged("IsCmApgFactorEditable");
      }
      catch (Exception ex)
      {
        AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
      }
    }
    #endregion

    #region Расчет показателя ПНГ

    private ICommand _CalcApg;
    public ICommand CalcApg
    {
      get { return _CalcApg; }
      private set
      {
        if (_CalcApg != value)
        {
          _CalcApg = value;
          RaisePropertyChanged("CalcApg");
        }
      }
    }

    private void calcApg(object param)
    {
      // перед вычислениями сохраняем расчет пп
      if (IsChanged)
        Save();

      // Unsaved edits are written first, then RecalcApg works on the model and RefreshFactors
      // reloads the entered factors from it.
      TheBusinessLayer.CalcPaymentLogic.RecalcApg(Model);
      // обновить введенные коэф.
      Model.RefreshFactors();
      // The refresh changes the model's collections, so the dirty flag is cleared afterwards to
      // keep the just-recalculated state from counting as an edit.
      Model.IsChanged = false;
    }

    public void BeforeTableFocused()
    {
      // Pending edits are saved through the shared calculate view model before a table takes
      // focus, so rows added there belong to a stored calculation.
      if (IsChanged) ViewModelCalculate.CalculateInstance.SaveInView();
    }
    #endregion

    #region Выгрузка в ХЛС

    private ICommand _ExportXLS;
    public ICommand ExportXLS
    {
      get { return _ExportXLS; }
      private set
      {
        if (_ExportXLS != value)
        {
          _ExportXLS = value;
          RaisePropertyChanged("ExportXLS");
        }
      }
    }

    private void exportXLS(object param)
    {
      try
      {
        // The dialog starts in the last export folder from the user settings, with a file name
        // built from this calculation's id.
        var saveFileDialog = new SaveFileDialog
          {
            Title = "Выгрузить расчет в ...",
            AddExtension = true,
            DefaultExt = ".xls",
            Filter = "Файлы Excel (*.xls)|*.xls",
            InitialDirectory = PelveRel.Properties.Settings.Default.XLSExportPath,
            FileName = BelneVia.TheExportXLS.ExportXLSLogic.GetFileName(Model.Id, 0)
          };

        if (saveFileDialog.ShowDialog() == DialogResult.OK)
        {
          // Stores the chosen folder with a trailing backslash so it can be used as the next
          // InitialDirectory.
          PelveRel.Properties.Settings.Default.XLSExportPath = Path.GetDirectoryName(saveFileDialog.FileName) + @"\";
          PelveRel.Properties.Settings.Default.Save();
          // Resets the process working directory to the executable's folder, because the file
          // dialog may have changed it to the folder the user picked.
          Directory.SetCurrentDirectory(Path.GetDirectoryName(Process.GetCurrentProcess().MainModule.FileName));
          // The wait cursor is set on the main window for the length of the export; the catch
          // block restores the arrow if the export throws.
          System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Wait;
          BelneVia.TheExportXLS.ExportXLSLogic.ExportApg(Model.Id, saveFileDialog.FileName);
          System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
          // Opens the written file with the program the shell associates with it.
          System.Diagnostics.Process.Start(saveFileDialog.FileName);

        }
      }
      catch (Exception ex) 
      {
        System.Windows.Application.Current.MainWindow.Cursor = System.Windows.Input.Cursors.Arrow;
        DXMessageBox.Show(ex.Message, "Ошибка", MessageBoxButton.OK,
                                     MessageBoxImage.Error);
      }
    }
    #endregion

    #region Смена вкладки
    protected ICommand _ChangeTab;

    /// <summary>
    ///     Метод смены индекса закладки
    /// </summary>
    public ICommand ChangeTab
    {
      get { return _ChangeTab; }
      protected set
      {
        if (_ChangeTab != value)
        {
          _ChangeTab = value;
          RaisePropertyChanged("ChangeTab");
        }
      }
    }

    /// <summary>
    /// TabIndex is already updated by the binding when this runs, and TabIndexOld still holds the
    /// previous tab.
    /// </summary>
    public virtual void changeTab(object parameter)
    {
      if (TabIndex == TabIndexOld)
        return;

      // An empty string from SaveInView counts as a failed save. Example: old 0, new 2, unsaved
      // edits, SaveInView returns "" gives TabIndex back to 0 and the user stays on the first tab.
      if (IsChanged && String.IsNullOrEmpty(ViewModelCalculate.CalculateInstance.SaveInView()))
      {
        TabIndex = TabIndexOld;
        return;
      }
      // Only a switch with nothing pending or a successful save commits the new index as the
      // baseline for the next switch.
      TabIndexOld = TabIndex;
    }
    #endregion
  }
}
