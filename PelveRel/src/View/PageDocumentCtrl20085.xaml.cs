/*
 * Plain page holding a ViewModelDocumentCtrl20085; the parameterless constructor creates a new
 * one, and a null view model throws ArgumentNullException. ViewModel is assigned before
 * InitializeComponent, so it is set while the XAML content is built.
 */
using System;
using System.Windows.Controls;
using PelveRel.ViewModel.DocumentCtrl;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageDocumentCtrl20085.xaml
    /// </summary>
    public partial class PageDocumentCtrl20085 : UserControl
    {
        public ViewModelDocumentCtrl20085 ViewModel
        {
            get;
            set;
        }

        public PageDocumentCtrl20085(ViewModelDocumentCtrl20085 viewModel)
        {
            if (viewModel == null) throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrl20085()
            : this(new ViewModelDocumentCtrl20085())
        {
        }
    }
}
