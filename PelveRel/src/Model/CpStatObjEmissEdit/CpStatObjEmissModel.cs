/*
 * Edits one section under a per-OKATO total. GetData first reads the parent calculation's
 * organization, year and closed flag, then the period start date and the coefficient lists. It
 * then either prepares a new section or loads a stored one, and finally refreshes the document and
 * fact lists. Fields change through Set, which notifies only on a real change, and the overridden
 * RaisePropertyChanged then sets IsChanged for any property not marked [Cancel]. Choosing
 * CObjectId re-derives CfPa, CfUa and LocAddr through AfterChangeCObject, which relies on
 * beginDate and IsCalcPaymentClose already being set by GetData.
 */
namespace PelveRel.Model.CpStatObjEmissEdit
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using FenbeZa.BusinessLayer;
    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared;
    using PelveRel.Model.Shared.Calculate;

    /// <summary>
    /// Раздел расчета: выбросы стационарным объектом (промплощадка, ApgEmiss 0) или при сжигании ПНГ, с его выбросами веществ.
    /// </summary>
    public class CpStatObjEmissModel : ModelBase, ICpStatObjEmissData
    {
        /// <summary>
        /// The stored fields all go through Set, so assigning an equal value raises nothing and
        /// leaves IsChanged as it is.
        /// </summary>
        string id; public string Id { get { return id; } set { Set(ref id, value); } }
        short lineNum; public short LineNum { get { return lineNum; } set { Set(ref lineNum, value); } }
        decimal cfPa; public decimal CfPa { get { return cfPa; } set { Set(ref cfPa, value); } }
        decimal cfUa; public decimal CfUa { get { return cfUa; } set { Set(ref cfUa, value); } }
        string locAddr; public string LocAddr { get { return locAddr; } set { Set(ref locAddr, value); } }
        string cpTotalOkatoId; public string CpTotalOkatoId { get { return cpTotalOkatoId; } set { Set(ref cpTotalOkatoId, value); } }
        string cObjectId;
        /// <summary>
        /// Объект (промплощадка); его выбор пересчитывает коэффициенты и адрес.
        /// </summary>
        public string CObjectId
        {
            get { return cObjectId; }
            // Set returns true only when the value differs, so assigning the same object again
            // neither recomputes the coefficients nor overwrites an edited address.
            set { if (Set(ref cObjectId, value)) AfterChangeCObject(); }
        }
        decimal cfK; public decimal CfK { get { return cfK; } set { Set(ref cfK, value); } }
        decimal cfKI; public decimal CfKI { get { return cfKI; } set { Set(ref cfKI, value); } }
        byte apgEmiss; public byte ApgEmiss { get { return apgEmiss; } set { Set(ref apgEmiss, value); } }
        /// <summary>
        /// [Cancel] keeps these reference values out of the IsChanged check in
        /// RaisePropertyChanged.
        /// </summary>
        [Cancel]
        public decimal CfEsEm { get; set; }
        [Cancel]
        public List<decimal> ListCfPa { get; set; }
        [Cancel]
        public List<decimal> ListCfUa { get; set; }

        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        [Cancel]
        public string OrganizationId { get; set; }

        [Cancel]
        public bool IsCalcPaymentClose { get; set; }

        [Cancel]
        public short Year { get; set; }

        /// <summary>
        /// Начало отчетного периода.
        /// </summary>
        DateTime beginDate;

        [Cancel]
        public CObjectShared ListCobject { get; private set; }

        [Cancel]
        public DocumentCtrlShared ListDocuments { get; private set; }

        [Cancel]
        public CpStatObjEmissFactShared ListCpStatObjEmissFact { get; private set; }

        /// <summary>
        /// Загружает раздел id итога cpTotalOkatoId (id null - новый раздел вида ApgEmiss).
        /// </summary>
        public void GetData(string id, string cpTotalOkatoId)
        {
            // The header values come first because RefreshCobjects and AfterChangeCObject below
            // read OrganizationId, IsCalcPaymentClose and CpTotalOkatoId.
            var cp = TheBusinessLayer.CalcPaymentLogic.GetRptPeriodIsClose(cpTotalOkatoId, o => new CalcPaymentRowModel { CpmClose = o.CpmClose, OrgId = o.OrganizationId, RptYear = o.RptYear });
            OrganizationId = cp.OrgId;
            IsCalcPaymentClose = cp.CpmClose;
            Year = cp.RptYear;
            CpTotalOkatoId = cpTotalOkatoId;
            // beginDate must be set before any object handling, because AfterChangeCObject returns
            // without doing anything while beginDate is still default(DateTime).
            beginDate = TheBusinessLayer.CalculateLogic.GetCpBeginDate(cpTotalOkatoId, false);
            ListCfPa = TheBusinessLayer.CalculateLogic.GetCfPaList(beginDate);
            ListCfUa = TheBusinessLayer.CalculateLogic.GetCfUaList(beginDate);
            CfEsEm = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(cpTotalOkatoId, a => a.CfEsEm);
            TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(cpTotalOkatoId, false);

            if (id == null)
            {
                Id = null;
                LineNum = TheBusinessLayer.CpStatObjEmissLogic.GetNextLineNumberInCpStatObjEmiss(cpTotalOkatoId);
                CfK = 0;
                CfKI = 0;
                // The object list is loaded before the object is assigned, because
                // AfterChangeCObject looks up the address in ListCobject.DataByOrg.
                RefreshCobjects();
                // The field is written directly and the notification is raised by hand.
                // AfterChangeCObject is then called explicitly, so a new section gets its
                // coefficients and the organization's address even when the value was already
                // null.
                cObjectId = null;
                RaisePropertyChanged("CObjectId");
                AfterChangeCObject();
            }
            else
            {
                var data = TheBusinessLayer.CpStatObjEmissLogic.GetCpStatObjEmiss(id, a => new { a.LineNum, a.CfPa, a.CfUa, a.CfK, a.CfKI, a.ApgEmiss, a.LocAddr, a.CObjectId });
                Id = id;
                LineNum = data.LineNum;
                ApgEmiss = data.ApgEmiss;
                CfK = data.CfK;
                CfKI = data.CfKI;
                RefreshCobjects();
                // The stored object is put in without calling AfterChangeCObject, so the saved
                // CfPa, CfUa and LocAddr assigned next are kept rather than recalculated.
                cObjectId = data.CObjectId;
                RaisePropertyChanged("CObjectId");
                CfPa = data.CfPa;
                CfUa = data.CfUa;
                LocAddr = data.LocAddr;
                TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(id, true);
            }
            // Documents and facts are looked up by Id, which is still null here for a new section.
            RefreshDocuments();
            RefreshFacts();
            // This comes last because the assignments above raise notifications that mark the
            // model changed; a new section starts changed and a loaded one starts unchanged.
            IsChanged = id == null;
        }

        /// <summary>
        /// Сохраняет раздел и загружает его в расчет; возвращает Id.
        /// </summary>
        public string Save()
        {
            // CreateOrUpdate receives the model itself through ICpStatObjEmissData; the Id
            // returned below is whatever the model holds after these calls.
            TheBusinessLayer.CpStatObjEmissLogic.CreateOrUpdate(this);
            TheBusinessLayer.CpStatObjEmissLogic.CLLoadCalc(Id, true);
            IsChanged = false;
            return Id;
        }

        /// <summary>
        /// Объекты организации: в закрытом расчете все, в открытом - по ОКАТО итога.
        /// </summary>
        void RefreshCobjects()
        {
            // The list object is created once and refilled on later calls, so bindings keep the
            // same instance; the explicit notification reports that its contents changed.
            if (ListCobject == null) ListCobject = new CObjectShared();
            if (IsCalcPaymentClose)
                ListCobject.GetDataTerritoryByOrg(OrganizationId, false);
            else
                ListCobject.GetDataTerritoryByOrg(OrganizationId, CpTotalOkatoId, true);
            RaisePropertyChanged("ListCobject");
        }

        public void RefreshDocuments()
        {
            if (ListDocuments == null) ListDocuments = new DocumentCtrlShared();
            ListDocuments.GetDocumentsByEmissId(Id);
            RaisePropertyChanged("ListDocuments");
        }

        public void RefreshFacts()
        {
            if (ListCpStatObjEmissFact == null) ListCpStatObjEmissFact = new CpStatObjEmissFactShared();
            ListCpStatObjEmissFact.GetData(Id);
            RaisePropertyChanged("ListCpStatObjEmissFact");
        }

        /// <summary>
        /// Коэффициенты особой охраны и городского воздуха и адрес по объекту (без объекта - по организации), как при автоматическом расчете.
        /// </summary>
        void AfterChangeCObject()
        {
            // Nothing is recalculated in a closed calculation or before GetData has set beginDate,
            // so values loaded from storage stay untouched.
            if (IsCalcPaymentClose || beginDate == default(DateTime)) return;
            // With no object, CLLoadCObject is skipped and the null CObjectId is passed on to
            // GetCfPa and GetCfUa.
            if (CObjectId != null) TheBusinessLayer.CalculateLogic.CLLoadCObject(CObjectId);
            var calc = Common.CLMain.GetMainCalc();
            CfPa = Convert.ToDecimal(calc.GetCfPa(beginDate, CObjectId));
            // CfUa also depends on the OKATO code of the parent total, which is read on every
            // call.
            CfUa = Convert.ToDecimal(calc.GetCfUa(beginDate, CObjectId, TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(CpTotalOkatoId, a => a.Okato.Code)));
            // If the object is not in ListCobject, FirstOrDefault yields null and LocAddr becomes
            // null.
            LocAddr = CObjectId == null
                ? TheBusinessLayer.OrganizationLogic.GetFullAddress(OrganizationId, true)
                : ListCobject.DataByOrg.Where(t => t.Id == CObjectId).Select(t => t.Location).FirstOrDefault();
        }

        /// <summary>
        /// Любое изменение свойства без [Cancel] помечает раздел измененным.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            base.RaisePropertyChanged(fieldName);
            // The property is found by reflection on the runtime type. A name with no matching
            // public property, or a [Cancel] property, leaves IsChanged alone. For example, CfK
            // changing from 0 to 1.5 marks the section changed, but refreshing ListCobject does
            // not.
            var property = GetType().GetProperty(fieldName);
            if (!IsChanged && property != null && !property.IsDefined(typeof(CancelAttribute), true))
                IsChanged = true;
        }

        bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // The default comparer compares decimals by value, so 1.0 and 1.00 count as equal and
            // raise nothing; name comes from CallerMemberName, so it is the calling property's
            // name.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(name);
            return true;
        }
    }
}
