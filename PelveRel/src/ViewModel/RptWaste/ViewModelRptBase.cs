/*
 * Shared logic for report view models: the report model behind the state flags, an open/closed
 * switch written straight to the database, the list of activity codes (ОКВЭД) edited through
 * commands, checks run before saving, and picking a waste from the classifier. Before a row is
 * written for a report that may still be unsaved, the code first asks the report tree's view model
 * to save it, so the report has an Id to attach the row to. IsChanged, IsReadOnly and IsOrg hold
 * no state of their own and read the current model.
 */
using System;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using DalsaZo;
using DevExpress.Xpf.Core;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Finder;
using PelveRel.Model.RptWaste;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using PelveRel.View.Finder;
using PelveRel.View.FindPages;
using PelveRel.ViewModel.Finder;
using PelveRel.ViewModel.ReportTree;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// База моделей представления отчетов: модель отчета, признак закрытия, виды деятельности (ОКВЭД),
    /// проверка перед сохранением и выгрузкой, выбор отхода из классификатора.
    /// </summary>
    public abstract class ViewModelRptBase<TModel> : ViewModelBase, ISave where TModel : RptModelBase
    {
        private TModel _Model;
        private byte _TabIndex;
        private OkvedRowModel _CurrentOkved;

        protected ViewModelRptBase(TModel model)
        {
            // Model is virtual, so a derived override's setter runs here, before the derived
            // constructor body.
            Model = model;
            AddOkved = new RelayCommand(addOkved);
            DeleteOkved = new RelayCommand(deleteOkved, canDeleteOkved);
            CopyOkved = new RelayCommand(copyOkved);
        }

        /// <summary>Модель отчета</summary>
        public virtual TModel Model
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

        /// <summary>Флаг "Данные изменены" - флаг модели отчета</summary>
        public bool IsChanged
        {
            get { return Model.IsChanged; }
            set { Model.IsChanged = value; }
        }

        /// <summary>Закрытый отчет только для чтения</summary>
        public bool IsReadOnly
        {
            get { return Model.RptClose; }
        }

        /// <summary>Отчет по организации в целом (не по объекту)</summary>
        public bool IsOrg
        {
            // A null or empty object id means the report covers the whole organisation.
            get { return string.IsNullOrEmpty(Model.CObjectId); }
        }

        /// <summary>
        /// Отчет закрыт. Перед сменой признака несохраненный отчет сохраняется через дерево отчетов; признак пишется в базу сразу.
        /// </summary>
        public bool RptClose
        {
            get { return Model.RptClose; }
            set
            {
                if (Model.RptClose == value) return;
                // A report with pending changes, or one never stored (empty Id), is saved through
                // the report tree first, so the state change is written for a stored report.
                if (IsChanged || string.IsNullOrEmpty(Model.Id))
                    ViewModelReport.ReportInstance.SaveInView();
                // If that save did not produce an Id, the flag stays unchanged and no
                // notifications are raised.
                if (string.IsNullOrEmpty(Model.Id)) return;
                // The database is updated before the model, so if this call throws, the model
                // keeps its old state.
                TheBusinessLayer.RptBaseLogic.ChangeState(Model.Id, value);
                Model.RptClose = value;
                // The state is already stored, so the model is marked as unchanged.
                Model.IsChanged = false;
                RaisePropertyChanged("RptClose");
                // IsReadOnly reads the same flag, so views bound to it are notified too.
                RaisePropertyChanged("IsReadOnly");
            }
        }

        public byte TabIndex
        {
            get { return _TabIndex; }
            set
            {
                if (_TabIndex != value)
                {
                    _TabIndex = value;
                    RaisePropertyChanged("TabIndex");
                }
            }
        }

        /// <summary>Текущий вид деятельности</summary>
        public OkvedRowModel CurrentOkved
        {
            get { return _CurrentOkved; }
            set
            {
                if (_CurrentOkved != value)
                {
                    _CurrentOkved = value;
                    RaisePropertyChanged("CurrentOkved");
                }
            }
        }

        public ICommand AddOkved { get; private set; }
        public ICommand DeleteOkved { get; private set; }
        public ICommand CopyOkved { get; private set; }

        /// <summary>
        /// Добавляет выбранный ОКВЭД (заменяя прежний OldId) и перечитывает список.
        /// </summary>
        private void addOkved(object param)
        {
            // Nothing is done when no code is selected.
            if (CurrentOkved == null) return;
            // Saves a changed report first, so the code is added to the stored report.
            BeforeTableFocused();
            TheBusinessLayer.RptBaseLogic.AddOkved(Model.Id, CurrentOkved.Id, CurrentOkved.OldId);
            // After the write, the list is reloaded from the database rather than edited in place.
            Model.RefreshOkved();
        }

        private bool canDeleteOkved(object param)
        {
            // Deletion needs a selected code and an open report.
            return CurrentOkved != null && !IsReadOnly;
        }

        private void deleteOkved(object param)
        {
            try
            {
                // The database row is deleted first, and the list changes only after that
                // succeeds. On failure a message with the error text is shown.
                TheBusinessLayer.RptBaseLogic.DeleteOkved(Model.Id, CurrentOkved.Id);
                Model.ListOkved.Remove(CurrentOkved);
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("ОКВЭД", ex.Message);
            }
        }

        /// <summary>
        /// Копирует в отчет виды деятельности организации.
        /// </summary>
        private void copyOkved(object param)
        {
            BeforeTableFocused();
            // If the save attempt still leaves the report without an Id, there is nothing to copy
            // into, so the command stops.
            if (string.IsNullOrEmpty(Model.Id)) return;
            // Codes are taken from the report's organisation, and then the list is reloaded.
            TheBusinessLayer.RptBaseLogic.CopyOkveds(Model.Id, Model.OrganizationId);
            Model.RefreshOkved();
        }

        /// <summary>
        /// Заполнены ли обязательные поля отчета.
        /// </summary>
        public bool CanSave()
        {
            // Checks only the model's own rules: it shows no message and does no duplicate lookup.
            return Model.IsValid();
        }

        /// <summary>
        /// Проверка отчета: showError - показать ошибки заполнения, checkSame - нет ли уже такого же отчета (при сохранении).
        /// </summary>
        public bool IsValid(bool showError = true, bool checkSame = true)
        {
            if (!Model.IsValid())
            {
                if (showError)
                    DXMessageBox.Show(Model.Error, "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            // Runs only after the fill check passes; a non-empty result from IsSameRptExists means
            // a matching report already exists. This message is shown even when showError is
            // false. For example, IsValid(false, true) stays silent about empty fields but still
            // reports a duplicate.
            if (checkSame && !string.IsNullOrEmpty(TheBusinessLayer.RptBaseLogic.IsSameRptExists(Model)))
            {
                DXMessageBox.Show("Такой отчет уже есть!", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненный отчет сохраняется через дерево отчетов, чтобы строки писались к сохраненному отчету.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Only a report with pending changes is saved; an unchanged one is left as it is.
            if (IsChanged)
                ViewModelReport.ReportInstance.SaveInView();
        }

        /// <summary>
        /// The waste finder is available only for open reports.
        /// </summary>
        public bool canOpenWasteFinder(object param)
        {
            return !IsReadOnly;
        }

        /// <summary>
        /// Выбор отхода из классификатора отчета (FKKOType). Возвращает отход организации (при необходимости создает его)
        /// или null, если выбор отменен.
        /// </summary>
        public string OpenWasteFinderDialog()
        {
            // The finder uses the report's own classifier type and allows a single selection; it
            // is loaded before the dialog is shown.
            var pollutionModel = new FindWastePollutionModel { FKKOType = Model.FKKOType, SearchMode = SearchMode.Single, ExistPollution = null };
            pollutionModel.Reload();
            var pollutionViewModel = new ViewModelFindPollution(pollutionModel) { PollutionType = (int)PollutionViewFindType.WasteDocCtrl };
            var page = new FindPageWastePollution(pollutionViewModel) { Owner = Application.Current.MainWindow };
            // A dialog result other than true (false or null) returns null and changes nothing.
            if (page.ShowDialog() != true) return null;

            var line = pollutionModel.CurrentLine;
            // The waste class is derived from the selected code; the name and class are filled for
            // both classifier types.
            var pol = new Pollutant { Class = Common.GetWasteClass(line.CodeStr), PolName = line.Name };
            // FKKOType 0 fills the main id and code fields; any other value fills the 2002 fields,
            // including the name.
            if (Model.FKKOType == 0)
            {
                pol.PolId = line.Id;
                pol.PolCodeStr = line.CodeStr;
            }
            else
            {
                pol.PolId2002 = line.Id;
                pol.PolCode2002Str = line.CodeStr;
                pol.PolName2002 = line.Name;
            }
            // An existing organisation waste matches by id (type 0) or by 2002 code (other types),
            // and also by the same class and name. The first match is reused, so no second record
            // is created.
            var row = Model.ListOrgWastePollutant.DataInEmiss.FirstOrDefault(t => (Model.FKKOType == 0 ? t.PolId == pol.PolId : t.PolCode2002 == pol.PolCode2002Str) && t.Class == pol.Class && t.PolName == pol.PolName);
            if (row != null) return row.OrgPolId;
            // When nothing matches, a new organisation waste is written with null as the second
            // argument. The list is then reloaded so the next search finds the new record.
            string orgPolId = TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.OrganizationId, null, pol);
            Model.ListOrgWastePollutant.GetDataInEmiss(Model.OrganizationId, Model.FKKOType);
            return orgPolId;
        }
    }
}
