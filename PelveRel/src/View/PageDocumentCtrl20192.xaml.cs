/*
 * Pairs a ViewModelDocumentCtrl20192 with a WPF user control, storing it in ViewModel before the
 * markup is loaded; the parameterless constructor builds a default view model and goes through the
 * same path.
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
    /// Логика взаимодействия для PageDocumentCtrl20192.xaml
    /// </summary>
    public partial class PageDocumentCtrl20192 : UserControl
    {
        public ViewModelDocumentCtrl20192 ViewModel { get; set; }

        public PageDocumentCtrl20192(ViewModelDocumentCtrl20192 viewModel)
        {
            // Rejecting null here keeps ViewModel non-null from construction onward, unless it is
            // later reassigned through the public setter.
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageDocumentCtrl20192()
            : this(new ViewModelDocumentCtrl20192())
        { }
    }
}
