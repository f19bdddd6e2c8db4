/*
 * Holds a join document view model behind a WPF user control; the property is typed by the
 * IViewModelDocumentCtrlJoin interface, so any implementation can be passed in, while the
 * parameterless constructor supplies a ViewModelDocumentCtrlJoin.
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
    /// Логика взаимодействия для PageDocumentCtrlJoin.xaml
    /// </summary>
    public partial class PageDocumentCtrlJoin : UserControl
    {
        public IViewModelDocumentCtrlJoin ViewModel { get; set; }

        public PageDocumentCtrlJoin(IViewModelDocumentCtrlJoin viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            // Stored before InitializeComponent so it is available while the markup loads.
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrlJoin()
            : this(new ViewModelDocumentCtrlJoin())
        { }
    }
}
