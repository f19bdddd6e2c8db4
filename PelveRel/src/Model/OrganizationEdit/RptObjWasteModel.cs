/*
 * Holds one record's fields as a bindable model: each property setter stores a new value in its
 * private backing field and calls RaisePropertyChanged from ModelBase with the property's name,
 * but only when the value actually changes. IsValid checks four required text properties (Name,
 * Appointment, Location and OkatoId) and returns false if any of them is null or empty. Every
 * check runs even after an earlier one fails. Whether a failure's message is added to the supplied
 * ErrorInfo is decided separately, through ErrorInfoBuilder, so the return value and the messages
 * written can differ.
 */
namespace PelveRel.Model.OrganizationEdit
{
    using FenbeZa.BusinessLayer.ApplicationFacade;
    using DevExpress.XtraEditors.DXErrorProvider;
    using System;
    using System.Diagnostics;

    public class RptObjWasteModel : ModelBase, IRptObjWasteData
    {
        /// <summary>
        /// Each backing field is hidden from debugger variable windows, so inspecting an instance
        /// shows the public properties rather than every value twice.
        /// </summary>
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string id;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string orgId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string okatoId;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private byte type;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string name;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private DateTime? manufactureDate;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string manufacturer;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string appointment;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string typeRecovery;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? capacity;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private short? accumTerm;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private string location;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? lat;
        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private decimal? lon;

        /// <summary>
        /// Every setter in this class follows the same pattern: assign and notify only when the new
        /// value differs from the stored one. Strings compare by value with !=, so assigning an
        /// equal string, or null over null, raises no event.
        /// </summary>
        public string Id
        {
            get => 
                this.id;
            set
            {
                if (this.id != value)
                {
                    this.id = value;
                    this.RaisePropertyChanged("Id");
                }
            }
        }

        public string OrgId
        {
            get => 
                this.orgId;
            set
            {
                if (this.orgId != value)
                {
                    this.orgId = value;
                    this.RaisePropertyChanged("OrgId");
                }
            }
        }

        public string OkatoId
        {
            get => 
                this.okatoId;
            set
            {
                if (this.okatoId != value)
                {
                    this.okatoId = value;
                    this.RaisePropertyChanged("OkatoId");
                }
            }
        }

        public byte Type
        {
            get => 
                this.type;
            set
            {
                if (this.type != value)
                {
                    this.type = value;
                    this.RaisePropertyChanged("Type");
                }
            }
        }

        public string Name
        {
            get => 
                this.name;
            set
            {
                if (this.name != value)
                {
                    this.name = value;
                    this.RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// For nullable members, the lifted != treats null and null as equal, and null versus any
        /// value as different. Clearing a set date therefore raises one notification, and clearing
        /// it again raises none.
        /// </summary>
        public DateTime? ManufactureDate
        {
            get => 
                this.manufactureDate;
            set
            {
                if (this.manufactureDate != value)
                {
                    this.manufactureDate = value;
                    this.RaisePropertyChanged("ManufactureDate");
                }
            }
        }

        public string Manufacturer
        {
            get => 
                this.manufacturer;
            set
            {
                if (this.manufacturer != value)
                {
                    this.manufacturer = value;
                    this.RaisePropertyChanged("Manufacturer");
                }
            }
        }

        public string Appointment
        {
            get => 
                this.appointment;
            set
            {
                if (this.appointment != value)
                {
                    this.appointment = value;
                    this.RaisePropertyChanged("Appointment");
                }
            }
        }

        public string TypeRecovery
        {
            get => 
                this.typeRecovery;
            set
            {
                if (this.typeRecovery != value)
                {
                    this.typeRecovery = value;
                    this.RaisePropertyChanged("TypeRecovery");
                }
            }
        }

        /// <summary>
        /// Decimal equality is numeric, so assigning 1.00m when the field holds 1.0m counts as no
        /// change. The field keeps 1.0m and no event is raised.
        /// </summary>
        public decimal? Capacity
        {
            get => 
                this.capacity;
            set
            {
                if (this.capacity != value)
                {
                    this.capacity = value;
                    this.RaisePropertyChanged("Capacity");
                }
            }
        }

        public short? AccumTerm
        {
            get => 
                this.accumTerm;
            set
            {
                if (this.accumTerm != value)
                {
                    this.accumTerm = value;
                    this.RaisePropertyChanged("AccumTerm");
                }
            }
        }

        public string Location
        {
            get => 
                this.location;
            set
            {
                if (this.location != value)
                {
                    this.location = value;
                    this.RaisePropertyChanged("Location");
                }
            }
        }

        public decimal? Lat
        {
            get => 
                this.lat;
            set
            {
                if (this.lat != value)
                {
                    this.lat = value;
                    this.RaisePropertyChanged("Lat");
                }
            }
        }

        public decimal? Lon
        {
            get => 
                this.lon;
            set
            {
                if (this.lon != value)
                {
                    this.lon = value;
                    this.RaisePropertyChanged("Lon");
                }
            }
        }

        /// <summary>
        /// The info argument defaults to null and is handed unchanged to every ErrorInfoBuilder
        /// call. The returned flag is computed the same way whether or not info is given.
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool flag = true;
            // A null property name is turned into string.Empty, so every IsNeedToWriteInfo call
            // below receives a string.
            if (propertyName == null)
            {
                propertyName = string.Empty;
            }
            // The flag is cleared before the write check, so the result reports the missing field
            // even when no message is recorded. For example, with Name empty and propertyName
            // "Appointment", IsValid still returns false whatever IsNeedToWriteInfo answers.
            if (string.IsNullOrEmpty(this.Name))
            {
                flag = false;
                // The candidate array pairs string.Empty with this property's own name. Each check
                // below passes an array of the same shape, together with the requested
                // propertyName.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Name" }, propertyName))
                {
                    ErrorInfo info2 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "Наименование - обязательное поле."
                    };
                    // The Critical message is added through AddInfo, with the third argument
                    // passed as null, as in the other checks.
                    ErrorInfoBuilder.AddInfo(info, info2, null);
                }
            }
            if (string.IsNullOrEmpty(this.Appointment))
            {
                flag = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Appointment" }, propertyName))
                {
                    ErrorInfo info3 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "Назначение - обязательное поле."
                    };
                    ErrorInfoBuilder.AddInfo(info, info3, null);
                }
            }
            // Location follows the same pattern. Because the checks run in source order, messages
            // reach AddInfo in the order Name, Appointment, Location, OkatoId.
            if (string.IsNullOrEmpty(this.Location))
            {
                flag = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "Location" }, propertyName))
                {
                    ErrorInfo info4 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "Местонахождение - обязательное поле."
                    };
                    ErrorInfoBuilder.AddInfo(info, info4, null);
                }
            }
            if (string.IsNullOrEmpty(this.OkatoId))
            {
                flag = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new string[] { string.Empty, "OkatoId" }, propertyName))
                {
                    ErrorInfo info5 = new ErrorInfo {
                        ErrorType = ErrorType.Critical,
                        ErrorText = "ОКТМО - обязательное поле"
                    };
                    ErrorInfoBuilder.AddInfo(info, info5, null);
                }
            }
            // The method returns true only if none of the four checks cleared the flag.
            return flag;
        }
    }
}
