/*
 * Edits one water discharge section and its table of discharge rows, plus the calculation method
 * stored in Model.WoLim. Rows are saved by CreateOrUpdateWaterFact on grid validation, prefilled
 * by InitFact and edited in a modal window by EditFact. Each write is followed by a reload of the
 * rows and of the section total. Save writes the section and then loads it into the calculation.
 * Table work and autofill first save the calculation through ViewModelCalculate.CalculateInstance
 * when the section is unsaved or changed.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Grid;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.CpWaterFactEdit;
using PelveRel.Model.CpWaterPaymentEdit;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Utils;
using PelveRel.View;
using PelveRel.ViewModel.CalculateTree;

namespace PelveRel.ViewModel.CpWaterPayment
{
    /// <summary>
    /// Раздел сбросов в водные объекты: выпуск, способ расчета (WoLim), сбросы веществ (таблица и окно сброса), автозаполнение по разрешениям.
    /// </summary>
    public class ViewModelCpWaterPayment : ViewModelBase, IViewModelCpWaterPayment, ISave
    {
        CpWaterPaymentModel model;
        public CpWaterPaymentModel Model
        {
            get { return model; }
            set { if (model != value) { model = value; RaisePropertyChanged("Model"); } }
        }

        CpWaterFactRowModel currentFact;
        public CpWaterFactRowModel CurrentFact
        {
            get { return currentFact; }
            set { if (currentFact != value) { currentFact = value; RaisePropertyChanged("CurrentFact"); } }
        }

        public ICommand DeleteFact { get; private set; }
        public ICommand AutoCreateFact { get; private set; }
        public ICommand InitFact { get; private set; }

        public ViewModelCpWaterPayment() : this(new CpWaterPaymentModel()) { }

        public ViewModelCpWaterPayment(CpWaterPaymentModel model)
        {
            Model = model;
            DeleteFact = new RelayCommand(deleteFact, p => CurrentFact != null && !Model.IsCalcPaymentClose);
            // Besides an open calculation, autofill also needs Model.IsEnabledAutoCreateFact.
            AutoCreateFact = new RelayCommand(autoCreateFact, p => Model.IsEnabledAutoCreateFact && !Model.IsCalcPaymentClose);
            InitFact = new RelayCommand(initFact);
        }

        public bool IsChanged
        {
            get { return Model.IsChanged; }
            set { if (IsChanged != value) RaisePropertyChanged("IsChanged"); }
        }

        #region Способ расчета (WoLim: 0 - по разрешениям, 1 - весь сброс в пределах ПДС, 2 - весь сброс в пределах лимита)

        /// <summary>
        /// The three flags act as one radio group over WoLim. A setter reacts only to true, so a
        /// button being unchecked changes nothing.
        /// </summary>
        public bool CpByDoc { get { return Model.WoLim == 0; } set { if (value) SetWoLim(0); } }

        public bool PDSWoLim { get { return Model.WoLim == 1; } set { if (value) SetWoLim(1); } }

        public bool VSSWoLim { get { return Model.WoLim == 2; } set { if (value) SetWoLim(2); } }

        /// <summary>
        /// Raises all three flags so the other two buttons uncheck. For example, setting PDSWoLim
        /// to true stores 1, after which CpByDoc and VSSWoLim read false.
        /// </summary>
        void SetWoLim(byte value)
        {
            Model.WoLim = value;
            RaisePropertyChanged("CpByDoc");
            RaisePropertyChanged("PDSWoLim");
            RaisePropertyChanged("VSSWoLim");
        }

        #endregion

        /// <summary>
        /// Reports model validity only. Save does not repeat this check.
        /// </summary>
        public bool CanSave()
        {
            return Model.IsValid();
        }

        /// <summary>
        /// Сохраняет раздел и загружает его в расчет; возвращает Id.
        /// </summary>
        public string Save()
        {
            // A section without an Id is new, so the total by OKATO is loaded into the calculation
            // before the section is created.
            if (string.IsNullOrEmpty(Model.Id))
                TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(Model.CpTotalOkatoId, false);
            TheBusinessLayer.CpWaterPaymentLogic.CreateOrUpdate(Model);
            // Model.Id is read after CreateOrUpdate, so for a new section CLLoadCalc receives the
            // Id that call leaves on the model.
            TheBusinessLayer.CpWaterPaymentLogic.CLLoadCalc(Model.Id, true);
            Model.IsChanged = false;
            return Model.Id;
        }

        public void BeforeTableFocused()
        {
            // Same rule as in the other sections: the calculation is saved only when this section
            // has unsaved changes.
            if (IsChanged) ViewModelCalculate.CalculateInstance.save(null);
        }

        PageCpWaterFact factWindow;
        /// <summary>
        /// Окно сброса; создается заново после каждого закрытия.
        /// </summary>
        public PageCpWaterFact FactWindow
        {
            // Rebuilt after each close, because a closed WPF window cannot be shown again.
            get { return factWindow ?? (factWindow = new PageCpWaterFact()); }
        }

        /// <summary>
        /// Открывает окно текущего сброса с переходом по сбросам выпуска; после него сбросы перечитываются.
        /// </summary>
        public void EditFact()
        {
            if (CurrentFact == null) return;
            var window = FactWindow;
            var facts = Model.ListCpWaterFact.Data.ToList();
            window.ViewModel.Model = new CpWaterFactModel { Facts = facts, CurrentFact = facts.IndexOf(CurrentFact) };
            window.ViewModel.Model.LoadFact();
            window.ShowDialog();
            factWindow = null;
            // Both the rows and the section total are reread, since the window may have changed
            // amounts.
            Model.RefreshCpWaterFacts();
            Model.RefreshTotalSum();
        }

        /// <summary>
        /// Сохраняет строку таблицы: сброс пересчитывается по разрешениям выпуска.
        /// </summary>
        public void CreateOrUpdateWaterFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            if (!CurrentFact.IsValid())
            {
                e.IsValid = false;
                throw new System.Exception(CurrentFact.Error);
            }
            // WoLim goes along so the row is recalculated by the method chosen on the section.
            TheBusinessLayer.CalculateLogic.CreateOrUpdateWaterFact(CurrentFact.Id, Model.CObjectId, Model.CpTotalOkatoId, CurrentFact, Model.WoLim);
            CurrentFact.RaisePropertyChanged(string.Empty);
            // The section total is reread after every row save.
            Model.RefreshTotalSum();
        }

        void initFact(object param)
        {
            if (CurrentFact == null) return;
            CurrentFact.CpWaterPaymentId = Model.Id;
            CurrentFact.CpTotalOkatoId = Model.CpTotalOkatoId;
            // CalcPaymentId is looked up from the total by OKATO. The other fields are copied from
            // the section.
            CurrentFact.CalcPaymentId = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(Model.CpTotalOkatoId, a => a.CalcPaymentId);
            CurrentFact.OrganizationId = Model.OrganizationId;
            CurrentFact.CObjectId = Model.CObjectId;
            CurrentFact.RptPeriod = Model.RptPeriod;
            CurrentFact.CfEsWt = Model.CfEsWt;
            CurrentFact.CfPa = Model.CfPa;
            CurrentFact.CfPi = Model.CfPi;
            CurrentFact.MgFon = Model.MgFon;
        }

        void deleteFact(object param)
        {
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox("сброс " + CurrentFact.WaterPollutantName) != MessageBoxResult.Yes)
                return;
            try
            {
                TheBusinessLayer.CpWaterFactLogic.Delete(CurrentFact.Id);
                // On success both the rows and the total are reread. On failure only the error is
                // shown.
                Model.RefreshCpWaterFacts();
                Model.RefreshTotalSum();
            }
            catch (System.Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("сброс", ex.Message);
            }
        }

        /// <summary>
        /// Заполняет сбросы по разрешениям выпуска за период; имеющиеся сбросы пересчитываются. Раздел сохраняется до этого.
        /// </summary>
        void autoCreateFact(object param)
        {
            // Saves first when the section is changed or has never been saved. If Model.Id is
            // still null, autofill stops.
            if (IsChanged || Model.Id == null) ViewModelCalculate.CalculateInstance.save(null);
            if (Model.Id == null) return;
            // Existing rows are handed over so they are recalculated along with the new ones.
            TheBusinessLayer.CalculateLogic.GetWaterFact(Model.CObjectId, Model.CpTotalOkatoId, Model.Id, null, Model.ListCpWaterFact.Data.Cast<ICpWaterFact>().ToList());
            Model.RefreshCpWaterFacts();
            Model.RefreshDocuments();
            Model.RefreshTotalSum();
        }
    }
}
