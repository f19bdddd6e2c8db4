/*
 * User control that keeps a ViewModelDocumentCtrl20084 in its ViewModel property. The
 * parameterless constructor creates a new model and chains to the checking constructor.
 */
using System;
using System.Windows.Controls;

using PelveRel.ViewModel.DocumentCtrl;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageDocumentCtrl20084.xaml
    /// </summary>
    public partial class PageDocumentCtrl20084 : UserControl
    {
        public ViewModelDocumentCtrl20084 ViewModel { get; set; }
        public PageDocumentCtrl20084(ViewModelDocumentCtrl20084 viewModel)
        {
            // Null is rejected, and ViewModel is set before InitializeComponent so it exists when
            // the markup loads.
            if (viewModel == null) throw new ArgumentNullException("viewModel");
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrl20084()
            : this(new ViewModelDocumentCtrl20084())
        { }
    }
}
