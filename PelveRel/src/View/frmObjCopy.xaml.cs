/*
 * Window holding an IViewModelCobjectCopy in its ViewModel property. The parameterless constructor
 * supplies a new ViewModelCobjectCopy and passes it to the checking constructor.
 */
using System;
using System.Windows;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для frmObjCopy.xaml
    /// </summary>
    public partial class frmObjCopy : Window
    {
        public ViewModel.CObject.IViewModelCobjectCopy ViewModel { get; set; }

        /// <summary>
        /// Конструктор
        /// </summary>
        public frmObjCopy(ViewModel.CObject.IViewModelCobjectCopy viewModel )
        {
            // A null view model throws before assignment, and ViewModel is set before
            // InitializeComponent loads the markup.
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }

        /// <summary>
        /// конструктор
        /// </summary>
        public frmObjCopy()
            : this(new ViewModel.CObject.ViewModelCobjectCopy())
        { }
    }
}
