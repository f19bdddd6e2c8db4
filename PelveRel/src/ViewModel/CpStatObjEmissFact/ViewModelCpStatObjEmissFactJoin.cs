/*
 * Shows the emission rows of every section under one total by OKATO. SelectPage moves the
 * calculation tree to the section that owns the current row.
 */
using System.Windows.Input;
using DalsaZo;
using PelveRel.Model.CpStatObjEmissFactEdit;
using PelveRel.Model.Shared.Calculate;
using PelveRel.ViewModel.CalculateTree;

namespace PelveRel.ViewModel.CpStatObjEmissFact
{
    /// <summary>
    /// Выбросы всех разделов итога по ОКАТО; строка открывает свой раздел в дереве расчетов.
    /// </summary>
    public class ViewModelCpStatObjEmissFactJoin : ViewModelBase, IViewModelCpStatObjEmissFactJoin
    {
        CpStatObjEmissFactJoinModel model;
        public CpStatObjEmissFactJoinModel Model
        {
            get { return model; }
            set { if (model != value) { model = value; RaisePropertyChanged("Model"); } }
        }

        CpStatObjEmissFactRowModel currentFact;
        public CpStatObjEmissFactRowModel CurrentFact
        {
            get { return currentFact; }
            set { if (currentFact != value) { currentFact = value; RaisePropertyChanged("CurrentFact"); } }
        }

        public ICommand SelectPage { get; private set; }

        public ViewModelCpStatObjEmissFactJoin(CpStatObjEmissFactJoinModel model)
        {
            Model = model;
            // Disabled until a row is selected, so selectPage can read CurrentFact directly.
            SelectPage = new RelayCommand(selectPage, p => CurrentFact != null);
        }

        public ViewModelCpStatObjEmissFactJoin() : this(new CpStatObjEmissFactJoinModel()) { }

        void selectPage(object param)
        {
            // Keeps the type of the node currently selected in the tree and only swaps the id for
            // the row's CpStatObjEmissId.
            ViewModelCalculate.CalculateInstance.Model.SelectNode(ViewModelCalculate.CalculateInstance.Model.SelectedObject.TypeInTree, CurrentFact.CpStatObjEmissId);
        }
    }
}
