/*
 * Drives a dialog for editing a list of emission facts and stepping between them, with CurrentFact
 * as the index into Model.Facts. Save and Cancel receive the dialog Window as their command
 * parameter and close it with a DialogResult. Right and Left first offer to save unsaved changes,
 * then move the model's current fact. Every save goes through beforeSave, which refreshes the
 * model, stores the fact and marks that at least one record changed.
 */
using System.Diagnostics;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CpStatObjEmissFactEdit;
using PelveRel.Utils;
using DalsaZo;


namespace PelveRel.ViewModel.CpStatObjEmissFact
{
    public class ViewModelCpStatObjEmissFact : ViewModelBase, IViewModelCpStatObjEmissFact
    {

		#region Properties
		
        public CpStatObjEmissFactModel Model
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
        private CpStatObjEmissFactModel _Model;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _SaveEmissFact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _CancelEmissFact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _ChangeEmissFact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _RightFact;

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private ICommand _LeftFact;


		#endregion

        #region Constructors
        
        /// <summary>
        /// Save is enabled only while the model has changes. Right and Left are enabled only while
        /// a neighbouring fact exists in that direction.
        /// </summary>
        public ViewModelCpStatObjEmissFact(CpStatObjEmissFactModel model)
        {
            this.Model = model;

            SaveEmissFact = new RelayCommand(saveEmissFact, canSaveFact);
            CancelEmissFact = new RelayCommand(cancelEmissFact);
            ChangeEmissFact = new RelayCommand(changeEmissFact);
            RightFact = new RelayCommand(rightFact, canRightFact);
            LeftFact = new RelayCommand(leftFact, canLeftFact);
        }

        public ViewModelCpStatObjEmissFact() : this(new CpStatObjEmissFactModel())
        {
        }
        #endregion

        #region Command
        
        public ICommand SaveEmissFact
        {
            get { return _SaveEmissFact; }

            protected set
            {
                if (_SaveEmissFact != value)
                {
                    _SaveEmissFact = value;
                    RaisePropertyChanged("SaveEmissFact");
                }
            }
        }

        public ICommand CancelEmissFact
        {
            get { return _CancelEmissFact; }

            protected set
            {
                if (_CancelEmissFact != value)
                {
                    _CancelEmissFact = value;
                    RaisePropertyChanged("CancelEmissFact");
                }
            }
        }    

        public ICommand ChangeEmissFact
        {
            get { return _ChangeEmissFact; }

            protected set
            {
                if (_ChangeEmissFact != value)
                {
                    _ChangeEmissFact = value;
                    RaisePropertyChanged("ChangeEmissFact");
                }
            }
        }

        public ICommand RightFact
        {
            get { return _RightFact; }

            protected set
            {
                if (_RightFact != value)
                {
                    _RightFact = value;
                    RaisePropertyChanged("RightFact");
                }
            }
        }   

        public ICommand LeftFact
        {
            get { return _LeftFact; }

            protected set
            {
                if (_LeftFact != value)
                {
                    _LeftFact = value;
                    RaisePropertyChanged("LeftFact");
                }
            }
        }

        public bool canSaveFact(object param)
        {
            return Model.IsChanged;
        }

        /// <summary>
        /// Enabled while CurrentFact is below the last index. For example, with 3 facts, indexes 0
        /// and 1 allow a move right and index 2 does not. With an empty list, Count - 1 is -1, so
        /// no index of 0 or more enables it.
        /// </summary>
        public bool canRightFact(object param)
        {
            return ((Model.CurrentFact < (Model.Facts.Count - 1)));
        }

        /// <summary>
        /// Enabled from index 1 upward, so the first fact cannot move left.
        /// </summary>
        public bool canLeftFact(object param)
        {
            return ((Model.CurrentFact >= 1));
        }


        /// <summary>
        /// The parameter must be the dialog Window. With changes, the dialog closes with
        /// DialogResult true only if beforeSave succeeds. A false result or an exception keeps it
        /// open, and an exception's message is shown in a message box. Without changes, it closes
        /// with DialogResult false.
        /// </summary>
        public void saveEmissFact(object data)
        {
            if (Model.IsChanged)
            {
                try
                {
                    bool bSaveFact = beforeSave();

                    if (!bSaveFact)
                        return;

                    ((Window)data).DialogResult = true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
                
            }
            else
                ((Window)data).DialogResult = false;
              
            ((Window)data).Close();      
        }


        /// <summary>
        /// Closes the dialog Window passed as the parameter with DialogResult false, without
        /// saving.
        /// </summary>
        public void cancelEmissFact(object data)
        {
          ((Window)data).DialogResult = false;
          
            ((Window)data).Close();  
        }

        /// <summary>
        /// Calls RefreshData and ignores its result, so nothing is saved here.
        /// </summary>
        public void changeEmissFact(object data)
        {
            Model.RefreshData();
        }


        /// <summary>
        /// When there are changes and the user answers Yes, the fact is saved first, and the move
        /// happens only if that save succeeded. Any other answer moves without saving, and the move
        /// happens unconditionally when nothing changed.
        /// </summary>
        private void rightFact(object param)
        {
            bool bSaveFactsMove = true;
            if (Model.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes)
                bSaveFactsMove = beforeSave();

            if (bSaveFactsMove)
              Model.RightFactMove();
        }
        
        /// <summary>
        /// Mirrors rightFact but moves to the previous fact.
        /// </summary>
        private void leftFact(object param)
        {
            bool bSaveFactsMove = true;
            if (Model.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes)
                bSaveFactsMove = beforeSave();

            if (bSaveFactsMove)
                Model.LeftFactMove();
        }

        /// <summary>
        /// Saves only after RefreshData returns true, then sets IsChangeAnyRecord to true if it is
        /// not already set. It returns false without saving when the refresh fails, which lets
        /// callers keep the dialog open or skip the move.
        /// </summary>
        private bool beforeSave()
        {
            bool result=Model.RefreshData();
            if (result)
            {
                Model.SaveFact();

                if (!Model.IsChangeAnyRecord)
                    Model.IsChangeAnyRecord = true;

                return true;
            }
            else
                return false;
        }

        #endregion
    }
}
