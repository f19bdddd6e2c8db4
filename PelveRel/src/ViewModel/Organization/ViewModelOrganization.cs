/*
 * Maintains an organization card and its dependent tables: activity codes, air, water and waste
 * pollutants, specific emission norms, production volumes, fuel sulfur, and waste utilization and
 * collection objects with their wastes. Each table has a Current* property bound to its selected
 * row. Grid validation calls a Save* method, which passes through SaveRow and writes via
 * TheBusinessLayer.OrganizationLogic. Every delete handler runs inside Delete, which turns
 * failures into a message box. Rows refer to the organization Id, so pending card edits are first
 * saved through the registry view before rows are added or the tab is left.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Input;
using PelveRel.Model.Finder;
using PelveRel.Model.OrganizationEdit;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using PelveRel.View.FindPages;
using PelveRel.ViewModel.Finder;
using PelveRel.ViewModel.ReestrTree;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;

namespace PelveRel.ViewModel.Organization
{
    /// <summary>
    /// ViewModel карточки организации: реквизиты, ОКВЭД, перечни ЗВ и отходов, нормативы, объемы производства,
    /// содержание серы в топливе, объекты утилизации и сбора отходов. Строки таблиц сохраняются при проверке строки.
    /// </summary>
    public class ViewModelOrganization : ViewModelBase, IViewModelOrganization, ISave
    {
        public ViewModelOrganization() : this(new OrganizationModel())
        {
        }

        public ViewModelOrganization(OrganizationModel model)
        {
            Model = model;
            // Most delete commands are enabled only with a selected row and a model that is not
            // read-only. DeleteObjWaste and DeleteObjWasteOrgPol have no such condition and check
            // for a selected row themselves.
            DeleteOkved = new RelayCommand(deleteOkved, p => CurrentOkved != null && !Model.IsReadOnly);
            DeleteAeroPollutant = new RelayCommand(deleteAeroPollutant, p => CurrentAeroPollutant != null && !Model.IsReadOnly);
            DeleteAquaPollutant = new RelayCommand(deleteAquaPollutant, p => CurrentAquaPollutant != null && !Model.IsReadOnly);
            DeleteWastePollutant = new RelayCommand(deleteWastePollutant, p => CurrentWastePollutant != null && !Model.IsReadOnly);
            DeleteSpecificEmiss = new RelayCommand(deleteSpecificEmiss, p => CurrentSpecificEmiss != null && !Model.IsReadOnly);
            DeleteProductionValue = new RelayCommand(deleteProductionValue, p => CurrentProductionValue != null && !Model.IsReadOnly);
            DeleteFuelSulfur = new RelayCommand(deleteFuelSulfur, p => CurrentFuelSulfur != null && !Model.IsReadOnly);
            DeleteObjWaste = new RelayCommand(deleteObjWaste);
            DeleteObjWasteOrgPol = new RelayCommand(deleteObjWasteOrgPol);
            DeleteParentOrgId = new RelayCommand(p => Model.ParentOrganizationId = null);
            CopyJurAddress = new RelayCommand(p => Model.CopyJurAddress());
            DeleteWsIndType = new RelayCommand(p => Model.WsIndType = null);
            CopyFullName = new RelayCommand(p => Model.CopyFullName());
            ChangeFindivid = new RelayCommand(p => Model.ChangeFindivid());
            ChangeSepDivision = new RelayCommand(p => Model.ChangeSepDivision());
            SaveOkved = new RelayCommand(saveOkved);
            ClearPol344IdInOrgAeroPollutant = new RelayCommand(clearPol344IdInOrgAeroPollutant);
            ClearPol344IdInOrgAquaPollutant = new RelayCommand(clearPol344IdInOrgAquaPollutant);
            BeforeTabIndexChanged = new RelayCommand(beforeTabIndexChanged);
            OpenAeroFinder = new RelayCommand(openAeroFinder);
            OpenAquaFinder = new RelayCommand(openAquaFinder);
            OpenWasteFinder = new RelayCommand(openWasteFinder);
            // The Init* commands stamp the organization Id onto a newly added row; each
            // dereferences its Current* row, so that row must already be selected.
            InitSpecificEmiss = new RelayCommand(p => CurrentSpecificEmiss.OrgId = Model.Id);
            InitProductionValue = new RelayCommand(p => CurrentProductionValue.OId = Model.Id);
            InitFuelSulfur = new RelayCommand(p => CurrentFuelSulfur.OrgId = Model.Id);
        }

        #region Properties

        private OrganizationModel _Model;
        public OrganizationModel Model
        {
            get { return _Model; }
            set { if (!ReferenceEquals(_Model, value)) { _Model = value; RaisePropertyChanged("Model"); } }
        }

        /// <summary>
        /// Является ли что-либо на этой вкладке измененным (флаг хранится в модели).
        /// </summary>
        public bool IsChanged
        {
            // The flag is read from the model. The setter only raises a notification and stores
            // nothing.
            get { return Model.IsChanged; }
            set { if (IsChanged != value) RaisePropertyChanged("IsChanged"); }
        }

        private int _TabIndexOld;
        /// <summary>
        /// The last tab that was accepted. beforeTabIndexChanged compares it with TabIndex and
        /// restores it when a move cannot be saved.
        /// </summary>
        public int TabIndexOld
        {
            get { return _TabIndexOld; }
            set { if (_TabIndexOld != value) { _TabIndexOld = value; RaisePropertyChanged("TabIndexOld"); } }
        }

        private int _TabIndex;
        public int TabIndex
        {
            get { return _TabIndex; }
            set { if (_TabIndex != value) { _TabIndex = value; RaisePropertyChanged("TabIndex"); } }
        }

        private OkvedRowModel _CurrentOkved;
        public OkvedRowModel CurrentOkved
        {
            get { return _CurrentOkved; }
            set { if (!ReferenceEquals(_CurrentOkved, value)) { _CurrentOkved = value; RaisePropertyChanged("CurrentOkved"); } }
        }

        private OrgAeroPollutantModel _CurrentAeroPollutant;
        public OrgAeroPollutantModel CurrentAeroPollutant
        {
            get { return _CurrentAeroPollutant; }
            set { if (!ReferenceEquals(_CurrentAeroPollutant, value)) { _CurrentAeroPollutant = value; RaisePropertyChanged("CurrentAeroPollutant"); } }
        }

        private OrgAquaPollutantModel _CurrentAquaPollutant;
        public OrgAquaPollutantModel CurrentAquaPollutant
        {
            get { return _CurrentAquaPollutant; }
            set { if (!ReferenceEquals(_CurrentAquaPollutant, value)) { _CurrentAquaPollutant = value; RaisePropertyChanged("CurrentAquaPollutant"); } }
        }

        private OrgWastePollutantModel _CurrentWastePollutant;
        public OrgWastePollutantModel CurrentWastePollutant
        {
            get { return _CurrentWastePollutant; }
            set { if (!ReferenceEquals(_CurrentWastePollutant, value)) { _CurrentWastePollutant = value; RaisePropertyChanged("CurrentWastePollutant"); } }
        }

        private SpecificEmissModel _CurrentSpecificEmiss;
        public SpecificEmissModel CurrentSpecificEmiss
        {
            get { return _CurrentSpecificEmiss; }
            set { if (!ReferenceEquals(_CurrentSpecificEmiss, value)) { _CurrentSpecificEmiss = value; RaisePropertyChanged("CurrentSpecificEmiss"); } }
        }

        private ProductionValueModel _CurrentProductionValue;
        public ProductionValueModel CurrentProductionValue
        {
            get { return _CurrentProductionValue; }
            set { if (!ReferenceEquals(_CurrentProductionValue, value)) { _CurrentProductionValue = value; RaisePropertyChanged("CurrentProductionValue"); } }
        }

        private FuelSulfurModel _CurrentFuelSulfur;
        public FuelSulfurModel CurrentFuelSulfur
        {
            get { return _CurrentFuelSulfur; }
            set { if (!ReferenceEquals(_CurrentFuelSulfur, value)) { _CurrentFuelSulfur = value; RaisePropertyChanged("CurrentFuelSulfur"); } }
        }

        private RptObjWasteModel _CurrentUtilWaste;
        /// <summary>
        /// Текущий объект утилизации; при смене перечитываются его отходы.
        /// </summary>
        public RptObjWasteModel CurrentUtilWaste
        {
            get { return _CurrentUtilWaste; }
            set
            {
                // Switching the utilization object reloads its wastes with type 1 before the
                // notification; a null object passes a null Id.
                if (!ReferenceEquals(_CurrentUtilWaste, value))
                {
                    _CurrentUtilWaste = value;
                    Model.RefreshObjWasteOrgPol(value == null ? null : value.Id, 1);
                    RaisePropertyChanged("CurrentUtilWaste");
                }
            }
        }

        private RptObjWasteModel _CurrentCollectWaste;
        /// <summary>
        /// Текущий объект сбора; при смене перечитываются его отходы.
        /// </summary>
        public RptObjWasteModel CurrentCollectWaste
        {
            get { return _CurrentCollectWaste; }
            set
            {
                // Same as CurrentUtilWaste, but reloads the collection object's wastes with type
                // 2.
                if (!ReferenceEquals(_CurrentCollectWaste, value))
                {
                    _CurrentCollectWaste = value;
                    Model.RefreshObjWasteOrgPol(value == null ? null : value.Id, 2);
                    RaisePropertyChanged("CurrentCollectWaste");
                }
            }
        }

        private M2MRelModelBase _CurrentUtilWasteOrgPol;
        /// <summary>
        /// Selected waste link of the current utilization object. The save and delete methods for
        /// waste links use it when type is 1 and the collection counterpart below otherwise.
        /// </summary>
        public M2MRelModelBase CurrentUtilWasteOrgPol
        {
            get { return _CurrentUtilWasteOrgPol; }
            set { if (!ReferenceEquals(_CurrentUtilWasteOrgPol, value)) { _CurrentUtilWasteOrgPol = value; RaisePropertyChanged("CurrentUtilWasteOrgPol"); } }
        }

        private M2MRelModelBase _CurrentCollectWasteOrgPol;
        public M2MRelModelBase CurrentCollectWasteOrgPol
        {
            get { return _CurrentCollectWasteOrgPol; }
            set { if (!ReferenceEquals(_CurrentCollectWasteOrgPol, value)) { _CurrentCollectWasteOrgPol = value; RaisePropertyChanged("CurrentCollectWasteOrgPol"); } }
        }

        #endregion

        #region Commands

        public ICommand DeleteOkved { get; private set; }
        public ICommand DeleteAeroPollutant { get; private set; }
        public ICommand DeleteAquaPollutant { get; private set; }
        public ICommand DeleteWastePollutant { get; private set; }
        public ICommand DeleteSpecificEmiss { get; private set; }
        public ICommand DeleteProductionValue { get; private set; }
        public ICommand DeleteFuelSulfur { get; private set; }
        /// <summary>
        /// Удалить объект утилизации (параметр 1) или сбора (2).
        /// </summary>
        public ICommand DeleteObjWaste { get; private set; }
        /// <summary>
        /// Удалить отход объекта утилизации (параметр 1) или сбора (2).
        /// </summary>
        public ICommand DeleteObjWasteOrgPol { get; private set; }
        public ICommand DeleteParentOrgId { get; private set; }
        public ICommand CopyJurAddress { get; private set; }
        public ICommand DeleteWsIndType { get; private set; }
        public ICommand CopyFullName { get; private set; }
        public ICommand ChangeFindivid { get; private set; }
        public ICommand ChangeSepDivision { get; private set; }
        public ICommand SaveOkved { get; private set; }
        public ICommand ClearPol344IdInOrgAeroPollutant { get; private set; }
        public ICommand ClearPol344IdInOrgAquaPollutant { get; private set; }
        public ICommand BeforeTabIndexChanged { get; private set; }
        public ICommand OpenAeroFinder { get; private set; }
        public ICommand OpenAquaFinder { get; private set; }
        public ICommand OpenWasteFinder { get; private set; }
        public ICommand InitSpecificEmiss { get; private set; }
        public ICommand InitProductionValue { get; private set; }
        public ICommand InitFuelSulfur { get; private set; }

        #endregion

        #region Save

        public bool CanSave()
        {
            // Saving is allowed only when the model's own validation passes.
            return Model.IsValid();
        }

        /// <summary>
        /// Сохраняет реквизиты организации; возвращает ее Id.
        /// </summary>
        public string Save()
        {
            // Writes the card and clears the change flag. The returned Id is the one every table
            // row refers to.
            TheBusinessLayer.OrganizationLogic.CreateOrUpdate(Model);
            Model.IsChanged = false;
            return Model.Id;
        }

        /// <summary>
        /// Перед переходом в таблицу несохраненная организация сохраняется: строки таблиц ссылаются на ее Id.
        /// </summary>
        public void BeforeTableFocused()
        {
            // Saving goes through the registry view rather than calling Save here. SaveBeforeAdd
            // and beforeTabIndexChanged use the same path.
            if (IsChanged) ViewModelReestr.ReestrInstance.SaveInView();
        }

        /// <summary>
        /// Организация должна быть сохранена до добавления строк; false - сохранить не удалось.
        /// </summary>
        private bool SaveBeforeAdd()
        {
            // True only when the card has an Id and no pending changes after the attempted save.
            // Example: a new card that fails validation keeps IsChanged true, so no rows are
            // added.
            BeforeTableFocused();
            return Model.Id != null && !IsChanged;
        }

        private void beforeTabIndexChanged(object param)
        {
            // Example: moving from tab 0 to tab 2 with unsaved edits calls SaveInView. If it
            // returns null or empty, TabIndex goes back to 0; otherwise TabIndexOld becomes 2.
            if (TabIndex == TabIndexOld) return;
            if (IsChanged && string.IsNullOrEmpty(ViewModelReestr.ReestrInstance.SaveInView()))
                TabIndex = TabIndexOld;
            else
                TabIndexOld = TabIndex;
        }

        /// <summary>
        /// Runs only after the user answers Yes. The file is deleted only if it exists, but the
        /// attach flag is cleared in both cases.
        /// </summary>
        public void delAttach(object param)
        {
            if (AppHelper.GetQuestionDeleteWithNoteMessageBox("вложение") != MessageBoxResult.Yes)
                return;
            if (File.Exists(Model.AttachFileName))
                File.Delete(Model.AttachFileName);
            Model.IsAttachSet = false;
        }

        /// <summary>
        /// Общая проверка строки таблицы: неверная строка не сохраняется и остается в редактировании.
        /// </summary>
        private static void SaveRow(PelveRel.Model.ModelBase row, GridRowValidationEventArgs e, System.Action save)
        {
            // A null row means nothing is being edited. An invalid row marks the event invalid and
            // throws its Error text, so save never runs for it.
            if (row == null) return;
            if (row.IsValid())
                save();
            else
            {
                e.IsValid = false;
                throw new Exception(row.Error);
            }
        }

        private static void Delete(System.Action delete)
        {
            try
            {
                // Any exception from the delegate is shown with the generic word for a row. Every
                // caller puts the server call before the list removal, so a failed delete leaves
                // the row visible.
                delete();
            }
            catch (Exception ex)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("строку", ex.Message);
            }
        }

        #endregion

        #region ОКВЭД

        private void saveOkved(object param)
        {
            // Needs a selected code with an Id and a saved card. OldId is passed together with Id,
            // and the list is reloaded rather than edited in place.
            if (CurrentOkved == null || CurrentOkved.Id == null || !SaveBeforeAdd()) return;
            TheBusinessLayer.OrganizationLogic.CreateOrUpdateOkved(Model.Id, CurrentOkved.Id, CurrentOkved.OldId, CurrentOkved.IsMain);
            Model.RefreshOkved();
        }

        private void deleteOkved(object param)
        {
            Delete(() =>
            {
                // The code link is removed by organization Id and code Id together.
                TheBusinessLayer.OrganizationLogic.DeleteOkved(Model.Id, CurrentOkved.Id);
                Model.ListOkved.Remove(CurrentOkved);
            });
        }

        #endregion

        #region ЗВ атмосферного воздуха и водных объектов

        /// <summary>
        /// По коду из справочника заполняются вещество, наименование, класс и коды 344/913 (с нормативами).
        /// </summary>
        public void AeroCodeChanged(int aeroCode)
        {
            // Looks up the typed code in the air pollutant reference data. An unknown code only
            // clears PolId and leaves the other fields as they were.
            var pol = RAeroPollution344PayModel.Data.FirstOrDefault(p => p.Code == aeroCode);
            if (pol == null)
            {
                CurrentAeroPollutant.PolId = null;
                return;
            }
            // A matched code overwrites the substance, name, class and all three 344 fields,
            // whatever they held before.
            CurrentAeroPollutant.PolId = pol.Id;
            CurrentAeroPollutant.PolName = pol.Name;
            CurrentAeroPollutant.Class = pol.Class;
            CurrentAeroPollutant.PolCode344 = pol.Code344;
            CurrentAeroPollutant.PolName344 = pol.Name344;
            CurrentAeroPollutant.Pol344Id = pol.Id344;
            // Pol913Id is filled only when empty, so a value already on the row survives a change
            // of code.
            if (CurrentAeroPollutant.Pol913Id == null)
                CurrentAeroPollutant.Pol913Id = pol.Id913;
        }

        public void AquaCodeChanged(int aquaCode)
        {
            // Same lookup as AeroCodeChanged, applied to the water pollutant reference data and
            // the current water row.
            var pol = RAquaPollution344PayModel.Data.FirstOrDefault(p => p.Code == aquaCode);
            if (pol == null)
            {
                CurrentAquaPollutant.PolId = null;
                return;
            }
            CurrentAquaPollutant.PolId = pol.Id;
            CurrentAquaPollutant.PolName = pol.Name;
            CurrentAquaPollutant.Class = pol.Class;
            CurrentAquaPollutant.PolCode344 = pol.Code344;
            CurrentAquaPollutant.PolName344 = pol.Name344;
            CurrentAquaPollutant.Pol344Id = pol.Id344;
            if (CurrentAquaPollutant.Pol913Id == null)
                CurrentAquaPollutant.Pol913Id = pol.Id913;
        }

        public void SaveAeroPollutant(GridRowValidationEventArgs e)
        {
            // The Id returned by the server is written back onto the row, so later saves and
            // deletes of this row use it.
            SaveRow(CurrentAeroPollutant, e, () => CurrentAeroPollutant.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(Model.Id, CurrentAeroPollutant));
        }

        public void SaveAquaPollutant(GridRowValidationEventArgs e)
        {
            SaveRow(CurrentAquaPollutant, e, () => CurrentAquaPollutant.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(Model.Id, CurrentAquaPollutant));
        }

        private void deleteAeroPollutant(object param)
        {
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteAeroPollutant(CurrentAeroPollutant.Id);
                // The row is removed from the Data collection of the air list wrapper; the water
                // delete below does the same with its own list.
                Model.ListAeroPollution.Data.Remove(CurrentAeroPollutant);
            });
        }

        private void deleteAquaPollutant(object param)
        {
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteAquaPollutant(CurrentAquaPollutant.Id);
                Model.ListAquaPollution.Data.Remove(CurrentAquaPollutant);
            });
        }

        /// <summary>
        /// Снимает код по пост. № 344 (с его нормативами) у текущей строки и сохраняет ее.
        /// </summary>
        private void clearPol344IdInOrgAeroPollutant(object param)
        {
            // Clears the three 344 fields. A row that already has an Id is written at once; a row
            // without one keeps the cleared values until its grid save.
            if (CurrentAeroPollutant == null) return;
            CurrentAeroPollutant.Pol344Id = null;
            CurrentAeroPollutant.PolCode344 = null;
            CurrentAeroPollutant.PolName344 = null;
            if (CurrentAeroPollutant.Id != null)
                TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(Model.Id, CurrentAeroPollutant);
        }

        private void clearPol344IdInOrgAquaPollutant(object param)
        {
            if (CurrentAquaPollutant == null) return;
            CurrentAquaPollutant.Pol344Id = null;
            CurrentAquaPollutant.PolCode344 = null;
            CurrentAquaPollutant.PolName344 = null;
            if (CurrentAquaPollutant.Id != null)
                TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(Model.Id, CurrentAquaPollutant);
        }

        /// <summary>
        /// Справочник открывается с отметкой уже имеющихся ЗВ; отмеченные новые ЗВ добавляются организации.
        /// </summary>
        private void openAeroFinder(object param)
        {
            // Rows cannot be added to an unsaved card. The finder marks the pollutants the
            // organization already has, and each new checked one is created with its own server
            // call. The list is reloaded from the server only when something was added.
            if (!SaveBeforeAdd()) return;
            var selected = FindNew(new FindAeroPollutionModel(), Model.ListAeroPollution.Data.Select(t => t.PolId), 1, vm => new FindPageAeroPollution(vm));
            foreach (var pol in selected)
                TheBusinessLayer.OrganizationLogic.CreateOrUpdateAeroOrgPollutant(Model.Id, NewPollutant(pol));
            if (selected.Any())
                Model.ListAeroPollution.GetData(Model.Id);
        }

        private void openAquaFinder(object param)
        {
            if (!SaveBeforeAdd()) return;
            // Same flow as openAeroFinder, over water pollutants, with finder type 2.
            var selected = FindNew(new FindAquaPollutionModel(), Model.ListAquaPollution.Data.Select(t => t.PolId), 2, vm => new FindPageAquaPollution(vm));
            foreach (var pol in selected)
                TheBusinessLayer.OrganizationLogic.CreateOrUpdateAquaOrgPollutant(Model.Id, NewPollutant(pol));
            if (selected.Any())
                Model.ListAquaPollution.GetData(Model.Id);
        }

        /// <summary>
        /// Maps a finder row to the Pollutant shape the server calls take; the organization Id is
        /// passed separately by the caller.
        /// </summary>
        private static Pollutant NewPollutant(IPollutionFinder pol)
        {
            return new Pollutant
            {
                PolId = pol.Id,
                Pol344Id = pol.Id344,
                Pol913Id = pol.Id913,
                Date = pol.MapBeginDate,
                Class = pol.Class,
                PolName = pol.Name
            };
        }

        /// <summary>
        /// Показывает окно выбора (множественный выбор); возвращает отмеченные строки, которых еще нет у организации.
        /// </summary>
        private static List<IPollutionFinder> FindNew(FindPollutionModel findModel, IEnumerable<string> exist, int pollutionType, Func<IViewModelFindBase, Window> createPage)
        {
            // Multiple selection. Null entries are dropped from the existing Ids before Reload.
            // ShowDialog returning false or null yields an empty list. Otherwise the result holds
            // the checked rows not flagged IsExists. Example: with A and B already present,
            // checking B and C returns only C, provided B was flagged as existing.
            findModel.SearchMode = SearchMode.Multi;
            findModel.ExistPollution = exist.Where(t => t != null).ToList();
            findModel.Reload();
            var findViewModel = new ViewModelFindPollution(findModel) { PollutionType = pollutionType };
            var page = createPage(findViewModel);
            page.Owner = Application.Current.MainWindow;
            if (page.ShowDialog() != true)
                return new List<IPollutionFinder>();
            return findModel.FindCollection.Where(t => t.IsChecked && !t.IsExists).ToList();
        }

        #endregion

        #region Отходы

        /// <summary>
        /// По введенному коду (fkkotype: 0 - ФККО, 1 - ФККО-2002) заполняются отход и его наименование;
        /// код, которого нет в справочнике, заменяется прежним (wasteCode).
        /// </summary>
        public void WasteCodeChanged(string wasteCode, byte fkkotype)
        {
            // wasteCode is the value before the edit, while the new code is read from the row
            // itself: PolCodeStr when fkkotype is 0, PolCode2002Str otherwise. It is searched in
            // the matching reference list.
            var cur = CurrentWastePollutant;
            var code = fkkotype == 0 ? cur.PolCodeStr : cur.PolCode2002Str;
            var waste = (fkkotype == 0 ? RWastePollutionModel.Data : RWastePollutionModel.Data2002).FirstOrDefault(w => w.CodeStr == code);
            if (waste == null)
            {
                // An unknown code is reported, and the edited field is reset to the previous
                // value. No other field changes.
                DXMessageBox.Show("Код " + code + " не найден в справочнике отходов.", "Ошибка", MessageBoxButton.OK, MessageBoxImage.Error);
                if (fkkotype == 0)
                    cur.PolCodeStr = wasteCode;
                else
                    cur.PolCode2002Str = wasteCode;
                return;
            }
            if (fkkotype == 0)
            {
                cur.PolId = waste.Id;
                cur.PolName = waste.Name;
                // The hazard class is derived from the code by the business layer, then its name
                // is taken from ListWasteClassFull. That class must be present there, or reading
                // Name fails.
                cur.Class = FenbeZa.BusinessLayer.Common.GetWasteClass(waste.CodeStr);
                cur.ClassName = Model.ListWasteClassFull.Find(c => c.Code == cur.Class).Name;
            }
            else
            {
                cur.PolId2002 = waste.Id;
                cur.PolName2002 = waste.Name;
                // A 2002 code fills the main name only while it is still empty, and never replaces
                // the main PolId.
                if (string.IsNullOrEmpty(cur.PolName))
                    cur.PolName = waste.Name;
            }
        }

        public void SaveWastePollutant(GridRowValidationEventArgs e)
        {
            // CreateOrUpdateWaste receives the current Id, which is null for a new row, and the
            // returned Id is stored back.
            SaveRow(CurrentWastePollutant, e, () => CurrentWastePollutant.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.Id, CurrentWastePollutant.Id, CurrentWastePollutant));
        }

        /// <summary>
        /// Класс опасности отхода переносится в факты открытых расчетов.
        /// </summary>
        public void SetWSTypeInCalcs()
        {
            // Passes the selected waste row's Id and class to the calculation facts logic; a row
            // must be selected.
            TheBusinessLayer.CpWasteFactLogic.SetWSTypeByOrgPollutant(CurrentWastePollutant.Id, CurrentWastePollutant.Class);
        }

        private void deleteWastePollutant(object param)
        {
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteWaste(CurrentWastePollutant.Id);
                Model.ListWaste.Remove(CurrentWastePollutant);
            });
        }

        private void openWasteFinder(object param)
        {
            if (!SaveBeforeAdd()) return;
            // Unlike air and water, each new waste is built locally with its class derived from
            // its code, written with a null Id, and appended to the list without a reload.
            var selected = FindNew(new FindWastePollutionModel(), Model.ListWaste.Select(t => t.PolId), 3, vm => new FindPageWastePollution(vm));
            foreach (var waste in selected)
            {
                var pol = new OrgWastePollutantModel
                {
                    PolId = waste.Id,
                    PolCodeStr = waste.CodeStr,
                    PolName = waste.Name,
                    _Class = FenbeZa.BusinessLayer.Common.GetWasteClass(waste.CodeStr)
                };
                pol.ClassName = Model.ListWasteClassFull.Find(c => c.Code == pol.Class).Name;
                // The returned Id is kept on the local row, so later edits and deletes refer to
                // it.
                pol.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateWaste(Model.Id, null, pol);
                Model.ListWaste.Add(pol);
            }
        }

        #endregion

        #region Нормативы, объемы производства, сера в топливе

        public void SaveSpecificEmiss(GridRowValidationEventArgs e)
        {
            // Owner, pollutant, activity code and value are passed as separate arguments, and the
            // returned Id is stored on the row.
            SaveRow(CurrentSpecificEmiss, e, () => CurrentSpecificEmiss.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateSpecificEmiss(
                CurrentSpecificEmiss.Id, Model.Id, CurrentSpecificEmiss.OrgPolId, CurrentSpecificEmiss.OkvedId, CurrentSpecificEmiss.Poo));
        }

        /// <summary>
        /// Объемы производства организации хранятся с типом 1 (у объекта - 2).
        /// </summary>
        public void SaveProductionValue(GridRowValidationEventArgs e)
        {
            SaveRow(CurrentProductionValue, e, () => CurrentProductionValue.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateProductionValue(
                Model.Id, 1, CurrentProductionValue.Id, CurrentProductionValue.OkpdId, CurrentProductionValue.Value,
                CurrentProductionValue.UnitMeasureId, CurrentProductionValue.ProjValue, CurrentProductionValue.ProjUMId));
        }

        public void SaveFuelSulfur(GridRowValidationEventArgs e)
        {
            // Fuel, sulfur, heat and ware values are passed individually; the returned Id is kept
            // for later updates.
            SaveRow(CurrentFuelSulfur, e, () => CurrentFuelSulfur.Id = TheBusinessLayer.OrganizationLogic.CreateOrUpdateFuelSulfur(
                CurrentFuelSulfur.Id, Model.Id, CurrentFuelSulfur.FuelId, CurrentFuelSulfur.Sulfur, CurrentFuelSulfur.Heat, CurrentFuelSulfur.Ware));
        }

        private void deleteSpecificEmiss(object param)
        {
            Delete(() =>
            {
                // Norm, production and fuel rows are deleted by their own Id alone, without the
                // organization Id.
                TheBusinessLayer.OrganizationLogic.DeleteSpecificEmiss(CurrentSpecificEmiss.Id);
                Model.ListSpecificEmiss.Remove(CurrentSpecificEmiss);
            });
        }

        private void deleteProductionValue(object param)
        {
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteProductionValue(CurrentProductionValue.Id);
                Model.ListProductionValue.Remove(CurrentProductionValue);
            });
        }

        private void deleteFuelSulfur(object param)
        {
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteFuelSulfur(CurrentFuelSulfur.Id);
                Model.ListFuelSulfur.Remove(CurrentFuelSulfur);
            });
        }

        #endregion

        #region Объекты утилизации (type 1) и сбора (type 2) отходов

        public void SaveObjWaste(GridRowValidationEventArgs e, byte type)
        {
            // Type 1 selects the utilization object and any other value the collection object.
            // OrgId and Type are set only after the row passes validation, just before the write.
            var cur = type == 1 ? CurrentUtilWaste : CurrentCollectWaste;
            SaveRow(cur, e, () =>
            {
                cur.OrgId = Model.Id;
                cur.Type = type;
                TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWaste(cur);
            });
        }

        /// <summary>
        /// Отход объекта: новая связь или замена прежнего отхода (OldId) на выбранный.
        /// </summary>
        public void SaveObjWasteOrgPol(GridRowValidationEventArgs e, byte type)
        {
            var objWaste = type == 1 ? CurrentUtilWaste : CurrentCollectWaste;
            var cur = type == 1 ? CurrentUtilWasteOrgPol : CurrentCollectWasteOrgPol;
            // Returns when either the object or the link row is not selected, or the link row is
            // unchanged. A changed link without a chosen waste is rejected. After the write, OldId
            // and IsChanged are cleared, so a repeated validation sends nothing again. Example:
            // replacing waste X with Y sends Id Y with OldId X.
            if (objWaste == null || cur == null || !cur.IsChanged) return;
            if (cur.Id == null)
            {
                e.IsValid = false;
                throw new Exception("Отход - обязательное поле.");
            }
            TheBusinessLayer.OrganizationLogic.CreateOrUpdateObjWasteOrgPol(objWaste.Id, cur.Id, cur.OldId);
            cur.OldId = null;
            cur.IsChanged = false;
        }

        private void deleteObjWaste(object param)
        {
            // The command parameter is parsed as text into a byte. 1 picks utilization and any
            // other number picks collection. Nothing happens when no object is selected.
            var type = Byte.Parse(param.ToString());
            var cur = type == 1 ? CurrentUtilWaste : CurrentCollectWaste;
            if (cur == null) return;
            Delete(() =>
            {
                // The object is deleted on the server before it is removed from the list that
                // matches its type.
                TheBusinessLayer.OrganizationLogic.DeleteObjWaste(cur.Id);
                (type == 1 ? Model.ListUtilWaste : Model.ListCollectWaste).Remove(cur);
            });
        }

        private void deleteObjWasteOrgPol(object param)
        {
            // Both the object and its waste link must be selected. The server delete receives the
            // object Id and the link's waste Id.
            var type = Byte.Parse(param.ToString());
            var objWaste = type == 1 ? CurrentUtilWaste : CurrentCollectWaste;
            var cur = type == 1 ? CurrentUtilWasteOrgPol : CurrentCollectWasteOrgPol;
            if (objWaste == null || cur == null) return;
            Delete(() =>
            {
                TheBusinessLayer.OrganizationLogic.DeleteObjWasteOrgPol(objWaste.Id, cur.Id);
                (type == 1 ? Model.ListUtilWasteOrgPol : Model.ListCollectWasteOrgPol).Remove(cur);
            });
        }

        #endregion
    }
}
