/*
 * Represents one waste entry in an organization's list, holding its identifiers and names in the
 * current catalog and in the 2002 catalog, the 344 and 913 ids, norm values and a hazard class.
 * Most properties raise change notification only when the value actually changes, while the
 * auto-properties marked [StopNotify] and [Cancel] raise none. Setting Class goes through
 * IsClassChangeRejected, which ties the hazard class to the last digit of PolCodeStr, and IsValid
 * reports a missing class or name.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using FenbeZa.BusinessLayer;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DevExpress.XtraEditors.DXErrorProvider;

namespace PelveRel.Model.OrganizationEdit
{
    public class OrgWastePollutantModel : ModelBase, IPollutant
    {
        private string _Id;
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

        private string _PolId;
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

        private string _PolId2002;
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

        private string _Pol344Id;
        public string Pol344Id
        {
            get { return _Pol344Id; }
            set
            {
                if (_Pol344Id != value)
                {
                    _Pol344Id = value;
                    RaisePropertyChanged("Pol344Id");
                }
            }
        }

        private string _Pol913Id;
        public string Pol913Id
        {
            get { return _Pol913Id; }
            set
            {
                if (_Pol913Id != value)
                {
                    _Pol913Id = value;
                    RaisePropertyChanged("Pol913Id");
                }
            }
        }

        /// <summary>
        /// Auto-property, so no change notification is raised from here; the same holds for the
        /// other [StopNotify] members.
        /// </summary>
        [StopNotify]
        [Cancel]
        public int? PolCode { get; set; }
        
        private string _PolCodeStr;
        public string PolCodeStr
        {
            get { return _PolCodeStr; }
            set
            {
                if (_PolCodeStr != value)
                {
                    _PolCodeStr = value;
                    RaisePropertyChanged("PolCodeStr");
                }
            }
        }

        private string _PolName;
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

        private string _PolCode2002Str;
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

        private string _PolName2002;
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

        /// <summary>
        /// Pdv and Vsv are plain decimals with no notification; the notifying norm value is NPdv.
        /// </summary>
        [StopNotify]
        [Cancel]
        public decimal Pdv { get; set; }

        [StopNotify]
        [Cancel]
        public decimal Vsv { get; set; }

        private decimal _NormPDV;
        /// <summary>
        /// The public name NPdv differs from its backing field, and the notification uses NPdv.
        /// </summary>
        public decimal NPdv
        {
            get { return _NormPDV; }
            set
            {
                if (_NormPDV != value)
                {
                    _NormPDV = value;
                    RaisePropertyChanged("NPdv");
                }
            }
        }

        [StopNotify]
        [Cancel]
        public int? PolCode344 { get; set; }

        [StopNotify]
        [Cancel]
        public string PolName344 { get; set; }

        [StopNotify]
        [Cancel]
        public DateTime? Date { get; set; }

        [StopNotify]
        [Cancel]
        public string DateStr { get; set; }

        private byte? _class;
        /// <summary>
        /// Raw access to the class value: setting it skips the check in Class and raises only
        /// "_Class".
        /// </summary>
        public byte? _Class
        {
            get
            {
                return _class;
            }
            set
            {
                if (_class != value)
                {
                    _class = value;
                    RaisePropertyChanged("_Class");
                }
            }
        }

        public byte? Class
        {
            get
            {
                return _Class;
            }
            set
            {
                // Class reads and writes through _Class, so an accepted change raises both
                // "_Class" and "Class", while a rejected one is dropped without any notification.
                if (_Class != value)
                {
                    if (IsClassChangeRejected(value))
                        return;

                    _Class = value;
                    RaisePropertyChanged("Class");
                }
            }

        }

        private string _ClassName;
        public string ClassName
        {
            get { return _ClassName; }
            set
            {
                if (_ClassName != value)
                {
                    _ClassName = value;
                    RaisePropertyChanged("ClassName");
                }
            }
        }

        private Boolean IsClassChangeRejected(Byte? value)
        {
            int? newClass = value;
            int? oldClass = _class;
            // Equal old and new values also count as rejected, so no notification is raised for
            // them.
            if (newClass == oldClass)
                return true;

            // Returns true to reject. Example: with PolCodeStr ending in '3', value 3 is accepted
            // and 4 or null is rejected; a code ending in '0', or an empty or null PolCodeStr,
            // accepts any class. The last character is expected to be a digit, since byte.Parse
            // throws FormatException otherwise.
            return    string.IsNullOrEmpty(PolCodeStr) == false
                  && PolCodeStr.Last() != '0'
                  && byte.Parse(PolCodeStr.Last().ToString()) != value;
        }

        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool retVal = true;
            // A null name becomes the empty string, which is also the first entry of each list
            // handed to IsNeedToWriteInfo below.
            if (propertyName == null)
                propertyName = string.Empty;

            // Both checks always run, so one call can record both errors; the result is false if
            // either fails.
            if (!Class.HasValue)
            {
                retVal = false;
                // The check still fails when IsNeedToWriteInfo returns false; only the message is
                // left out of info.
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] {string.Empty, "Class"}, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo()
                                                   {
                                                       ErrorType = ErrorType.Critical,
                                                       ErrorText = "Класс опасности - обязательное поле."
                                                   });
            }
            // Only PolName is required; the 2002 name and code are not checked.
            if (string.IsNullOrEmpty(PolName))
            {
                retVal = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] {string.Empty, "PolName"}, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo()
                                                   {
                                                       ErrorType = ErrorType.Critical,
                                                       ErrorText = "Наименование - обязательное поле."
                                                   });
            }
            // True only when Class has a value and PolName is neither null nor empty.
            return retVal;
        }
    }
}
