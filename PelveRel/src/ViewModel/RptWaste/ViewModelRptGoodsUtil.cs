/*
 * Edits a RptGoodsUtilModel report, its fact rows and, for the selected fact, the attached
 * documents (M2MDoc) in Model.FactDocs, which are picked from Model.ListDocsFull. Selecting a fact
 * saves the previous edited row, loads the new fact's documents and rebuilds the pick list
 * Model.ListDocs. That list leaves out document types that clash with the fact's SelfUtil flag,
 * and it is empty when WasteValue is null or zero. SaveFact and SaveDoc write each row as the grid
 * validates it, and SaveFact also removes attached documents that no longer fit the fact.
 * AutoCreateFacts saves the report first so that it has an Id.
 */
using PelveRel.Model.RptWaste;
using PelveRel.Model.Shared;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Core;
using DevExpress.Xpf.Grid;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;

namespace PelveRel.ViewModel.RptWaste
{
    public class ViewModelRptGoodsUtil : ViewModelRptBase<RptGoodsUtilModel>
    {
        #region DataProps

        private RptGoodsUtilModel _model;

        public override RptGoodsUtilModel Model
        {
            get
            {
                return _model;
            }
            set
            {
                if (_model != value)
                {
                    _model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion

        /// <summary>
        /// This property hides the base property. Clearing CurrentFact here saves any pending edit
        /// and resets the document lists for the new tab.
        /// </summary>
        public byte TabIndex
        {
            get
            {
                return base.TabIndex;
            }
            set
            {
                if (base.TabIndex != value)
                {
                    base.TabIndex = value;
                    CurrentFact = null;
                    RaisePropertyChanged("TabIndex");
                }
            }
        }

        public ViewModelRptGoodsUtil() : this(new RptGoodsUtilModel()) { }

        public ViewModelRptGoodsUtil(RptGoodsUtilModel model) : base(model)
        {
            // The overridden Model reads only _model, so the model is stored here as well.
            this.Model = model;

            InitFact = new RelayCommand(initFact);
            DeleteFact = new RelayCommand(deleteFact);
            DeleteDoc = new RelayCommand(deleteDoc);
            AutoCreateFacts = new RelayCommand(autoCreateFacts);
        }

        /// <summary>
        /// Переэнакмент для бинда замещения отображаемых данных.
        /// </summary>
        public bool Is2018
        {
            get
            {
                return Model.DocYear > 2017;
            }
        }

        public bool RptClose
        {
            get
            {
                return base.RptClose;
            }
            set
            {
                if (this.RptClose != value)
                {
                    if (value == base.RptClose) return;
                    base.RptClose = value;
                    // Reopening (value false) reloads the report by Id and replaces Model.
                    if (!value) Model = RptGoodsUtilModel.GetData(Model.Id);
                    RaisePropertyChanged("RptClose");
                }
            }
        }

        #region Facts

        [Cancel]
        private RptGoodsUtilFactModel _CurrentFact { get; set; }
        public RptGoodsUtilFactModel CurrentFact
        {
            get
            {
                return _CurrentFact;
            }
            set
            {
                if (CurrentFact != value)
                {
                    // This runs before _CurrentFact is replaced, so SaveFact(null) still saves the
                    // row being left.
                    if (_CurrentFact != null && _CurrentFact.IsChanged && string.IsNullOrEmpty(CurrentFact.Error)) SaveFact(null);

                    _CurrentFact = value;
                    RaisePropertyChanged("canDeleteFact");

                    // After 2017, a saved row builds any lookup filter it is still missing, once.
                    if (Model.DocYear > 2017 && _CurrentFact != null && _CurrentFact.Id != null)
                    {
                        if (_CurrentFact.PackMaterialFilter == null) _CurrentFact.FilterPackMaterial();
                        if (_CurrentFact.OkpdFilter == null) _CurrentFact.FilterOkpdTnvd();
                        if (_CurrentFact.GroupFilter == null) _CurrentFact.FilterGroup();
                    }

                    // The documents are reloaded for the new fact; with no selection, null is
                    // passed.
                    Model.RefreshFactDocs(_CurrentFact?.Id);
                    RefreshListDocs();

                    // The flag is cleared after the reloads, so selecting a fact alone does not
                    // leave the report marked as edited.
                    Model.IsChanged = false;

                    RaisePropertyChanged("CurrentFact");
                }
            }
        }

        #endregion

        #region Docs

        private M2MDoc _CurrentDoc { get; set; }
        public M2MDoc CurrentDoc
        {
            get
            {
                return _CurrentDoc;
            }
            set
            {
                if (CurrentDoc != value)
                {
                    // SaveDoc(null) runs before the swap, so it still sees the edited row as
                    // CurrentDoc.
                    if (_CurrentDoc != null && _CurrentDoc.IsChanged) this.SaveDoc(null);

                    _CurrentDoc = value;
                    RaisePropertyChanged("CurrentDoc");
                }
            }
        }

        #endregion


        public string Save()
        {
            if (this.CanSave() && this.IsValid())
            {
                TheBusinessLayer.RptGoodsUtilLogic.CreateOrUpdate(Model);

                // This is re-raised after saving so that bindings re-read Is2018 from the model's
                // DocYear.
                RaisePropertyChanged("Is2018");

                Model.IsChanged = false;
            }

            return Model.Id;
        }

        #region InitFact

        public System.Windows.Input.ICommand InitFact { get; private set; }

        private void initFact(object param)
        {
            CurrentFact.Rpt = Model;
            CurrentFact.RptId = Model.Id;
            CurrentFact.ProductType = byte.Parse(param.ToString());

            // Only for ProductType 1, the business layer derives LowerCoeff from RePackRatio when
            // the row is set up.
            if (CurrentFact.ProductType == 1) CurrentFact.LowerCoeff = TheBusinessLayer.RptGoodsUtilFactLogic.CalcLowerCoeff(CurrentFact.RePackRatio);
        }

        #endregion

        #region SaveFact

        public void SaveFact(GridRowValidationEventArgs e)
        {
            if (CurrentFact == null && e != null && e.Row != null) CurrentFact = (RptGoodsUtilFactModel)e.Row;
            if (!CurrentFact.IsValid())
            {
                if (e != null) e.IsValid = false;
                throw new Exception(CurrentFact.Error);
            }

            try
            {
                TheBusinessLayer.RptGoodsUtilFactLogic.CreateOrUpdate(CurrentFact);

                if (Model.FactDocs != null)
                {
                    // When WasteValue is null or 0, every attached document is dropped, both
                    // locally and on the server.
                    if ((CurrentFact.WasteValue ?? 0) == 0 && Model.FactDocs.Count > 0)
                    {
                        Model.FactDocs.Clear();
                        TheBusinessLayer.RptGoodsUtilFactLogic.DeleteDocs(CurrentFact.Id);
                    }

                    // This removes documents of types that do not fit SelfUtil: 20084 and 20085
                    // when it is set, and 20191 when it is not. The index i advances only when
                    // nothing was removed, because Remove shifts the next item into slot i.
                    // Example: with SelfUtil set and types [20084, 20170], index 0 is removed,
                    // 20170 moves to index 0 and is kept, and i becomes 1.
                    for (byte i = 0; i < Model.FactDocs.Count; )
                    {
                        if (CurrentFact.SelfUtil ? Model.FactDocs[i].IcType == "20084" || Model.FactDocs[i].IcType == "20085" : Model.FactDocs[i].IcType == "20191")
                        {
                            TheBusinessLayer.RptGoodsUtilFactLogic.DeleteDoc(CurrentFact.Id, Model.FactDocs[i].Id);
                            Model.FactDocs.Remove(Model.FactDocs[i]);
                        }
                        else i++;
                    }
                }

                // WasteValue or SelfUtil may have changed, so the pick list is rebuilt to match.
                RefreshListDocs();
            }
            finally
            {
                /// Не помогла пометка атрибутом [Cancel]
                CurrentFact.IsChanged = false;
            }
        }

        #endregion

        #region DeleteFact

        public bool canDeleteFact
        {
            get { return !IsReadOnly && CurrentFact != null && !String.IsNullOrEmpty(CurrentFact.Id); }
        }

        public System.Windows.Input.ICommand DeleteFact { get; private set; }

        private void deleteFact(object param)
        {
            try
            {
                TheBusinessLayer.RptGoodsUtilFactLogic.Delete(CurrentFact.Id);

                if (CurrentFact.ProductType == 0) Model.Goods.Remove(CurrentFact);
                else Model.Packs.Remove(CurrentFact);
            }
            catch (Exception exc)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("показатель", exc.Message);
            }
        }

        #endregion

        /// <summary>
        /// This applies the same type rule as SaveFact, so only types that SaveFact would keep are
        /// offered. For example, SelfUtil true hides 20084 and 20085, and false hides 20191. A new
        /// collection is assigned each time rather than the old one being edited.
        /// </summary>
        private void RefreshListDocs()
        {
            if (_CurrentFact == null || (_CurrentFact.WasteValue ?? 0) == 0) Model.ListDocs = new System.Collections.ObjectModel.ObservableCollection<DocumentCtrlSharedRowModel>();
            else Model.ListDocs = new System.Collections.ObjectModel.ObservableCollection<DocumentCtrlSharedRowModel>(Model.ListDocsFull.Where(t => _CurrentFact.SelfUtil ? t.Type != "20084" && t.Type != "20085" : t.Type != "20191"));
        }

        #region SaveDoc

        /// <summary>
        /// This checks the selected document against the fact's other documents. The same Id may
        /// appear only once; the count includes the row itself, so a count above 1 means a
        /// duplicate. IcType is copied from the matching ListDocsFull entry, and types 20084 and
        /// 20170 are each allowed once per fact. The server gets both Id and OldId. Any failure,
        /// including an Id missing from ListDocsFull (First throws), shows the message and removes
        /// the row from FactDocs.
        /// </summary>
        public void SaveDoc(GridRowValidationEventArgs e)
        {
            if (CurrentDoc == null && e != null && e.Row != null) CurrentDoc = (M2MDoc)e.Row;
            try
            {
                if (Model.FactDocs.Count((t) => t.Id == CurrentDoc.Id) > 1)
                    throw new Exception("Уже есть такой документ. Изменение будет отменено.");

                CurrentDoc.IcType = Model.ListDocsFull.First((t) => t.Id == CurrentDoc.Id).Type;
                if (CurrentDoc.IcType == "20084" && Model.FactDocs.Any((t) => t.IcType == "20084" && t.Id != CurrentDoc.Id))
                    throw new Exception("Можно добавить только один 'Договор на передачу отходов'.");
                if (CurrentDoc.IcType == "20170" && Model.FactDocs.Any((t) => t.IcType == "20170" && t.Id != CurrentDoc.Id))
                    throw new Exception("Можно добавить только одину 'Лицензию на деятельность по обращению с отходами'.");

                TheBusinessLayer.RptGoodsUtilFactLogic.CreateOrUpdateDoc(CurrentFact.Id, CurrentDoc.Id, CurrentDoc.OldId);
            }
            catch (Exception exc)
            {
                DXMessageBox.Show(exc.Message, "Ошибка", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Error);
                CurrentDoc.IsChanged = false;
                Model.FactDocs.Remove(CurrentDoc);
            }
            finally
            {
                /// Не помогла пометка атрибутом [Cancel]
                CurrentDoc.IsChanged = false;
            }
        }

        #endregion

        #region DeleteDoc

        public System.Windows.Input.ICommand DeleteDoc { get; private set; }

        private void deleteDoc(object param)
        {
            try
            {
                // The server link is removed first. If that throws, FactDocs keeps the row and the
                // error is shown.
                TheBusinessLayer.RptGoodsUtilFactLogic.DeleteDoc(CurrentFact.Id, CurrentDoc.Id);
                Model.FactDocs.Remove(CurrentDoc);
            }
            catch (Exception exc)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("Документ", exc.Message);
            }
        }

        #endregion

        #region AutoCreateFacts

        public System.Windows.Input.ICommand AutoCreateFacts { get; private set; }

        private void autoCreateFacts(object param)
        {
            // An unsaved report (empty Id) is saved through the main window's report frame;
            // otherwise Save is used. AutoCreateFacts needs Model.Id from whichever save runs.
            if (string.IsNullOrEmpty(Model.Id)) ((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReportFrame.ViewModel.save(null);
            else Save();

            TheBusinessLayer.RptGoodsUtilLogic.AutoCreateFacts(Model.Id);

            // The fact lists are reloaded from the server, and IsChanged is then cleared so the
            // reload does not count as an edit.
            this.Model.RefreshFacts();

            this.Model.IsChanged = false;

            DXMessageBox.Show("Проверьте сформированный отчет." + Environment.NewLine + "При необходимости внесите уточнения.", "Отчет 'Выполнение нормативов утилизации' рассчитан", System.Windows.MessageBoxButton.OK, System.Windows.MessageBoxImage.Asterisk);
        }

        #endregion
    }
}
