/*
 * Loads, edits and validates the title of one payment calculation together with its sum
 * corrections, associated-gas factors and expenses. Every ICalcPaymentData setter goes through
 * Set, which skips equal values and otherwise calls the overridden RaisePropertyChanged. That
 * override marks the model changed unless the property has CancelAttribute. GetData builds the
 * model with an object initializer, splits the child rows into separate collections, reads the
 * factors and clears IsChanged last. The lookup lists for the editors are loaded on first read for
 * the OrganizationId in effect then.
 */
namespace PelveRel.Model.CalcPaymentEdit
{
    using System;
    using System.Collections.Generic;
    using System.Collections.ObjectModel;
    using System.Linq;
    using System.Runtime.CompilerServices;

    using DevExpress.XtraEditors.DXErrorProvider;

    using FenbeZa.BusinessLayer.ApplicationFacade;

    using PelveRel.Model.Shared;

    /// <summary>
    /// Титул расчета платы: реквизиты, поправки сумм, показатели и затраты ПНГ.
    /// </summary>
    public class CalcPaymentModel : ModelBase, ICalcPaymentData
    {
        /// <summary>
        /// Used by GetData's object initializer; the title values arrive afterwards through the
        /// setters.
        /// </summary>
        public CalcPaymentModel()
        {
        }

        /// <summary>
        /// Новый расчет за год year.
        /// </summary>
        public CalcPaymentModel(short year)
        {
            // Both assignments go through Set, so a new model for any year other than 0 starts
            // with IsChanged true.
            RptYear = year;
            CpmState = true;
        }

        #region ICalcPaymentData

        /// <summary>
        /// Set gets the property name through CallerMemberName, so these one-line setters need no
        /// name literal.
        /// </summary>
        string id; public string Id { get { return id; } set { Set(ref id, value); } }
        string organizationId; public string OrganizationId { get { return organizationId; } set { Set(ref organizationId, value); } }
        string rpnId;
        /// <summary>
        /// Орган Росприроднадзора; его полное название переносится в Rosprir.
        /// </summary>
        public string RPNId
        {
            get { return rpnId; }
            set
            {
                // When the value is unchanged, Set returns false and the agency lookup is skipped.
                if (!Set(ref rpnId, value)) return;
                // If no agency has this id, Rosprir keeps its previous value. In GetData the
                // initializer assigns RPNId before Rosprir, so the stored Rosprir overwrites the
                // name found here.
                var rpn = RPNAgencyModel.Data.FirstOrDefault(t => t.Id == value);
                if (rpn != null) Rosprir = rpn.FName;
            }
        }
        short rptYear; public short RptYear { get { return rptYear; } set { Set(ref rptYear, value); } }
        byte rptPeriod; public byte RptPeriod { get { return rptPeriod; } set { Set(ref rptPeriod, value); } }
        byte? typeDoc; public byte? TypeDoc { get { return typeDoc; } set { Set(ref typeDoc, value); } }
        byte? numbCorRpt; public byte? NumbCorRpt { get { return numbCorRpt; } set { Set(ref numbCorRpt, value); } }
        bool cpmState; public bool CpmState { get { return cpmState; } set { Set(ref cpmState, value); } }
        string rosprir; public string Rosprir { get { return rosprir; } set { Set(ref rosprir, value); } }
        string fName; public string FName { get { return fName; } set { Set(ref fName, value); } }
        string addrStr; public string AddrStr { get { return addrStr; } set { Set(ref addrStr, value); } }
        byte? orgScale; public byte? OrgScale { get { return orgScale; } set { Set(ref orgScale, value); } }
        string phone; public string Phone { get { return phone; } set { Set(ref phone, value); } }
        short? appStr; public short? AppStr { get { return appStr; } set { Set(ref appStr, value); } }
        string chief; public string Chief { get { return chief; } set { Set(ref chief, value); } }
        string chSubDoc; public string ChSubDoc { get { return chSubDoc; } set { Set(ref chSubDoc, value); } }
        DateTime? chiefSDate; public DateTime? ChiefSDate { get { return chiefSDate; } set { Set(ref chiefSDate, value); } }
        string acntg; public string Acntg { get { return acntg; } set { Set(ref acntg, value); } }
        string acSubDoc; public string AcSubDoc { get { return acSubDoc; } set { Set(ref acSubDoc, value); } }
        DateTime? acntgSDate; public DateTime? AcntgSDate { get { return acntgSDate; } set { Set(ref acntgSDate, value); } }
        /// <summary>
        /// Because of CancelAttribute, neither GetData's assignment nor an edit of this flag sets
        /// IsChanged.
        /// </summary>
        bool cpmClose;
        /// <summary>
        /// Закрытие меняется через CalculateLogic.AfterChangeStatusCalcPayment, а не сохранением титула.
        /// </summary>
        [Cancel]
        public bool CpmClose { get { return cpmClose; } set { Set(ref cpmClose, value); } }
        byte? cmApgFactor; public byte? CmApgFactor { get { return cmApgFactor; } set { Set(ref cmApgFactor, value); } }
        string grpApgName; public string GrpApgName { get { return grpApgName; } set { Set(ref grpApgName, value); } }
        decimal? factApgFactor; public decimal? FactApgFactor { get { return factApgFactor; } set { Set(ref factApgFactor, value); } }
        decimal? integrApgFactor; public decimal? IntegrApgFactor { get { return integrApgFactor; } set { Set(ref integrApgFactor, value); } }
        decimal? ccApgFactor; public decimal? CcApgFactor { get { return ccApgFactor; } set { Set(ref ccApgFactor, value); } }
        decimal? apgScopeSupp; public decimal? ApgScopeSupp { get { return apgScopeSupp; } set { Set(ref apgScopeSupp, value); } }
        short? apgPlanStop; public short? ApgPlanStop { get { return apgPlanStop; } set { Set(ref apgPlanStop, value); } }
        decimal? apgSumExpenses; public decimal? ApgSumExpenses { get { return apgSumExpenses; } set { Set(ref apgSumExpenses, value); } }
        decimal? apgYearOutput; public decimal? ApgYearOutput { get { return apgYearOutput; } set { Set(ref apgYearOutput, value); } }
        string performer; public string Performer { get { return performer; } set { Set(ref performer, value); } }
        DateTime? perfSDate; public DateTime? PerfSDate { get { return perfSDate; } set { Set(ref perfSDate, value); } }
        decimal? cfNd; public decimal? CfNd { get { return cfNd; } set { Set(ref cfNd, value); } }
        decimal? cfVr; public decimal? CfVr { get { return cfVr; } set { Set(ref cfVr, value); } }
        decimal? cfL; public decimal? CfL { get { return cfL; } set { Set(ref cfL, value); } }

        #endregion

        /// <summary>
        /// Данные изменены и не сохранены.
        /// </summary>
        [Cancel, StopNotify]
        public bool IsChanged { get; set; }

        /// <summary>
        /// Организация - физическое лицо (бухгалтер не указывается).
        /// </summary>
        [Cancel]
        public bool Findivid { get; set; }

        /// <summary>
        /// These collections have private auto setters and raise nothing themselves; GetData,
        /// RefreshFactors and ParentAttrCopy replace them. The attribute matters when
        /// RefreshFactors raises their names, so refreshing factors does not mark the calculation
        /// changed.
        /// </summary>
        [Cancel]
        public ObservableCollection<CpSumCorrectModel> SumCorrectEmissList { get; private set; }
        [Cancel]
        public ObservableCollection<CpSumCorrectModel> SumCorrectWaterList { get; private set; }
        [Cancel]
        public ObservableCollection<CpSumCorrectModel> SumCorrectWasteList { get; private set; }
        [Cancel]
        public ObservableCollection<ApgFactorModel> FactorsObj { get; private set; }
        [Cancel]
        public ObservableCollection<ApgFactorModel> FactorsOrg { get; private set; }
        [Cancel]
        public ObservableCollection<ApgExpenseModel> ExpensesObj { get; private set; }
        [Cancel]
        public ObservableCollection<ApgExpenseModel> ExpensesOrg { get; private set; }

        /// <summary>
        /// Each lazy list below is built for the OrganizationId current at its first read and kept
        /// for the life of the model.
        /// </summary>
        CObjectShared listCObjectTerritory;
        /// <summary>
        /// Производственные территории организации для выбора объекта в поправках по выбросам и в показателях ПНГ; загружаются при первом чтении.
        /// </summary>
        public CObjectShared ListCObjectTerritory
        {
            get
            {
                if (listCObjectTerritory == null)
                {
                    listCObjectTerritory = new CObjectShared();
                    listCObjectTerritory.GetDataTerritoryByOrg(OrganizationId);
                }
                return listCObjectTerritory;
            }
        }

        CObjectShared listCObjectNotWaste;
        /// <summary>
        /// Объекты организации, кроме объектов размещения отходов, для выбора объекта в поправках по сбросам; загружаются при первом чтении.
        /// </summary>
        public CObjectShared ListCObjectNotWaste
        {
            get
            {
                if (listCObjectNotWaste == null)
                {
                    listCObjectNotWaste = new CObjectShared();
                    listCObjectNotWaste.GetDataNotWasteByOrg(OrganizationId);
                }
                return listCObjectNotWaste;
            }
        }

        CObjectShared listCObjectWaste;
        /// <summary>
        /// Объекты размещения отходов организации для выбора объекта в поправках по отходам; загружаются при первом чтении.
        /// </summary>
        public CObjectShared ListCObjectWaste
        {
            get
            {
                if (listCObjectWaste == null)
                {
                    listCObjectWaste = new CObjectShared();
                    listCObjectWaste.GetDataWasteByOrg(OrganizationId);
                }
                return listCObjectWaste;
            }
        }

        OrgAeroPollutantShared listOrgAeroPollutant;
        /// <summary>
        /// ЗВ атмосферного воздуха организации для выбора в поправках по выбросам; загружаются при первом чтении.
        /// </summary>
        public OrgAeroPollutantShared ListOrgAeroPollutant
        {
            get
            {
                if (listOrgAeroPollutant == null)
                {
                    // The air and the water pollutant lists are both filled by a method named
                    // GetDataInEmiss, each on its own shared type.
                    listOrgAeroPollutant = new OrgAeroPollutantShared();
                    listOrgAeroPollutant.GetDataInEmiss(OrganizationId);
                }
                return listOrgAeroPollutant;
            }
        }

        OrgAquaPollutantShared listOrgAquaPollutant;
        /// <summary>
        /// ЗВ водных объектов организации для выбора в поправках по сбросам; загружаются при первом чтении.
        /// </summary>
        public OrgAquaPollutantShared ListOrgAquaPollutant
        {
            get
            {
                if (listOrgAquaPollutant == null)
                {
                    listOrgAquaPollutant = new OrgAquaPollutantShared();
                    listOrgAquaPollutant.GetDataInEmiss(OrganizationId);
                }
                return listOrgAquaPollutant;
            }
        }

        OrganizationShared listOrganization;
        /// <summary>
        /// Организации для выбора прочего пользователя недр в показателях и затратах ПНГ; загружаются при первом чтении.
        /// </summary>
        public OrganizationShared ListOrganization
        {
            get
            {
                // Unlike the other lists, this one does not depend on OrganizationId.
                if (listOrganization == null)
                {
                    listOrganization = new OrganizationShared();
                    listOrganization.GetData();
                }
                return listOrganization;
            }
        }

        /// <summary>
        /// Загружает расчет со всеми таблицами.
        /// </summary>
        public static CalcPaymentModel GetData(string id)
        {
            // The initializer assigns in the order written, each value through its setter, which
            // sets IsChanged; Findivid is taken from the related organization.
            var model = TheBusinessLayer.CalcPaymentLogic.GetCalcPayment(id, a => new CalcPaymentModel
            {
                Id = a.Id, OrganizationId = a.OrganizationId, RPNId = a.RPNId, RptYear = a.RptYear, RptPeriod = a.RptPeriod,
                TypeDoc = a.TypeDoc, NumbCorRpt = a.NumbCorRpt, CpmState = a.CpmState, Rosprir = a.Rosprir, FName = a.FName,
                AddrStr = a.AddrStr, OrgScale = a.OrgScale, Phone = a.Phone, AppStr = a.AppStr, Chief = a.Chief, ChSubDoc = a.ChSubDoc,
                ChiefSDate = a.ChiefSDate, Acntg = a.Acntg, AcSubDoc = a.AcSubDoc, AcntgSDate = a.AcntgSDate, CpmClose = a.CpmClose,
                CmApgFactor = a.CmApgFactor, GrpApgName = a.GrpApgName, FactApgFactor = a.FactApgFactor, IntegrApgFactor = a.IntegrApgFactor,
                CcApgFactor = a.CcApgFactor, ApgScopeSupp = a.ApgScopeSupp, ApgPlanStop = a.ApgPlanStop, ApgSumExpenses = a.ApgSumExpenses,
                ApgYearOutput = a.ApgYearOutput, Performer = a.Performer, PerfSDate = a.PerfSDate, CfNd = a.CfNd, CfVr = a.CfVr, CfL = a.CfL,
                Findivid = a.Organization.Findivid
            });
            // Corrections, expenses and factors are read in separate business-layer calls, each
            // projecting only the columns its row model needs.
            var sums = TheBusinessLayer.CalcPaymentLogic.GetCpSumCorrects(id, t => t.Select(a => new CpSumCorrectModel
            {
                Id = a.Id, Kind = a.Kind, WSType = a.WSType, CalcPaymentId = a.CalcPaymentId, OrgPollutantId = a.OrgPollutantId, CObjectId = a.CObjectId
            }));
            // Corrections are split by Kind: 1 goes to emissions, 2 to water and 3 to waste. A row
            // with any other Kind lands in none of the lists.
            model.SumCorrectEmissList = new ObservableCollection<CpSumCorrectModel>(sums.Where(t => t.Kind == 1));
            model.SumCorrectWaterList = new ObservableCollection<CpSumCorrectModel>(sums.Where(t => t.Kind == 2));
            model.SumCorrectWasteList = new ObservableCollection<CpSumCorrectModel>(sums.Where(t => t.Kind == 3));
            // An expense counts as a subsoil-user row when it has an OrganizationId. Factors are
            // told apart differently, by a missing CObjectId.
            var expenses = TheBusinessLayer.CalcPaymentLogic.GetExpenses(id, t => t.Select(a => new ApgExpenseModel
            {
                Id = a.Id, ObjName = a.ObjName, ObjPurpose = a.ObjPurpose, Type = a.Type, DocDetails = a.DocDetails, MasteredExpend = a.MasteredExpend,
                Sum1 = a.Sum1, Sum2 = a.Sum2, Sum3 = a.Sum3, Sum4 = a.Sum4, CalcPaymentId = a.CalcPaymentId, OrganizationId = a.OrganizationId,
                IsOrg = a.OrganizationId != null
            }));
            model.ExpensesObj = new ObservableCollection<ApgExpenseModel>(expenses.Where(t => !t.IsOrg));
            model.ExpensesOrg = new ObservableCollection<ApgExpenseModel>(expenses.Where(t => t.IsOrg));
            // RefreshFactors reads by the model's Id, so it must run after the initializer has set
            // Id.
            model.RefreshFactors();
            // Cleared last because the initializer's setters marked the model changed.
            model.IsChanged = false;
            return model;
        }

        /// <summary>
        /// Перечитывает показатели объектов и пользователей недр (после пересчета ПНГ).
        /// </summary>
        public void RefreshFactors()
        {
            // Rows without a CObjectId become subsoil-user rows; all others become object rows.
            var factors = TheBusinessLayer.CalcPaymentLogic.GetFactors(Id, t => t.Select(a => new ApgFactorModel
            {
                Id = a.Id, Output = a.Output, Burning = a.Burning, ScopeSupp = a.ScopeSupp, PlanStop = a.PlanStop, InitialDev = a.InitialDev,
                VcNonHc = a.VcNonHc, RegSys = a.RegSys, FactFactor = a.FactFactor, STotal = a.STotal, Stk = a.Stk, STotalI = a.STotalI,
                StkI = a.StkI, BurningZle = a.BurningZle, BurningZm = a.BurningZm, DeplLev = a.DeplLev, SumExpenses = a.SumExpenses,
                YearOutput = a.YearOutput, STotalWoRegSys = a.STotalWoRegSys, Using = a.Using, TechLosses = a.TechLosses,
                CalcPaymentId = a.CalcPaymentId, CObjectId = a.CObjectId, OrganizationId = a.OrganizationId, IsOrg = a.CObjectId == null
            }));
            // The collections are replaced rather than updated, so a bound grid needs the two
            // notifications below to pick up the new instances.
            FactorsObj = new ObservableCollection<ApgFactorModel>(factors.Where(t => !t.IsOrg));
            FactorsOrg = new ObservableCollection<ApgFactorModel>(factors.Where(t => t.IsOrg));
            RaisePropertyChanged("FactorsObj");
            RaisePropertyChanged("FactorsOrg");
        }

        /// <summary>
        /// Переносит в титул реквизиты организации (как при автоматическом создании расчета).
        /// </summary>
        public void ParentAttrCopy()
        {
            // Reads only the fields the title takes from the organization; the address and agency
            // are not copied here.
            var org = TheBusinessLayer.OrganizationLogic.GetOrganization(OrganizationId, a => new
            {
                a.Fname, a.OrgScale, a.Phone, a.Chief, a.ChsubDoc, a.Acntg, a.AcsubDoc, a.Findivid
            });
            // These assignments go through Set and so mark the calculation changed; Findivid is an
            // auto-property and raises nothing.
            FName = org.Fname;
            OrgScale = org.OrgScale;
            Phone = org.Phone;
            Chief = org.Chief;
            ChSubDoc = org.ChsubDoc;
            Acntg = org.Acntg;
            AcSubDoc = org.AcsubDoc;
            Findivid = org.Findivid;
            // Every child collection is replaced with an empty one, so any corrections, factors
            // and expenses held in memory are dropped.
            SumCorrectEmissList = new ObservableCollection<CpSumCorrectModel>();
            SumCorrectWaterList = new ObservableCollection<CpSumCorrectModel>();
            SumCorrectWasteList = new ObservableCollection<CpSumCorrectModel>();
            FactorsObj = new ObservableCollection<ApgFactorModel>();
            FactorsOrg = new ObservableCollection<ApgFactorModel>();
            ExpensesObj = new ObservableCollection<ApgExpenseModel>();
            ExpensesOrg = new ObservableCollection<ApgExpenseModel>();
        }

        /// <summary>
        /// Обязательные поля титула (CALC_PAYMENT).
        /// </summary>
        public override bool IsValid(ErrorInfo info = null, string propertyName = null)
        {
            bool result = true;
            propertyName = propertyName ?? string.Empty;
            // Each failing check clears result and may add its message, so one call reports every
            // missing title field.
            Action<bool, string, string> check = (ok, field, text) =>
            {
                if (ok) return;
                result = false;
                if (ErrorInfoBuilder.IsNeedToWriteInfo(info, new[] { string.Empty, field }, propertyName))
                    ErrorInfoBuilder.AddInfo(info, new ErrorInfo { ErrorType = ErrorType.Critical, ErrorText = text });
            };
            // RPNId, FName and AddrStr are the only required title fields; an empty string counts
            // as missing.
            check(!string.IsNullOrEmpty(RPNId), "RPNId", "Орган Росприроднадзора - обязательное поле.");
            check(!string.IsNullOrEmpty(FName), "FName", "Полное наименование - обязательное поле.");
            check(!string.IsNullOrEmpty(AddrStr), "AddrStr", "Адрес - обязательное поле.");
            return result;
        }

        /// <summary>
        /// Любое изменение свойства без [Cancel] помечает расчет измененным.
        /// </summary>
        public override void RaisePropertyChanged(string fieldName)
        {
            // The base notification is raised first for every name, before the change flag is
            // considered.
            base.RaisePropertyChanged(fieldName);
            // A name with no matching public property is still raised but leaves IsChanged as it
            // is.
            var property = GetType().GetProperty(fieldName);
            if (!IsChanged && property != null && !property.IsDefined(typeof(CancelAttribute), true))
                IsChanged = true;
        }

        bool Set<T>(ref T field, T value, [CallerMemberName] string name = null)
        {
            // EqualityComparer<T>.Default compares nulls and nullable values without throwing. For
            // example, null against null is equal, so Set returns false with no notification.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            // The name is the caller's property name, so RaisePropertyChanged can find that
            // property for the CancelAttribute check.
            RaisePropertyChanged(name);
            // True tells the caller that a change happened; RPNId uses this to decide whether to
            // look up the agency.
            return true;
        }
    }
}
