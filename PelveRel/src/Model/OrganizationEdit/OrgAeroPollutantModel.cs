/*
 * Holds one air-pollutant row of an organization being edited, and each property raises
 * PropertyChanged only when its value really changes. Setting Pol344Id finds the linked Pol913Id
 * in the organization page's ListAeroPollution344, then asks TheBusinessLayer.OrganizationLogic
 * for normative values and copies Pdv, Vsv, NPdv and Date onto the row. Setting Pol913Id refreshes
 * only NPdv. Both hooks run before their own change notification, so listeners see the refreshed
 * values. IsValid reports the row as invalid while PolName is empty.
 */
namespace PelveRel.Model.OrganizationEdit
{
    using PelveRel.Model.Shared;
    using PelveRel.View;
    using PelveRel.ViewModel;
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using DevExpress.Xpf.Grid;
    using DevExpress.XtraEditors.DXErrorProvider;
    using System;
    using System.Diagnostics;
    using System.Linq;
    using System.Windows;

    public class OrgAeroPollutantModel : ModelBase, IPollutant
    {
        /// <summary>
        /// Backing fields are hidden from debugger variable windows, so only the properties show up
        /// there.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polId2002;
        /// <summary>
        /// Public backing field of Pol344Id with no debugger attribute; writing it directly skips
        /// AfterChangePol344Id and raises no notification.
        /// </summary>
        public string _Pol344Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string pol913Id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? polCode;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polName;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polCode2002Str;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polName2002;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal pdv;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal vsv;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal nPdv;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private int? polCode344;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string polName344;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? date;

        public string Id
        {
            get => this.id;
            set
            {
                // A same-value assignment returns early, so no PropertyChanged is raised; the
                // other plain properties below follow this pattern.
                if (this.id == value)
                {
                    return;
                }
                this.id = value;
                this.RaisePropertyChanged("Id");
            }
        }

        public string PolId
        {
            get => this.polId;
            set
            {
                if (this.polId == value)
                {
                    return;
                }
                this.polId = value;
                this.RaisePropertyChanged("PolId");
            }
        }

        public string PolId2002
        {
            get => this.polId2002;
            set
            {
                if (this.polId2002 == value)
                {
                    return;
                }
                this.polId2002 = value;
                this.RaisePropertyChanged("PolId2002");
            }
        }

        public string Pol344Id
        {
            get
            {
                return this._Pol344Id;
            }
            set
            {
                // Returning early on an unchanged value keeps AfterChangePol344Id from repeating
                // the list lookup and the business-layer call.
                if (this._Pol344Id == value)
                {
                    return;
                }
                if (value == this._Pol344Id)
                {
                    return;
                }
                // The field is set before AfterChangePol344Id runs because that method reads
                // _Pol344Id; notification comes last, so subscribers see Pol913Id, Pdv, Vsv, NPdv
                // and Date already updated.
                this._Pol344Id = value;
                this.AfterChangePol344Id();
                this.RaisePropertyChanged("Pol344Id");
            }
        }

        /// <summary>
        /// Property over the pol913Id field that raises "_Pol913Id" only; AfterChangePol344Id
        /// writes through it, so that path never triggers AfterChangePol913Id.
        /// </summary>
        public string _Pol913Id
        {
            get => this.pol913Id;
            set
            {
                if (this.pol913Id == value)
                {
                    return;
                }
                this.pol913Id = value;
                this.RaisePropertyChanged("_Pol913Id");
            }
        }

        public string Pol913Id
        {
            get
            {
                return this._Pol913Id;
            }
            set
            {
                if (this.Pol913Id == value)
                {
                    return;
                }
                if (value == this._Pol913Id)
                {
                    return;
                }
                // Assigning through this setter, unlike writing _Pol913Id, runs
                // AfterChangePol913Id, which updates NPdv before "Pol913Id" is raised.
                this._Pol913Id = value;
                this.AfterChangePol913Id();
                this.RaisePropertyChanged("Pol913Id");
            }
        }

        public int? PolCode
        {
            get => this.polCode;
            set
            {
                int? nullable1 = this.polCode;
                // Values count as equal when both are null or both hold the same number. Example:
                // going from null to 0 gives GetValueOrDefault 0 on both sides, but HasValue is
                // false versus true, so the change is stored and raised.
                if (nullable1.GetValueOrDefault() == value.GetValueOrDefault() && nullable1.HasValue == value.HasValue)
                {
                    return;
                }
                this.polCode = value;
                this.RaisePropertyChanged("PolCode");
            }
        }

        /// <summary>
        /// Auto-property: assignments raise no PropertyChanged.
        /// </summary>
        [StopNotify, Cancel]
        public string PolCodeStr { get; set; }

        public string PolName
        {
            get => this.polName;
            set
            {
                if (this.polName == value)
                {
                    return;
                }
                this.polName = value;
                this.RaisePropertyChanged("PolName");
            }
        }

        public string PolCode2002Str
        {
            get => this.polCode2002Str;
            set
            {
                if (this.polCode2002Str == value)
                {
                    return;
                }
                this.polCode2002Str = value;
                this.RaisePropertyChanged("PolCode2002Str");
            }
        }

        public string PolName2002
        {
            get => this.polName2002;
            set
            {
                if (this.polName2002 == value)
                {
                    return;
                }
                this.polName2002 = value;
                this.RaisePropertyChanged("PolName2002");
            }
        }

        public decimal Pdv
        {
            get => this.pdv;
            set
            {
                if (this.pdv == value)
                {
                    return;
                }
                this.pdv = value;
                this.RaisePropertyChanged("Pdv");
            }
        }

        public decimal Vsv
        {
            get => this.vsv;
            set
            {
                if (this.vsv == value)
                {
                    return;
                }
                this.vsv = value;
                this.RaisePropertyChanged("Vsv");
            }
        }

        public decimal NPdv
        {
            get => this.nPdv;
            set
            {
                if (this.nPdv == value)
                {
                    return;
                }
                this.nPdv = value;
                this.RaisePropertyChanged("NPdv");
            }
        }

        public int? PolCode344
        {
            get => this.polCode344;
            set
            {
                int? nullable1 = this.polCode344;
                // Same null-aware comparison as in PolCode.
                if (nullable1.GetValueOrDefault() == value.GetValueOrDefault() && nullable1.HasValue == value.HasValue)
                {
                    return;
                }
                this.polCode344 = value;
                this.RaisePropertyChanged("PolCode344");
            }
        }

        public string PolName344
        {
            get => this.polName344;
            set
            {
                if (this.polName344 == value)
                {
                    return;
                }
                this.polName344 = value;
                this.RaisePropertyChanged("PolName344");
            }
        }

        public DateTime? Date
        {
            get => this.date;
            set
            {
                DateTime? nullable1 = this.date;
                // Values count as equal when both are null or both hold equal dates; going from a
                // date to null differs in HasValue and is raised.
                if (nullable1.HasValue == value.HasValue && (!value.HasValue || nullable1.GetValueOrDefault() == value.GetValueOrDefault()))
                {
                    return;
                }
                this.date = value;
                this.RaisePropertyChanged("Date");
            }
        }

        /// <summary>
        /// Auto-property: assignments raise no PropertyChanged.
        /// </summary>
        [StopNotify, Cancel]
        public byte? Class { get; set; }

        /// <summary>
        /// Returns false only while PolName is null or empty; every other state counts as valid
        /// here.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool flag = true;
            // A null propertyName is replaced with the empty string before it is passed to
            // IsNeedToWriteInfo.
            if (propertyName == null)
            {
                propertyName = string.Empty;
            }
            if (string.IsNullOrEmpty(this.PolName))
            {
                flag = false;
                // The critical message goes into info only when IsNeedToWriteInfo accepts it for
                // the keys empty string and "PolName"; false is returned either way.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "PolName" }, propertyName))
                {
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = "Наименование - обязательное поле." }, null);
                }
            }
            return flag;
        }

        private void AfterChangePol344Id()
        {
            if (this._Pol344Id != null)
            {
                // Reaches the current PageOrganization through the main window's DataContext, so
                // the inner frame must be a PageOrganization, and First throws if no
                // ListAeroPollution344 entry has this Pol344Id. Writing through _Pol913Id instead
                // of Pol913Id skips AfterChangePol913Id, so the explicit raise is what refreshes
                // Pol913Id bindings.
                this._Pol913Id = Enumerable.First<AeroPollution344Model>((((ViewModelFrmMain)Application.Current.MainWindow.DataContext).InnerReestrFrame.ViewModel.InnerFrame as PageOrganization).ViewModel.Model.ListAeroPollution344, t => (t.Pol344Id == this._Pol344Id)).Pol913Id;
                this.RaisePropertyChanged("Pol913Id");
                // One call fetches all four normative values for the 344 id, PolId and the
                // looked-up 913 id; each assignment below raises its own notification only if the
                // value changes.
                IPollutant orgPollutantAeroNormativeDate = TheBusinessLayer.OrganizationLogic.GetOrgPollutantAeroNormativeDate(this._Pol344Id, this.PolId, this._Pol913Id);
                this.Pdv = orgPollutantAeroNormativeDate.Pdv;
                this.Vsv = orgPollutantAeroNormativeDate.Vsv;
                this.NPdv = orgPollutantAeroNormativeDate.NPdv;
                this.Date = orgPollutantAeroNormativeDate.Date;
            }
            else
            {
                // Clearing Pol344Id resets Date, Vsv and Pdv, while NPdv and the 913 id keep their
                // current values.
                this.Date = null;
                decimal num = 0M;
                this.Vsv = num;
                this.Pdv = num;
            }
        }

        private void AfterChangePol913Id()
        {
            if (this._Pol913Id != null)
            {
                // Only NPdv is taken from the result, so Pdv, Vsv and Date keep whatever Pol344Id
                // last set; the current _Pol344Id and PolId are passed along with the new 913 id.
                this.NPdv = TheBusinessLayer.OrganizationLogic.GetOrgPollutantAeroNormativeDate(this._Pol344Id, this.PolId, this._Pol913Id).NPdv;
            }
            else
            {
                // A null 913 id sets NPdv to zero without calling the business layer.
                this.NPdv = 0M;
            }
        }
    }
}
