/*
 * User control for the waste payment page that passes DevExpress grid events to an
 * IViewModelCpWastePayment. Row validation asks the view model to create or update a fact, and
 * invalid rows are reported in a message box. An edit to OrgPolId refreshes the fact's waste type
 * and recalculates accumulated waste. Key or mouse input on the table notifies the view model
 * first.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveRel.ViewModel.CpWastePayment;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace PelveRel.View {
    /// <summary>
    /// Interaction logic for PageCpWastePayment.xaml
    /// </summary>
    public partial class PageCpWastePayment : UserControlViewBase {
        #region Constructor
        public PageCpWastePayment(IViewModelCpWastePayment viewModel) {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();

            // This is a static DevExpress setting, so it affects every grid in the process, not
            // only this page.
            DataControlBase.AllowInfiniteGridSize = true;
        }

        public PageCpWastePayment()
            : this(new ViewModelCpWastePayment()) {
        }
        #endregion Constructor

        #region Properties
        public IViewModelCpWastePayment ViewModel { get; set; }
        #endregion Properties

        private void TableViewWasteFact_InvalidRowException(object sender, InvalidRowExceptionEventArgs e) {
            if (ViewModel.CurrentFact == null) return;
            // The message shows the grid's error text when there is one, otherwise the current
            // fact's own Error.
            if (!ViewModel.CurrentFact.IsValid(null, null) || !string.IsNullOrEmpty(e.ErrorText)) {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? ViewModel.CurrentFact.Error : e.ErrorText, e.WindowCaption,
                    MessageBoxButton.OK, MessageBoxImage.Error);
                // A grid error on an existing row is ignored and focus moves to the next row,
                // while a fact-level error alone leaves the mode at NoAction.
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText)) {
                    e.ExceptionMode = ExceptionMode.Ignore;
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                } else e.ExceptionMode = ExceptionMode.NoAction;
            }
        }

        private void TableViewWasteFact_ValidateRow(object sender, GridRowValidationEventArgs e) {
            ViewModel.CreateOrUpdateWasteFact(e);
        }

        private void TableViewWasteFact_CellValueChanging(object sender, CellValueChangedEventArgs e) {
            if (e.Column.FieldName != "OrgPolId") return;
            // The waste type is looked up only when some loaded fact already has the new OrgPolId.
            if (ViewModel.Model.ListCpWasteFact.Data.Where(t => t.OrgPolId == e.Value.ToString()).Count() > 0)
                ViewModel.CurrentFact._WSType = FenbeZa.BusinessLayer.ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrgWastePollutantWSType(e.Value.ToString());

            ViewModel.CalcBpAccumWaste();
        }

        private void EditFact(object sender, ItemClickEventArgs e) {
            CreatePageFact();
        }

        private void PreviewKeyDownTable(object sender, KeyEventArgs e) {
            ViewModel.BeforeTableFocused();
        }

        private void PreviewMouseDownTable(object sender, MouseButtonEventArgs e) {
            ViewModel.BeforeTableFocused();
        }

        private void TableViewWasteFact_MouseDoubleClick(object sender, MouseButtonEventArgs e) {
            // Needs a selected row and a current fact with an Id, so rows without an Id do not
            // open the editor.
            if ((TableViewWasteFact.Grid.SelectedItem != null) && (!string.IsNullOrEmpty(ViewModel.CurrentFact.Id))) CreatePageFact();
        }

        private void CreatePageFact() {

            // Makes the main application window the owner of the fact window before EditFact is
            // called.
            ViewModel.FactWindow.Owner = Application.Current.MainWindow;
            ViewModel.EditFact();
        }

    }
}
