/*
 * Edits one waste placement section and its table of waste rows. Rows are saved by
 * CreateOrUpdateWasteFact on grid validation, prefilled by InitFact, and edited in a modal window
 * by EditFact. After each write the rows are reloaded from the model. Choosing a waste from the
 * classifier links the row to an organization pollutant and recomputes the waste accumulated in
 * earlier periods. Table work and autofill save the calculation first when the section is unsaved
 * or changed, since rows carry its Id.
 */
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Grid;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.CpWasteFactEdit;
using PelveRel.Model.CpWastePaymentEdit;
using PelveRel.Model.Finder;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Utils;
using PelveRel.View;
using PelveRel.View.FindPages;
using PelveRel.ViewModel.CalculateTree;
using PelveRel.ViewModel.Finder;

namespace PelveRel.ViewModel.CpWastePayment
{
    /// <summary>
    /// Раздел размещения отходов (объект негативного воздействия или ТКО): объект и территория, виды отходов (таблица и окно отхода), автозаполнение по лимитам.
    /// </summary>
    public class ViewModelCpWastePayment : ViewModelBase, IViewModelCpWastePayment, ISave
    {
        CpWastePaymentModel model;
        public CpWastePaymentModel Model
        {
            get { return model; }
            set { if (model != value) { model = value; RaisePropertyChanged("Model"); } }
        }

        CpWasteFactRowModel currentFact;
        public CpWasteFactRowModel CurrentFact
        {
            get { return currentFact; }
            set { if (currentFact != value) { currentFact = value; RaisePropertyChanged("CurrentFact"); } }
        }

        public ICommand DelCObjNeg { get; private set; }
        public ICommand DeleteFact { get; private set; }
        public ICommand AutoCreateFact { get; private set; }
        public ICommand DeleteCobjectTerr { get; private set; }
        public ICommand InitFact { get; private set; }
        public ICommand DeleteWSindType { get; private set; }
        public ICommand OpenWasteFinder { get; private set; }

        public ViewModelCpWastePayment() : this(new CpWastePaymentModel()) { }

        public ViewModelCpWastePayment(CpWastePaymentModel model)
        {
            Model = model;
            // DelCObjNeg and DeleteCobjectTerr only clear the object and territory links on the
            // model, and neither has a CanExecute.
            DelCObjNeg = new RelayCommand(p => Model.CObjectId = null);
            DeleteCobjectTerr = new RelayCommand(p => Model.CObjectTerrId = null);
            DeleteFact = new RelayCommand(deleteFact, p => CurrentFact != null && !Model.IsCalcPaymentClose);
            AutoCreateFact = new RelayCommand(autoCreateFact, p => !Model.IsCalcPaymentClose);
            InitFact = new RelayCommand(initFact);
            // Clears the row's Code. Unlike DeleteFact, it needs only a current row, not an open
            // calculation.
            DeleteWSindType = new RelayCommand(p => CurrentFact.Code = null, p => CurrentFact != null);
            OpenWasteFinder = new RelayCommand(openWasteFinder, p => CurrentFact != null && !Model.IsCalcPaymentClose);
        }

        public bool IsChanged
        {
            get { return Model.IsChanged; }
            set { if (IsChanged != value) RaisePropertyChanged("IsChanged"); }
        }

        PageCpWasteFact factWindow;
        /// <summary>
        /// Окно вида отхода; создается заново после каждого закрытия.
        /// </summary>
        public PageCpWasteFact FactWindow
        {
            // Rebuilt after each close, as in EditFact, because a closed WPF window cannot be
            // reopened.
            get { return factWindow ?? (factWindow = new PageCpWasteFact()); }
        }

        /// <summary>
        /// Открывает окно текущего отхода с переходом по отходам раздела; после него отходы перечитываются.
        /// </summary>
        public void EditFact()
        {
            if (CurrentFact == null) return;
            var window = FactWindow;
            var facts = Model.ListCpWasteFact.Data.ToList();
            // The window receives all rows and the current row's position, so it can move between
            // waste rows.
            window.ViewModel.Model = new CpWasteFactModel { Facts = facts, CurrentFact = facts.IndexOf(CurrentFact) };
            window.ViewModel.Model.LoadFact();
            window.ShowDialog();
            factWindow = null;
            Model.RefreshFacts();
        }

        public void BeforeTableFocused()
        {
            if (IsChanged) ViewModelCalculate.CalculateInstance.save(null);
        }

        /// <summary>
        /// Накопленный на начало периода отход текущего вида по прошлым периодам.
        /// </summary>
        public void CalcBpAccumWaste()
        {
            // Without a current row or its organization pollutant there is nothing to look up, and
            // BpAccumWaste keeps its value.
            if (CurrentFact == null || CurrentFact.OrgPolId == null) return;
            // Computed from earlier periods for the same total by OKATO, pollutant, object and
            // territory.
            CurrentFact.BpAccumWaste = TheBusinessLayer.CpWasteFactLogic.CalcAccumWasteinLastPeriods(Model.CpTotalOkatoId, CurrentFact.OrgPolId, Model.CObjectId, Model.CObjectTerrId);
            CurrentFact.RaisePropertyChanged("BpAccumWaste");
        }

        /// <summary>
        /// Сохраняет строку таблицы: отходы раздела пересчитываются относительно нее по лимитам.
        /// </summary>
        public void CreateOrUpdateWasteFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            if (!CurrentFact.IsValid())
            {
                e.IsValid = false;
                // An invalid row is flagged on the event and stopped with its error text before
                // anything is written.
                throw new System.Exception(CurrentFact.Error);
            }
            // The whole row list goes in with the current row's Id, so the business layer can
            // recalculate the section's rows around the edited one.
            TheBusinessLayer.CalculateLogic.CreateOrUpdateWasteFacts(Model, Model.ListCpWasteFact.Data.Cast<ICpWasteFact>().ToList(), CurrentFact.Id);
            CurrentFact.RaisePropertyChanged(string.Empty);
        }

        void initFact(object param)
        {
            if (CurrentFact == null) return;
            CurrentFact.CpWastePaymentId = Model.Id;
            CurrentFact.CpTotalOkatoId = Model.CpTotalOkatoId;
            CurrentFact.CObjectId = Model.CObjectId;
            CurrentFact.CobjectTerrId = Model.CObjectTerrId;
            CurrentFact.OrganizationId = Model.OrganizationId;
            CurrentFact.CalcPayOrganizationId = Model.CalcPayOrganizationId;
            CurrentFact.FRof = Model.FRof;
            CurrentFact.CfPa = Model.CfPa;
            CurrentFact.CfWf = Model.CfWf;
            CurrentFact.CfEsWs = Model.CfEsWs;
            CurrentFact.RptPeriod = Model.RptPeriod;
            CurrentFact.UnitMeasureId = FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow.CalculateLogic.UnitMeasureId;
            // The next line number is the largest existing LineNum plus one, computed in int and
            // cast back to short. Rows numbered 1, 2 and 5 give 6, and an empty list gives 0 + 1 =
            // 1 through DefaultIfEmpty.
            CurrentFact.LineNum = (short)(Model.ListCpWasteFact.Data.Select(t => (int)t.LineNum).DefaultIfEmpty(0).Max() + 1);
        }

        void deleteFact(object param)
        {
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox("отход " + (CurrentFact.WastePolName ?? CurrentFact.NoneFKKOName)) != MessageBoxResult.Yes)
                return;
            try
            {
                TheBusinessLayer.CpWasteFactLogic.Delete(CurrentFact.Id);
                Model.RefreshFacts();
            }
            catch (System.Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("отход", ex.Message);
            }
        }

        /// <summary>
        /// Заполняет виды отходов по лимитам объекта (организации) за период; имеющиеся пересчитываются. Раздел сохраняется до этого.
        /// </summary>
        void autoCreateFact(object param)
        {
            // Saves first when the section is changed or has never been saved. A still-null
            // Model.Id means there is no section to fill, so autofill stops.
            if (IsChanged || Model.Id == null) ViewModelCalculate.CalculateInstance.save(null);
            if (Model.Id == null) return;
            var oldFacts = Model.ListCpWasteFact.Data.Cast<ICpWasteFact>().ToList();
            // Existing rows are passed only if there are any or Model.WspTko is non-zero. An empty
            // list with WspTko 0 goes in as null.
            TheBusinessLayer.CalculateLogic.GetWasteFact(Model, oldFacts.Any() || Model.WspTko != 0 ? oldFacts : null);
            Model.RefreshFacts();
            Model.RefreshDocuments();
        }

        /// <summary>
        /// Выбор отхода из ФККО (до 12.08.2014 - из ФККО 2002): текущая строка получает вид отхода организации (новый заводится).
        /// </summary>
        void openWasteFinder(object param)
        {
            var finder = new FindWastePollutionModel { SearchMode = SearchMode.Single, ExistPollution = null };
            // FKKOType is 1 when CommonHelper.IsFKKO2002 holds for the section's year and period,
            // and 0 otherwise. It picks which classifier the finder loads and which pollutant
            // fields are filled.
            finder.FKKOType = (byte)(CommonHelper.IsFKKO2002(Model.Year, Model.RptPeriod) ? 1 : 0);
            finder.Reload();
            var page = new FindPageWastePollution(new ViewModelFindPollution(finder) { PollutionType = 3 }) { Owner = Application.Current.MainWindow };
            if (page.ShowDialog() != true) return;
            var line = finder.CurrentLine;
            // The waste class is derived from the line's code string. It is also used to match an
            // existing organization pollutant.
            var pol = new Pollutant { Class = (byte?)FenbeZa.BusinessLayer.Common.GetWasteClass(line.CodeStr), PolName = line.Name };
            // Type 0 fills the current classifier fields. Type 1 fills the 2002 fields, including
            // their own name.
            if (finder.FKKOType == 0) { pol.PolId = line.Id; pol.PolCodeStr = line.CodeStr; }
            else { pol.PolId2002 = line.Id; pol.PolCode2002Str = line.CodeStr; pol.PolName2002 = line.Name; }
            // Looks for the paying organization's pollutant with the same waste id in the chosen
            // classifier column and the same class. The first match is reused; otherwise a new one
            // is created.
            CurrentFact.OrgPolId = TheBusinessLayer.OrganizationLogic.GetOrgWastePollutant(Model.CalcPayOrganizationId,
                    q => q.Where(t => (finder.FKKOType == 0 ? t.WasteId == line.Id : t.WasteId2002 == line.Id) && t.WSType == pol.Class).Select(t => t.Id)).FirstOrDefault()
                ?? TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.CalcPayOrganizationId, null, pol);
            CurrentFact._WSType = pol.Class;
            CurrentFact.WastePolName = line.Name;
            CurrentFact.WastePolCode = line.CodeStr;
            // Runs after OrgPolId is set, because CalcBpAccumWaste returns early without it.
            CalcBpAccumWaste();
            CurrentFact.RaisePropertyChanged(string.Empty);
        }
    }
}
