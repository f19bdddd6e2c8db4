/*
 * Backs a document-picking dialog: the view binds Title, DocList and CurrentDoc, and the SelectDoc
 * command ends the dialog with a positive result, leaving CurrentDoc as whatever row was selected.
 * Each property setter raises change notification only when the new value differs from the stored
 * one.
 */
using PelveRel.Model.Shared;
using DalsaZo;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Input;

namespace PelveRel.Model
{
    public class DocListModel : ModelBase
    {
        private string _title;

        public string Title
        {
            get { return _title; }
            set
            {
                if (_title != value)
                {
                    _title = value;
                    RaisePropertyChanged("Title");
                }
            }
        }

        private List<DocumentCtrlSharedRowModel> _docList;

        /// <summary>
        /// Comparison is by reference, so assigning a new list notifies the view, but adding to or
        /// removing from the existing list does not.
        /// </summary>
        public List<DocumentCtrlSharedRowModel> DocList
        {
            get { return _docList; }
            set
            {
                if (_docList != value)
                {
                    _docList = value;
                    RaisePropertyChanged("DocList");
                }
            }
        }

        private DocumentCtrlSharedRowModel _currentDoc;

        public DocumentCtrlSharedRowModel CurrentDoc
        {
            get { return _currentDoc; }
            set
            {
                if (_currentDoc != value)
                {
                    _currentDoc = value;
                    RaisePropertyChanged("CurrentDoc");
                }
            }
        }


        private ICommand _selectDoc;

        public ICommand SelectDoc
        {
            get { return _selectDoc; }
            private set
            {
                if (_selectDoc != value)
                {
                    _selectDoc = value;
                    RaisePropertyChanged("SelectDoc");
                }
            }
        }

        public DocListModel()
        {
            // The command is created once here, and its setter is private, so bindings always see
            // the same command instance.
            SelectDoc = new RelayCommand(selectDoc);
        }

        /// <summary>
        /// The parameter must be the dialog's own Window, shown with ShowDialog, because WPF
        /// accepts DialogResult only on a window shown that way; setting it to true closes the
        /// window and makes ShowDialog return true.
        /// </summary>
        private void selectDoc(object param)
        {
            (param as Window).DialogResult = true;
            (param as Window).Close();
        }
    }
}
