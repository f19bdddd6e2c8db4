/*
 * Edits one 2.007.5 document: its outlet rows (Model.ListDocumentCobject, Model.CurrentDocCobject)
 * and the discharge limits of each outlet (Model.ListWaterLimit, CurrentWaterLimit). Grid
 * validation calls SaveCurrentDocCobject and SaveWaterLimit, which write one row through
 * TheBusinessLayer. When a write fails, the Invalid* handlers show the error and set how the grid
 * reacts. Save writes the header; for a copied document it also re-creates every outlet and its
 * limits under new Ids through SaveWaterLimits, which copyCurrentDocCobject reuses to clone a
 * single outlet. openAquaFinder picks a pollutant, adds it to the organization when it is new, and
 * writes it into a limit row.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.CObjectEdit;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Utils;
using PelveRel.View;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20075
{
    /// <summary>
    /// ViewModel документа 2.007.5 (разрешение на сброс): выпуски и нормативы допустимых сбросов по ним
    /// </summary>
    public class ViewModelDocumentCtrl20075 : ViewModelDocumentBase, IViewModelDocumentCtrl20075
    {
        /// <summary>
        /// Finder state used only by openAquaFinder. Its finally block sets all three fields back
        /// to null, so each call builds a new model, view model and window.
        /// </summary>
        PelveRel.Model.Finder.FindPollutionModel pollutionModel;
        PelveRel.ViewModel.Finder.ViewModelFindPollution pollutionViewModel;
        PelveRel.View.FindPages.FindPageAquaPollution findPageAquaPollution;

        public ViewModelDocumentCtrl20075(DocumentCtrlModel model)
        {
            Model = model;
            // The InitWaterLimit handler fills the owner Ids of a newly added limit row;
            // openAquaFinder also calls that handler directly.
            InitWaterLimit = new RelayCommand(initWaterLimit);
            CopyCurrentDocCobject = new RelayCommand(copyCurrentDocCobject);
            DeleteCurrentWaterLImit = new RelayCommand(deleteCurrentWaterLimit);
            DeleteCurrentDocCobject = new RelayCommand(deleteCurrentDocCobject);
            ChangeFilter = new RelayCommand(changeFilter);
            OpenAquaFinder = new RelayCommand(openAquaFinder);
        }

        public ViewModelDocumentCtrl20075()
            : this(new DocumentCtrlModel())
        {
        }

        public ICommand InitWaterLimit { get; private set; }
        public ICommand CopyCurrentDocCobject { get; private set; }
        public ICommand DeleteCurrentWaterLImit { get; private set; }
        public ICommand DeleteCurrentDocCobject { get; private set; }
        public ICommand ChangeFilter { get; private set; }
        public ICommand OpenAquaFinder { get; private set; }

        WaterLimitModel currentWaterLimit;
        public WaterLimitModel CurrentWaterLimit
        {
            get { return currentWaterLimit; }
            set
            {
                if (currentWaterLimit != value)
                {
                    currentWaterLimit = value;
                    RaisePropertyChanged("CurrentWaterLimit");
                }
            }
        }

        /// <summary>
        /// Сохраняет заголовок документа; копия документа получает новые строки выпусков и нормативов.
        /// </summary>
        public string Save()
        {
            // An invalid header skips every write, including the copying of rows, but the method
            // still returns whatever Model.Id currently holds.
            if (Model.IsValid())
            {
                // The header is written first. Model.Id is read after this call as the DocId of
                // the copied outlet rows and limit rows.
                TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;

                // In a copied document the in-memory rows still carry the source document's Ids,
                // so each outlet row is written as a new row.
                if (Model.IsCopy)
                {
                    foreach (var doc in Model.ListDocumentCobject)
                    {
                        // The old outlet Id must be captured before it is cleared, because
                        // SaveWaterLimits finds the limits to copy by it. doc.Id is read back
                        // after CreateOrUpdate as the new outlet's Id.
                        var docObjId = doc.Id;
                        doc.Id = null;
                        doc.DocId = Model.Id;
                        TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(doc);
                        SaveWaterLimits(doc.Id, Model.Id, docObjId);
                    }
                    // Cleared so that a later Save writes only the header and does not copy the
                    // rows a second time.
                    Model.IsCopy = false;
                }
            }
            return Model.Id;
        }

        /// <summary>
        /// Записывает под новыми Id нормативы выпуска oldDocObjId для выпуска docObjId.
        /// </summary>
        private void SaveWaterLimits(string docObjId, string docId, string oldDocObjId)
        {
            // Matching limits are rewired in place: Id cleared, outlet and document replaced, then
            // saved. Example: outlet A has limits L1 and L2 and is copied to outlet B. The result
            // is two saved limit rows with DocObjId B, and the same objects in
            // Model.ListWaterLimit now point at B.
            foreach (var limit in Model.ListWaterLimit.Where(t => t.DocObjId == oldDocObjId))
            {
                limit.Id = null;
                limit.DocObjId = docObjId;
                limit.DocId = docId;
                TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWaterLimit(limit);
            }
        }

        public void SaveCurrentDocCobject(GridRowValidationEventArgs e)
        {
            // With no current outlet row there is nothing to write.
            if (Model.CurrentDocCobject == null) return;
            // An invalid row marks the grid event invalid and throws with the row's Error text, so
            // nothing is written.
            if (!Model.CurrentDocCobject.IsValid())
            {
                e.IsValid = false;
                throw new Exception(Model.CurrentDocCobject.Error);
            }
            TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(Model.CurrentDocCobject);
            // Действие документа 2.007.5 определяется периодами выпусков
            Model.ChangeIsWrk();
            // These notifications refresh bindings that depend on the outlet set and the
            // recomputed document state. deleteCurrentDocCobject raises the first three as well.
            Model.RaisePropertyChanged("IsEnabledRadioButtons");
            Model.RaisePropertyChanged("IsCObjectOut20075");
            Model.RaisePropertyChanged("IsCObjectTerr20075");
            Model.RaisePropertyChanged("IsEnabledWaterLimit");
        }

        public void InvalidCurrentDocCobject(object sender, InvalidRowExceptionEventArgs e)
        {
            // Acts when the row is invalid or the grid supplied its own error text. The message
            // shows e.ErrorText when present, otherwise the row's Error. With a row and grid error
            // text, the error is ignored and focus moves to the next row; in every other case
            // ExceptionMode.NoAction is set.
            if (!Model.CurrentDocCobject.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? Model.CurrentDocCobject.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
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

        private void initWaterLimit(object param)
        {
            // Sets the owner Ids of a new limit row: always the document, and the outlet only when
            // one is selected. With no outlet selected, DocObjId keeps its previous value.
            if (CurrentWaterLimit == null)
                return;
            CurrentWaterLimit.DocId = Model.Id;
            if (Model.CurrentDocCobject != null)
                CurrentWaterLimit.DocObjId = Model.CurrentDocCobject.Id;
        }

        public void SaveWaterLimit(GridRowValidationEventArgs e)
        {
            // With a null argument (the finder path) validity is not checked, and the row is
            // written as it stands.
            if (CurrentWaterLimit == null) return;
            // Без аргумента (после выбора ЗВ из справочника) строка сохраняется без проверки грида
            if (e != null && !CurrentWaterLimit.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentWaterLimit.Error);
            }
            // Новая строка получает номер, следующий за наибольшим по тому же выпуску
            if (CurrentWaterLimit.LineNum == 0)
                CurrentWaterLimit.LineNum = (short)(Model.ListWaterLimit.Where(t => t.DocObjId == CurrentWaterLimit.DocObjId).Max(t => t.LineNum) + 1);
            TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWaterLimit(CurrentWaterLimit);
        }

        public void InvalidCurrentWaterLimit(object sender, InvalidRowExceptionEventArgs e)
        {
            // Same reaction as InvalidCurrentDocCobject, applied to the current limit row.
            if (!CurrentWaterLimit.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? CurrentWaterLimit.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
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
        /// Копирует нормативы текущего выпуска на выпуск, выбранный в диалоге.
        /// </summary>
        private void copyCurrentDocCobject(object param)
        {
            // The dialog is modal and lists objects for the document's type, organization and Id.
            // Nothing changes unless it leaves a non-null vm.SelectedId.
            frmObjCopy copyDialog = new frmObjCopy();
            CobjectCopyModel vm = new CobjectCopyModel(Model.IcType, Model.OrganizationId, Model.Id);
            copyDialog.ViewModel.Model = vm;
            copyDialog.Owner = Application.Current.MainWindow;
            copyDialog.ShowDialog();

            if (vm.SelectedId != null)
            {
                // The current outlet row becomes a new row for the selected object. The old Id is
                // kept to find its limits, Id is cleared before the write, and the new Id read
                // afterwards receives copies of those limits.
                var docObjId = Model.CurrentDocCobject.Id;
                Model.CurrentDocCobject.ObjId = vm.SelectedId;
                Model.CurrentDocCobject.Id = null;
                TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(Model.CurrentDocCobject);
                SaveWaterLimits(Model.CurrentDocCobject.Id, Model.CurrentDocCobject.DocId, docObjId);

                // The new Id is captured before both lists are reloaded, so the copy can be
                // selected again in the reloaded list. First throws if the copy is not found
                // there.
                string newId = Model.CurrentDocCobject.Id;
                Model.RefreshWaterLimit();
                Model.RefreshDocumentCobject();
                Model.CurrentDocCobject = Model.ListDocumentCobject.First(t => t.Id == newId);
                DXMessageBox.Show("Копия нормативов по объекту создана, уточните значения лимитов / нормативов", "Информация", MessageBoxButton.OK);
            }
        }

        private void deleteCurrentDocCobject(object param)
        {
            try
            {
                // The server delete runs first, so when it throws, the row stays in the list and
                // the exception text is shown.
                TheBusinessLayer.DocumentCObjectLogic.Delete(Model.CurrentDocCobject.Id);
                Model.ListDocumentCobject.Remove(Model.CurrentDocCobject);
                Model.ChangeIsWrk();
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
                Model.RaisePropertyChanged("IsCObjectOut20075");
                Model.RaisePropertyChanged("IsCObjectTerr20075");
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", ex.Message);
            }
        }

        private void deleteCurrentWaterLimit(object param)
        {
            try
            {
                // Same order as the outlet delete: server first, list second, errors shown in a
                // message box.
                TheBusinessLayer.DocumentCtrlLogic.DeleteWaterLimit(CurrentWaterLimit.Id);
                Model.ListWaterLimit.Remove(CurrentWaterLimit);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("ЗВ", ex.Message);
            }
        }

        /// <summary>
        /// Список выбираемых объектов: параметр - тип объекта (1 - территория, 2 - выпуск), без параметра - по уже введенным объектам.
        /// </summary>
        private void changeFilter(object param)
        {
            // A null parameter becomes 0. Any other value goes through Convert.ToInt32, so the
            // string "1" and the number 1 give the same filter.
            Model.RefreshCobjectFull(param == null ? 0 : Convert.ToInt32(param));
        }

        private void openAquaFinder(object param)
        {
            try
            {
                if (pollutionModel == null || !(pollutionModel is PelveRel.Model.Finder.FindAquaPollutionModel))
                    pollutionModel = new PelveRel.Model.Finder.FindAquaPollutionModel();

                // Single selection with no pre-marked pollutants. The view model's PollutionType
                // is set to 2 before the dialog opens.
                pollutionModel.SearchMode = SearchMode.Single;
                pollutionModel.ExistPollution = null;
                pollutionModel.Reload();

                if (pollutionViewModel == null)
                    pollutionViewModel = new PelveRel.ViewModel.Finder.ViewModelFindPollution(pollutionModel);
                else
                    pollutionViewModel.Model = pollutionModel;

                if (findPageAquaPollution == null)
                    findPageAquaPollution = new PelveRel.View.FindPages.FindPageAquaPollution(pollutionViewModel);

                pollutionViewModel.PollutionType = 2;

                findPageAquaPollution.Owner = Application.Current.MainWindow;
                // A false dialog result ends the call with nothing changed.
                if (!(bool)findPageAquaPollution.ShowDialog())
                    return;

                // The chosen pollutant is matched against the organization's water pollutants by
                // both PolId and Name.
                var op = Model.ListOrgAquaPollutant.DataInEmiss.FirstOrDefault(data => data.PolId == pollutionModel.CurrentLine.Id && data.Name == pollutionModel.CurrentLine.Name);
                if (op == null)
                {
                    // ЗВ еще нет у организации: оно добавляется в ее список
                    var orgPolId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(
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

                    // The new organization pollutant row is also added locally, so later lookups
                    // in this document find it without a reload.
                    op = new PelveRel.Model.Shared.OrgAquaPollutantRowModel
                    {
                        OrgPolId = orgPolId,
                        Code = pollutionModel.CurrentLine.Code,
                        Code344 = pollutionModel.CurrentLine.Code344,
                        Name = pollutionModel.CurrentLine.Name,
                        Name344 = pollutionModel.CurrentLine.Name344,
                        PolId = pollutionModel.CurrentLine.Id
                    };

                    Model.ListOrgAquaPollutant.DataInEmiss.Add(op);
                }
                else if (Model.ListWaterLimit.Any(t => t.OrgPolId == op.OrgPolId && (Model.CurrentDocCobject == null || t.DocObjId == Model.CurrentDocCobject.Id)))
                {
                    // The duplicate check runs only for pollutants the organization already had.
                    // It covers the current outlet's limits, or every limit in the document when
                    // no outlet is selected.
                    DXMessageBox.Show("Выбранное ЗВ уже есть в документе, добавление не выполнено.", "Информация", MessageBoxButton.OK, MessageBoxImage.Information);
                    return;
                }

                // With no limit row selected, a new one is created, given its owner Ids and added
                // to the list before the write; SaveWaterLimit needs it in the list to number it.
                if (CurrentWaterLimit == null)
                {
                    CurrentWaterLimit = new WaterLimitModel();
                    initWaterLimit(null);
                    Model.ListWaterLimit.Add(CurrentWaterLimit);
                }

                CurrentWaterLimit.OrgPolId = op.OrgPolId;

                // Passing null skips the validity check, so the row is written right after the
                // pollutant is chosen.
                SaveWaterLimit(null);
            }
            finally
            {
                findPageAquaPollution = null;
                pollutionModel = null;
                pollutionViewModel = null;
            }
        }
    }
}
