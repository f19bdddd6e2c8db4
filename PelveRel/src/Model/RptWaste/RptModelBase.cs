/*
 * Holds the editable header of an environmental report and notifies a bound view of each change.
 * Header setters go through Set, which skips equal values and calls RaisePropertyChanged. The
 * override of that method sets IsChanged for any property not marked [Cancel], so an edit marks
 * the report dirty while list reloads do not. Loaders fill a model with FillBase, which writes the
 * public underscore fields directly, then call the virtual Refresh to load the activity list and
 * derived names, and clear IsChanged last. The activity list and the organization's waste list are
 * built on first read and kept in their fields.
 */
using System;
using System.Collections.ObjectModel;
using System.Linq;
using CaltaVia;
using DalsaZo;
using DevExpress.XtraEditors.DXErrorProvider;
using FenbeZa.BusinessLayer.ApplicationFacade;
using PelveRel.Model.Shared;

namespace PelveRel.Model.RptWaste
{
    /// <summary>
    /// База моделей отчетов: поля заголовка отчета (IRptBase), виды деятельности отчета и отходы организации.
    /// Поля _DocYear, _RptOkatoId, _RpnId задаются при загрузке без действий, которые выполняют свойства.
    /// </summary>
    public class RptModelBase : ModelBase, IRptBase
    {
        /// <summary>
        /// Read by DocYear and FKKOType; writing the field directly skips Refresh and the
        /// notification, so views bound to DocYear are not told of the change.
        /// </summary>
        public short _DocYear;
        public string _RptOkatoId;
        public string _RpnId;

        /// <summary>
        /// Backing fields for the plain header properties below; in this class each one is written
        /// through its property, so every change is notified.
        /// </summary>
        string id, rosprir, eDocId, rptRegNum, fName, sName, addrStr, postAddr, ogrn, inn, kpp, okpo, phone, fax, email, chief, official, fioOfficial, okatoName, organizationId, okatoId, cObjectId;
        byte docPeriod, type;
        DateTime? docDate, createDate;
        int? rptPages;
        short? appStr;
        bool rptClose, mergeRpt;
        ObservableCollection<OkvedRowModel> listOkved;
        OrgWastePollutantShared listOrgWastePollutant;

        /// <summary>
        /// Uses object.Equals, so assigning an identical string or nullable value raises nothing
        /// and leaves IsChanged as it was; otherwise the field is stored before the notification so
        /// handlers read the new value.
        /// </summary>
        void Set<T>(ref T field, T value, string name)
        {
            if (Equals(field, value)) return;
            field = value;
            RaisePropertyChanged(name);
        }

        public string Id { get { return id; } set { Set(ref id, value, "Id"); } }
        public byte DocPeriod { get { return docPeriod; } set { Set(ref docPeriod, value, "DocPeriod"); } }
        public string Rosprir { get { return rosprir; } set { Set(ref rosprir, value, "Rosprir"); } }
        public string EDocId { get { return eDocId; } set { Set(ref eDocId, value, "EDocId"); } }
        public string RptRegNum { get { return rptRegNum; } set { Set(ref rptRegNum, value, "RptRegNum"); } }
        public DateTime? DocDate { get { return docDate; } set { Set(ref docDate, value, "DocDate"); } }
        public int? RptPages { get { return rptPages; } set { Set(ref rptPages, value, "RptPages"); } }
        public short? AppStr { get { return appStr; } set { Set(ref appStr, value, "AppStr"); } }
        public string FName { get { return fName; } set { Set(ref fName, value, "FName"); } }
        public string SName { get { return sName; } set { Set(ref sName, value, "SName"); } }
        public string AddrStr { get { return addrStr; } set { Set(ref addrStr, value, "AddrStr"); } }
        public string PostAddr { get { return postAddr; } set { Set(ref postAddr, value, "PostAddr"); } }
        public string Ogrn { get { return ogrn; } set { Set(ref ogrn, value, "Ogrn"); } }
        public string Inn { get { return inn; } set { Set(ref inn, value, "Inn"); } }
        public string Kpp { get { return kpp; } set { Set(ref kpp, value, "Kpp"); } }
        public string Okpo { get { return okpo; } set { Set(ref okpo, value, "Okpo"); } }
        public string Phone { get { return phone; } set { Set(ref phone, value, "Phone"); } }
        public string Fax { get { return fax; } set { Set(ref fax, value, "Fax"); } }
        public string Email { get { return email; } set { Set(ref email, value, "Email"); } }
        public string Chief { get { return chief; } set { Set(ref chief, value, "Chief"); } }
        public string Official { get { return official; } set { Set(ref official, value, "Official"); } }
        public string FioOfficial { get { return fioOfficial; } set { Set(ref fioOfficial, value, "FioOfficial"); } }
        public DateTime? CreateDate { get { return createDate; } set { Set(ref createDate, value, "CreateDate"); } }
        public bool RptClose { get { return rptClose; } set { Set(ref rptClose, value, "RptClose"); } }
        public string OkatoName { get { return okatoName; } set { Set(ref okatoName, value, "OkatoName"); } }
        public byte Type { get { return type; } set { Set(ref type, value, "Type"); } }
        public string OrganizationId { get { return organizationId; } set { Set(ref organizationId, value, "OrganizationId"); } }
        public string OkatoId { get { return okatoId; } set { Set(ref okatoId, value, "OkatoId"); } }
        public string CObjectId { get { return cObjectId; } set { Set(ref cObjectId, value, "CObjectId"); } }
        public bool MergeRpt { get { return mergeRpt; } set { Set(ref mergeRpt, value, "MergeRpt"); } }

        /// <summary>
        /// Отчетный год; смена года перечитывает данные, зависящие от года (Refresh).
        /// </summary>
        public short DocYear
        {
            get { return _DocYear; }
            set
            {
                // The equality check stops a rebind of the same year from reloading lists.
                if (_DocYear == value) return;
                _DocYear = value;
                // Refresh runs before the notification, so a handler reacting to DocYear already
                // sees the lists reloaded by the override; FKKOType follows the new year at once,
                // but ListOrgWastePollutant is not rebuilt here.
                Refresh();
                RaisePropertyChanged("DocYear");
            }
        }

        /// <summary>
        /// Орган Росприроднадзора; его полное наименование переносится в Rosprir.
        /// </summary>
        public string RpnId
        {
            get { return _RpnId; }
            set
            {
                if (_RpnId == value) return;
                _RpnId = value;
                // RPNAgencyModel.Data is searched by Id; an unknown or null id leaves rpn null and
                // clears Rosprir, and that assignment raises its own change and marks the report
                // changed.
                var rpn = RPNAgencyModel.Data.Find(t => t.Id == value);
                Rosprir = rpn == null ? null : rpn.FName;
                RaisePropertyChanged("RpnId");
            }
        }

        /// <summary>
        /// ОКАТО обособленного подразделения; его наименование переносится в OkatoName.
        /// </summary>
        public string RptOkatoId
        {
            get { return _RptOkatoId; }
            set
            {
                if (_RptOkatoId == value) return;
                // The field must be assigned before SetRptOkatoById, which reads _RptOkatoId
                // rather than the value argument.
                _RptOkatoId = value;
                SetRptOkatoById();
                RaisePropertyChanged("RptOkatoId");
            }
        }

        /// <summary>
        /// Классификатор отходов отчета: 1 - ФККО-2002 (отчеты до года ввода ФККО 2014), 0 - действующий ФККО.
        /// </summary>
        public byte FKKOType
        {
            // Strict comparison: with a start year Y, a report for Y-1 gives 1 and a report for Y
            // gives 0. Computed on every read, so no notification is raised for it when DocYear
            // changes.
            get { return (byte)(DocYear < CommonHelper.FKKO2014StartDate.Year ? 1 : 0); }
        }

        /// <summary>
        /// [Cancel] keeps this flag from marking the report changed, and as an auto-property it
        /// raises no notification; the derived GetData resets it to false after loading.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Виды деятельности (ОКВЭД) отчета.
        /// </summary>
        [Cancel]
        public ObservableCollection<OkvedRowModel> ListOkved
        {
            get
            {
                // Loaded on first read; the load raises a ListOkved notification from inside the
                // getter, which does not mark the report changed because the property carries
                // [Cancel].
                if (listOkved == null) RefreshOkved();
                return listOkved;
            }
        }

        public void RefreshOkved()
        {
            // A report without Id has nothing stored yet, so it gets an empty list instead of a
            // query; otherwise each stored activity row maps its Note to Name.
            listOkved = string.IsNullOrEmpty(Id) ? new ObservableCollection<OkvedRowModel>()
                : new ObservableCollection<OkvedRowModel>(TheBusinessLayer.RptBaseLogic.GetOkveds(Id, q => q.Select(a => new OkvedRowModel
                {
                    Id = a.Id,
                    Code = a.Code,
                    Name = a.Note
                })));
            // Also reached from Refresh, so the view rebinds to the new collection instance.
            RaisePropertyChanged("ListOkved");
        }

        /// <summary>
        /// Отходы организации отчета (по классификатору FKKOType).
        /// </summary>
        [Cancel]
        public OrgWastePollutantShared ListOrgWastePollutant
        {
            get
            {
                // Built once per model with the FKKOType in effect at first read; nothing in this
                // class clears the field, so later changes to DocYear or OrganizationId do not
                // reload it.
                if (listOrgWastePollutant == null)
                {
                    listOrgWastePollutant = new OrgWastePollutantShared();
                    listOrgWastePollutant.GetDataInEmiss(OrganizationId, FKKOType);
                }
                return listOrgWastePollutant;
            }
        }

        /// <summary>
        /// Перечитывает данные отчета, зависящие от Id и года.
        /// </summary>
        protected virtual void Refresh()
        {
            // Derived overrides call this first and then add their own reloads; the derived
            // GetData runs it right after FillBase.
            RefreshOkved();
        }

        /// <summary>
        /// Наименование ОКАТО обособленного подразделения по _RptOkatoId.
        /// </summary>
        public void SetRptOkatoById()
        {
            // A null or empty id clears the name without a query; setting OkatoName marks the
            // report changed, which is why loaders reset IsChanged after Refresh.
            OkatoName = string.IsNullOrEmpty(_RptOkatoId) ? null : new OkatoModel().GetDataHierachyNameById(_RptOkatoId);
        }

        /// <summary>
        /// Копирует в новый отчет реквизиты организации OrganizationId.
        /// </summary>
        public void CopyParentAttr()
        {
            // Fills the header from the organization's current record; each assignment goes
            // through a setter, so a new report ends up marked changed. Rosprir and RpnId are not
            // touched here.
            var org = new OrganizationShared().GetOrganization(OrganizationId);
            FName = org.Fname;
            SName = org.Sname;
            Inn = org.Inn;
            Kpp = org.Kpp;
            Ogrn = org.Ogrn;
            Okpo = org.Okpo;
            Phone = org.Phone;
            Fax = org.Fax;
            Email = org.Email;
            Chief = org.Chief;
            AddrStr = org.AddressJur;
            PostAddr = org.AddressPhis;
            // The physical-address OKATO wins; the legal one is used only when the physical one is
            // null.
            OkatoId = org.OkatoPhisId ?? org.OkatoJurId;
            // Stamped with local time at the moment of copying.
            CreateDate = DateTime.Now;
        }

        /// <summary>
        /// Заполняет поля заголовка из записи отчета: закрытый отчет показывает сохраненные в нем реквизиты, открытый - текущие реквизиты организации.
        /// </summary>
        protected static T FillBase<T>(T m, BaseRptEntity rpt) where T : RptModelBase
        {
            // Most values pass through setters and mark the model changed; the caller clears
            // IsChanged afterwards.
            m.Id = rpt.Id;
            m.Type = rpt.Type;
            // Year, RPN id and subdivision OKATO go straight into fields, so loading runs neither
            // Refresh, the Rosprir lookup nor the OKATO name query; the caller's Refresh fills the
            // OKATO name later.
            m._DocYear = rpt.DocYear;
            m.DocPeriod = rpt.DocPeriod;
            m.RptClose = rpt.RptClose;
            // For an open report the names, codes and Rosprir are read through rpt.Organization
            // and rpt.RPN, so those navigations must be available on the entity whenever RptClose
            // is false.
            m.FName = rpt.RptClose ? rpt.FName : rpt.Organization.Fname;
            m.SName = rpt.RptClose ? rpt.SName : rpt.Organization.Sname;
            m.Rosprir = rpt.RptClose ? rpt.Rosprir : rpt.RPN.FName;
            m.Inn = rpt.RptClose ? rpt.Inn : rpt.Organization.Inn;
            m.Kpp = rpt.RptClose ? rpt.Kpp : rpt.Organization.Kpp;
            m.Ogrn = rpt.RptClose ? rpt.Ogrn : rpt.Organization.Ogrn;
            m.Okpo = rpt.RptClose ? rpt.Okpo : rpt.Organization.Okpo;
            // Contacts, addresses and the remaining fields are always taken from the report row,
            // whatever RptClose is.
            m.Phone = rpt.Phone;
            m.Fax = rpt.Fax;
            m.Email = rpt.Email;
            m.Chief = rpt.Chief;
            m.AddrStr = rpt.AddrStr;
            m.PostAddr = rpt.PostAddr;
            m.AppStr = rpt.AppStr;
            m.DocDate = rpt.DocDate;
            m.Official = rpt.Official;
            m.FioOfficial = rpt.FioOfficial;
            m.CreateDate = rpt.CreateDate;
            m.EDocId = rpt.EDocId;
            m.RptPages = rpt.RptPages;
            m.RptRegNum = rpt.RptRegNum;
            m._RpnId = rpt.RPNId;
            m.OrganizationId = rpt.OrganizationId;
            m.OkatoId = rpt.OkatoId;
            m._RptOkatoId = rpt.RptOkatoId;
            m.CObjectId = rpt.CObjectId;
            m.MergeRpt = rpt.MergeRpt;
            return m;
        }

        /// <summary>
        /// Обязательные поля заголовка отчета (IC_BASE_RPT).
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool valid = true;
            // A null name is turned into an empty one so it can be compared with the string.Empty
            // entry passed for each field.
            propertyName = propertyName ?? string.Empty;
            // The lambda captures valid; each failed check clears it and adds a Critical entry
            // when ErrorInfoBuilder.IsNeedToWriteInfo accepts the field for the requested name.
            // All three checks always run, so every missing field is reported in one pass.
            Action<bool, string, string> check = (ok, field, text) =>
            {
                if (ok) return;
                valid = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = text });
            };
            // Reads the property, that is the _RpnId field that FillBase sets directly.
            check(!string.IsNullOrEmpty(RpnId), "RpnId", "Орган Росприроднадзора - обязательное поле.");
            check(!string.IsNullOrEmpty(FName), "FName", "Полное наименование - обязательное поле.");
            check(!string.IsNullOrEmpty(AddrStr), "AddrStr", "Юридический адрес - обязательное поле.");
            return valid;
        }

        /// <summary>
        /// Изменение свойства без [Cancel] помечает отчет измененным.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            // Looks up the public property by name with reflection; a name with no matching
            // property still counts as a change.
            var property = GetType().GetProperty(fieldName);
            // Only a property declaring or inheriting CancelAttribute is exempt; once set,
            // IsChanged stays true until code outside this method clears it.
            if (!IsChanged && (property == null || !property.IsDefined(typeof(CancelAttribute), true)))
                IsChanged = true;
            // The notification is always passed on, whether or not the flag changed.
            base.RaisePropertyChanged(fieldName);
        }
    }
}
