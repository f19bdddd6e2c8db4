/*
 * Code-behind for the fact editing page: it holds the IViewModelCpStatObjEmissFact, assigned
 * before InitializeComponent so bindings see it, and marks the view model's Model as changed
 * whenever a cell in the Docs grid is edited.
 */
using System;
using System.Windows;
using PelveRel.ViewModel.CpStatObjEmissFact;
using DevExpress.Xpf.Grid;

namespace PelveRel.View
{
    public partial class PageCpStatObjEmissFact 
    {
        #region ViewModel

        public IViewModelCpStatObjEmissFact ViewModel { get; set; }

        #endregion

        public PageCpStatObjEmissFact(IViewModelCpStatObjEmissFact viewModel)
        {
            if (viewModel == null)
                throw new ArgumentNullException(nameof(viewModel));
            ViewModel = viewModel;
            InitializeComponent();
        }

        public PageCpStatObjEmissFact() : this(new ViewModelCpStatObjEmissFact()) { }
        
        private void Docs_CellValueChanged(object sender, CellValueChangedEventArgs e)
        {
            ViewModel.Model.IsChanged = true;
        }
    }
}
