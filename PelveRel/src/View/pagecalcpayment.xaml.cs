/*
 * Payment calculation page whose grids hand every validated row to a view model. Each ValidateRow
 * handler calls one of three save methods with a small integer code that tells the view model
 * which grid the row came from. Mouse and key preview events on the tables call BeforeTableFocused
 * first, which the summaries tie to stopping tables from scrolling together. The parameterless
 * constructor builds its own view model, and the other takes one from the caller.
 */
using System.Windows;
using System.Windows.Input;
using DevExpress.Xpf.Grid;
using PelveRel.ViewModel.CalcPayment;
using System;

namespace PelveRel.View
{   
    /// <summary>
    ///   form for calculation payment
    /// </summary>
    public partial class PageCalcPayment
    {
        /// <summary>
        /// Модель представления
        /// </summary>
        public ViewModelCalcPayment ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public PageCalcPayment() : this(new ViewModelCalcPayment())
        {}

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="viewModel">Модель представления</param>
        public PageCalcPayment(ViewModelCalcPayment viewModel)
        {
            // Rejects null up front, so every handler can call ViewModel without its own check.
            if (viewModel == null) throw new System.ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        private void tableViewSumCorrectEmiss_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            // Codes 1, 2 and 3 go to the emission, water and waste correction grids.
            ViewModel.SaveSumCorrect(e, 1);
        }

        private void tableViewSumCorrectWater_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveSumCorrect(e, 2);
        }

        private void tableViewSumCorrectWaste_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveSumCorrect(e, 3);
        }

        private void tableViewFactorsObj_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            // Object grids pass 1 and organisation grids pass 2, here and for expenses.
            ViewModel.SaveFactor(e, 1);
        }

        private void tableViewFactorsOrg_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveFactor(e, 2);
        }

        private void tableViewExpensesObj_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveExpense(e, 1);
        }

        private void tableViewExpensesOrg_ValidateRow(object sender, GridRowValidationEventArgs e)
        {
            ViewModel.SaveExpense(e, 2);
        }

        /// <summary>
        /// Запрет одновременной прокрутки таблиц
        /// </summary>
        private void TableView_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            // A preview event tunnels down first, so the view model hears of the click before the
            // grid acts on it.
            ViewModel.BeforeTableFocused();
        }

        /// <summary>
        /// Запрет одновременной прокрутки таблиц
        /// </summary>
        private void TableView_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            ViewModel.BeforeTableFocused();
        }
    }
}
