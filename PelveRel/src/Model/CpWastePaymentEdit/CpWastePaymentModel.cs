/*
 * Edits one section of a payment calculation. GetData fills the period, coefficients and lookup
 * lists from the business layer, then either prepares a new section or copies a stored one, and
 * Save writes it back. Property setters go through Set, which notifies only on a real change, and
 * the RaisePropertyChanged override turns each such change on a property without [Cancel] into
 * IsChanged. Choosing CObjectId runs AfterChangeCObject, which copies the object's details and
 * recomputes CfPa and CfWf from the main calculation. Loading writes backing fields directly
 * wherever that chain must not run.
 */
namespace PelveRel.Model.CpWastePaymentEdit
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
    /// Раздел расчета: размещение отходов на объекте (WspTko 0) или ТКО, с видами отходов.
    /// </summary>
    public class CpWastePaymentModel : ModelBase, ICpWastePaymentData
    {
        /// <summary>
        /// Each one-line property below stores through Set, so assigning an equal value raises
        /// nothing and does not mark the section changed.
        /// </summary>
        string id; public string Id { get { return id; } set { Set(ref id, value); } }
        short lineNum; public short LineNum { get { return lineNum; } set { Set(ref lineNum, value); } }
        decimal cfPa; public decimal CfPa { get { return cfPa; } set { Set(ref cfPa, value); } }
        decimal cfWf; public decimal CfWf { get { return cfWf; } set { Set(ref cfWf, value); } }
        string orgSname; public string OrgSname { get { return orgSname; } set { Set(ref orgSname, value); } }
        string objName; public string ObjName { get { return objName; } set { Set(ref objName, value); } }
        string regnumWso; public string RegnumWso { get { return regnumWso; } set { Set(ref regnumWso, value); } }
        string locAddr; public string LocAddr { get { return locAddr; } set { Set(ref locAddr, value); } }
        bool indZone; public bool IndZone { get { return indZone; } set { Set(ref indZone, value); } }
        bool indSpec; public bool IndSpec { get { return indSpec; } set { Set(ref indSpec, value); } }
        byte fRof; public byte FRof { get { return fRof; } set { Set(ref fRof, value); } }
        string organizationId; public string OrganizationId { get { return organizationId; } set { Set(ref organizationId, value); } }
        string cpTotalOkatoId; public string CpTotalOkatoId { get { return cpTotalOkatoId; } set { Set(ref cpTotalOkatoId, value); } }
        string cObjectId;
        /// <summary>
        /// Объект размещения отходов; его выбор переносит реквизиты объекта и пересчитывает коэффициенты.
        /// </summary>
        public string CObjectId
        {
            get { return cObjectId; }
            // AfterChangeCObject runs only when the id actually changes; it overwrites the name,
            // registration number, address, flags, FRof and coefficients, so earlier edits to
            // those are replaced once a different object is picked.
            set { if (Set(ref cObjectId, value)) AfterChangeCObject(); }
        }
        string cObjectTerrId;
        /// <summary>
        /// Производственная территория, на которой образуются отходы.
        /// </summary>
        public string CObjectTerrId
        {
            get { return cObjectTerrId; }
            set
            {
                // An unchanged id returns early, which keeps any territory name and address
                // entered by hand.
                if (!Set(ref cObjectTerrId, value)) return;
                // Needs ListCobjectTerr created by RefreshCobjects; an id missing from DataByOrg
                // clears both the name and the address.
                var terr = ListCobjectTerr.DataByOrg.FirstOrDefault(t => t.Id == value);
                ObjTerrName = terr == null ? null : terr.Name;
                ObjTerrLocAddr = terr == null ? null : terr.Location;
            }
        }
        string objTerrName; public string ObjTerrName { get { return objTerrName; } set { Set(ref objTerrName, value); } }
        string objTerrLocAddr; public string ObjTerrLocAddr { get { return objTerrLocAddr; } set { Set(ref objTerrLocAddr, value); } }
        /// <summary>
        /// Read from the OKATO total in GetData; as a plain auto-property marked [Cancel] it never
        /// marks the section changed.
        /// </summary>
        [Cancel]
        public decimal CfEsWs { get; set; }
        byte? objCategory; public byte? ObjCategory { get { return objCategory; } set { Set(ref objCategory, value); } }
        string objCode; public string ObjCode { get { return objCode; } set { Set(ref objCode, value); } }
        bool inGroro; public bool InGroro { get { return inGroro; } set { Set(ref inGroro, value); } }
        bool noEffect; public bool NoEffect { get { return noEffect; } set { Set(ref noEffect, value); } }
        string resNoEffect; public string ResNoEffect { get { return resNoEffect; } set { Set(ref resNoEffect, value); } }
        byte wspTko; public byte WspTko { get { return wspTko; } set { Set(ref wspTko, value); } }
        string rptMspWasteId; public string RptMspWasteId { get { return rptMspWasteId; } set { Set(ref rptMspWasteId, value); } }

        /// <summary>
        /// Set to true by RaisePropertyChanged and reset by GetData and Save; being an
        /// auto-property, assigning it raises no notification itself.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Организация расчета.
        /// </summary>
        [Cancel]
        public string CalcPayOrganizationId { get; set; }

        [Cancel]
        public bool IsCalcPaymentClose { get; set; }

        [Cancel]
        public short Year { get; set; }

        [Cancel]
        public byte RptPeriod { get; set; }

        /// <summary>
        /// Start of the calculation period; while it holds default(DateTime), AfterChangeCObject
        /// leaves CfPa and CfWf untouched.
        /// </summary>
        DateTime beginDate;

        /// <summary>
        /// Объекты размещения отходов организации (DataWasteByOrg).
        /// </summary>
        [Cancel]
        public CObjectShared ListCobject { get; private set; }

        /// <summary>
        /// Производственные территории организации (DataByOrg).
        /// </summary>
        [Cancel]
        public CObjectShared ListCobjectTerr { get; private set; }

        /// <summary>
        /// Лимиты, учтенные в видах отходов раздела.
        /// </summary>
        [Cancel]
        public List<DocumentCtrlSharedRowModel> ListDocument { get; private set; }

        /// <summary>
        /// Created by the first RefreshFacts call and refilled by later calls.
        /// </summary>
        [Cancel]
        public CpWasteFactShared ListCpWasteFact { get; private set; }

        /// <summary>
        /// Загружает раздел id итога cpTotalOkatoId расчета организации orgId (id null - новый раздел вида WspTko).
        /// </summary>
        public void GetData(string id, string cpTotalOkatoId, string orgId)
        {
            // Projects only the closing flag, year, period and organization short name; the name
            // is used only when a new section is prepared.
            var cp = TheBusinessLayer.CalcPaymentLogic.GetRptPeriodIsClose(cpTotalOkatoId, o => new CalcPaymentRowModel { CpmClose = o.CpmClose, RptYear = o.RptYear, RptPeriod = o.RptPeriod, OrgName = o.Organization.Sname });
            CalcPayOrganizationId = orgId;
            IsCalcPaymentClose = cp.CpmClose;
            Year = cp.RptYear;
            RptPeriod = cp.RptPeriod;
            CpTotalOkatoId = cpTotalOkatoId;
            CfEsWs = TheBusinessLayer.CpTotalOkatoLogic.GetCpTotalOkato(cpTotalOkatoId, a => a.CfEsWs);
            // beginDate and IsCalcPaymentClose must be set before AfterChangeCObject runs below,
            // because together they decide whether the coefficients are recomputed.
            beginDate = TheBusinessLayer.CalculateLogic.GetCpBeginDate(cpTotalOkatoId, false);
            TheBusinessLayer.CalculateLogic.CLLoadTotalOkato(cpTotalOkatoId, false);
            // The lists are loaded before either branch because AfterChangeCObject searches
            // ListCobject.DataWasteByOrg and the territory setter searches ListCobjectTerr.
            RefreshCobjects();

            // A null id prepares a new section with the next line number and the calculation's
            // organization name; WspTko is not assigned here, so it keeps any value set before the
            // call.
            if (id == null)
            {
                Id = null;
                LineNum = TheBusinessLayer.CpWastePaymentLogic.GetNextLineNumberInCpWastePayment(cpTotalOkatoId);
                OrgSname = cp.OrgName;
                OrganizationId = null;
                FRof = 0;
                // Written to the backing field so the territory lookup in the setter is skipped;
                // the name and address are cleared on the next lines instead.
                cObjectTerrId = null;
                ObjTerrName = null;
                ObjTerrLocAddr = null;
                ObjCategory = null;
                ObjCode = null;
                InGroro = false;
                NoEffect = false;
                ResNoEffect = null;
                RptMspWasteId = null;
                // Cleared through the field and then AfterChangeCObject is called directly, so the
                // no-object details and coefficients are applied even when cObjectId was already
                // null and the setter would have done nothing.
                cObjectId = null;
                AfterChangeCObject();
            }
            else
            {
                // Projects the stored section into an anonymous object that holds just the fields
                // copied below.
                var d = TheBusinessLayer.CpWastePaymentLogic.GetCpWastePayment(id, a => new
                {
                    a.LineNum, a.CfPa, a.CfWf, a.OrgSname, a.ObjName, a.RegnumWso, a.LocAddr, a.IndZone, a.IndSpec, a.FRof, a.OrganizationId,
                    a.CObjectId, a.CObjectTerrId, a.ObjTerrName, a.ObjTerrLocAddr, a.ObjCategory, a.ObjCode, a.InGroro, a.NoEffect,
                    a.ResNoEffect, a.WspTko, a.RptMspWasteId
                });
                Id = id;
                LineNum = d.LineNum;
                WspTko = d.WspTko;
                OrgSname = d.OrgSname;
                OrganizationId = d.OrganizationId;
                FRof = d.FRof;
                // The object and territory ids go straight into their fields so that neither
                // AfterChangeCObject nor the territory lookup overwrites the stored name, address,
                // flags and coefficients copied after them.
                cObjectId = d.CObjectId;
                cObjectTerrId = d.CObjectTerrId;
                ObjName = d.ObjName;
                RegnumWso = d.RegnumWso;
                LocAddr = d.LocAddr;
                IndZone = d.IndZone;
                IndSpec = d.IndSpec;
                CfPa = d.CfPa;
                CfWf = d.CfWf;
                ObjTerrName = d.ObjTerrName;
                ObjTerrLocAddr = d.ObjTerrLocAddr;
                ObjCategory = d.ObjCategory;
                ObjCode = d.ObjCode;
                InGroro = d.InGroro;
                NoEffect = d.NoEffect;
                ResNoEffect = d.ResNoEffect;
                RptMspWasteId = d.RptMspWasteId;
                TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(id, true);
            }
            // These two notifications stand in for the ones Set would have raised; like every
            // other assignment during loading, they set IsChanged, which the last line of this
            // method resets.
            RaisePropertyChanged("CObjectId");
            RaisePropertyChanged("CObjectTerrId");
            // Documents and facts are read by Id, so they are refreshed only after Id is settled
            // in either branch.
            RefreshDocuments();
            RefreshFacts();
            // Whatever the assignments above did to IsChanged, a new section starts out changed
            // and a loaded one starts out unchanged.
            IsChanged = id == null;
        }

        /// <summary>
        /// Сохраняет раздел, обновляет его лицензии и загружает его в расчет; возвращает Id.
        /// </summary>
        public string Save()
        {
            // The model itself is passed as ICpWastePaymentData; UpdateLics and CLLoadCalc take
            // Id, so they run after CreateOrUpdate, and the returned Id is read after all three
            // calls.
            TheBusinessLayer.CpWastePaymentLogic.CreateOrUpdate(this);
            TheBusinessLayer.CpWastePaymentLogic.UpdateLics(Id, Year, RptPeriod);
            TheBusinessLayer.CpWastePaymentLogic.CLLoadCalc(Id, true);
            IsChanged = false;
            return Id;
        }

        /// <summary>
        /// Объекты размещения и территории организации: в закрытом расчете все, в открытом - по ОКАТО итога.
        /// </summary>
        void RefreshCobjects()
        {
            // The two list objects are created once; later calls keep the same instances and
            // refill them.
            if (ListCobject == null) ListCobject = new CObjectShared();
            if (ListCobjectTerr == null) ListCobjectTerr = new CObjectShared();
            if (IsCalcPaymentClose)
            {
                ListCobject.GetDataWasteByOrg(CalcPayOrganizationId);
                ListCobjectTerr.GetDataTerritoryByOrg(CalcPayOrganizationId, false);
            }
            else
            {
                ListCobject.GetDataWasteByOrg(CalcPayOrganizationId, CpTotalOkatoId);
                ListCobjectTerr.GetDataTerritoryByOrg(CalcPayOrganizationId, CpTotalOkatoId, true);
            }
            // Raised explicitly because the private auto-setters do not notify; both properties
            // carry [Cancel], so this does not mark the section changed.
            RaisePropertyChanged("ListCobject");
            RaisePropertyChanged("ListCobjectTerr");
        }

        public void RefreshDocuments()
        {
            // A new DocumentCtrlShared is queried on each call, and its result replaces the
            // previous list.
            ListDocument = new DocumentCtrlShared().GetDocumentsByWasteId(Id);
            RaisePropertyChanged("ListDocument");
        }

        public void RefreshFacts()
        {
            if (ListCpWasteFact == null) ListCpWasteFact = new CpWasteFactShared();
            ListCpWasteFact.GetData(Id);
            RaisePropertyChanged("ListCpWasteFact");
        }

        /// <summary>
        /// Реквизиты объекта размещения и коэффициенты, как при автоматическом расчете: без объекта - размещение по организации (FRof 0), с объектом - по его лимитам (FRof 1, если не задано иное).
        /// </summary>
        void AfterChangeCObject()
        {
            // Looks the object up in ListCobject.DataWasteByOrg; an id missing from that list is
            // treated as no object for the details, yet it still counts as set for FRof and for
            // the coefficient calls.
            var obj = CObjectId == null ? null : ListCobject.DataWasteByOrg.FirstOrDefault(t => t.Id == CObjectId);
            ObjName = obj == null ? null : obj.Name;
            RegnumWso = obj == null ? null : obj.RegNumWSO;
            LocAddr = obj == null ? null : obj.Location;
            // Each flag is true only when an object is found and its own flag equals true.
            IndSpec = obj != null && obj.IndSpec == true;
            IndZone = obj != null && obj.IndZone == true;
            // Example: clearing the object gives FRof 0; picking an object while FRof is 0 gives
            // 1; picking another object while FRof is 2 keeps 2.
            FRof = CObjectId == null ? (byte)0 : FRof == 0 ? (byte)1 : FRof;
            // In a closed calculation, or without a begin date, only the details above change and
            // CfPa and CfWf keep their values.
            if (IsCalcPaymentClose || beginDate == default(DateTime)) return;
            // The chosen object is loaded into the calculation before GetMainCalc is asked for its
            // coefficients.
            if (CObjectId != null) TheBusinessLayer.CalculateLogic.CLLoadCObject(CObjectId);
            var calc = Common.CLMain.GetMainCalc();
            // The calculation results are converted to decimal; CfWf uses the object and FRof when
            // an object is chosen and the organization-wide call otherwise.
            CfPa = Convert.ToDecimal(calc.GetCfPa(beginDate, CObjectId));
            CfWf = Convert.ToDecimal(CObjectId == null ? calc.GetCfWf(false, false, beginDate, 0) : calc.GetCfWf(CObjectId, beginDate, FRof));
        }

        /// <summary>
        /// Любое изменение свойства без [Cancel] помечает раздел измененным.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            // Notification comes first. The property is then found by name through reflection; a
            // name with no public property, or a property marked [Cancel], leaves IsChanged
            // unchanged, and the check is skipped once IsChanged is already true.
            base.RaisePropertyChanged(fieldName);
            var property = GetType().GetProperty(fieldName);
            if (!IsChanged && property != null && !property.IsDefined(typeof(CancelAttribute), true))
                IsChanged = true;
        }

        /// <summary>
        /// Uses the default equality comparer, so strings compare by value and nullable values
        /// compare null-safely; the property name comes from CallerMemberName, and the return value
        /// tells callers such as the CObjectId setter whether anything changed.
        /// </summary>
        bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            RaisePropertyChanged(name);
            return true;
        }
    }
}
