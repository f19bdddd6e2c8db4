/*
 * Wraps a join model and the currently selected object row, and lets the user jump to that row in
 * the shared registry tree. The SelectPage command reads CurrentCobject, turns its numeric Type
 * into a tree node kind and asks the registry view model's single instance to select the node with
 * the row's Id. Setters raise a change notification only when the new value differs from the
 * stored one, so bindings are not refreshed for repeated assignments.
 */
using System.Diagnostics;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using PelveRel.ViewModel.ReestrTree;
using DalsaZo;

namespace PelveRel.ViewModel.CObject
{
    public class ViewModelCobjectJoin : ViewModelBase, IViewModelCobjectJoin
    {

		#region Properties
		
        public CobjectJoinModel Model
        {
            get { return _Model; }

            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }



		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CobjectJoinModel _Model;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CObjectSharedRowModel _currentCobject;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _selectPage;

		#endregion



        public ViewModelCobjectJoin(CobjectJoinModel model)
        {
            Model = model;

            SelectPage = new RelayCommand(selectPage);
        }

        /// <summary>
        /// The parameterless constructor chains to the main one, passing a model built from two
        /// null arguments.
        /// </summary>
        public ViewModelCobjectJoin() : this(new CobjectJoinModel(null, null))
        {
        }

        public CObjectSharedRowModel CurrentCobject
        {
            get { return _currentCobject; }
            set
            {
                if (_currentCobject == value) return;
                _currentCobject = value;
                RaisePropertyChanged("CurrentCobject");
            }
        }

        public ICommand SelectPage
        {
            get { return _selectPage; }
            protected set
            {
                if (_selectPage == value) return;
                _selectPage = value;
                RaisePropertyChanged("SelectPage");
            }
        }

        /// <summary>
        /// Does nothing while no row is selected. Otherwise it selects the node in the global
        /// registry tree, using the row's mapped kind and its Id.
        /// </summary>
        private void selectPage(object param)
        {
            if (CurrentCobject != null)
                ViewModelReestr.ReestrInstance.Model.SelectNode(FindTypeInReestrTree(), CurrentCobject.Id);
        }

        /// <summary>
        /// Maps the row's Type code to a tree node kind: codes 1 to 4 give Cobject1 to Cobject4,
        /// and any other code leaves None. For example, Type 3 yields Cobject3. CurrentCobject must
        /// be non-null, which selectPage checks before calling.
        /// </summary>
        private TypeInReestrTree FindTypeInReestrTree()
        {
            var result = TypeInReestrTree.None;
            switch (CurrentCobject.Type)
            {
                case 1:
                    result = TypeInReestrTree.Cobject1;
                    break;
                case 2:
                    result = TypeInReestrTree.Cobject2;
                    break;
                case 3:
                    result = TypeInReestrTree.Cobject3;
                    break;
                case 4:
                    result = TypeInReestrTree.Cobject4;
                    break;

            }
            return result;
        }
    }
}
