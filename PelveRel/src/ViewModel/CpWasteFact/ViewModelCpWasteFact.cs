/*
 * A dialog view model that edits waste facts one at a time. The model holds the fact list and a
 * CurrentFact index that RightFact and LeftFact step through. Edits are saved by beforeSave, which
 * refreshes the model data, saves the fact and sets IsChangeAnyRecord. The save and cancel
 * commands receive the dialog Window, set its DialogResult and close it. Moving to another fact
 * with unsaved edits first asks whether to save. The two Visibility properties are stored and
 * notified but not computed here.
 */
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CpWasteFactEdit;
using PelveRel.Utils;
using DalsaZo;
using CaltaVia;
using System.Diagnostics.CodeAnalysis;

namespace PelveRel.ViewModel.CpWasteFact
{
	public class ViewModelCpWasteFact : ViewModelBase, IViewModelCpWasteFact
	{
		private CpWasteFactModel _model;
		public CpWasteFactModel Model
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

        public ViewModelCpWasteFact(CpWasteFactModel model)
		{
			Model = model;

            // Saving is enabled only while Model.IsChanged is true, and the arrow commands are
            // enabled by the index bounds.
            SaveWasteFact = new RelayCommand(saveWasteFact, canSaveFact);
            CancelWasteFact = new RelayCommand(cancelWasteFact);
            ChangeEmissFact = new RelayCommand(changeEmissFact);
            RightFact = new RelayCommand(rightFact, canRightFact);
            LeftFact = new RelayCommand(leftFact, canLeftFact);
            ChangeBpAccumWaste = new RelayCommand(changeBpAccumWaste);
        }

        public ViewModelCpWasteFact() : this(new CpWasteFactModel()) { }

        private ICommand _changeEmissFact;
		public ICommand ChangeEmissFact
		{
			get { return _changeEmissFact; }
			protected set
			{
				if (_changeEmissFact != value)
				{
					_changeEmissFact = value;
					RaisePropertyChanged("ChangeEmissFact");
				}
			}
		}

		private ICommand _saveWasteFact;
		public ICommand SaveWasteFact
		{
			get { return _saveWasteFact; }
			protected set
			{
				if (_saveWasteFact != value)
				{
					_saveWasteFact = value;
					RaisePropertyChanged("SaveWasteFact");
				}
			}
		}

		private ICommand _cancelWasteFact;
		public ICommand CancelWasteFact
		{
			get { return _cancelWasteFact; }
			protected set
			{
				if (_cancelWasteFact != value)
				{
					_cancelWasteFact = value;
					RaisePropertyChanged("CancelWasteFact");
				}
			}
		}

		private ICommand _rightFact;
		public ICommand RightFact
		{
			get { return _rightFact; }
			protected set
			{
				if (_rightFact != value)
				{
					_rightFact = value;
					RaisePropertyChanged("RightFact");
				}
			}
		}

		private ICommand _leftFact;
		public ICommand LeftFact
		{
			get { return _leftFact; }
			protected set
			{
				if (_leftFact != value)
				{
					_leftFact = value;
					RaisePropertyChanged("LeftFact");
				}
			}
		}

		private ICommand _changeBpAccumWaste;
		public ICommand ChangeBpAccumWaste
		{
			get { return _changeBpAccumWaste; }
			protected set
			{
				if (_changeBpAccumWaste != value)
				{
					_changeBpAccumWaste = value;
					RaisePropertyChanged("ChangeBpAccumWaste");
				}
			}
		}

        private Visibility isDeclarationVisible;
        public Visibility IsDeclarationVisible {
            get { return isDeclarationVisible; }
            set
            {
                if (isDeclarationVisible != value)
                {
                    isDeclarationVisible = value;
                    RaisePropertyChanged("IsDeclarationVisible");
                }
            }
        }

        private Visibility isNotDeclarationVisible;
        public Visibility IsNotDeclarationVisible
        {
            get { return isNotDeclarationVisible; }
            set
            {
                if (isNotDeclarationVisible != value)
                {
                    isNotDeclarationVisible = value;
                    RaisePropertyChanged("IsNotDeclarationVisible");
                }
            }
        }

        public bool canSaveFact(object param)
        {
            return Model.IsChanged;
        }

        /// <summary>
        /// This is enabled while a later fact exists. With 3 facts, index 1 gives 1 &lt; 2 (true)
        /// and index 2 gives 2 &lt; 2 (false). With no facts, Count - 1 is -1, so it is never
        /// enabled.
        /// </summary>
        public bool canRightFact(object param)
        {
            return Model.CurrentFact < Model.Facts.Count - 1;
        }

        /// <summary>
        /// This is enabled from index 1 upward and disabled at index 0.
        /// </summary>
        public bool canLeftFact(object param)
        {
            return Model.CurrentFact >= 1;
        }

        /// <summary>
        /// The dialog result is true only when there were edits and saving raised no exception; on
        /// failure the error is shown and the dialog stays open with the edits intact.
        /// </summary>
        public void saveWasteFact(object data) {
            if (Model.IsChanged)
            {
                try
                {
                    // beforeSave runs before DialogResult is assigned, so a failing save leaves
                    // the result unset.
                    beforeSave();
                    (data as Window).DialogResult = true;
                }
                catch (System.Exception ex)
                {
                    MessageBox.Show(ex.Message);
                    return;
                }
            }
            else (data as Window).DialogResult = false;
            (data as Window).Close();
        }

        /// <summary>
        /// Cancel closes with DialogResult false whether or not there are edits, and nothing is
        /// saved.
        /// </summary>
        public void cancelWasteFact(object data) {
            var mWin = data as Window;
            mWin.DialogResult = false;
            mWin.Close();
        }

        public void changeEmissFact(object data)
        {
            Model.RefreshData();
        }

        public void changeBpAccumWaste(object data)
        {
            Model.RefreshBpAccumWaste();
        }

        private void rightFact(object param)
        {
            // Unsaved edits raise a question, and the fact is saved first on Yes. The move to the
            // next fact happens whatever the answer.
            if (Model.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes) beforeSave();

            Model.RightFactMove();
        }

        private void leftFact(object param)
        {
            // The same save question as rightFact is asked before stepping back one fact.
            if (Model.IsChanged && AppHelper.GetQuestionSaveFactMessageBox() == MessageBoxResult.Yes) beforeSave();

            Model.LeftFactMove();
        }

        /// <summary>
        /// RefreshData runs before SaveFact, so the save works on refreshed data. IsChangeAnyRecord
        /// is set only when SaveFact returns without throwing.
        /// </summary>
        private void beforeSave()
        {
            Model.RefreshData();
            Model.SaveFact();
            if (!Model.IsChangeAnyRecord) Model.IsChangeAnyRecord = true;
        }
    }
}
