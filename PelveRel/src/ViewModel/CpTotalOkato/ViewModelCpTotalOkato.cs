/*
 * WPF view model for one CpTotalOkato record and its two child grids, decrease acts and advance
 * payments. The shared Model and the two Current rows, set through binding, are the state every
 * command reads. The Init commands give the current row the parent Model.Id. Grid row validation
 * saves that row through the business layer, and the Delete commands remove it from storage and
 * from the Model list. After each child change the model recomputes its sums. Save persists the
 * whole record when it is valid.
 */
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CpTotalOkatoEdit;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.ViewModel.CpTotalOkato
{
  public class ViewModelCpTotalOkato : ViewModelBase, IViewModelCpTotalOkato, ISave
  {
    public ViewModelCpTotalOkato(CpTotalOkatoModel model)
    {
      Model = model;

      InitCpDecreaseAct = new DalsaZo.RelayCommand(initCpDecreaseAct);
      DeleteCpDecreaseAct = new DalsaZo.RelayCommand(deleteCpDecreaseAct);

      InitCpAdvPayment = new DalsaZo.RelayCommand(initCpAdvPayment);
      DeleteCpAdvPayment = new DalsaZo.RelayCommand(deleteCpAdvPayment);
    }


    public ViewModelCpTotalOkato()
      : this(new CpTotalOkatoModel())
    {

    }

    

    #region Properties

    /// <summary>
    /// The getter returns Collapsed whatever is assigned. The setter stores nothing and only raises
    /// a notification when the value differs from Collapsed.
    /// </summary>
    public Visibility BranchSumVisible
    {
      get { return Visibility.Collapsed; }
      set
      {
        if (BranchSumVisible != value)
        {
          RaisePropertyChanged("BranchSumVisible");
        }
      }
    }

    public bool IsReadOnly
    {
      // Editing is blocked when the model itself is read-only or when its payment calculation is
      // closed.
      get { return Model.IsReadOnly || Model.IsCalcPaymentClose; }
    }

    public Visibility IsDeclarationVisible
    {
      // For year 2016 and later the declaration part is shown; for 2015 it is collapsed.
      get { return Model.Year > 2015 ? Visibility.Visible : Visibility.Collapsed; }
    }

    /// <summary>
    /// This is the counterpart of IsDeclarationVisible: 2015 gives Visible and 2016 gives
    /// Collapsed.
    /// </summary>
    public Visibility IsNotDeclarationVisible
    {
      get { return Model.Year < 2016 ? Visibility.Visible : Visibility.Collapsed; }
    }

    #endregion

    public CpTotalOkatoModel Model
    {
      get { return this.mModel; }
      set
      {
        if (this.mModel != value)
        {
          this.mModel = value;
          RaisePropertyChanged("Model");
        }
      }
    }

    #region CpDecreaseAct

    public CpDecreaseActModel CurrentCpDecreaseAct
    {
      get { return mCurrentCpDecreaseAct; }
      set
      {
        if (this.mCurrentCpDecreaseAct != value)
        {
          this.mCurrentCpDecreaseAct = value;
          RaisePropertyChanged("CurrentCpDecreaseAct");
        }
      }
    }

    public ICommand InitCpDecreaseAct
    {
      get { return mInitCpDecreaseAct; }
      private set
      {
        if (mInitCpDecreaseAct != value)
        {
          mInitCpDecreaseAct = value;
          RaisePropertyChanged("InitCpDecreaseAct");
        }
      }
    }

    /// <summary>
    /// Links the current row to its parent so a later save stores it under this record. There is no
    /// null check, so a current row must already be set.
    /// </summary>
    void initCpDecreaseAct(object param)
    {
      CurrentCpDecreaseAct.CpTotalOkatoId = this.Model.Id;
    }

    /// <summary>
    /// Called from grid row validation. A valid row is created or updated. An invalid row marks the
    /// grid row invalid and throws the model's Error text, which skips the sum refresh.
    /// </summary>
    public void SaveCpDecreaseAct(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
    {

      if (CurrentCpDecreaseAct.IsValid(null, null))
        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdateCpDecreaseAct(CurrentCpDecreaseAct);
      else
      {
        e.IsValid = false;
        throw new System.Exception(CurrentCpDecreaseAct.Error);
      }
      this.Model.RefreshCpSum();
    }

    public ICommand DeleteCpDecreaseAct
    {
      get { return mDeleteCpDecreaseAct; }
      private set
      {
        if (mDeleteCpDecreaseAct != value)
        {
          mDeleteCpDecreaseAct = value;
          RaisePropertyChanged("DeleteCpDecreaseAct");
        }
      }
    }

    /// <summary>
    /// With no current row the method returns early and skips the refresh. The row leaves the list
    /// only after the storage delete succeeds. If that delete fails, a message is shown, the list
    /// stays as it was, and sums are still refreshed.
    /// </summary>
    void deleteCpDecreaseAct(object param)
    {
      try
      {
        if (CurrentCpDecreaseAct == null) return;
        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.DeleteCpDecreaseAct(CurrentCpDecreaseAct.Id);
        this.Model.CpDecreaseActList.Remove(CurrentCpDecreaseAct);
      }
      catch (System.Exception ex)
      {
        AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
      }
      this.Model.RefreshCpSum();
    }

    #endregion

    #region CpAdvPayment

    public CpAdvPaymentModel CurrentCpAdvPayment
    {
      get { return mCurrentCpAdvPayment; }
      set
      {
        if (this.mCurrentCpAdvPayment != value)
        {
          this.mCurrentCpAdvPayment = value;
          RaisePropertyChanged("CurrentCpAdvPayment");
        }
      }
    }

    public ICommand InitCpAdvPayment
    {
      get { return mInitCpAdvPayment; }
      private set
      {
        if (mInitCpAdvPayment != value)
        {
          mInitCpAdvPayment = value;
          RaisePropertyChanged("InitCpAdvPayment");
        }
      }
    }

    /// <summary>
    /// Same role as initCpDecreaseAct: the current payment row must be set and gets this record's
    /// Id.
    /// </summary>
    void initCpAdvPayment(object param)
    {
      CurrentCpAdvPayment.CpTotalOkatoId = this.Model.Id;
    }

    /// <summary>
    /// Same flow as SaveCpDecreaseAct. Sums are refreshed only when the row is valid; otherwise the
    /// exception ends the call first.
    /// </summary>
    public void SaveCpAdvPayment(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
    {


      if (CurrentCpAdvPayment.IsValid(null, null))
        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdateCpAdvPayment(CurrentCpAdvPayment);
      else
      {
        e.IsValid = false;
        throw new System.Exception(CurrentCpAdvPayment.Error);
      }
      this.Model.RefreshCpSum();
    }

    public ICommand DeleteCpAdvPayment
    {
      get { return mDeleteCpAdvPayment; }
      private set
      {
        if (mDeleteCpAdvPayment != value)
        {
          mDeleteCpAdvPayment = value;
          RaisePropertyChanged("DeleteCpAdvPayment");
        }
      }
    }

    /// <summary>
    /// Same flow as deleteCpDecreaseAct, applied to the advance payment list.
    /// </summary>
    void deleteCpAdvPayment(object param)
    {
      try
      {
        if (CurrentCpAdvPayment == null) return;
        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.DeleteCpAdvPayment(CurrentCpAdvPayment.Id);
        this.Model.CpAdvPaymentList.Remove(CurrentCpAdvPayment);
      }
      catch (System.Exception ex)
      {
        AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
      }
      this.Model.RefreshCpSum();
    }

    #endregion

    /// <summary>
    /// The value comes from the model. The setter does not write it back and only raises a
    /// notification when the value differs.
    /// </summary>
    public bool IsChanged
    {
      get { return Model.IsChanged; }
      set
      {
        if (IsChanged != value)
        {
          RaisePropertyChanged("IsChanged");
        }
      }
    }

    /// <summary>
    /// An invalid model is not persisted and keeps its changed flag. The Id is returned in both
    /// cases.
    /// </summary>
    public string Save()
    {
      if (CanSave())
      {
        ApplicationFacade.TheBusinessLayer.CpTotalOkatoLogic.CreateOrUpdate(Model);
        Model.IsChanged = false;
      }
      return Model.Id;
    }

    public bool CanSave()
    {
      
      // Validity depends only on the model's own IsValid check, called with null arguments.
      return Model.IsValid(null, null);
    }



    #region private

    private CpTotalOkatoModel mModel;

    private CpDecreaseActModel mCurrentCpDecreaseAct;
    private CpAdvPaymentModel mCurrentCpAdvPayment;

    private ICommand mInitCpDecreaseAct;
    private ICommand mDeleteCpDecreaseAct;
    private ICommand mInitCpAdvPayment;
    private ICommand mDeleteCpAdvPayment;

    #endregion
  }
}
