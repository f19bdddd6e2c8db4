/*
 * Backs the editing screen for one document's waste data. It exposes commands and grid event
 * handlers that create, validate, save, copy and delete three kinds of data: the document's
 * objects, the documented wastes of those objects, and each waste's yearly limits, transboundary
 * limits and norms. All state lives in the shared Model and its lists and Current selections,
 * which the handlers read and change. Writes go through ApplicationFacade.TheBusinessLayer, and
 * the keys it returns are written back onto the in-memory rows. Limit and norm rows depend on the
 * selected documented waste: init commands stamp new rows with that waste's id, a default year or
 * a default value, and the save handlers persist the rows during grid row validation. Copying an
 * object, or saving a document flagged as a copy, re-inserts the wastes and re-links their
 * dependent rows to the new keys through SavePollutants.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using DevExpress.Xpf.Core;
using PelveRel.View;
using DalsaZo;
using PelveRel.Model.CObjectEdit;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.DocumentCtrlEdit;
using PelveRel.Model.Shared;
using PelveRel.Model.Finder;
using PelveRel.ViewModel.Finder;
using PelveRel.View.Finder;
using PelveRel.Utils;
using PelveRel.View.FindPages;
using System.Windows;

namespace PelveRel.ViewModel.DocumentCtrl.DocumentCtrl20107
{
    /// <summary>
    /// Model and RaisePropertyChanged are not declared in this class, so they come from
    /// ViewModelDocumentBase. The grid handlers further down are public so the view can attach them
    /// to its table events.
    /// </summary>
    public class ViewModelDocumentCtrl20107: ViewModelDocumentBase, IViewModelDocumentCtrl20107
    {
        #region Commands
        /// <summary>
        /// Every command property here follows one pattern: the backing field is replaced, and
        /// PropertyChanged raised, only when a different instance is assigned, so assigning the
        /// same command again sends no notification.
        /// </summary>
        private ICommand setWasteFilterOwnCobject;
        /// <summary>
        /// Команда - Установка своего фильтра отходов для выделенного объекта
        /// </summary>
        public ICommand SetWasteFilterOwnCobject
        {
            get { return setWasteFilterOwnCobject; }
            protected set
            {
                if (setWasteFilterOwnCobject != value)
                {
                    setWasteFilterOwnCobject = value;
                    RaisePropertyChanged("SetWasteFilterOwnCobject");
                }
            }
        }

        private ICommand saveCurrentDocCobjectCommand;
        /// <summary>
        /// Команда - Сохранение текущего документоноснего объекта
        /// </summary>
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
        private ICommand copyCurrentDocCobjectCommand;
        /// <summary>
        /// Команда - Копирование текущего объекта
        /// </summary>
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
        private ICommand deleteCurrentDocCobjectCommand;
        /// <summary>
        /// Команда - Удаление текущего документоноснего объекта
        /// </summary>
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
        private ICommand initWasteNormyCommand;
        /// <summary>
        ///  Команда - Инициализация объекта нормативов
        /// </summary>
        public ICommand InitWasteNormy
        {
            get { return initWasteNormyCommand; }
            protected set
            {
                if (initWasteNormyCommand != value)
                {
                    initWasteNormyCommand = value;
                    RaisePropertyChanged("InitWasteNormy");
                }
            }
        }

        private ICommand deleteCurrentWasteNormyCommand;
        /// <summary>
        ///  Команда - Удаление текущего норматива
        /// </summary>
        public ICommand DeleteCurrentWasteNormy
        {
            get { return deleteCurrentWasteNormyCommand; }
            protected set
            {
                if (deleteCurrentWasteNormyCommand != value)
                {
                    deleteCurrentWasteNormyCommand = value;
                    RaisePropertyChanged("DeleteCurrentWasteNormy");
                }
            }
        }

        private ICommand initDocWastePollution;
        /// <summary>
        /// Команда - Инициализировать данные для документированного отхода
        /// </summary>
        public ICommand InitDocWastePollution
        {
            get { return initDocWastePollution; }
            protected set
            {
                if (initDocWastePollution != value)
                {
                    initDocWastePollution = value;
                    RaisePropertyChanged("InitDocWastePollution");
                }
            }
        }

        private ICommand saveCurrentDocWastePollutantCommand;
        /// <summary>
        /// Команда - Сохранить текущий документированный отход
        /// </summary>
        public ICommand SaveCurrentDocWastePollutant
        {
            get { return saveCurrentDocWastePollutantCommand; }
            protected set
            {
                if (saveCurrentDocWastePollutantCommand != value)
                {
                    saveCurrentDocWastePollutantCommand = value;
                    RaisePropertyChanged("SaveCurrentDocWastePollutant");
                }
            }
        }

        private ICommand deleteCurrentDocWastePollutant;
        /// <summary>
        /// Команда - Удалить текущий документированный отход
        /// </summary>
        public ICommand DeleteCurrentDocWastePollutant
        {
            get { return deleteCurrentDocWastePollutant; }
            protected set
            {
                if (deleteCurrentDocWastePollutant != value)
                {
                    deleteCurrentDocWastePollutant = value;
                    RaisePropertyChanged("DeleteCurrentDocWastePollutant");
                }
            }
        }


        private ICommand initWasteLimitCommand;
        /// <summary>
        /// Команда - Инициализировать данные лимита
        /// </summary>
        public ICommand InitWasteLimit
        {
            get { return initWasteLimitCommand; }
            protected set
            {
                if (initWasteLimitCommand != value)
                {
                    initWasteLimitCommand = value;
                    RaisePropertyChanged("InitWasteLimit");
                }
            }
        }
        private ICommand deleteCurrentWasteLimitCommand;
        /// <summary>
        /// Команда - Удалить текущий лимит
        /// </summary>
        public ICommand DeleteCurrentWasteLimit
        {
            get { return deleteCurrentWasteLimitCommand; }
            protected set
            {
                if (deleteCurrentWasteLimitCommand != value)
                {
                    deleteCurrentWasteLimitCommand = value;
                    RaisePropertyChanged("DeleteCurrentWasteLimit");
                }
            }
        }
        private ICommand initWasteTrLimitCommand;
        /// <summary>
        ///  Команда - Инициализировать данные  трансграничного лимита
        /// </summary>
        public ICommand InitWasteTrLimit
        {
            get { return initWasteTrLimitCommand; }
            protected set
            {
                if (initWasteTrLimitCommand != value)
                {
                    initWasteTrLimitCommand = value;
                    RaisePropertyChanged("InitWasteTrLimit");
                }
            }
        }
        private ICommand deleteCurrentWasteTrLimit;
        /// <summary>
        /// Команда - Удалить текущий трансграничный лимит
        /// </summary>
        public ICommand DeleteCurrentWasteTrLimit
        {
            get { return deleteCurrentWasteTrLimit; }
            protected set
            {
                if (deleteCurrentWasteTrLimit != value)
                {
                    deleteCurrentWasteTrLimit = value;
                    RaisePropertyChanged("DeleteCurrentWasteTrLimit");
                }
            }
        }

        private ICommand openWasteFinderCommand;
        /// <summary>
        /// Команда - Открыть форму поиска отходов
        /// </summary>
        public ICommand OpenWasteFinder
        {
            get { return openWasteFinderCommand; }
            private set
            {
                if (openWasteFinderCommand != value)
                {
                    openWasteFinderCommand = value;
                    RaisePropertyChanged("OpenWasteFinder");
                }
            }
        }
        private ICommand changeWasteFilterCommand;
        /// <summary>
        /// Команда - Изменить фильтр отходов
        /// </summary>
        public ICommand ChangeWasteFilter
        {
            get { return changeWasteFilterCommand; }
            private set
            {
                if (changeWasteFilterCommand != value)
                {
                    changeWasteFilterCommand = value;
                    RaisePropertyChanged("ChangeWasteFilter");
                }
            }
        }
        #endregion

        #region Props
        /// <summary>
        /// The row selected in the limit grid. initWasteLimit, InitWasteLimitLine, SaveWasteLimit
        /// and deleteCurrentWasteLimit all work on it; the init and save commands return early
        /// while it is null.
        /// </summary>
        private WasteLimitYearModel currentWasteLimit;
        /// <summary>
        /// Текущий лимит для документированного отхода
        /// </summary>
        public WasteLimitYearModel CurrentWasteLimit
        {
            get { return currentWasteLimit; }
            set
            {
                if (currentWasteLimit != value)
                {
                    currentWasteLimit = value;
                    RaisePropertyChanged("CurrentWasteLimit");
                }
            }
        }
        /// <summary>
        /// The selected transboundary limit row. Its key for saving and deleting is WId, while Id
        /// is passed through as an extra argument to the business layer.
        /// </summary>
        private WasteTrLimitYearModel currentWasteTrLimit;
        /// <summary>
        ///  Текущий трансграничный лимит для документированного отхода
        /// </summary>
        public WasteTrLimitYearModel CurrentWasteTrLimit
        {
            get { return currentWasteTrLimit; }
            set
            {
                if (currentWasteTrLimit != value)
                {
                    currentWasteTrLimit = value;
                    RaisePropertyChanged("CurrentWasteTrLimit");
                }
            }
        }
        /// <summary>
        /// The selected norm row. SaveWasteNormy overwrites its WastePollutantId with the current
        /// documented waste's id before it validates the row.
        /// </summary>
        private WasteNormyModel currentWasteNormy;
        /// <summary>
        /// Текущий норматив
        /// </summary>
        public WasteNormyModel CurrentWasteNormy
        {
            get { return currentWasteNormy; }
            set
            {
                if (currentWasteNormy != value)
                {
                    currentWasteNormy = value;
                    RaisePropertyChanged("CurrentWasteNormy");
                }
            }
        }
        #endregion        
        /// <summary>
        /// Finder state used only by openWasteFinder. That method's finally block sets all three
        /// back to null, so each opening builds its model, view model and page anew.
        /// </summary>
        private PelveRel.Model.Finder.FindPollutionModel pollutionModel = null;
        private PelveRel.ViewModel.Finder.ViewModelFindPollution pollutionViewModel = null;
        private PelveRel.View.FindPages.FindPageWastePollution findPageWastePollution = null;

        #region Constructor
        /// <summary>
        /// Конструктор без параметров
        /// </summary>
        public ViewModelDocumentCtrl20107() : this(new DocumentCtrlModel()) { }

        /// <summary>
        /// Конструктор с параметром
        /// </summary>
        /// <param name="model">Модель документа</param>
        public ViewModelDocumentCtrl20107(DocumentCtrlModel model)
        {
            // Model must be set before any command runs, because every handler dereferences it.
            // The parameterless constructor supplies an empty DocumentCtrlModel, and each
            // RelayCommand below wraps one handler method of this class.
            this.Model = model;
            this.DeleteCurrentDocWastePollutant = new RelayCommand(deleteCurrentDocWastePollution);
            this.DeleteCurrentWasteLimit = new RelayCommand(deleteCurrentWasteLimit);
            this.DeleteCurrentWasteTrLimit = new RelayCommand(deleteCurrentWasteTrLimitYear);
            this.DeleteCurrentWasteNormy = new RelayCommand(deleteCurrentWasteNormy);
            this.InitDocWastePollution = new RelayCommand(initDocWastePollutant);
            this.InitWasteLimit = new RelayCommand(initWasteLimit);
            this.InitWasteTrLimit = new RelayCommand(initWasteTrLimit);
            this.InitWasteNormy = new RelayCommand(initWasteNormy);
            this.SaveCurrentDocCobject = new RelayCommand(saveCurrentDocCobject);
            this.CopyCurrentDocCobject = new RelayCommand(copyCurrentDocCobject);
            this.DeleteCurrentDocCobject = new RelayCommand(deleteCurrentDocCobject);
            this.SaveCurrentDocWastePollutant = new RelayCommand(saveCurrentDocWastePollutant);
            this.OpenWasteFinder = new RelayCommand(openWasteFinder);
            this.ChangeWasteFilter = new RelayCommand(changeWasteFilter);
        }
        #endregion

        #region Methods
        #region CommandsMethod
        /// <summary>
        /// Инициализировать документированный отход
        /// </summary>
        private void initDocWastePollutant(object param)
        {
            // Links the selected documented waste to this document and, when an object is
            // selected, to that object. It does nothing when no waste is selected; openWasteFinder
            // calls it directly for the row it has just created.
            if (Model.CurrentDocWastePollutant != null)
            {
                Model.CurrentDocWastePollutant.DocId = Model.Id;
                if (Model.CurrentDocCobject != null) Model.CurrentDocWastePollutant.DocObjId = Model.CurrentDocCobject.Id;
            }
        }

        /// <summary>
        /// Инициализировать лимит ПДО
        /// </summary>
        private void initWasteLimit(object param)
        {
            if (CurrentWasteLimit == null) return;
            // In filtered mode (IsNotWasteFiltered false), an empty waste id is taken from the
            // selected documented waste, or left null when no waste is selected.
            if (string.IsNullOrEmpty(CurrentWasteLimit.WastePollutantId) && !Model.IsNotWasteFiltered)
                CurrentWasteLimit.WastePollutantId = Model.CurrentDocWastePollutant != null ? Model.CurrentDocWastePollutant.WastePollutantId : null;
            //если лимит не заполнен, то проставить норматив
            if (!CurrentWasteLimit.LimitSY.HasValue)
            {
                // Default limit lookup: a norm with the same waste id and year wins, otherwise the
                // waste's own WsNormY is used. Example: a norm of 5.0 for 2021 and a WsNormY of
                // 7.0 give LimitSY 5.0 for a 2021 row and 7.0 for a 2022 row. Single expects
                // exactly one waste with that id.
                var waseNorm = Model.ListWasteNormy.FirstOrDefault(t => t.WastePollutantId == CurrentWasteLimit.WastePollutantId 
                    && t.Year == CurrentWasteLimit.LimYear);
                if (waseNorm != null) CurrentWasteLimit.LimitSY = waseNorm.WsNormy;
                else if (CurrentWasteLimit.WastePollutantId != null) CurrentWasteLimit.LimitSY = Model.ListWastePollutant.Single(t => t.WastePollutantId == CurrentWasteLimit.WastePollutantId).WsNormY;
            }
        }

        /// <summary>
        /// Инициализировать строку лимитов
        /// </summary>
        public void InitWasteLimitLine()
        {
            // Picks the year for a new limit row of the selected documented waste. If that waste
            // has no limits yet, the year is the document's begin year; otherwise it is one past
            // the latest year. Example: existing years 2020 and 2021 give 2022, and no rows with a
            // BeginDate in 2019 give 2019.
            short? lastLim = null;
            //если список годов пуст, то начинать годом проведения ПНООЛР
            if (!Model.ListWasteLimitYear.Any(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId) && Model.BeginDate.HasValue)
                lastLim = (short)Model.BeginDate.Value.Year;
            //иначе загружаем максимум
            else if (Model.ListWasteLimitYear.Any())
            {
                // If no row belongs to this waste, which reaches this branch only when BeginDate
                // is null, Max over nullable shorts returns null. The addition keeps it null, so
                // LimYear stays null.
                lastLim = Model.ListWasteLimitYear.Where(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId).Select(l => l.LimYear).Max();
                // A short? plus an int gives an int?, hence the cast back to short?.
                lastLim = (short?)(lastLim + 1);
            }
            CurrentWasteLimit.LimYear = lastLim;
            // The new line is also tied to the selected object when there is one.
            if (Model.CurrentDocCobject != null) CurrentWasteLimit.DocObjId = Model.CurrentDocCobject.Id;
        }

        /// <summary>
        /// Инициализировать строку трансграничных лимитов
        /// </summary>
        public void InitWasteTrLimitLine()
        {
            // Applies the same year rule as InitWasteLimitLine to transboundary rows and their
            // TrLimYear.
            short? lastLim = null;
            //если список годов пуст, то начинать годом проведения ПНООЛР
            if (!Model.ListWasteTrLimitYear.Any(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId) && Model.BeginDate.HasValue)
                lastLim = (short)Model.BeginDate.Value.Year;
            //иначе загружаем максимум
            else if (Model.ListWasteTrLimitYear.Any())
            {
                lastLim = Model.ListWasteTrLimitYear.Where(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId).Select(l => l.TrLimYear).Max();
                lastLim = (short?)(lastLim + 1);
            }
            CurrentWasteTrLimit.TrLimYear = lastLim;
            if (Model.CurrentDocCobject != null) CurrentWasteTrLimit.DocObjId = Model.CurrentDocCobject.Id;
        }

        /// <summary>
        /// Mirrors initWasteLimit for the selected transboundary row. It fills the waste id in
        /// filtered mode, then defaults LimitTr from the norm with the same waste and TrLimYear, or
        /// else from the waste's WsNormY.
        /// </summary>
        private void initWasteTrLimit(object param)
        {
            if (CurrentWasteTrLimit == null) return;
            if (string.IsNullOrEmpty(CurrentWasteTrLimit.WastePollutantId) && !Model.IsNotWasteFiltered)
                CurrentWasteTrLimit.WastePollutantId = Model.CurrentDocWastePollutant != null ? Model.CurrentDocWastePollutant.WastePollutantId : null;
            //если лимит не заполнен, то проставить норматив
            if (!CurrentWasteTrLimit.LimitTr.HasValue)
            {
                var waseNorm = Model.ListWasteNormy.FirstOrDefault(t => t.WastePollutantId == CurrentWasteTrLimit.WastePollutantId 
                    && t.Year == CurrentWasteTrLimit.TrLimYear);
                if (waseNorm != null) CurrentWasteTrLimit.LimitTr = waseNorm.WsNormy;
                else if (CurrentWasteTrLimit.WastePollutantId != null)
                    CurrentWasteTrLimit.LimitTr = Model.ListWastePollutant.Single(t => t.WastePollutantId == CurrentWasteTrLimit.WastePollutantId).WsNormY;
            }
        }

        /// <summary>
        /// Инициализировать норматив образования
        /// </summary>
        private void initWasteNormy(object param)
        {
            // Sets only the year here; SaveWasteNormy assigns the waste id. The year follows the
            // InitWasteLimitLine rule over ListWasteNormy: for example, norms for 2020 and 2021
            // give 2022.
            if (CurrentWasteNormy == null) return;
            //вычислить номер года
            short? lastLim = null;
            //если список годов пуст, то начинать годом проведения ПНООЛР
            if (!Model.ListWasteNormy.Any(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId) && Model.BeginDate.HasValue)
                lastLim = (short)Model.BeginDate.Value.Year;
            //иначе загружаем максимум
            else if (Model.ListWasteNormy.Any())
            {
                lastLim = Model.ListWasteNormy.Where(lim => lim.WastePollutantId == Model.CurrentDocWastePollutant.WastePollutantId).Select(l => l.Year).Max();
                lastLim = (short?)(lastLim + 1);
            }
            CurrentWasteNormy.Year = lastLim;
        }

        private void changeWasteFilter(object param)
        {
            // Recomputes the limit filter, then announces ListWastePollutantByObj so bindings on
            // the per-object waste list read it again.
            Model.SetLimitFilter();
            Model.RaisePropertyChanged("ListWastePollutantByObj");
        }

        /// <summary>
        ///  Сохранение документоносящего объекта
        /// </summary>
        private void saveCurrentDocCobject(object param)
        {
            if (Model.CurrentDocCobject != null)
            {
                // Persists the object together with its wastes. It then copies the display name
                // from the territory entry whose Id equals ObjId; Single expects exactly one such
                // entry.
                ApplicationFacade.TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdateWithWastePollutant(Model.CurrentDocCobject);
                Model.CurrentDocCobject.Name = Model.ListCobjectTerritoryForWaste.DataByOrg.Single(e => e.Id == Model.CurrentDocCobject.ObjId).Name;
                // After the save, the wastes and the object/organisation flag are reloaded from
                // storage, and IsEnabledRadioButtons is raised so the view reads it again.
                Model.RefreshWastePollutant();
                Model.RefreshIsCobjectIsOrg();
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
            }
            // The filter is recomputed even when no object is selected.
            Model.SetLimitFilter();
        }
        /// <summary>
        ///  Копирование объекта
        /// </summary>
        private void copyCurrentDocCobject(object param)
        {
            // Shows the copy dialog modally over the main window, seeded with the document's type,
            // organisation and id. Only a non-null SelectedId continues to the copy.
            var Form = new PelveRel.View.frmObjCopy();
            CobjectCopyModel coCopy = new CobjectCopyModel(Model.IcType, Model.OrganizationId, Model.Id);
            Form.ViewModel.Model = coCopy;

            Form.Owner = Application.Current.MainWindow;
            Form.ShowDialog();
            if (coCopy.SelectedId != null)
            {
                // The old id is kept so the source object's wastes can be found. Id is cleared
                // before CreateOrUpdate and read back afterwards as the new row's id, which
                // SavePollutants and the later reselection both use.
                string OldDocId = Model.CurrentDocCobject.Id;
                Model.CurrentDocCobject.ObjId = coCopy.SelectedId;
                Model.CurrentDocCobject.Id = null;
                ApplicationFacade.TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(Model.CurrentDocCobject);
                // Copies the source object's wastes, with their limits and norms, under the new
                // object id and the same document id.
                SavePollutants(Model.CurrentDocCobject.Id, Model.CurrentDocCobject.DocId, OldDocId);

                string NewId = Model.CurrentDocCobject.Id;

                // Every list is reloaded so the copies appear. The current object is then
                // reselected by NewId, and First requires the reloaded list to contain it.
                Model.RefreshDocumentCobject();
                Model.RefreshCobjectFull(0);
                Model.RefreshWasteLimitYear();
                Model.RefreshWastePollutant();
                Model.RefreshWasteTrLimitYear();
                Model.RefreshWasteNormy();
                Model.CurrentDocCobject = Model.ListDocumentCobject.First(t => t.Id == NewId);
                DXMessageBox.Show("Копия нормативов по объекту создана, уточните значения лимитов / нормативов", "Информация", MessageBoxButton.OK);
            }
        }
        /// <summary>
        /// Удаление объекта
        /// </summary>
        private void deleteCurrentDocCobject(object param)
        {
            try
            {
                // The stored row is deleted first and the list entry is removed only afterwards. A
                // failed delete therefore leaves the list unchanged and reports the exception's
                // message.
                ApplicationFacade.TheBusinessLayer.DocumentCObjectLogic.Delete(Model.CurrentDocCobject.Id);
                Model.ListDocumentCobject.Remove(Model.CurrentDocCobject);
                Model.RefreshIsCobjectIsOrg();
                Model.RaisePropertyChanged("IsEnabledRadioButtons");
            }
            catch (Exception e)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", e.Message);
            }
        }
        /// <summary>
        /// Удаление документированного отхода
        /// </summary>
        private void deleteCurrentDocWastePollution(object sender)
        {
            try
            {
                // After a documented waste is removed, both limit lists are reloaded, because
                // their rows hold a WastePollutantId.
                ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.DeleteWastePollutoin(Model.CurrentDocWastePollutant.WastePollutantId);
                Model.ListWastePollutant.Remove(Model.CurrentDocWastePollutant);
                Model.RefreshWasteLimitYear();
                Model.RefreshWasteTrLimitYear();
            }
            catch (Exception e)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("объект", e.Message);
            }
        }
        /// <summary>
        /// Удаление лимита
        /// </summary>
        private void deleteCurrentWasteLimit(object sender)
        {
            try
            {
                // Deletes by Id, then removes the row from the list. Any failure shows the generic
                // error box and keeps the row.
                ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.DeleteWasteLimitYear(CurrentWasteLimit.Id);
                Model.ListWasteLimitYear.Remove(CurrentWasteLimit);
            }
            catch { AppHelper.GetInvalidMessageBox(); }
        }
        /// <summary>
        /// Удаление трансграничного лимита
        /// </summary>
        private void deleteCurrentWasteTrLimitYear(object sender)
        {
            try
            {
                // Transboundary rows are deleted by WId, the key that SaveWasteTrLimit stores.
                ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.DeleteWasteTrLimitYear(CurrentWasteTrLimit.WId);
                Model.ListWasteTrLimitYear.Remove(CurrentWasteTrLimit);
            }
            catch { AppHelper.GetInvalidMessageBox(); }
        }
        /// <summary>
        /// Удаление норматива
        /// </summary>
        private void deleteCurrentWasteNormy(object sender)
        {
            try
            {
                // Same order as the other deletes: the stored norm first, then the list entry.
                ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.DeleteWasteNormy(CurrentWasteNormy.Id);
                Model.ListWasteNormy.Remove(CurrentWasteNormy);
            }
            catch { AppHelper.GetInvalidMessageBox(); }
        }

        /// <summary>
        /// Re-inserts documented wastes under new keys and carries their dependent rows along. With
        /// OldDocObjId null it takes every waste in the list, otherwise only the wastes of the old
        /// object. Each waste is saved with a null id. Its limits, transboundary limits and norms
        /// that still carry the old waste id are saved with null ids against the new waste id. The
        /// returned keys replace the rows' keys, and null numbers are sent as 0.
        /// </summary>
        private void SavePollutants(string DocObjId, string DocId, string OldDocObjId)
        {
            var pollutants = OldDocObjId == null ? Model.ListWastePollutant : Model.ListWastePollutant.Where(t => t.DocObjId == OldDocObjId);
            foreach (var pollutant in pollutants)
            {
                // The old id must be captured before it is overwritten, because the three inner
                // loops find the dependent rows by it.
                var oldwpId = pollutant.WastePollutantId;
                pollutant.WastePollutantId = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(null, pollutant.OrgPolId, DocId, pollutant.LineNum, pollutant.WsNormY ?? 0, DocObjId);
                pollutant.DocObjId = DocObjId;
                foreach (var wl in Model.ListWasteLimitYear.Where(t => t.WastePollutantId == oldwpId))
                {
                    // Each limit is written with a null key and the new waste id. The in-memory
                    // row then takes the returned key and the new waste id, so later saves update
                    // the copy rather than the source.
                    wl.Id = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteLimitYear(null, pollutant.WastePollutantId, wl.ObjId, wl.LimYear ?? 0, wl.LimitSY ?? 0, wl.LimitSE, wl.LimitTP);
                    wl.WastePollutantId = pollutant.WastePollutantId;
                }
                foreach (var wt in Model.ListWasteTrLimitYear.Where(t => t.WastePollutantId == oldwpId))
                {
                    // A null id forces an insert. wt.Id goes in as the last argument and the
                    // returned key is stored in WId.
                    wt.WId = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteTrLimitYear(null, pollutant.WastePollutantId, wt.TrLimYear ?? 0, wt.LimitTr, wt.OrganizationId, wt.Id);
                    wt.WastePollutantId = pollutant.WastePollutantId;
                }
                foreach (var w in Model.ListWasteNormy.Where(t => t.WastePollutantId == oldwpId))
                {
                    // Norms are handled the same way: a null key, the year defaulted to 0, and the
                    // new waste id.
                    w.Id = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteNormy(null, w.Year ?? 0, pollutant.WastePollutantId, w.WsNormy);
                    w.WastePollutantId = pollutant.WastePollutantId;
                }
            }
        }
        /// <summary>
        /// Сохранить изменения
        /// </summary>
        public string Save()
        {
            // Writes the document only when Model.IsValid() passes. Model.Id is returned either
            // way, so for an invalid document the caller gets whatever Id it already had.
            if (Model.IsValid())
            {
                ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdate(Model);
                Model.IsChanged = false;
                // For a document saved as a copy, the years are shifted first, then the dependent
                // data is duplicated. With IsCobjectTerr, each object is re-inserted under the new
                // document id and its own wastes are copied; otherwise all wastes go under the
                // document id. IsCopy is then cleared so a later Save does not copy again.
                if (Model.IsCopy)
                {
                    Model.ShiftYears();
                    if (Model.IsCobjectTerr)
                    {
                        foreach (var cobject in Model.ListDocumentCobject)
                        {
                            string OldDocId = cobject.Id;
                            cobject.Id = null;
                            cobject.DocId = Model.Id;
                            ApplicationFacade.TheBusinessLayer.DocumentCObjectLogic.CreateOrUpdate(cobject);
                            SavePollutants(cobject.Id, null, OldDocId);
                        }
                    }
                    else
                        SavePollutants(null, Model.Id, null);
                    Model.IsCopy = false;
                }
            }
            return Model.Id;
        }
        /// <summary>
        /// Сохранить документированный отход
        /// </summary>
        public void saveCurrentDocWastePollutant(object param)
        {
            // Persists the selected documented waste. A row that fails validation raises an
            // exception carrying the model's Error text.
            var docWastePollution = Model.CurrentDocWastePollutant;
            if (docWastePollution == null) return;
            if (!docWastePollution.IsValid())
                throw new Exception(docWastePollution.Error);
            // A null norm is stored as 0, which the (decimal) cast further down needs, since
            // casting a null nullable decimal throws.
            docWastePollution.WsNormY = docWastePollution.WsNormY ?? 0;
            // Duplicate rule: another row of the same object, with a different WastePollutantId
            // but the same organisation waste and WSType, cancels the edit. The edited row is
            // removed from the list.
            if (Model.ListWastePollutant.Any(t => t.WastePollutantId != docWastePollution.WastePollutantId 
                && t.OrgPolId == docWastePollution.OrgPolId && t.WSType == docWastePollution.WSType && t.DocObjId == docWastePollution.DocObjId))
            {
                MessageBox.Show("Отход с таким наименованием и классом опасности уже есть. Изменение будет отменено.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                Model.ListWastePollutant.Remove(docWastePollution);
                return;
            }

            // Takes the classifier id, code and name from the organisation waste entry whose
            // OrgPolId matches the row.
            var row = Model.ListOrgWastePollutant.DataInEmiss.SingleOrDefault(data => data.OrgPolId == docWastePollution.OrgPolId);

            docWastePollution.WasteId = row.PolId;
            docWastePollution.PolCode = row.PolCode;
            docWastePollution.PolName = row.PolName;

            // The last character of PolCode is parsed as the highest allowed class, and a null
            // code gives 0, which skips the check. Example: a code ending in 3 with WSType 4 shows
            // the warning, yet the save still continues.
            byte maxClass = byte.Parse((docWastePollution.PolCode ?? "0").Last().ToString());
            if (maxClass > 0 && maxClass < docWastePollution.WSType)
                DXMessageBox.Show("Класс опасности не должен быть выше " +
                maxClass.ToString(), "Предупреждение", MessageBoxButton.OK, MessageBoxImage.Warning);

            // When the chosen class differs from the entry's class, the row is pointed at an
            // organisation waste with the same classifier id, the same name and the chosen class.
            // Example: for an entry of class 3 with WSType 4, an existing class-4 entry is reused.
            // Otherwise a new one is stored, and a cloned row with class 4 is added to DataInEmiss
            // so later lookups find it.
            if (row.Class != docWastePollution.WSType)
            {
                var docWaste = Model.ListOrgWastePollutant.DataInEmiss.SingleOrDefault(t => t.PolId == docWastePollution.WasteId &&
                    t.PolName == docWastePollution.PolName && t.Class == docWastePollution.WSType);

                if (docWaste != null)
                    docWastePollution.OrgPolId = docWaste.OrgPolId;
                else
                {
                    docWastePollution.OrgPolId = ApplicationFacade.TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.OrganizationId, null,
                        new FenbeZa.BusinessLayer.ApplicationFacade.Pollutant()
                        {
                            PolId = row.PolId,
                            PolName = row.PolName,                            
                            PolId2002 = row.PolId2002,
                            PolName2002 = row.PolName2002,
                            Class = docWastePollution.WSType
                        });
                    row = row.Clone();
                    row.OrgPolId = docWastePollution.OrgPolId;
                    row.Class = docWastePollution.WSType;
                    row.ClassName = Model.ListOrgWastePollutant.ListWasteClassFull.Single(w => w.Code == docWastePollution.WSType).Name;
                    Model.ListOrgWastePollutant.DataInEmiss.Add(row);
                }
            }

            // A new row (LineNum 0) gets the next number within its object: with existing numbers
            // 1 and 2, it becomes 3.
            if (docWastePollution.LineNum == 0)
            {
                docWastePollution.LineNum = Model.ListWastePollutant.Where(t => t.DocObjId == docWastePollution.DocObjId).Max(t => t.LineNum);
                docWastePollution.LineNum++;
            }
            // The returned id is stored back on the row, so a second save of the same row passes
            // its key.
            docWastePollution.WastePollutantId = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWastePollution(docWastePollution.WastePollutantId,
                docWastePollution.OrgPolId, docWastePollution.DocId, docWastePollution.LineNum, (decimal)docWastePollution.WsNormY, docWastePollution.DocObjId);
            // IsEnabledLimit is announced again after the save; the limit filter is recomputed
            // only in filtered mode.
            Model.RaisePropertyChanged("IsEnabledLimit");
            if (!Model.IsNotWasteFiltered) Model.SetLimitFilter();
        }

        #endregion
        /// <summary>
        /// При невалидном вводе строк документированных отходов
        /// </summary>
        /// <param name="sender">Объееект вида TableView</param>        
        /// <param name="e">Обработчик события при невалидном вводе строки в грид</param>
        public void InvalidCurrentDocWastePollution(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // Acts when the model row is invalid or the grid supplied error text. With grid text
            // and a row, the text is shown, the exception mode is set to Ignore, and focus moves
            // to the next row. In every other case the model's Error is thrown instead.
            if (!Model.CurrentDocWastePollutant.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {                    
                    DXMessageBox.Show(e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
                    (sender as DevExpress.Xpf.Grid.TableView).Focus();
                    (sender as DevExpress.Xpf.Grid.TableView).MoveNextRow();
                }
                else
                    throw new Exception(Model.CurrentDocWastePollutant.Error);
            }
        }

        /// <summary>
        /// При невалидном вводе строки лимита
        /// </summary>
        /// <param name="sender">Объееект вида TableView</param>
        /// <param name="e">Обработчик события при невалидном вводе строки в грид</param>
        public void InvalidCurrentWasteLimit(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // Same decision as for documented wastes, with two differences: here the message is
            // always shown, preferring the grid's text over the model's Error, and the fallback
            // sets NoAction instead of throwing.
            if (!CurrentWasteLimit.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? CurrentWasteLimit.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {                        
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
                    (sender as DevExpress.Xpf.Grid.TableView).Focus();
                    (sender as DevExpress.Xpf.Grid.TableView).MoveNextRow();
                }
                else
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.NoAction;
            }
        }
        /// <summary>
        /// Сохранить лимит
        /// </summary>
        /// <param name="e">Аргумент события при начале валидации</param>
        public void SaveWasteLimit(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            // Runs during grid row validation. A failed IsValidContinue check only shows its
            // message, and the row is still saved. A failed IsValid marks the event invalid and
            // throws with the model's Error.
            if (CurrentWasteLimit == null) return;
            if (!CurrentWasteLimit.IsValidContinue) DXMessageBox.Show(CurrentWasteLimit.GetInValidErrorContinue, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
            else if (!CurrentWasteLimit.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentWasteLimit.Error);
            }
            // The LimitSY default is filled here only in unfiltered mode, using the same
            // norm-then-waste lookup as initWasteLimit.
            if (!CurrentWasteLimit.LimitSY.HasValue && Model.IsNotWasteFiltered)
            {
                var waseNorm = Model.ListWasteNormy.FirstOrDefault(t => t.WastePollutantId == CurrentWasteLimit.WastePollutantId 
                    && t.Year == CurrentWasteLimit.LimYear);
                if (waseNorm != null) CurrentWasteLimit.LimitSY = waseNorm.WsNormy;
                else if (CurrentWasteLimit.WastePollutantId != null) CurrentWasteLimit.LimitSY = Model.ListWastePollutant.Single(t => t.WastePollutantId == CurrentWasteLimit.WastePollutantId).WsNormY;
            }
            // Stores the returned key on the row; a null year and a null limit are sent as 0.
            CurrentWasteLimit.Id = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteLimitYear(CurrentWasteLimit.Id, CurrentWasteLimit.WastePollutantId,
                CurrentWasteLimit.ObjId, CurrentWasteLimit.LimYear ?? 0, CurrentWasteLimit.LimitSY ?? 0, CurrentWasteLimit.LimitSE, CurrentWasteLimit.LimitTP);
        }
        /// <summary>
        /// Сохранить трансграничный лимит
        /// </summary>
        /// <param name="e">Аргумент события при начале валидации</param>
        public void SaveWasteTrLimit(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            // Validates the row, then fills a missing LimitTr in unfiltered mode by the
            // norm-then-waste lookup. It saves with the row's WId as the key and keeps the
            // returned key in WId. Unlike the year, LimitTr is passed without defaulting to 0.
            if (CurrentWasteTrLimit == null) return;
            if (!CurrentWasteTrLimit.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentWasteTrLimit.Error);
            }
            if (!CurrentWasteTrLimit.LimitTr.HasValue && Model.IsNotWasteFiltered)
            {
                var waseNorm = Model.ListWasteNormy.FirstOrDefault(t => t.WastePollutantId == CurrentWasteTrLimit.WastePollutantId 
                    && t.Year == CurrentWasteTrLimit.TrLimYear);
                if (waseNorm != null) CurrentWasteTrLimit.LimitTr = waseNorm.WsNormy;
                else if (CurrentWasteTrLimit.WastePollutantId != null)
                    CurrentWasteTrLimit.LimitTr = Model.ListWastePollutant.Single(t => t.WastePollutantId == CurrentWasteTrLimit.WastePollutantId).WsNormY;
            }
            CurrentWasteTrLimit.WId = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteTrLimitYear(CurrentWasteTrLimit.WId,
                CurrentWasteTrLimit.WastePollutantId, CurrentWasteTrLimit.TrLimYear ?? 0, CurrentWasteTrLimit.LimitTr, CurrentWasteTrLimit.OrganizationId, CurrentWasteTrLimit.Id);
        }
        /// <summary>
        /// Сохранить норматив
        /// </summary>
        /// <param name="e">Аргумент события при начале валидации</param>
        public void SaveWasteNormy(DevExpress.Xpf.Grid.GridRowValidationEventArgs e)
        {
            if (CurrentWasteNormy == null) return;
            // The norm is always bound to the selected documented waste before validation. With no
            // waste selected, a null waste id goes into IsValid.
            CurrentWasteNormy.WastePollutantId = Model.CurrentDocWastePollutant != null ? Model.CurrentDocWastePollutant.WastePollutantId : null;
            if (!CurrentWasteNormy.IsValid())
            {
                e.IsValid = false;
                throw new Exception(CurrentWasteNormy.Error);
            }
            CurrentWasteNormy.Id = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.CreateOrUpdateWasteNormy(CurrentWasteNormy.Id,
                CurrentWasteNormy.Year ?? 0, CurrentWasteNormy.WastePollutantId, CurrentWasteNormy.WsNormy);
        }

        /// <summary>
        /// При невалидном вводе строки трансграничного лимита
        /// </summary>
        /// <param name="sender">Объееект вида TableView</param>
        /// <param name="e">Обработчик события при невалидном вводе строки в грид</param>
        public void InvalidCurrentWasteTrLimit(object sender, DevExpress.Xpf.Grid.InvalidRowExceptionEventArgs e)
        {
            // Follows the same flow as InvalidCurrentWasteLimit, for the transboundary row.
            if (!CurrentWasteTrLimit.IsValid() || !string.IsNullOrEmpty(e.ErrorText))
            {
                e.WindowCaption = "Ошибка";
                DXMessageBox.Show(string.IsNullOrEmpty(e.ErrorText) ? CurrentWasteTrLimit.Error : e.ErrorText, e.WindowCaption, MessageBoxButton.OK, MessageBoxImage.Error);
                if (e.Row != null && !string.IsNullOrEmpty(e.ErrorText))
                {                    
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.Ignore;
                    (sender as DevExpress.Xpf.Grid.TableView).Focus();
                    (sender as DevExpress.Xpf.Grid.TableView).MoveNextRow();
                }
                else
                    e.ExceptionMode = DevExpress.Xpf.Grid.ExceptionMode.NoAction;
            }
        }

        private void openWasteFinder(object param)
        {
            try
            {
                // A FindWastePollutionModel is created when the field is empty or holds a model of
                // another type.
                if (pollutionModel == null || !(pollutionModel is FindWastePollutionModel))
                    pollutionModel = new FindWastePollutionModel();

                (pollutionModel as FindWastePollutionModel).FKKOType = (byte)(Model.Date < CommonHelper.FKKO2014StartDate ? 1 : 0);

                // Sets single selection with no preset pollution, and runs Reload before the view
                // model and page are bound to the model.
                pollutionModel.SearchMode = SearchMode.Single;
                pollutionModel.ExistPollution = null;
                pollutionModel.Reload();
                if (pollutionViewModel == null)
                    pollutionViewModel = new ViewModelFindPollution(pollutionModel);
                else
                    pollutionViewModel.Model = pollutionModel;

                if (findPageWastePollution == null)
                    findPageWastePollution = new FindPageWastePollution(pollutionViewModel);
                // The page is shown modally over the main window. A false dialog result returns at
                // once, and the finally block still clears the state.
                pollutionViewModel.PollutionType = (int)PollutionViewFindType.WasteDocCtrl;
                findPageWastePollution.Owner = Application.Current.MainWindow;
                if(!findPageWastePollution.ShowDialog().Value) return;
                // The class comes from the selected code through Common.GetWasteClass, and the
                // name from the selected line.
                Pollutant pol = new Pollutant { 
                    Class = (byte?)FenbeZa.BusinessLayer.Common.GetWasteClass(pollutionModel.CurrentLine.CodeStr),
                    PolName = pollutionModel.CurrentLine.Name 
                };

                // With FKKOType 0, the selected line fills PolId and PolCodeStr directly.
                // Otherwise the line's id, code and name fill the 2002 fields, and the id is
                // mapped through GetWastesBy2002. Only when exactly one waste is returned are its
                // id, code and name taken, the name replacing the selected line's name.
                if ((pollutionModel as FindWastePollutionModel).FKKOType == 0)
                {
                    pol.PolId = pollutionModel.CurrentLine.Id;
                    pol.PolCodeStr = pollutionModel.CurrentLine.CodeStr;
                }
                else
                {
                    pol.PolId2002 = pollutionModel.CurrentLine.Id;
                    pol.PolCode2002Str = pollutionModel.CurrentLine.CodeStr;
                    pol.PolName2002 = pollutionModel.CurrentLine.Name;
                    var wastes = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetWastesBy2002(pollutionModel.CurrentLine.Id, t => t.Select(
                        a => new WastePollutionFinder() { Id = a.Id, Name = a.Name, CodeStr = a.Code })).ToList();
                    if (wastes.Count() == 1)
                    {
                        pol.PolId = wastes[0].Id;
                        pol.PolCodeStr = wastes[0].CodeStr;
                        pol.PolName = wastes[0].Name;
                    }
                }

                //существует ли 
                var row = Model.ListOrgWastePollutant.DataInEmiss.FirstOrDefault(data => data.PolId == pol.PolId && data.Class == pol.Class && data.PolName == pol.PolName);

                // Reuses the organisation waste found above with the same id, class and name.
                // Otherwise it stores a new one and adds a matching row to DataInEmiss, taking the
                // class name from ListWasteClassFull, where Single expects exactly one class with
                // that code.
                string orgPolId;
                if (row != null)
                    orgPolId = row.OrgPolId;
                else
                {
                    orgPolId = ApplicationFacade.TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.OrganizationId, null, pol);
                    Model.ListOrgWastePollutant.DataInEmiss.Add(new OrgWastePollutantRowModel
                    {
                        OrgPolId = orgPolId,
                        PolId = pol.PolId,
                        PolCode = pol.PolCodeStr,
                        PolName = pol.PolName,                        
                        PolCode2002 = pol.PolCode2002Str,
                        PolName2002 = pol.PolName2002,
                        ClassName = Model.ListOrgWastePollutant.ListWasteClassFull.Single(w => w.Code == pol.Class).Name,
                        Class = pol.Class
                    });
                }

                // With no documented waste selected, a new one is created and linked through
                // initDocWastePollutant. It is then added to the list and reselected as the list's
                // last element.
                if (Model.CurrentDocWastePollutant == null)
                {
                    Model.CurrentDocWastePollutant = new PelveRel.Model.WastePollutantModel();
                    initDocWastePollutant(null);
                    Model.ListWastePollutant.Add(Model.CurrentDocWastePollutant);
                    Model.CurrentDocWastePollutant = Model.ListWastePollutant.Last();
                }
                // Copies the chosen organisation waste id, code, name and class onto the
                // documented waste; the row is saved later by saveCurrentDocWastePollutant.
                Model.CurrentDocWastePollutant.OrgPolId = orgPolId;
                Model.CurrentDocWastePollutant.PolCode = pol.PolCodeStr;
                Model.CurrentDocWastePollutant.PolName = pol.PolName;
                Model.CurrentDocWastePollutant.WSType = pol.Class;
                // Clearing the selection and assigning it again gives the property two differing
                // assignments, so a setter that compares against the old value notifies both
                // times.
                var cwDocWastePollutant = Model.CurrentDocWastePollutant;
                Model.CurrentDocWastePollutant = null;
                Model.CurrentDocWastePollutant = cwDocWastePollutant;
            }
            finally
            {
                // Drops the finder objects on every exit, including after an exception. It then
                // forces a garbage collection and waits for pending finalizers.
                findPageWastePollution = null;
                pollutionModel = null;
                pollutionViewModel = null;

                GC.Collect();
                GC.WaitForPendingFinalizers();
            }
        }
        #endregion
    }
}
