/*
 * A view model for a joined list of waste fact rows. SelectPage moves the calculation tree to the
 * waste payment record that owns the row in CurrentFact, and it is enabled only while a row is
 * selected.
 */
using System.Windows.Input;
using PelveRel.Model.CpWasteFactEdit;
using DalsaZo;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CalculateTree;

namespace PelveRel.ViewModel.CpWasteFact
{
	public class ViewModelCpWasteFactJoin : ViewModelBase, IViewModelCpWasteFactJoin
	{
		private CpWasteFactJoinModel _model;
		public CpWasteFactJoinModel Model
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

		public ViewModelCpWasteFactJoin(CpWasteFactJoinModel model)
		{
			Model = model;

            SelectPage = new RelayCommand(selectPage, canSelectPage);
		}

        public ViewModelCpWasteFactJoin() : this(new CpWasteFactJoinModel()) { }

        private CpWasteFactRowModel _currentFact;
        public CpWasteFactRowModel CurrentFact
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
            // The target is the row's CpWastePaymentId, not a fact id, paired with the tree type
            // of the node selected now.
            ViewModelCalculate.CalculateInstance.Model.SelectNode(ViewModelCalculate.CalculateInstance.Model.SelectedObject.TypeInTree, CurrentFact.CpWastePaymentId);
        }

        private bool canSelectPage(object param)
        {
            return CurrentFact != null;
        }
    }
}
