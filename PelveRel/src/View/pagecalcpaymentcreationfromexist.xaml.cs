using System.Windows;
using PelveRel.ViewModel.CalcPaymentFunctions;

namespace PelveRel.View
{
    /// <summary>
    /// form for creation new pay calc from.
    /// </summary>
    public partial class PageCalcPaymentCreationFromExist : Window
    {
        /// <summary>
        /// Модель представления
        /// </summary>
        public ViewModelCalcPaymentCreationFromExist ViewModel
        {
            get;
            set;
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        /// <param name="viewModel">Модель представления</param>
        public PageCalcPaymentCreationFromExist(ViewModelCalcPaymentCreationFromExist viewModel) 
        {
            // Null is rejected. The parameterless constructor supplies a new
            // ViewModelCalcPaymentCreationFromExist instead.
            if (viewModel == null) throw new System.ArgumentNullException("viewModel");
            
            ViewModel = viewModel;

            // ViewModel is assigned before InitializeComponent, so anything reading it during XAML
            // load finds it set.
            InitializeComponent();
        }

        /// <summary>
        /// Конструктор формы
        /// </summary>
        public PageCalcPaymentCreationFromExist() : this(new ViewModelCalcPaymentCreationFromExist())
        {}
    }
}
