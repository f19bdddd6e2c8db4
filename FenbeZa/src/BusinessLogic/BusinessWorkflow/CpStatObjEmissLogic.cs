/*
 * Reads and writes emission-object rows (CpStatObjEmissEntity), opening a fresh MainContext for
 * each call, and copies stored data into the calculation object returned by
 * Common.CLMain.GetMainCalc. Read methods turn off automatic change detection and pass the query
 * to a caller-supplied projection, which is run before the context is disposed. CreateOrUpdate
 * chooses Create or Update by whether the data object has an Id, and both copy values through
 * FillFields. CLLoadCalc moves one stored row into the calc object. CLLoadDocs first clears the
 * calc object's documents, then adds documents with their pollutant permits and yearly limits.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using BelteVo;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class CpStatObjEmissLogic : ICpStatObjEmissLogic
    {

        /// <summary>
        /// Find looks the row up by key; if no row has that key the projection receives null and
        /// must handle it.
        /// </summary>
        public T GetCpStatObjEmiss<T>(String cpId, Func<CpStatObjEmissEntity, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.CpStatObjEmisses.Find(cpId));
            }
        }

        /// <summary>
        /// The projection builds on the query, and ToList runs it inside the using block, so no
        /// deferred query outlives the context.
        /// </summary>
        public List<T> GetCpStatObjEmisses<T>(Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.CpStatObjEmisses).ToList();
            }
        }

        /// <summary>
        /// Rows are ordered by LineNum before the projection sees them, so the projection can keep
        /// or override that order.
        /// </summary>
        public List<T> GetCpStatObjEmissesByOkato<T>(String cpTotalOkatoId, Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.CpStatObjEmisses.Where(t => t.CpTotalOkatoId == cpTotalOkatoId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        /// <summary>
        /// Filters through the CpTotalOkato navigation, matching rows whose parent belongs to the
        /// given CalcPaymentId.
        /// </summary>
        public List<T> GetCpStatObjEmissesByCp<T>(String cpId, Func<IQueryable<CpStatObjEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.CpStatObjEmisses.Where(t => t.CpTotalOkato.CalcPaymentId == cpId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        /// <summary>
        /// IsApg true matches rows with a nonzero ApgEmiss, false matches rows where it is zero;
        /// for a parent with rows of ApgEmiss 0 and 2, both calls return true.
        /// </summary>
        public bool IsExist(String cpTotalOkatoId, Boolean IsApg)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return ctx.CpStatObjEmisses.Any(t => t.CpTotalOkato.Id == cpTotalOkatoId && (IsApg ? t.ApgEmiss != 0 : t.ApgEmiss == 0));
            }
        }

        public void CreateOrUpdate(ICpStatObjEmissData cpData)
        {
            try
            {
                // A null or empty Id marks a record that is not yet stored.
                if (String.IsNullOrEmpty(cpData.Id))
                {
                    Create(cpData);
                }
                else
                {
                    Update(cpData);
                }
            }
            catch (DbEntityValidationException validationException)
            {
                // The rethrown exception's message becomes the first validation error's text,
                // falling back to the original message, and it keeps the original inner exception.
                throw new DbEntityValidationException(validationException.EntityValidationErrors.First() != null && validationException.EntityValidationErrors.First().ValidationErrors.First() != null ? validationException.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : validationException.Message, validationException.InnerException);
            }
            catch (DbUpdateException updateException)
            {
                throw new DbUpdateException(updateException.Message, updateException.InnerException);
            }
            catch (Exception ex)
            {
                throw new Exception(ex.Message, ex.InnerException);
            }
        }

        public void Create(ICpStatObjEmissData cpData)
        {
            using (var ctx = new MainContext())
            {
                // The key is generated here rather than by the database, so it is known before
                // SaveChanges.
                var cp = new CpStatObjEmissEntity() { Id = Common.NewGuid() };
                FillFields(cpData, ref cp);
                ctx.CpStatObjEmisses.Add(cp);
                ctx.SaveChanges();
                // Writing the new key back lets the caller's next CreateOrUpdate call take the
                // Update path.
                cpData.Id = cp.Id;
            }
        }

        public void Update(ICpStatObjEmissData cpData)
        {
            using (var ctx = new MainContext())
            {
                // Change detection is left on in this context, so SaveChanges picks up the field
                // changes FillFields makes to the tracked entity.
                var cp = ctx.CpStatObjEmisses.Find(cpData.Id);
                FillFields(cpData, ref cp);
                ctx.SaveChanges();
            }
        }

        public void Delete(string cpId)
        {

            try
            {
                using (var ctx = new MainContext())
                {
                    ctx.CpStatObjEmisses.Remove(ctx.CpStatObjEmisses.Find(cpId));
                    ctx.SaveChanges();
                }

            }
            catch (DbUpdateException updateException)
            {
                // When there are two levels of inner exceptions, the innermost message (usually
                // the database's own error) replaces the outer one.
                throw new DbUpdateException(updateException.InnerException != null && updateException.InnerException.InnerException != null ? updateException.InnerException.InnerException.Message : updateException.Message, updateException.InnerException);
            }
        }

        /// <summary>
        /// Copies the nine stored fields but not Id, so the key from Create or the existing key in
        /// Update stays as it is.
        /// </summary>
        private void FillFields(ICpStatObjEmissData cpData, ref CpStatObjEmissEntity cpEntity)
        {
            cpEntity.CObjectId = cpData.CObjectId;
            cpEntity.CpTotalOkatoId = cpData.CpTotalOkatoId;
            cpEntity.LineNum = cpData.LineNum;
            cpEntity.LocAddr = cpData.LocAddr;
            cpEntity.CfPa = cpData.CfPa;
            cpEntity.CfUa = cpData.CfUa;
            cpEntity.CfK = cpData.CfK;
            cpEntity.CfKI = cpData.CfKI;
            cpEntity.ApgEmiss = cpData.ApgEmiss;
        }

        public Int16 GetNextLineNumberInCpStatObjEmiss(String cpTotalOkatoId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var cpStatObjEmiss = ctx.CpStatObjEmisses.Where(t => t.CpTotalOkatoId == cpTotalOkatoId);
                return (Int16)(cpStatObjEmiss.Any() ? cpStatObjEmiss.Max(t => t.LineNum) + 1 : 1);
            }
        }

        /// <summary>
        /// The emission row's id also serves as the object-type key (OBT_ID) in the calc object, so
        /// loading the same id again updates the same entry.
        /// </summary>
        public void CLLoadCalc(String id, Boolean loadObj)
        {
            IMainCalc Calc = Common.CLMain.GetMainCalc();
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var cpEmiss = ctx.CpStatObjEmisses.Find(id);
                var tot = Calc.GetTotalOkatoById(cpEmiss.CpTotalOkato.Id);
                // ApgEmiss of 2 selects the APG object type with four coefficients; every other
                // value, zero included, selects the stat type, which takes only CF_PA and CF_UA.
                if (cpEmiss.ApgEmiss == (Byte)2)
                {
                    // The lookup by id runs only when the total already has object types;
                    // otherwise, or when nothing matches, a new entry is added and keyed.
                    var otApg = (tot.GetObjTypeCount() > 0) ? tot.GetObjTypeApgById(id) : null;
                    if (otApg == null)
                    {
                        otApg = tot.AddNewObjTypeApg();
                        otApg.OBT_ID = id;
                    }
                    otApg.CF_PA = Convert.ToDouble(cpEmiss.CfPa);
                    otApg.CF_UA = Convert.ToDouble(cpEmiss.CfUa);
                    otApg.CF_K = Convert.ToDouble(cpEmiss.CfK);
                    otApg.CF_KI = Convert.ToDouble(cpEmiss.CfKI);
                    if (cpEmiss.CObjectId == null) otApg.OBJ_ID = null;
                    else otApg.OBJ_ID = cpEmiss.CObjectId;
                }
                else
                {
                    // Same find-or-add step as the APG branch, using the stat list of the same
                    // total.
                    var otStat = (tot.GetObjTypeCount() > 0) ? tot.GetObjTypeStatById(id) : null;
                    if (otStat == null)
                    {
                        otStat = tot.AddNewObjTypeStat();
                        otStat.OBT_ID = id;
                    }
                    otStat.CF_PA = Convert.ToDouble(cpEmiss.CfPa);
                    otStat.CF_UA = Convert.ToDouble(cpEmiss.CfUa);
                    if (cpEmiss.CObjectId == null) otStat.OBJ_ID = null;
                    else otStat.OBJ_ID = cpEmiss.CObjectId;
                }

                // The linked object is loaded into the calculation only when the row has a
                // CObjectId and loadObj is true.
                if (cpEmiss.CObjectId != null & loadObj == true) BusinessLayer.ApplicationFacade.TheBusinessLayer.CalculateLogic.CLLoadCObject(cpEmiss.CObjectId);
            }
        }

        public void CLLoadDocs(List<ICpFactDocumentData> docs)
        {
            IMainCalc Calc = Common.CLMain.GetMainCalc();
            // Clearing first makes each call replace the calc object's documents instead of adding
            // to those already there.
            Calc.ClearDocs();

            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                foreach (ICpFactDocumentData d in docs)
                {
                    IDocument doc = Calc.AddNewDocument();
                    doc.DOC_ID = d.Id;
                    doc.DOC_NUMBER = d.Number;
                    doc.DOC_DATE = d.Date;
                    // Missing dates become DateTime.MinValue, which the calc object receives in
                    // place of null.
                    doc.DOC_BEGIN_DATE = d.BeginDate == null ? DateTime.MinValue : (DateTime)d.BeginDate;
                    doc.DOC_END_DATE = d.EndDate == null ? DateTime.MinValue : (DateTime)d.EndDate;
                    // The extension start date is taken as given when present; if only the
                    // extension end date is set, it becomes the day after the document end date;
                    // with neither, it is DateTime.MinValue.
                    doc.DOC_EXT_BDATE = d.ExtBDate == null ? d.ExtEDate == null ? DateTime.MinValue : doc.DOC_END_DATE.AddDays(1) : (DateTime)d.ExtBDate;
                    doc.DOC_EXT_EDATE = d.ExtEDate == null ? DateTime.MinValue : (DateTime)d.ExtEDate;
                    doc.DOC_STOP_DATE = d.StopDate == null ? DateTime.MinValue : (DateTime)d.StopDate;
                    doc.IS_RECALC = d.IsReCalc;

                    // Matches pollutants attached directly to the document, and pollutants
                    // attached to one of the document's objects whose CObjectId equals the
                    // document's CobjectTerrId.
                    var epls = ctx.EmissPollutants.Where(t=>(t.Doc != null && t.DocId == d.Id)||(t.DocObj != null && t.DocObj.DocId == d.Id && t.DocObj.CObjectId == d.CobjectTerrId));

                    foreach (EmissPollutantEntity epl in epls)
                    {
                        IDocPerm perm = doc.AddNewPerm();
                        perm.WASTE_ID = epl.OrgPollutant.Id;
                        perm.Evsv1 = Convert.ToDouble(epl.EVSV1);
                        perm.Evsv2 = Convert.ToDouble(epl.EVSV2);
                        perm.Evsv3 = Convert.ToDouble(epl.EVSV3);
                        perm.Evsv4 = Convert.ToDouble(epl.EVSV4);
                        perm.EvsvGs = Convert.ToDouble(epl.EVSV_GS);
                        perm.EvsvTy = Convert.ToDouble(epl.EVSV_TY);
                        perm.EpdvGs = Convert.ToDouble(epl.EPDV_GS);
                        perm.EpdvTy = Convert.ToDouble(epl.EPDV_TY);
                        // Only pollutants attached through a document object carry an object id
                        // into the permit.
                        if (epl.DocObj != null) perm.OBJ_ID = epl.DocObj.CObjectId;

                        // Each yearly PDV record becomes a child entry of the permit, with its
                        // four period values, the total-year value and the year.
                        foreach (EmissPDVYearEntity year in epl.EmissPDVYears)
                        {
                            IDocPermPdVYears pdvyear = perm.AddNewPermPdVYears();
                            pdvyear.Epdv1 = Convert.ToDouble(year.EPDV1);
                            pdvyear.Epdv2 = Convert.ToDouble(year.EPDV2);
                            pdvyear.Epdv3 = Convert.ToDouble(year.EPDV3);
                            pdvyear.Epdv4 = Convert.ToDouble(year.EPDV4);
                            pdvyear.EpdvTy = Convert.ToDouble(year.EPDVTy);
                            pdvyear.EpdvYear = year.PDVYear;
                        }
                    }
                }
            }
        }

    }
}
