/*
 * Page built on UserControlViewBase whose two grids save through the view model: validating a row
 * in tableViewCpDecreaseAct calls SaveCpDecreaseAct and in tableViewCpAdvPayment calls
 * SaveCpAdvPayment, each receiving the event args. The parameterless constructor supplies a new
 * ViewModelCpTotalOkato.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using PelveRel.Model.Shared;
using PelveRel.ViewModel.CpTotalOkato;
using DevExpress.Xpf.Grid;

namespace PelveRel.View
{
    public partial class PageCpTotalOkato : UserControlViewBase
    {
        #region ViewModel

        public IViewModelCpTotalOkato ViewModel { get; set; }

        #endregion

        public PageCpTotalOkato() : this(new ViewModelCpTotalOkato()) { }

        public PageCpTotalOkato(IViewModelCpTotalOkato viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            // Set before InitializeComponent so bindings find it.
            ViewModel = viewModel;
            InitializeComponent();
        }

        private void tableViewCpDecreaseAct_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveCpDecreaseAct(e);
        }

        private void tableViewCpAdvPayment_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveCpAdvPayment(e);
        }
    }
}
