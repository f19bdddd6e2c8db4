using System.Windows;
using PelveRel.ViewModel.CalcPaymentFunctions;

namespace PelveRel.View
{
    /// <summary>
    /// form for creation new pay calc.
    /// </summary>
    public partial class PageCalcPaymentCreation : Window
    {
        /// <summary>
        /// Модель представления
        /// </summary>
        public ViewModelCalcPaymentCreation ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="viewModel">Модель представления</param>
        public PageCalcPaymentCreation(ViewModelCalcPaymentCreation viewModel)
        {
            // Null is rejected. The parameterless constructor supplies a new
            // ViewModelCalcPaymentCreation instead.
            if (viewModel == null) throw new System.ArgumentNullException("viewModel");
            
            ViewModel = viewModel;

            // ViewModel is assigned before InitializeComponent, so it is set when the XAML loads.
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public PageCalcPaymentCreation() : this(new ViewModelCalcPaymentCreation()) 
        {}
    }
}
