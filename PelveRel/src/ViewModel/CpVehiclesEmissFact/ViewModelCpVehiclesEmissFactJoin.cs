/*
 * A view model for a joined list of vehicle-emission fact rows. Its SelectPage command moves the
 * calculation tree to the record that owns the row held in CurrentFact. SelectPage is enabled only
 * while a row is selected.
 */
using System.Windows.Input;
using PelveRel.Model.CpVehiclesEmissEdit;
using DalsaZo;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CalculateTree;

namespace PelveRel.ViewModel.CpVehiclesEmissFact
{
    public class ViewModelCpVehiclesEmissFactJoin : ViewModelBase, IViewModelCpVehiclesEmissFactJoin
    {
        private CpVehiclesEmissFactJoinModel _model;
        public CpVehiclesEmissFactJoinModel Model
        {
            get { return _model; }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        public ViewModelCpVehiclesEmissFactJoin(CpVehiclesEmissFactJoinModel model)
        {
            Model = model;

            // canSelectPage keeps selectPage from running with a null CurrentFact, which
            // selectPage dereferences.
            SelectPage = new RelayCommand(selectPage, canSelectPage);
        }

        public ViewModelCpVehiclesEmissFactJoin() : this(new CpVehiclesEmissFactJoinModel()) { }

        private CpVehiclesEmissFactRowModel _currentFact;
        public CpVehiclesEmissFactRowModel CurrentFact
        {
            get { return _currentFact; }
            set
            {
                if (_currentFact != value)
                {
                    _currentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        private ICommand _selectPage;
        public ICommand SelectPage
        {
            get { return _selectPage; }
            protected set
            {
                if (_selectPage != value)
                {
                    _selectPage = value;
                    RaisePropertyChanged("SelectPage");
                }
            }
        }

        private void selectPage(object param)
        {
            // This passes the tree type of the currently selected node together with the row's
            // CpVehiclesEmissId.
            ViewModelCalculate.CalculateInstance.Model.SelectNode(ViewModelCalculate.CalculateInstance.Model.SelectedObject.TypeInTree, CurrentFact.CpVehiclesEmissId);
        }

        private bool canSelectPage(object param)
        {
            return CurrentFact != null;
        }
    }
}
