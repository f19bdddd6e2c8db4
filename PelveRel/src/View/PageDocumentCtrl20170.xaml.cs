/*
 * Wraps a ViewModelDocumentCtrl20170 in a WPF user control: the main constructor checks and stores
 * the view model before loading the markup, and the parameterless one supplies a new instance.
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
    /// Логика взаимодействия для PageDocumentCtrl20170.xaml
    /// </summary>
    public partial class PageDocumentCtrl20170 : UserControl
    {
        public ViewModelDocumentCtrl20170 ViewModel { get; set; }

        public PageDocumentCtrl20170(ViewModelDocumentCtrl20170 viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            // Set before InitializeComponent so the property already holds the view model while
            // the markup loads.
            this.ViewModel = viewModel;

            InitializeComponent();
        }

        public PageDocumentCtrl20170() 
            : this(new ViewModelDocumentCtrl20170()) 
        { }
    }
}
