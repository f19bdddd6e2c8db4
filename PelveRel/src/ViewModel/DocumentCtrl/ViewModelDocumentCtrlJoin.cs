/*
 * Holds a join model and the currently selected document row, and exposes a command that moves the
 * registry tree to that row. When the command runs, the row's Type code is mapped to a tree node
 * kind, and the static ReestrInstance is asked to select that node by the row's Id. Each setter
 * raises a change notification only when the assigned value differs from the stored one.
 */
using PelveRel.Model;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Model.Shared;
using DalsaZo;
using System.Windows.Input;

namespace PelveRel.ViewModel.DocumentCtrl
{
    public class ViewModelDocumentCtrlJoin : ViewModelBase, IViewModelDocumentCtrlJoin
    {
        #region _Properties______________________________________________________________

        private DocumentCtrlJoinModel model;
        public DocumentCtrlJoinModel Model
        {
            get { return model; }
            set
            {
                if (model != value)
                {
                    model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion
        #region _Constructors_____________________________________________________________

        public ViewModelDocumentCtrlJoin(DocumentCtrlJoinModel model)
        {
            this.Model = model;

            // The command is built once here, so both constructors end up with a working
            // SelectPage.
            SelectPage = new RelayCommand(selectPage);
        }

        /// <summary>
        /// Chains to the main constructor with a DocumentCtrlJoinModel built from two nulls, so the
        /// command is still created.
        /// </summary>
        public ViewModelDocumentCtrlJoin() : this(new DocumentCtrlJoinModel(null, null))
        {
        }

        #endregion
        #region =====Methods=======================================================================

        DocumentCtrlSharedRowModel currentDocument;
        public DocumentCtrlSharedRowModel CurrentDocument
        {
            get => currentDocument; set
            {
                if (currentDocument != value)
                {
                    currentDocument = value;
                    RaisePropertyChanged("CurrentDocument");
                }
            }
        }

        private ICommand selectPageCommand;
        public ICommand SelectPage
        {
            get => selectPageCommand;
            protected set
            {
                if (selectPageCommand != value)
                {
                    selectPageCommand = value;
                    RaisePropertyChanged("SelectPage");
                }
            }
        }

        /// <summary>
        /// The command parameter is ignored, and nothing happens while no row is selected.
        /// </summary>
        private void selectPage(object param)
        {
            if (CurrentDocument != null)
                ViewModel.ReestrTree.ViewModelReestr.ReestrInstance.Model.SelectNode(FindTypeInReestrTree(), CurrentDocument.Id);
        }

        /// <summary>
        /// Requires CurrentDocument to be non-null, which selectPage checks first. A code such as
        /// "20107" maps to DocumentCtrl20107, while any code not listed keeps None, and that None
        /// is still passed on to SelectNode.
        /// </summary>
        Utils.TypeInReestrTree FindTypeInReestrTree()
        {
            var result = Utils.TypeInReestrTree.None;
            switch (CurrentDocument.Type)
            {
                case "20074":
                    result = Utils.TypeInReestrTree.DocumentCtrl20074;
                    break;
                case "20075":
                    result = Utils.TypeInReestrTree.DocumentCtrl20075;
                    break;
                case "20107":
                    result = Utils.TypeInReestrTree.DocumentCtrl20107;
                    break;
                case "20170":
                    result = Utils.TypeInReestrTree.DocumentCtrl20170;
                    break;
                case "20084":
                    result = Utils.TypeInReestrTree.DocumentCtrl20084;
                    break;
            }
            return result;
        }
        #endregion
    }
}
