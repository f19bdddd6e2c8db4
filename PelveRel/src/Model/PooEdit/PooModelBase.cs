/*
 * Serves as a base model for an emission-source entry with organization, object, process, note and
 * value fields, plus a dirty flag. The overridden RaisePropertyChanged sets IsChanged on the first
 * notification for any property without CancelAttribute, so every notifying setter also marks the
 * model as changed. ListCObject loads the organization's objects lazily from CObjectLogic on first
 * read, keyed by OrgId.
 */
using System;
using System.Linq;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;
using PelveRel.Model.Shared;
using System.Collections.ObjectModel;
using System.Diagnostics;

namespace PelveRel.Model.PooEdit
{
    public class PooModelBase : ModelBase
    {
        private string _Id;
        private string _OrgId;
        private string _CObjectId;
        private string _Process;
        private string _Note;
        private decimal? _Value;
        private ObservableCollection<RowModelBase> _listCObject;

        /// <summary>
        /// Change flag maintained by RaisePropertyChanged below; its CancelAttribute keeps it from
        /// counting as a change itself, and only code outside this class can reset it to false.
        /// </summary>
        [StopNotify]
        [Cancel]
        public Boolean IsChanged { get; set; }
        public string Id
        {
            get { return _Id; }
            set
            {
                if (_Id != value)
                {
                    _Id = value;
                    RaisePropertyChanged("Id");
                }
            }
        }
        public string OrgId
        {
            get { return _OrgId; }
            set
            {
                if (_OrgId != value)
                {
                    _OrgId = value;
                    RaisePropertyChanged("OrgId");
                }
            }
        }
        public string CObjectId
        {
            get { return _CObjectId; }
            set
            {
                if (_CObjectId != value)
                {
                    _CObjectId = value;
                    RaisePropertyChanged("CObjectId");
                }
            }
        }
        public string Process
        {
            get { return _Process; }
            set
            {
                if (_Process != value)
                {
                    _Process = value;
                    RaisePropertyChanged("Process");
                }
            }
        }
        public string Note
        {
            get { return _Note; }
            set
            {
                if (_Note != value)
                {
                    _Note = value;
                    RaisePropertyChanged("Note");
                }
            }
        }
        public decimal? Value
        {
            get { return _Value; }
            set
            {
                if (_Value != value)
                {
                    _Value = value;
                    RaisePropertyChanged("Value");
                }
            }
        }
        /// <summary>
        /// Loaded on first read only; a later change of OrgId does not reload it until
        /// RefreshCObjects is called.
        /// </summary>
        public ObservableCollection<RowModelBase> ListCObject
        {
            get 
            {
                if (_listCObject == null)
                    RefreshCObjects();
                return _listCObject;
            }
        }
        protected void RefreshCObjects()
        {
            // Each object's Location is stored in Code; the query uses the OrgId current at the
            // moment of the call.
            _listCObject = new ObservableCollection<RowModelBase>(ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObjectsTerrShopByOrg<RowModelBase>(
                     OrgId,
                     t => from a in t
                          select new RowModelBase() { Id = a.Id, Name = a.Name, Code = a.Location }));
            // ListCObject has no CancelAttribute, so this notification also sets IsChanged,
            // including on the first lazy load.
            RaisePropertyChanged("ListCObject");
        }
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            if (propertyName == null)
                propertyName = string.Empty;
            // Note is the only required field; an empty note fails validation whatever
            // propertyName is.
            if (string.IsNullOrEmpty(Note))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Note" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Наименование источника выбросов - обязательное поле." });
            }
            return result;
        }


        #region Overrides of ModelBase

        /// <summary>
        /// GetProperty returns null for a name that is not a public property of the runtime type,
        /// which then throws, so every name passed here must match such a property.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            // The base notification is sent before IsChanged is updated, so handlers of the first
            // change still see IsChanged as false.
            base.RaisePropertyChanged(fieldName);
            //Update is changed state
            if (!IsChanged)
                if (!this.GetType().GetProperty(fieldName).GetCustomAttributes(typeof(CancelAttribute), true).Any())
                    IsChanged = true;
        }

        #endregion
    }
}
