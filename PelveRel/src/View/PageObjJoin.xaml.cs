/*
 * Gives a WPF user control an IViewModelCobjectJoin; the parameterless constructor falls back to a
 * new ViewModelCobjectJoin, and the other rejects null before storing it and loading the markup.
 */
using PelveRel.ViewModel.CObject;
using System;
using System.Windows.Controls;

namespace PelveRel.View
{
    /// <summary>
    /// Логика взаимодействия для PageObjJoin.xaml
    /// </summary>
    public partial class PageObjJoin : UserControl
    {
        public IViewModelCobjectJoin ViewModel { get; set; }

        public PageObjJoin(IViewModelCobjectJoin viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException("viewModel");

            ViewModel = viewModel;

            InitializeComponent();
        }

        public PageObjJoin()
            : this(new ViewModelCobjectJoin())
        { }
    }
}
