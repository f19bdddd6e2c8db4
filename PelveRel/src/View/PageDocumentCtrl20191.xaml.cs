/*
 * Binds a ViewModelDocumentCtrl20191 to a WPF user control; both constructors end in the checking
 * one, which stores the view model and only then loads the markup.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using DevExpress.Mvvm.UI;
using System.Windows.Interop;
using PelveRel.ViewModel;
using DevExpress.Xpf.Printing;
using DevExpress.XtraReports.UI;
using DevExpress.Xpf.Bars;
using DevExpress.Xpf.Editors;
using PelveRel.ViewModel.DocumentCtrl;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageDocumentCtrl20191.xaml
    /// </summary>
    public partial class PageDocumentCtrl20191 : UserControl
    {
        public ViewModelDocumentCtrl20191 ViewModel { get; set; }

        public PageDocumentCtrl20191(ViewModelDocumentCtrl20191 viewModel)
        {
            if (viewModel == null) 
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        /// <summary>
        /// Needed where the control is created from XAML; it passes a new view model through the
        /// same null check.
        /// </summary>
        public PageDocumentCtrl20191() 
            : this(new ViewModelDocumentCtrl20191()) 
        { }

    }
}
