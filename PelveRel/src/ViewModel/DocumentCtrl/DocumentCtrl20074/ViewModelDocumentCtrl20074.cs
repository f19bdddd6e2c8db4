/*
 * Backs a document editing screen that keeps three linked sets of rows: document objects, emission
 * pollutant rows and per-year rows under each pollutant. UI commands, grid validation handlers and
 * the dialogs it opens pass edits through to the business layer, which returns ids that are
 * written back onto the in-memory rows. State is shared through the model's current object,
 * current pollutant and lists, plus a per-year selection held here. Save stores the document and,
 * for a copied document, re-creates its object and pollutant rows under new ids. The aero finder
 * lets the user pick a pollutant, registers it with the organization if needed and stores it on
 * the selected or a new pollutant row.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using System.Windows;
using System.Data;

using PelveRel.Model.DocumentCtrlEdit;
using DalsaZo;

using DevExpress.Xpf.Grid;

using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.CObjectEdit;
using PelveRel.View;
using DevExpress.Xpf.Core;
using System.Windows.Controls.Primitives;
using PelveRel.Utils;
using DevExpress.Xpf.Editors;
using PelveRel.ViewModel.Finder;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20074
{
    /// <summary>
    /// Works on the DocumentCtrlModel given to the constructor; the per-year row selection is kept
    /// here rather than on the model.
    /// </summary>
    public class ViewModelDocumentCtrl20074 : ViewModelDocumentBase, IViewModelDocumentCtrl20074
    {
        #region Commands

        /// <summary>
        /// Backing fields for the command properties; all of them are assigned once, in the
        /// constructor.
        /// </summary>
        ICommand initEmissPollutantCommand;
        ICommand saveCurrentDocCobjectCommand;
        ICommand copyCurrentDocCobjectCommand;
        ICommand deleteCurrentDocCobjectCommand;
        ICommand deleteCurrentEmissPollutantCommand;
        ICommand deleteCurrentEmissPdvYearCommand;
        ICommand initEmissPdvYearCommand;
        ICommand openAeroFinderCommand;

        #endregion Commands

        #region Members

        /// <summary>
        /// Finder state for openAeroFinder; its finally block sets all three to null, so they are
        /// rebuilt on each call.
        /// </summary>
        PelveRel.Model.Finder.FindPollutionModel pollutionModel;
        PelveRel.ViewModel.Finder.ViewModelFindPollution pollutionViewModel;
        PelveRel.View.FindPages.FindPageAeroPollution findPageAeroPollution;

        /// <summary>
        /// Selected per-year row, read by the per-year init, save, validation and delete members.
        /// </summary>
        EmissPdvYearModel currentEmissPdvYear;

        #endregion Members

        #region  Constructor

        /// <summary>
        /// Model is assigned before the commands, because every command handler reads Model when it
        /// runs.
        /// </summary>
        public ViewModelDocumentCtrl20074(DocumentCtrlModel model)
        {
            Model = model;
            InitEmissPollutant = new RelayCommand(initEmissPollutant);
            InitEmissPdvYear = new RelayCommand(initEmissPdvYear);
            SaveCurrentDocCobject = new RelayCommand(saveCurrentDocCobject);
            CopyCurrentDocCobject = new RelayCommand(copyCurrentDocCobject);
            DeleteCurrentDocCobject = new RelayCommand(deleteCurrentDocCobject);
            DeleteCurrentEmissPollutant = new RelayCommand(deleteCurrentEmissPollutant);
            DeleteCurrentEmissPdvYear = new RelayCommand(deleteCurrentEmissPdvYear);
            OpenAeroFinder = new RelayCommand(openAeroFinder);
        }
        /// <summary>
        /// Starts the screen with a new, empty document model.
        /// </summary>
        public ViewModelDocumentCtrl20074()
            : this(new DocumentCtrlModel())
        {
        }

        #endregion  Constructor

        #region Commands Properties

        /// <summary>
        /// Every command property follows this pattern: a private setter that raises
        /// PropertyChanged only when a different instance is assigned.
        /// </summary>
        public ICommand InitEmissPollutant
        {
            get { return initEmissPollutantCommand; }
            private set
            {
                if (initEmissPollutantCommand != value)
                {
                    initEmissPollutantCommand = value;
                    RaisePropertyChanged("InitEmissPollutant");
                }
            }
        }

        public ICommand SaveCurrentDocCobject
        {
            get { return saveCurrentDocCobjectCommand; }
            private set
            {
                if (saveCurrentDocCobjectCommand != value)
                {
                    saveCurrentDocCobjectCommand = value;
                    RaisePropertyChanged("SaveCurrentDocCobject");
                }
            }
        }

        public ICommand CopyCurrentDocCobject
        {
            get { return copyCurrentDocCobjectCommand; }
            private set
            {
                if (copyCurrentDocCobjectCommand != value)
                {
                    copyCurrentDocCobjectCommand = value;
                    RaisePropertyChanged("CopyCurrentDocCobject");
                }
            }
        }

        public ICommand DeleteCurrentDocCobject
        {
            get { return deleteCurrentDocCobjectCommand; }
            private set
            {
                if (deleteCurrentDocCobjectCommand != value)
                {
                    deleteCurrentDocCobjectCommand = value;
                    RaisePropertyChanged("DeleteCurrentDocCobject");
                }
            }
        }

        public ICommand DeleteCurrentEmissPollutant
        {
            get { return deleteCurrentEmissPollutantCommand; }
            private set
            {
                if (deleteCurrentEmissPollutantCommand != value)
                {
                    deleteCurrentEmissPollutantCommand = value;
                    RaisePropertyChanged("DeleteCurrentEmissPollutant");
                }
            }
        }

        public ICommand DeleteCurrentEmissPdvYear
        {
            get { return deleteCurrentEmissPdvYearCommand; }
            private set
            {
                if (deleteCurrentEmissPdvYearCommand != value)
                {
                    deleteCurrentEmissPdvYearCommand = value;
                    RaisePropertyChanged("DeleteCurrentEmissPdvYear");
                }
            }
        }

        public ICommand InitEmissPdvYear
        {
            get { return initEmissPdvYearCommand; }
            private set
            {
                if (initEmissPdvYearCommand != value)
                {
                    initEmissPdvYearCommand = value;
                    RaisePropertyChanged("InitEmissPdvYear");
                }
            }
        }

        public ICommand OpenAeroFinder
        {
            get { return openAeroFinderCommand; }
            private set
            {
                if (openAeroFinderCommand != value)
                {
                    openAeroFinderCommand = value;
                    RaisePropertyChanged("OpenAeroFinder");
                }
            }
        }

        #endregion Commands Properties

        #region Commands Methods

        /// <summary>
        /// Links the selected pollutant row to this document and, when an object is selected, to
        /// that object; with no object selected, DocObjId keeps its current value.
        /// </summary>
        private void initEmissPollutant(object param)
        {
            if (Model.CurrentEmissPollutant == null)
                return;
            Model.CurrentEmissPollutant.DocId = Model.Id;
            if (Model.CurrentDocCobject != null)
                Model.CurrentEmissPollutant.DocObjId = Model.CurrentDocCobject.Id;
        }

        /// <summary>
        /// Sets the parent of the selected per-year row to whatever pollutant row is selected at
        /// the time of the call.
        /// </summary>
        private void initEmissPdvYear(object param)
        {
            if (CurrentEmissPdvYear == null)
                return;
            CurrentEmissPdvYear.EmissPollutantId = Model.CurrentEmissPollutant.Id;
        }
        public EmissPdvYearModel CurrentEmissPdvYear
        {
            get { return currentEmissPdvYear; }
            set
            {
                if (currentEmissPdvYear != value)
                {
                    currentEmissPdvYear = value;
                    RaisePropertyChanged("CurrentEmissPdvYear");
                }
            }
        }

        /// <summary>
        /// Copies pollutant rows and their per-year rows to a new owner: each row is sent with a
        /// null id, and the id that comes back replaces the in-memory one.
        /// </summary>
        private void SavePollutants(string DocObjId, string DocId, string OldDocObjId)
        {
            // With an old object id, only the rows of that object are copied, so copying object A
            // onto B takes only the rows whose DocObjId is A; with null, the document's whole
            // pollutant list is used.
            var SelectedPollutants = OldDocObjId != null ? Model.ListEmissPollutant.Where(t => t.DocObjId == OldDocObjId) : Model.ListEmissPollutant;
            foreach (var item in SelectedPollutants)
            {
                // The old id is kept because the per-year rows still point to it; once item.Id is
                // overwritten, they could no longer be found.
                var oldepId = item.Id;
                item.Id = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPollution(
                                      null,
                                      item.OrgPolId,
                                      DocObjId,
                                      DocId,
                                      item.LineNum,
                                      item.EpdvGs,
                                      item.EpdvTy,
                                      item.Evsv1,
                                      item.Evsv2,
                                      item.Evsv3,
                                      item.Evsv4,
                                      item.EvsvGs,
                                      item.EvsvTy);

                // The in-memory row moves to the new owner; for a document-level copy, DocObjId
                // becomes null.
                item.DocObjId = DocObjId;

                // Deferred query; it is evaluated by Count and again by foreach, and changing
                // EmissPollutantId inside the loop does not affect rows already yielded.
                var pdvs = Model.ListEmissPdvYear.Where(t => t.EmissPollutantId == oldepId);

                if (pdvs.Count() > 0)
                    foreach (var pdv in pdvs)
                    {
                        // A missing year is sent as 0 here, while SaveCurrentEmissPdvYear
                        // substitutes the current calendar year.
                        pdv.Id = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPdvYear(
                                            null,
                                            item.Id,
                                            pdv.PDVYear ?? 0,
                                            pdv.EPDV1,
                                            pdv.EPDV2,
                                            pdv.EPDV3,
                                            pdv.EPDV4,
                                            pdv.EPDVTy);
                        // Re-parents the per-year row in memory to the pollutant row's new id.
                        pdv.EmissPollutantId = item.Id;
                    }
            }
        }

        /// <summary>
        /// Writes the document only when the model is valid; Model.Id is returned in either case,
        /// so an invalid new document gives back whatever id it already had.
        /// </summary>
        public string Save()
        {
            if (Model.IsValid())
            {
                // The copy branch below reads Model.Id after this call as the owner of the copied
                // rows.
                TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;

                // A copied document has its years shifted, then its child rows duplicated under
                // the new document.
                if (Model.IsCopy)
                {
                    Model.ShiftYears();
                    // When objects own the pollutant rows, each object row is saved as new and its
                    // pollutants follow it; otherwise the pollutants are attached straight to the
                    // document id.
                    if (Model.IsCobjectTerr)
                    {
                        foreach (var doc in Model.ListDocumentCobject)
                        {
                            var docId = doc.Id;
                            // Clearing the id makes the object save produce a new record, while
                            // docId still selects the pollutant rows of the old object.
                            doc.Id = null;
                            doc.DocId = Model.Id;
                            TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(doc);
                            SavePollutants(doc.Id, null, docId);
                        }
                    }
                    else
                        SavePollutants(null, Model.Id, null);

                    // Clearing the flag makes later saves update the rows instead of copying them
                    // again.
                    Model.IsCopy = false;
                }
            }
            return Model.Id;
        }

        /// <summary>
        /// Grid row-validation handler that also runs from openAeroFinder with e null, which skips
        /// all validation. A row with only a continue-warning shows the message and is still saved;
        /// a row failing IsValid is marked invalid and the exception stops the save.
        /// </summary>
        public void SaveCurrentEmissPollutant(GridRowValidationEventArgs e)
        {
            if (Model.CurrentEmissPollutant == null) return;
            // Without braces, the else pairs with the inner if, so the IsValid check runs only
            // when there is no continue-warning to show.
            if (e != null)
                if (!Model.CurrentEmissPollutant.IsValidContinue && Model.CurrentEmissPollutant.GetInValidErrorContinue != null)
                    DXMessageBox.Show(Model.CurrentEmissPollutant.GetInValidErrorContinue, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                else if (!Model.CurrentEmissPollutant.IsValid())
                {
                    e.IsValid = false;
                    throw new Exception(Model.CurrentEmissPollutant.Error);
                }

            // A LineNum of 0 means the row is unnumbered. It gets the highest number among rows of
            // the same object plus one: rows 1, 2 and 5 plus the new row (0) give 6, and a lone
            // new row gets 1.
            if (Model.CurrentEmissPollutant.LineNum==0)
            {
               Model.CurrentEmissPollutant.LineNum=(short)(Model.ListEmissPollutant.Where(t=>t.DocObjId==Model.CurrentEmissPollutant.DocObjId).Max(t=>t.LineNum)+1);
            }
            // The document id comes from Model.Id, not from the row, and the returned id is stored
            // so that later saves update this row.
            Model.CurrentEmissPollutant.Id = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPollution(
                Model.CurrentEmissPollutant.Id, 
                Model.CurrentEmissPollutant.OrgPolId, 
                Model.CurrentEmissPollutant.DocObjId, 
                Model.Id,
                Model.CurrentEmissPollutant.LineNum, 
                Model.CurrentEmissPollutant.EpdvGs, 
                Model.CurrentEmissPollutant.EpdvTy, 
                Model.CurrentEmissPollutant.Evsv1,
                Model.CurrentEmissPollutant.Evsv2,
                Model.CurrentEmissPollutant.Evsv3,
                Model.CurrentEmissPollutant.Evsv4,
                Model.CurrentEmissPollutant.EvsvGs,
                Model.CurrentEmissPollutant.EvsvTy);
        }


        /// <summary>
        /// Handles rows rejected by the pollutant grid and shows the grid's error text, or the
        /// row's own error when the grid gave none. Only when the grid supplied text for an
        /// existing row does it use Ignore and move focus to the next row; otherwise NoAction is
        /// set.
        /// </summary>
        public void InvalidCurrentEmissPollution(object sender, InvalidRowExceptionEventArgs e)
        {
            if (!Model.CurrentEmissPollutant.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? Model.CurrentEmissPollutant.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {
                    e.ExceptionMode = ExceptionMode.Ignore;
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                }
                else
                    e.ExceptionMode = ExceptionMode.NoAction;
            }
        }

        /// <summary>
        /// Per-year counterpart of SaveCurrentEmissPollutant, with the same warning-versus-invalid
        /// handling. A row with no year is saved with the current calendar year from DateTime.Now.
        /// </summary>
        public void SaveCurrentEmissPdvYear(GridRowValidationEventArgs e)
        {
            if (CurrentEmissPdvYear == null)
                return;
            if (!CurrentEmissPdvYear.IsValidContinue && CurrentEmissPdvYear.GetInValidErrorContinue != null)
                DXMessageBox.Show(CurrentEmissPdvYear.GetInValidErrorContinue, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            else if (!CurrentEmissPdvYear.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentEmissPdvYear.Error);
            }
            CurrentEmissPdvYear.Id = TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateEmissPdvYear(
                CurrentEmissPdvYear.Id,
                CurrentEmissPdvYear.EmissPollutantId,
                CurrentEmissPdvYear.PDVYear ?? DateTime.Now.Year,
                CurrentEmissPdvYear.EPDV1,
                CurrentEmissPdvYear.EPDV2,
                CurrentEmissPdvYear.EPDV3,
                CurrentEmissPdvYear.EPDV4,
                CurrentEmissPdvYear.EPDVTy);
        }

        /// <summary>
        /// Saves the selected object together with its pollutant rows, then reloads the pollutant
        /// data and the object-related flags that depend on it.
        /// </summary>
        private void saveCurrentDocCobject(object param)
        {
            if (Model.CurrentDocCobject != null)
            {
                TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithEmissPollutant(Model.CurrentDocCobject);
                // Обновим данные
                Model.RefreshEmissPollutant();
                // Обновим список объектов
                Model.RefreshIsCobjectIsOrg();
                // Обновим доступность редактирования радио кнопок
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
            }
        }

        /// <summary>
        /// Per-year counterpart of InvalidCurrentEmissPollution, with the same choice of message
        /// and exception mode.
        /// </summary>
        public void InvalidCurrentEmissPdvPollution(object sender, InvalidRowExceptionEventArgs e)
        {
            if (!CurrentEmissPdvYear.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? CurrentEmissPdvYear.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {
                    e.ExceptionMode = ExceptionMode.Ignore;
                    (sender as TableView).Focus();
                    (sender as TableView).MoveNextRow();
                }
                else
                    e.ExceptionMode = ExceptionMode.NoAction;
            }
        }
        /// <summary>
        /// Opens a modal dialog to choose a target object. The selected object row is then
        /// re-pointed to that object and saved as a new record, its pollutant and per-year rows are
        /// copied, and the lists are reloaded.
        /// </summary>
        private void copyCurrentDocCobject(object param)
        {
            PelveRel.View.frmObjCopy CopyDialog = new frmObjCopy();
            CobjectCopyModel vm = new CobjectCopyModel(Model.IcType, Model.OrganizationId, Model.Id);
            CopyDialog.ViewModel.Model = vm;
            CopyDialog.Owner = Application.Current.MainWindow;
            CopyDialog.ShowDialog();

            // SelectedId stays null when the dialog closes without a choice, and then nothing
            // changes.
            if (vm.SelectedId != null)
            {
                // The old row id is needed to pick out the pollutant rows to copy once the row's
                // own id has been cleared.
                var docId = Model.CurrentDocCobject.Id;
                Model.CurrentDocCobject.ObjId = vm.SelectedId;
                Model.CurrentDocCobject.Id = null;

                TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(Model.CurrentDocCobject);

                SavePollutants(Model.CurrentDocCobject.Id, Model.CurrentDocCobject.DocId, docId);

                // The new id is captured before the refreshes, which reload the lists; the
                // reloaded row with this id then becomes the selection.
                string NewId = Model.CurrentDocCobject.Id;
                Model.RefreshEmissPdvYear();
                Model.RefreshEmissPollutant();
                Model.RefreshDocumentCobject();

                Model.CurrentDocCobject = Model.ListDocumentCobject.First(t => t.Id == NewId);
                DXMessageBox.Show("Копия нормативов по объекту создана, уточните значения лимитов / нормативов", "Информация", MessageBoxButton.OK);
            }
        }

        /// <summary>
        /// Deletes the selected object row; if the business layer throws, the error is shown and
        /// the row stays in the list.
        /// </summary>
        private void deleteCurrentDocCobject(object param)
        {
            try
            {
                // The delete runs before Remove, so a failed delete never changes the in-memory
                // list.
                TheBusinessLayer.DocumentCObjectLogic.Delete(Model.CurrentDocCobject.Id);
                Model.ListDocumentCobject.Remove(Model.CurrentDocCobject);
                // Обновим список объектов
                Model.RefreshIsCobjectIsOrg();
                // Обновим доступность редактирования радио кнопок
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Deletes the selected pollutant row in the same delete-then-remove order, showing the
        /// error text on failure.
        /// </summary>
        private void deleteCurrentEmissPollutant(object sender)
        {
            try
            {
                TheBusinessLayer.DocumentCtrlLogic.DeleteEmissPollution(Model.CurrentEmissPollutant.Id);
                Model.ListEmissPollutant.Remove(Model.CurrentEmissPollutant);
                // Обновим доступность редактирования радио кнопок
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Deletes the selected per-year row in the same delete-then-remove order, showing the
        /// error text on failure.
        /// </summary>
        private void deleteCurrentEmissPdvYear(object param)
        {
            try
            {
                TheBusinessLayer.DocumentCtrlLogic.DeleteEmissPdvYear(CurrentEmissPdvYear.Id);
                Model.ListEmissPdvYear.Remove(CurrentEmissPdvYear);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        /// <summary>
        /// Lets the user pick one aero pollutant in a modal finder and records it on the document,
        /// adding it to the organization's pollutant list first when it is not there yet.
        /// </summary>
        private void openAeroFinder(object param)
        {
            try
            {
                // Because the finally block clears these fields, they are null on entry, so new
                // instances are built on each call.
                if (pollutionModel == null || !(pollutionModel is PelveRel.Model.Finder.FindAeroPollutionModel))
                    pollutionModel = new PelveRel.Model.Finder.FindAeroPollutionModel();

                // Single selection, no existing-pollution value and a fresh reload of the finder
                // data.
                pollutionModel.SearchMode = SearchMode.Single;
                pollutionModel.ExistPollution = null;
                pollutionModel.Reload();

                if (pollutionViewModel == null)
                    pollutionViewModel = new PelveRel.ViewModel.Finder.ViewModelFindPollution(pollutionModel);
                else
                    pollutionViewModel.Model = pollutionModel;

                if (findPageAeroPollution == null)
                    findPageAeroPollution = new PelveRel.View.FindPages.FindPageAeroPollution(pollutionViewModel);

                pollutionViewModel.PollutionType = 1;

                findPageAeroPollution.Owner = Application.Current.MainWindow;
                // Cancelling the dialog ends the command here; the finally block still releases
                // the finder objects.
                if (!(bool)findPageAeroPollution.ShowDialog())
                    return;

                // Looks for the chosen pollutant in the organization's list by both pollutant id
                // and name.
                var op = Model.ListOrgAeroPollutant.DataInEmiss.FirstOrDefault(data => data.PolId == pollutionModel.CurrentLine.Id && data.Name == pollutionModel.CurrentLine.Name);
                if (op == null)
                {
                    // Registers an unknown pollutant with the organization and adds a matching row
                    // to the list, so later picks find it through the lookup above.
                    var orgPolId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(
                        Model.OrganizationId,
                        new Pollutant
                        {
                            PolId = pollutionModel.CurrentLine.Id,
                            Pol344Id = pollutionModel.CurrentLine.Id344,
                            Pol913Id = pollutionModel.CurrentLine.Id913,
                            Date = pollutionModel.CurrentLine.MapBeginDate,
                            Class = pollutionModel.CurrentLine.Class,
                            PolName = pollutionModel.CurrentLine.Name
                        }
                    );

                    op = new PelveRel.Model.Shared.OrgAeroPollutantRowModel
                    {
                        OrgPolId = orgPolId,
                        Code = pollutionModel.CurrentLine.Code,
                        Code344 = pollutionModel.CurrentLine.Code344,
                        Name = pollutionModel.CurrentLine.Name,
                        Name344 = pollutionModel.CurrentLine.Name344,
                        PolId = pollutionModel.CurrentLine.Id
                    };

                    Model.ListOrgAeroPollutant.DataInEmiss.Add(op);
                }
                else if (Model.ListEmissPollutant.Any(t => t.OrgPolId == op.OrgPolId && (Model.CurrentDocCobject == null || t.DocObjId == Model.CurrentDocCobject.Id)))
                {
                    DXMessageBox.Show("Выбранное ЗВ уже есть в документе, добавление не выполнено.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // With no pollutant row selected, a new row is created, linked to the document and
                // object, added and selected. Otherwise the selected row's pollutant is replaced
                // by the chosen one.
                if (Model.CurrentEmissPollutant == null)
                {
                    Model.CurrentEmissPollutant = new EmissPollutantModel();
                    initEmissPollutant(null);
                    Model.ListEmissPollutant.Add(Model.CurrentEmissPollutant);
                    Model.CurrentEmissPollutant = Model.ListEmissPollutant.Last();
                }

                Model.CurrentEmissPollutant.OrgPolId = op.OrgPolId;

                // Called with null so the row is stored without the grid-validation prompts.
                SaveCurrentEmissPollutant(null);
            }
            finally
            {
                // The finder dialog and models are released on every exit, including cancel and
                // exceptions, followed by a forced collection and finalizer wait.
                findPageAeroPollution = null;
                pollutionModel = null;
                pollutionViewModel = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }

        #endregion Commands Methods
    }
}
