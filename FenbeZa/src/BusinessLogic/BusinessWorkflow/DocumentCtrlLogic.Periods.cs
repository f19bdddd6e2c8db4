/*
 * Decides whether a permit or limit document is in force on a date or during a period, using its
 * main term, its extension term and its stop date, and uses that test to pick documents for
 * payment calculations and reports. Most selectors first filter documents in the database by type,
 * organization, object or pollutant. They then load the documents and apply the in-force test in
 * memory, because that test is C# code. The caller's projection then runs over the in-memory list
 * through AsQueryable. For discharge permits the terms come from the document's link to the object
 * rather than from the document itself.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BelteVo;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Действие документов (основной срок, продление, дата прекращения) и выборки документов для
    /// расчетов и отчетов.
    /// </summary>
    public partial class DocumentCtrlLogic : IDocumentCtrlLogic
    {
        #region Действие документа

        /// <summary>
        /// Действует на дату CheckDate: в основном сроке, либо в сроке продления до даты
        /// прекращения (сам день прекращения не входит). Незаданная дата не дает действия.
        /// </summary>
        public bool IsWrk(DateTime? beginDate, DateTime? endDate, DateTime? extBDate, DateTime? extEDate, DateTime? stopDate, DateTime CheckDate)
        {
            // A comparison with a null DateTime? is false, so a term with a missing start or end
            // is skipped rather than treated as open. The stop date is not checked for the main
            // term: inside it the result is true whatever the stop date is.
            if (beginDate <= CheckDate && endDate >= CheckDate)
                return true;
            // Example: an extension from 1 Jan to 31 Dec with a stop date of 1 Jul gives true on
            // 30 Jun and false on 1 Jul.
            if (extBDate <= CheckDate && extEDate >= CheckDate)
                return stopDate == null || CheckDate < stopDate;
            return false;
        }

        /// <summary>
        /// Действует хотя бы один день периода: основной срок пересекается с периодом, либо срок
        /// продления пересекается с ним до даты прекращения.
        /// </summary>
        public bool IsWrkInCalculatePeriod(DateTime? beginDate, DateTime? endDate, DateTime? extBDate, DateTime? extEDate, DateTime? stopDate, DateTime beginRptDate, DateTime endRptDate)
        {
            // HasValue is checked first because IsPeriodsIntersect takes plain DateTime values. As
            // in IsWrk, the stop date does not limit the main term.
            if (beginDate.HasValue && endDate.HasValue && Common.IsPeriodsIntersect(beginDate.Value, endDate.Value, beginRptDate, endRptDate))
                return true;
            // Within the extension, the stop date is compared with the start of the period. For a
            // period from 1 Jan to 31 Mar, a stop on 15 Feb still counts, because 1 Jan is before
            // it, while a stop on 1 Jan does not.
            if (extBDate.HasValue && extEDate.HasValue && Common.IsPeriodsIntersect(extBDate.Value, extEDate.Value, beginRptDate, endRptDate))
                return stopDate == null || beginRptDate < stopDate;
            return false;
        }

        /// <summary>
        /// Документ действует на дату, если действует хотя бы одна его связь с объектом (сроки
        /// использования объекта и их продление).
        /// </summary>
        public bool IsWrkDocCobject(string docId, DateTime? stopDate, DateTime CheckDate)
        {
            // The document's stop date, passed by the caller, is applied to every link. A document
            // with no links is never in force by this test.
            return GetDocObjs(docId).Any(o => IsWrk(o.DateBeginWO, o.DateEndWO, o.ExtBDate, o.ExtEDate, stopDate, CheckDate));
        }

        public bool IsWrkDocObjInCalculatePeriod(string docId, DateTime? stopDate, DateTime checkBeginDate, DateTime checkEndDate)
        {
            // This is the period form of IsWrkDocCobject: each link's object-use dates and
            // extension are tested with IsWrkInCalculatePeriod.
            return GetDocObjs(docId).Any(o => IsWrkInCalculatePeriod(o.DateBeginWO, o.DateEndWO, o.ExtBDate, o.ExtEDate, stopDate, checkBeginDate, checkEndDate));
        }

        private List<DocObjEntity> GetDocObjs(string docId)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // The links are loaded into a list before the context closes, so callers can
                // iterate them afterwards.
                return mainContext.DocObjs.Where(o => o.DocId == docId).ToList();
            }
        }

        #endregion

        #region Документы для расчета

        /// <summary>
        /// Разрешения на выброс (20074), связанные с объектом и действующие в периоде.
        /// </summary>
        public List<T> GetDocuments20074ByCobject<T>(string cobjId, DateTime beginRptDate, DateTime endRptDate, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            // Matches documents with at least one link to the object. The in-force test uses the
            // document's own terms, not the link's.
            return GetWrkDocs(d => d.IcType == "20074" && d.DocObjs.Any(o => o.CObjectId == cobjId), beginRptDate, endRptDate, projectionMethod);
        }

        /// <summary>
        /// Разрешения на выброс (20074) организации, действующие в периоде.
        /// </summary>
        public List<T> GetDocuments20074ByOrganization<T>(string orgId, DateTime beginRptDate, DateTime endRptDate, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            // Only the organization is matched, so documents are found whether or not they are
            // linked to objects.
            return GetWrkDocs(d => d.IcType == "20074" && d.OrganizationId == orgId, beginRptDate, endRptDate, projectionMethod);
        }

        private List<T> GetWrkDocs<T>(System.Linq.Expressions.Expression<Func<DocEntity, bool>> filter, DateTime beginRptDate, DateTime endRptDate, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            // The filter expression is translated to SQL, and only documents that pass it are
            // loaded for the in-memory test.
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Проверка срока действия - метод C#, поэтому выполняется в памяти.
                var docs = mainContext.Docs.Where(filter).OrderBy(d => d.Number).ToList()
                    .Where(d => IsWrkInCalculatePeriod(d.BeginDate, d.EndDate, d.ExtBDate, d.ExtEDate, d.StopDate, beginRptDate, endRptDate));
                // AsQueryable lets the same projection signature serve in-memory data, but the
                // projection now runs in memory after the date test, keeping the order by Number.
                return projectionMethod(docs.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Разрешения на сброс (20075) по объекту: сроки берутся из связи документа с объектом.
        /// </summary>
        public List<ReportDocumentData> GetDocuments20075ByCobject(string cobjId, DateTime beginRptDate, DateTime endRptDate)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // BeginDate, EndDate and both extension dates come from the link, while StopDate
                // and the other fields come from the document. Each link of a discharge permit to
                // the object gives its own entry. The order by Number runs in SQL, and the
                // in-force test runs afterwards in memory.
                return mainContext.DocObjs.Where(o => o.CObjectId == cobjId && o.Doc.IcType == "20075")
                    .Select(o => new ReportDocumentData
                    {
                        Id = o.DocId,
                        DocObjId = o.Id,
                        Date = o.Doc.Date,
                        Number = o.Doc.Number,
                        BeginDate = o.DateBeginWO,
                        EndDate = o.DateEndWO,
                        ExtBDate = o.ExtBDate,
                        ExtEDate = o.ExtEDate,
                        StopDate = o.Doc.StopDate,
                        OrgId = o.Doc.OrganizationId,
                        IsReCalc = o.Doc.IsReCalc,
                        CobjectTerrId = cobjId
                    }).OrderBy(d => d.Number).ToList()
                    .Where(d => IsWrkInCalculatePeriod(d.BeginDate, d.EndDate, d.ExtBDate, d.ExtEDate, d.StopDate, beginRptDate, endRptDate))
                    .ToList();
            }
        }

        /// <summary>
        /// Разрешения на выброс, действующие в периоде расчета, по которым для объекта раздела
        /// (cpId - раздел выбросов стационарными объектами) установлен норматив вещества orgPollId.
        /// Для раздела без объекта - документы организации с нормативами без объекта.
        /// </summary>
        public List<T> GetDocumentsByEmissFactByOrgPollutionId<T>(string cpId, string orgPollId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // The emission section supplies the object and, through its total, the calculation
                // whose year, period and organization drive the search.
                var emiss = mainContext.CpStatObjEmisses.Find(cpId);
                var cp = emiss.CpTotalOkato.CalcPayment;
                // CalcPeriod turns the report year and period into the begin and end dates that
                // are passed to the in-force test.
                var period = new CalcPeriod((int)cp.RptYear, cp.RptPeriod);
                var cobjId = emiss.CObjectId;
                var orgId = cp.OrganizationId;
                // Without an object, the norm must have no link and must belong to a document of
                // the calculation's organization. With an object, the norm's link must point to
                // that object, and the organization is not checked.
                var docs = mainContext.Docs.Where(d => d.IcType == "20074" && d.EmissPollutants.Any(p => p.OrgPollutantId == orgPollId
                        && (cobjId == null ? p.DocObj == null && d.OrganizationId == orgId : p.DocObj != null && p.DocObj.CObjectId == cobjId)))
                    .ToList()
                    .Where(d => IsWrkInCalculatePeriod(d.BeginDate, d.EndDate, d.ExtBDate, d.ExtEDate, d.StopDate, period.Begin, period.End));
                return projectionMethod(docs.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Лимиты на размещение (20107) организации расчета, действующие в периоде, с лимитом на
        /// отход orgPollId (cpId - раздел размещения отходов).
        /// </summary>
        public List<T> GetDocumentsByWasteFactByOrgPollutionId<T>(string cpId, string orgPollId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Only the calculation's organization and period are used here; the waste
                // section's object plays no part in the search.
                var cp = mainContext.CpWastePayments.Find(cpId).CpTotalOkato.CalcPayment;
                var period = new CalcPeriod((int)cp.RptYear, cp.RptPeriod);
                var orgId = cp.OrganizationId;
                // A limit counts when it is attached to the document directly or through one of
                // the document's object links.
                var docs = mainContext.Docs.Where(d => d.IcType == "20107" && d.OrganizationId == orgId
                        && mainContext.WastePollutants.Any(p => p.OrgPollutantId == orgPollId && (p.DocId == d.Id || p.DocObj.DocId == d.Id)))
                    .ToList()
                    .Where(d => IsWrkInCalculatePeriod(d.BeginDate, d.EndDate, d.ExtBDate, d.ExtEDate, d.StopDate, period.Begin, period.End));
                return projectionMethod(docs.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Разрешения на сброс, действующие в периоде расчета, с лимитом вещества orgPollId для
        /// объекта cobjectId (cpId - раздел сбросов).
        /// </summary>
        public List<ReportDocumentData> GetDocumentsByWaterFactByOrgPollutionId(string cpId, string orgPollId, string cobjectId)
        {
            // The period and link ids are read in a first context, which closes before
            // GetDocuments20075ByCobject opens its own.
            DateTime begin, end;
            List<string> docObjIds;
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                var cp = mainContext.CpWaterPayments.Find(cpId).CpTotalOkato.CalcPayment;
                var period = new CalcPeriod((int)cp.RptYear, cp.RptPeriod);
                begin = period.Begin;
                end = period.End;
                // Only links of this object that carry a limit for the pollutant are kept.
                // Distinct removes a link that appears under several limits.
                docObjIds = mainContext.WaterLimits.Where(l => l.OrgPollutantId == orgPollId && l.DocObj.CObjectId == cobjectId)
                    .Select(l => l.DocObjId).Distinct().ToList();
            }
            // Keeping entries by DocObjId means a document counts only through the link that
            // carries the limit, and the in-force test used that link's terms.
            var docs = GetDocuments20075ByCobject(cobjectId, begin, end).Where(d => docObjIds.Contains(d.DocObjId)).ToList();
            // Each returned entry records in OrgPollutionId the pollutant it was selected for.
            docs.ForEach(d => d.OrgPollutionId.Add(orgPollId));
            return docs;
        }

        #endregion

        #region Документы фактов расчета

        /// <summary>
        /// Документы, принятые в расчет фактов раздела выбросов стационарными объектами.
        /// </summary>
        public List<T> GetDocumentsByStat<T>(string cpId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Any documents linked to facts of the section are returned, each document once
                // and in date order. No in-force test is applied.
                return projectionMethod(mainContext.Docs
                    .Where(d => d.CpStatObjEmissFactDocs.Any(fd => fd.CpStatObjEmissFact.CpStatObjEmissId == cpId))
                    .OrderBy(d => d.Date)).ToList();
            }
        }

        /// <summary>
        /// Документы, принятые в расчет фактов раздела сбросов.
        /// </summary>
        public List<T> GetDocumentsByWater<T>(string cpId, Func<IQueryable<DocEntity>, List<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Here the projection itself returns a List, so it has to load its results inside
                // the call while the context is still open.
                return projectionMethod(mainContext.Docs
                    .Where(d => d.CpWaterFactDocs.Any(fd => fd.CpWaterFact.CpWaterPaymentId == cpId))
                    .OrderBy(d => d.Date));
            }
        }

        /// <summary>
        /// Документы, принятые в расчет фактов раздела размещения отходов.
        /// </summary>
        public List<T> GetDocumentsByWaste<T>(string cpId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(mainContext.Docs
                    .Where(d => d.CpWasteFactDocs.Any(fd => fd.CpWasteFact.CpWastePaymentId == cpId))
                    .OrderBy(d => d.Date)).ToList();
            }
        }

        public List<T> GetDocumentsByCpStatObjEmissFact<T>(string factId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Unlike the section selectors, this query adds no ordering.
                return projectionMethod(mainContext.Docs.Where(d => d.CpStatObjEmissFactDocs.Any(fd => fd.CpStatObjEmissFactId == factId))).ToList();
            }
        }

        public List<T> GetDocumentsByCpWasteFact<T>(string factId, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Returns the documents of a single waste fact, with no ordering and no in-force
                // test.
                return projectionMethod(mainContext.Docs.Where(d => d.CpWasteFactDocs.Any(fd => fd.CpWasteFactId == factId))).ToList();
            }
        }

        /// <summary>
        /// Разрешения факта сбросов; сроки действия берутся из связи документа с объектом.
        /// </summary>
        public List<T> GetDocumentsByCpWaterFact<T>(string factId, string cobjectId, Func<IQueryable<ReportDocumentData>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // SelectMany produces one entry for each pair of a fact-document link and a link
                // of that document to the object. A document with no link to cobjectId yields
                // nothing, and no in-force test is applied.
                var docs = mainContext.CpWaterFactDocs.Where(fd => fd.CpWaterFactId == factId)
                    .SelectMany(fd => fd.Doc.DocObjs.Where(o => o.CObjectId == cobjectId), (fd, o) => new ReportDocumentData
                    {
                        Id = fd.DocId,
                        DocObjId = o.Id,
                        Date = fd.Doc.Date,
                        Number = fd.Doc.Number,
                        BeginDate = o.DateBeginWO,
                        EndDate = o.DateEndWO,
                        ExtBDate = o.ExtBDate,
                        ExtEDate = o.ExtEDate,
                        StopDate = fd.Doc.StopDate,
                        OrgId = fd.Doc.OrganizationId,
                        IsReCalc = fd.Doc.IsReCalc,
                        CobjectTerrId = cobjectId
                    }).ToList();
                // The entries are loaded before the projection, so the projection works on
                // in-memory ReportDocumentData objects.
                return projectionMethod(docs.AsQueryable()).ToList();
            }
        }

        /// <summary>
        /// Документы из всех фактов расчетов; CpId - раздел (выбросы, сбросы, отходы), в факте
        /// которого документ принят в расчет.
        /// </summary>
        public List<T> GetDocumentsInFacts<T>(Func<IQueryable<IDocumentCtrlData>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // Union removes repeated pairs, so a document appears once for each section that
                // used it. For example, a permit used in two emission sections gives two entries
                // with different CpId.
                var links = mainContext.CpStatObjEmissFactDocs.Select(fd => new { fd.DocId, CpId = fd.CpStatObjEmissFact.CpStatObjEmissId })
                    .Union(mainContext.CpWaterFactDocs.Select(fd => new { fd.DocId, CpId = fd.CpWaterFact.CpWaterPaymentId }))
                    .Union(mainContext.CpWasteFactDocs.Select(fd => new { fd.DocId, CpId = fd.CpWasteFact.CpWastePaymentId }))
                    .ToList();
                // Loads every document referenced by any fact, keyed by Id. Each link's DocId is
                // among them, because both queries go through the same fact-document relations.
                var docs = mainContext.Docs.Where(d => d.CpStatObjEmissFactDocs.Any() || d.CpWaterFactDocs.Any() || d.CpWasteFactDocs.Any())
                    .ToDictionary(d => d.Id);
                var data = new List<IDocumentCtrlData>();
                foreach (var l in links)
                {
                    var d = docs[l.DocId];
                    // Each entry copies the document's own terms and fields and adds the section
                    // id from the link.
                    data.Add(new DocumentCtrlDataFact
                    {
                        Id = d.Id,
                        IcType = d.IcType,
                        Number = d.Number,
                        Date = d.Date,
                        BeginDate = d.BeginDate,
                        EndDate = d.EndDate,
                        ExtBDate = d.ExtBDate,
                        ExtEDate = d.ExtEDate,
                        StopDate = d.StopDate,
                        IsReCalc = d.IsReCalc,
                        OrganizationId = d.OrganizationId,
                        CpId = l.CpId
                    });
                }
                // The projection runs in memory over the list built above.
                return projectionMethod(data.AsQueryable()).ToList();
            }
        }

        #endregion

        /// <summary>
        /// Документы заданных типов организации; без организации (null) - документы всех
        /// организаций.
        /// </summary>
        public List<T> GetDocumentsByOrg<T>(string orgId, List<string> types, Func<IQueryable<DocEntity>, IQueryable<T>> projectionMethod)
        {
            using (var mainContext = new MainContext())
            {
                mainContext.Configuration.AutoDetectChangesEnabled = false;
                // types.Contains becomes a set condition in SQL, and an empty list matches no
                // document. Results are ordered by Number before the projection.
                return projectionMethod(mainContext.Docs
                    .Where(d => (orgId == null || d.OrganizationId == orgId) && types.Contains(d.IcType))
                    .OrderBy(d => d.Number)).ToList();
            }
        }
    }
}
