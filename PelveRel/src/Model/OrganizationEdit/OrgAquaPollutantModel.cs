/*
 * Represents one water pollutant of an organization, carrying its ids and names under several
 * classifier sets together with the normative values Pdv, Vsv and NPdv and their date. Choosing
 * Pol344Id looks up the matching entry in the organization page's ListAquaPollution344 to fill
 * Pol913Id, then asks OrganizationLogic for the normative values. Choosing Pol913Id refreshes only
 * NPdv the same way. IsValid requires a non-empty PolName.
 */
using System;
using System.Linq;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.OrganizationEdit
{
    public class OrgAquaPollutantModel : ModelBase , IPollutant
    {
        private string _Id;
        private string _PolId;
        private string _PolId2002;
        /// <summary>
        /// Backing field of Pol344Id; assigning it directly skips AfterChangePol344Id and raises no
        /// notification.
        /// </summary>
        public string _Pol344Id;
        private string _Pol913Id1;
        private int? _PolCode;
        private string _PolName;
        private string _PolCode2002Str;
        private string _PolName2002;
        private decimal _Pdv;
        private decimal _Vsv;
        private decimal _NPdv;
        private int? _PolCode344;
        private string _PolName344;
        private DateTime? _Date;

        #region Model Fields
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
        public string PolId
        {
            get { return _PolId; }
            set
            {
                if (_PolId != value)
                {
                    _PolId = value;
                    RaisePropertyChanged("PolId");
                }
            }
        }
        public string PolId2002
        {
            get { return _PolId2002; }
            set
            {
                if (_PolId2002 != value)
                {
                    _PolId2002 = value;
                    RaisePropertyChanged("PolId2002");
                }
            }
        }
        /// <summary>
        /// The after-change step runs before "Pol344Id" is raised, so listeners hear about
        /// Pol913Id, Pdv, Vsv, NPdv and Date first.
        /// </summary>
        public string Pol344Id
        {
            get{return _Pol344Id;}
            set
            {
                if (_Pol344Id != value)
                {
                    _Pol344Id = value;
                    #region AfterChange
                    AfterChangePol344Id();
                    #endregion
                    RaisePropertyChanged("Pol344Id");
                }
            }
        }
        /// <summary>
        /// Holds the real storage of Pol913Id in _Pol913Id1 and raises its own "_Pol913Id"
        /// notification on change.
        /// </summary>
        public string _Pol913Id
        {
            get { return _Pol913Id1; }
            set
            {
                if (_Pol913Id1 != value)
                {
                    _Pol913Id1 = value;
                    RaisePropertyChanged("_Pol913Id");
                }
            }
        }
        /// <summary>
        /// Reads and writes go through _Pol913Id, so one change of this property raises
        /// "_Pol913Id", runs AfterChangePol913Id and then raises "Pol913Id".
        /// </summary>
        public string Pol913Id
        {
            get{return _Pol913Id;}
            set
            {
                if (Pol913Id != value)
                {
                    _Pol913Id = value;
                    #region AfterChange
                    AfterChangePol913Id();
                    #endregion
                    RaisePropertyChanged("Pol913Id");
                }
            }

        }
        public int? PolCode
        {
            get { return _PolCode; }
            set
            {
                if (_PolCode != value)
                {
                    _PolCode = value;
                    RaisePropertyChanged("PolCode");
                }
            }
        }
        /// <summary>
        /// Plain auto-property: assigning it raises no notification.
        /// </summary>
        [StopNotify]
        [Cancel]
        public string PolCodeStr { get; set; }
        public string PolName
        {
            get { return _PolName; }
            set
            {
                if (_PolName != value)
                {
                    _PolName = value;
                    RaisePropertyChanged("PolName");
                }
            }
        }
        public string PolCode2002Str
        {
            get { return _PolCode2002Str; }
            set
            {
                if (_PolCode2002Str != value)
                {
                    _PolCode2002Str = value;
                    RaisePropertyChanged("PolCode2002Str");
                }
            }
        }
        public string PolName2002
        {
            get { return _PolName2002; }
            set
            {
                if (_PolName2002 != value)
                {
                    _PolName2002 = value;
                    RaisePropertyChanged("PolName2002");
                }
            }
        }
        public decimal Pdv
        {
            get { return _Pdv; }
            set
            {
                if (_Pdv != value)
                {
                    _Pdv = value;
                    RaisePropertyChanged("Pdv");
                }
            }
        }
        public decimal Vsv
        {
            get { return _Vsv; }
            set
            {
                if (_Vsv != value)
                {
                    _Vsv = value;
                    RaisePropertyChanged("Vsv");
                }
            }
        }
        public decimal NPdv
        {
            get { return _NPdv; }
            set
            {
                if (_NPdv != value)
                {
                    _NPdv = value;
                    RaisePropertyChanged("NPdv");
                }
            }
        }
        public int? PolCode344
        {
            get { return _PolCode344; }
            set
            {
                if (_PolCode344 != value)
                {
                    _PolCode344 = value;
                    RaisePropertyChanged("PolCode344");
                }
            }
        }
        public string PolName344
        {
            get { return _PolName344; }
            set
            {
                if (_PolName344 != value)
                {
                    _PolName344 = value;
                    RaisePropertyChanged("PolName344");
                }
            }
        }
        public DateTime? Date
        {
            get { return _Date; }
            set
            {
                if (_Date != value)
                {
                    _Date = value;
                    RaisePropertyChanged("Date");
                }
            }
        }
        [Cancel]
        [StopNotify]
        public byte? Class { get; set; }
        #endregion
        #region Overrides of ModelBase/IDataErrorInfo/IDXDataErrorInfo
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            if (propertyName == null)
                propertyName = string.Empty;
            // PolName is the only required field; the result is false while it is null or empty,
            // with the message written only when ErrorInfoBuilder decides it is needed for
            // propertyName.
            if (string.IsNullOrEmpty(PolName))
            {
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "PolName" }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Наименование - обязательное поле." });
            }
            return result;
        }

        #endregion
        #region ChangePolnt344&PolntSubstance
        private void AfterChangePol344Id()
        { 
            // Needs the main window's DataContext to be ViewModelFrmMain whose inner frame is a
            // PageOrganization; otherwise the as-cast yields null and the chain throws. First also
            // throws when no list entry has this Pol344Id.
            if(_Pol344Id != null)
            {
                // Assigning through the _Pol913Id property bypasses the Pol913Id setter, so
                // AfterChangePol913Id does not run here; "Pol913Id" is raised by hand on the next
                // line instead.
                _Pol913Id = (((PelveRel.ViewModel.ViewModelFrmMain)System.Windows.Application.Current.MainWindow.DataContext).InnerReestrFrame.ViewModel.InnerFrame as PelveRel.View.PageOrganization)
                    .ViewModel.Model.ListAquaPollution344.First(t => t.Pol344Id == _Pol344Id).Pol913Id;
                RaisePropertyChanged("Pol913Id");
                // One lookup keyed by Pol344Id, PolId and the new Pol913Id supplies all four
                // normative values, each assigned through its own setter and so notified
                // separately.
                IPollutant nPdv = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrgPollutantAquaNormativeDate(Pol344Id, PolId, _Pol913Id);
                Pdv = nPdv.Pdv;
                Vsv = nPdv.Vsv;
                NPdv = nPdv.NPdv;
                Date = nPdv.Date;
            }
            else
            {
                // When Pol344Id is cleared, Date, Pdv and Vsv are reset, while NPdv and Pol913Id
                // keep their current values.
                Date = (DateTime?)null;
                Pdv = Vsv = decimal.Zero;
            }
        }

        private void AfterChangePol913Id()
        {
            // Uses the current Pol344Id and PolId with the new Pol913Id, but copies only NPdv from
            // the result; a null Pol913Id sets NPdv to zero.
            if(_Pol913Id != null)
                NPdv = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetOrgPollutantAquaNormativeDate(_Pol344Id, PolId, _Pol913Id).NPdv;
            else
                NPdv = decimal.Zero;
        }
        #endregion
    }
}
