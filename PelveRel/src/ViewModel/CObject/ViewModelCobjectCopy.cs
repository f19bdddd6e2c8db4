/*
 * Lets the user pick the object that receives the copy: the view sets CurrentCobject, and the
 * SelectCObject command writes its Id into Model.SelectedId and closes the window passed as the
 * command parameter. Model must be set before the command runs with a selection, because the Id is
 * written into it.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.Shared;
using DalsaZo;

namespace PelveRel.ViewModel.CObject
{
    /// <summary>
    /// Окно выбора объекта, на который копируются нормативы объекта документа.
    /// </summary>
    public class ViewModelCobjectCopy : ViewModelBase, IViewModelCobjectCopy
    {
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CobjectCopyModel _Model;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private CObjectSharedRowModel _currentCobject;

        public ViewModelCobjectCopy()
        {
            SelectCObject = new RelayCommand(selectCObject);
        }

        public CobjectCopyModel Model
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

        public CObjectSharedRowModel CurrentCobject
        {
            get { return _currentCobject; }
            set
            {
                if (_currentCobject != value)
                {
                    _currentCobject = value;
                    RaisePropertyChanged("CurrentCobject");
                }
            }
        }

        public ICommand SelectCObject { get; private set; }

        /// <summary>
        /// Запоминает выбранный объект и закрывает окно (параметр - окно).
        /// </summary>
        private void selectCObject(object param)
        {
            // With nothing selected the command does nothing and the window stays open, so
            // SelectedId keeps its earlier value.
            if (CurrentCobject == null) return;
            Model.SelectedId = CurrentCobject.Id;
            // A parameter that is not a Window still gets SelectedId written, but the window stays
            // open.
            var window = param as Window;
            if (window != null)
                window.Close();
        }
    }
}
