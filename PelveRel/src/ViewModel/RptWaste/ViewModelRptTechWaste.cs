/*
 * Maintains the technological waste documents listed in Model.ListDoc of a RptTechWasteModel and
 * keeps them in step with the business layer. The selected document is held in CurrentDoc. SaveDoc
 * runs during grid row validation: it sends CurrentDoc to CreateOrUpdateTechWasteDoc and stores
 * the returned id. DeleteDoc removes a document that has an id, both through the business layer
 * and from ListDoc. Save writes the whole model when CanSave allows it, and returns the model id.
 */
using PelveRel.Model.RptWaste;
using PelveRel.Utils;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;
using DevExpress.Xpf.Grid;
using System;
using System.Windows.Input;

namespace PelveRel.ViewModel.RptWaste
{
    /// <summary>
    /// Модель представления технологических норм образования отходов
    /// </summary>
    public class ViewModelRptTechWaste : ViewModelRptBase<RptTechWasteModel>
    {
        #region Fields

        /// <summary>
        /// The overridden Model keeps its own reference here; the constructor passes the model to
        /// the base and also assigns it to this property.
        /// </summary>
        private RptTechWasteModel _Model;
        private RptTechWasteDocModel _CurrentDoc;
        private ICommand _DeleteDoc;

        #endregion

        #region Construct
        #region ViewModelRptTechWaste

        /// <summary>
        /// Конструктор без параметров
        /// </summary>
        public ViewModelRptTechWaste()
            : this(new RptTechWasteModel())
        {

        }
        #endregion
        #region ViewModelRptTechWaste(RptTechWasteModel model)

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="model">Модель данных</param>
        public ViewModelRptTechWaste(RptTechWasteModel model)
            : base(model)
        {
            //Копируем ссылку
            this.Model = model;

            // canDeleteDoc allows deletion only when the form is not read-only, a document is
            // current and it has a non-empty RptDocId, which is the id that SaveDoc stores.
            DeleteDoc = new RelayCommand(deleteDoc, canDeleteDoc);
        }
        #endregion
        #endregion

        #region Model

        /// <summary>Модель данных</summary>
        public override RptTechWasteModel Model
        {
            get
            {
                return _Model;
            }
            set
            {
                if (_Model != value)
                {
                    _Model = value;
                    RaisePropertyChanged("Model");
                }
            }
        }

        #endregion

        #region CurrentDoc

        /// <summary>Текущий документ</summary>
        public RptTechWasteDocModel CurrentDoc
        {
            get
            {
                return _CurrentDoc;
            }
            set
            {
                if (_CurrentDoc != value)
                {
                    _CurrentDoc = value;
                    RaisePropertyChanged("CurrentDoc");
                }
            }
        }

        #endregion

        #region canDeleteDoc

        /// <summary> 
        /// Проверка доступности возможности выполнения команды DeleteDoc
        /// </summary>
        /// <param name="param">Параметр</param>
        /// <returns></returns>  
        public bool canDeleteDoc(object param)
        {
            return !IsReadOnly && CurrentDoc != null && !string.IsNullOrEmpty(CurrentDoc.RptDocId);
        }
        #endregion
        #region DeleteDoc

        /// <summary>
        /// Команда удаления документа
        /// </summary>
        public ICommand DeleteDoc
        {
            get
            {
                return _DeleteDoc;
            }
            private set
            {
                if (_DeleteDoc != value)
                {
                    _DeleteDoc = value;
                    RaisePropertyChanged("DeleteDoc");
                }
            }
        }
        #region deleteDoc

        /// <summary>
        /// Команда выполнения DeleteDoc
        /// </summary>
        /// <param name="param">Параметр</param>
        private void deleteDoc(object param)
        {
            // The business-layer delete runs first, so if it throws, the document stays in ListDoc
            // and a message box shows the exception text.
            try
            {
                //Вызвать метод удаления документа
                TheBusinessLayer.RptTechWasteLogic.DeleteTechWasteDoc(CurrentDoc.RptDocId);
                //Очищаем запись
                Model.ListDoc.Remove(CurrentDoc);
            }
            catch (Exception exc)
            {
                AppHelper.GetInvalidDeleteWithNoteMessageBox("документ", exc.Message);
            }
        }


        #endregion
        #endregion

        #region методы

        #region SaveDoc

        /// <summary>
        /// Сохранить документ
        /// </summary>
        /// <param name="e">Аргумент</param>
        /// <remarks>Используется при обработке события ValidateRow</remarks>
        public void SaveDoc(GridRowValidationEventArgs e)
        {
            if (CurrentDoc == null)
                return;

            // For a valid document, the id returned by the business layer is written back, so a
            // document without an id gets one here. The document is linked to Model.Id, and a null
            // SignConst is sent as 0.
            if (CurrentDoc.IsValid(null, null))
                CurrentDoc.RptDocId = TheBusinessLayer.RptTechWasteLogic.CreateOrUpdateTechWasteDoc(CurrentDoc.RptDocId, Model.Id, CurrentDoc.Id, CurrentDoc.SignConst ?? (byte)0, CurrentDoc.ExtBDate, CurrentDoc.ExtEDate);
            else
            {
                // For an invalid row, the grid is told the row failed, and the exception carries
                // the document's Error text as its message.
                e.IsValid = false;
                throw new Exception(CurrentDoc.Error);
            }
        }
        #endregion
        #region Save

        /// <summary>
        /// Сохранить
        /// </summary>
        /// <returns>Уникальный идентификатор записи</returns>
        public string Save()
        {
            // When CanSave is false nothing is written, but Model.Id is still returned; IsChanged
            // is cleared only after CreateOrUpdate returns without throwing.
            if (CanSave())
            {
                TheBusinessLayer.RptTechWasteLogic.CreateOrUpdate(this.Model);
                Model.IsChanged = false;
            }
            return Model.Id;
        }
        #endregion
        #endregion
    }
}
