/*
 * Edits one emission section (Model) together with its table of emission rows. The grid saves a
 * row through CreateOrUpdateEmissFact on row validation, InitFact fills a new row from the
 * section, and EditFact opens a modal window over the same list of rows. Writes go through
 * TheBusinessLayer and are followed by a reload of the rows from the model. Rows carry the
 * section's Id, so table work and autofill first save the calculation through
 * ViewModelCalculate.CalculateInstance when the section is unsaved or changed.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Grid;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.CpStatObjEmissEdit;
using PelveRel.Model.CpStatObjEmissFactEdit;
using PelveRel.Model.Finder;
using PelveRel.Model.Shared.Calculate;
using PelveRel.Utils;
using PelveRel.View;
using PelveRel.View.FindPages;
using PelveRel.ViewModel.CalculateTree;
using PelveRel.ViewModel.Finder;

namespace PelveRel.ViewModel.CpStatObjEmiss
{
    /// <summary>
    /// Раздел выбросов стационарным объектом или при сжигании ПНГ: объект, выбросы веществ (таблица и окно выброса), автозаполнение по разрешениям.
    /// </summary>
    public class ViewModelCpStatObjEmiss : ViewModelBase, IViewModelCpStatObjEmiss, ISave
    {
        CpStatObjEmissModel model;
        public CpStatObjEmissModel Model
        {
            get { return model; }
            set { if (model != value) { model = value; RaisePropertyChanged("Model"); } }
        }

        CpStatObjEmissFactRowModel currentFact;
        public CpStatObjEmissFactRowModel CurrentFact
        {
            get { return currentFact; }
            set { if (currentFact != value) { currentFact = value; RaisePropertyChanged("CurrentFact"); } }
        }

        public ICommand DeleteCobject { get; private set; }
        public ICommand DeleteFact { get; private set; }
        public ICommand AutoCreateFact { get; private set; }
        public ICommand InitFact { get; private set; }
        public ICommand OpenAeroFinder { get; private set; }

        public ViewModelCpStatObjEmiss() : this(new CpStatObjEmissModel()) { }

        public ViewModelCpStatObjEmiss(CpStatObjEmissModel model)
        {
            Model = model;
            // Only sets Model.CObjectId to null. It has no CanExecute, so it stays enabled even
            // when the calculation is closed.
            DeleteCobject = new RelayCommand(p => Model.CObjectId = null);
            // deleteFact and openAeroFinder read CurrentFact without a null check and rely on this
            // CanExecute requiring a current row. Both are also disabled while
            // Model.IsCalcPaymentClose is true.
            DeleteFact = new RelayCommand(deleteFact, p => CurrentFact != null && !Model.IsCalcPaymentClose);
            AutoCreateFact = new RelayCommand(autoCreateFact, p => !Model.IsCalcPaymentClose);
            InitFact = new RelayCommand(initFact);
            OpenAeroFinder = new RelayCommand(openAeroFinder, p => CurrentFact != null && !Model.IsCalcPaymentClose);
        }

        public bool IsChanged
        {
            get { return Model.IsChanged; }
            // No value is stored here. The flag lives in Model.IsChanged, and the setter only
            // raises the notification when the requested value differs from it.
            set { if (IsChanged != value) RaisePropertyChanged("IsChanged"); }
        }

        PageCpStatObjEmissFact factWindow;
        /// <summary>
        /// Окно выброса; создается заново после каждого закрытия.
        /// </summary>
        public PageCpStatObjEmissFact FactWindow
        {
            // Created on first use. EditFact drops it after the dialog closes, because a closed
            // WPF window cannot be shown again.
            get { return factWindow ?? (factWindow = new PageCpStatObjEmissFact()); }
        }

        /// <summary>
        /// Открывает окно текущего выброса с переходом по выбросам раздела; после него выбросы перечитываются.
        /// </summary>
        public void EditFact()
        {
            if (CurrentFact == null) return;
            var window = FactWindow;
            // The window gets the full row list plus the position of the current row, so it can
            // step between the rows of the section.
            var facts = Model.ListCpStatObjEmissFact.Data.ToList();
            window.ViewModel.Model = new CpStatObjEmissFactModel { Facts = facts, CurrentFact = facts.IndexOf(CurrentFact) };
            window.ViewModel.Model.LoadFact();
            window.ShowDialog();
            // Afterwards the window is discarded and the rows are reread, so the table reflects
            // any changes made through the window.
            factWindow = null;
            Model.RefreshFacts();
        }

        /// <summary>
        /// Несохраненный раздел сохраняется до работы с таблицей выбросов.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Saves through the calculation tree view model only when the section has unsaved
            // changes, so rows get a stored section Id.
            if (IsChanged) ViewModelCalculate.CalculateInstance.save(null);
        }

        /// <summary>
        /// Сохраняет строку таблицы: новый выброс получает документы по веществу, существующий - свои документы, и пересчитывается.
        /// </summary>
        public void CreateOrUpdateEmissFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null) return;
            // An invalid row is flagged on the event and then stops with its error text, so
            // nothing reaches the business layer.
            if (!CurrentFact.IsValid())
            {
                e.IsValid = false;
                throw new System.Exception(CurrentFact.Error);
            }
            // Only an existing row (non-null Id) reloads its own documents and hands them to
            // CLLoadDocs before recalculation. A new row skips this step.
            if (CurrentFact.Id != null)
            {
                CurrentFact.LoadDocuments();
                TheBusinessLayer.CpStatObjEmissLogic.CLLoadDocs(CurrentFact.ListDocumentEmissFact);
            }
            // The second argument is evaluated before the call, so it tells whether the row
            // existed before this save: true for an update, false for a new row.
            TheBusinessLayer.CalculateLogic.CreateOrUpdateStatFacts(new List<ICpStatObjEmissFactData> { CurrentFact }, CurrentFact.Id != null);
            // An empty property name notifies that every property changed, so the grid rereads the
            // values set during recalculation.
            CurrentFact.RaisePropertyChanged(string.Empty);
        }

        void initFact(object param)
        {
            if (CurrentFact == null) return;
            // Copies section keys and coefficients into the new row. CalcPaymentId and RptPeriod
            // are looked up by the section's CpTotalOkatoId.
            CurrentFact.CpStatObjEmissId = Model.Id;
            CurrentFact.CpTotalOkatoId = Model.CpTotalOkatoId;
            CurrentFact.CalcPaymentId = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(Model.CpTotalOkatoId, a => a.CalcPaymentId);
            CurrentFact.CObjectId = Model.CObjectId;
            CurrentFact.UnitMeasureId = FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow.CalculateLogic.UnitMeasureId;
            CurrentFact.RptPeriod = TheBusinessLayer.CalcPaymentLogic.GetRptPeriodIdByTotalOkatoId(Model.CpTotalOkatoId);
            CurrentFact.CfEsEm = Model.CfEsEm;
            CurrentFact.CfPa = Model.CfPa;
            CurrentFact.CfUa = Model.CfUa;
        }

        void deleteFact(object param)
        {
            // The row is named by its substance, or by NoneSPBName when AeroPollName is null. Any
            // answer other than Yes cancels.
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox("выброс " + (CurrentFact.AeroPollName ?? CurrentFact.NoneSPBName)) != MessageBoxResult.Yes)
                return;
            try
            {
                TheBusinessLayer.CpStatObjEmissFactLogic.Delete(CurrentFact.Id);
                Model.RefreshFacts();
            }
            catch (System.Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("выброс", ex.Message);
            }
        }

        /// <summary>
        /// Заполняет выбросы по разрешениям объекта (организации) за период; имеющиеся выбросы пересчитываются. Раздел сохраняется до этого.
        /// </summary>
        void autoCreateFact(object param)
        {
            // Saves first when the section is changed or has never been saved. If Model.Id is
            // still null afterwards, autofill stops.
            if (IsChanged || Model.Id == null) ViewModelCalculate.CalculateInstance.save(null);
            if (Model.Id == null) return;
            // The current rows are passed along so GetStatFact can recalculate them together with
            // the new ones.
            var oldFacts = Model.ListCpStatObjEmissFact.Data.Cast<ICpStatObjEmissFactData>().ToList();
            TheBusinessLayer.CalculateLogic.GetStatFact(Model.CObjectId, Model.CpTotalOkatoId, Model.Id, Model.OrganizationId, null, oldFacts);
            Model.RefreshFacts();
            Model.RefreshDocuments();
        }

        /// <summary>
        /// Выбор вещества из справочника: текущий выброс получает вещество организации (новое заводится).
        /// </summary>
        void openAeroFinder(object param)
        {
            var finder = new FindAeroPollutionModel { SearchMode = SearchMode.Single, ExistPollution = null };
            finder.Reload();
            var page = new FindPageAeroPollution(new ViewModelFindPollution(finder) { PollutionType = 1 }) { Owner = Application.Current.MainWindow };
            // ShowDialog returns a nullable bool. Cancelling or closing the dialog leaves the row
            // unchanged.
            if (page.ShowDialog() != true) return;
            var line = finder.CurrentLine;
            // Reuses the organization's first pollutant with this AeroPollutionId. A new one is
            // created from the selected line only when none exists.
            CurrentFact.OrgPolId = TheBusinessLayer.OrganizationLogic.GetOrgAeroPollutant(Model.OrganizationId, q => q.Where(t => t.AeroPollutionId == line.Id).Select(t => t.Id)).FirstOrDefault()
                ?? TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(Model.OrganizationId, new Pollutant
                {
                    PolId = line.Id, Pol344Id = line.Id344, Pol913Id = line.Id913, Date = line.MapBeginDate, Class = line.Class, PolName = line.Name
                });
            CurrentFact.AeroPollName = line.Name;
            CurrentFact.RaisePropertyChanged(string.Empty);
        }
    }
}
