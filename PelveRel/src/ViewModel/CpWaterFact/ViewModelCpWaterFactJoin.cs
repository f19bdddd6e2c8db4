/*
 * Exposes a water-fact join model and the currently selected fact row to a bound view, raising
 * change notifications whenever either is replaced. The SelectPage command moves the shared
 * calculate tree to the selected row's payment and is meant for use only while a row is selected.
 * The parameterless constructor supplies a fresh empty model.
 */
using System.Windows.Input;
using DalsaZo;
using PelveRel.Model.Shared.Calculate;

namespace PelveRel.ViewModel.CpWaterFact
{
    public class ViewModelCpWaterFactJoin : ViewModelBase, IViewModelCpWaterFactJoin
    {
        /// <summary>
        /// Модель данных работы
        /// </summary>
        Model.CpWaterFactEdit.CpWaterFactJoinModel
            model;

        public Model.CpWaterFactEdit.CpWaterFactJoinModel
            Model
        {
            get
            {
                return model;
            }
            set
            {
                // The reference comparison skips notification when the same instance is assigned
                // again.
                if (model != value)
                {
                    model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        public ViewModelCpWaterFactJoin(Model.CpWaterFactEdit.CpWaterFactJoinModel model)
        {
            // Assigning through the property rather than the field also raises the Model change
            // notification.
            this.Model = model;
            
            this.SelectPage = 
                new RelayCommand(selectPage, canSelectPage);
        }

        public ViewModelCpWaterFactJoin()
            : this(new Model.CpWaterFactEdit.CpWaterFactJoinModel())
        {}

        CpWaterFactRowModel
            currentFact;

        public CpWaterFactRowModel
            CurrentFact
        {
            get
            {
                return currentFact;
            }
            set
            {
                if (currentFact != value)
                {
                    currentFact = value;
                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        ICommand
            selectPageCommand;

        public ICommand
                SelectPage
        {
            get
            {
                return selectPageCommand;
            }

            protected set
            {
                if (selectPageCommand != value)
                {
                    selectPageCommand = value;
                    RaisePropertyChanged("SelectPage");
                }
            }
        }

        void selectPage(object param)
        {
            // Passes the tree's current node type with the row's payment id, so only the target id
            // changes; SelectedObject must already be set or this throws.
            CalculateTree.ViewModelCalculate.CalculateInstance.Model.SelectNode(
                CalculateTree.ViewModelCalculate.CalculateInstance.Model.SelectedObject.TypeInTree,
                CurrentFact.CpWaterPaymentId);
        }

        bool canSelectPage(object param)
        {
            // selectPage dereferences CurrentFact, so it relies on this check to avoid running
            // without a selected row.
            return CurrentFact != null;
        }
    }
}
