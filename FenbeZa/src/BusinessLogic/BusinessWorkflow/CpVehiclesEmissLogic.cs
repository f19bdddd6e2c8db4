/*
 * Keeps the vehicle emission records of an OKATO total in the database, and moves them and their
 * fact rows into and out of the CLMain calculation engine. Create, Update and Delete each use
 * their own MainContext. Create numbers a record after the highest LineNum in its OKATO total, and
 * CreateOrUpdate chooses between Create and Update by whether Id is empty and rethrows database
 * errors with shorter messages. The read methods switch off change detection and run the caller's
 * projection inside the context. Engine work needs a fixed order: CLLoadCalc makes sure the engine
 * holds an entry for the record and its object, CLLoadFacts replaces that entry's pollution list
 * with the stored facts, and RecalcFacts runs the calculation and writes the results back to the
 * fact rows.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Validation;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class CpVehiclesEmissLogic : ICpVehiclesEmissLogic
    {
        public void Create(ICpVehiclesEmissData cpData)
        {
            using (var ctx = new MainContext())
            {
                // Only Id is set when the entity is created. The OKATO link and the object come
                // from FillFields, unlike fact rows, whose parent is fixed at creation.
                var cp = new CpVehiclesEmissEntity() { Id = Common.NewGuid() };
                // Line numbers run within one OKATO total. For example, records 1 and 3 give 4,
                // and an OKATO with no records gives 1.
                cpData.LineNum = this.GetNextLineNum(cpData.CpTotalOkatoId);
                this.FillFields(cpData, ref cp);
                ctx.CpVehiclesEmisses.Add(cp);
                ctx.SaveChanges();
                cpData.Id = cp.Id;
            }
        }

        public void Update(ICpVehiclesEmissData cpData)
        {
            using (var ctx = new MainContext())
            {
                // FillFields also copies LineNum and CpTotalOkatoId, so Update can move the record
                // to another OKATO total.
                var cp = ctx.CpVehiclesEmisses.Find(cpData.Id);
                this.FillFields(cpData, ref cp);
                ctx.SaveChanges();
            }
        }

        public void Delete(string cpId)
        {
            try
            {
                using (var ctx = new MainContext())
                {
                    // Removes only this record. The remaining records are not renumbered, unlike
                    // when fact rows are deleted.
                    ctx.CpVehiclesEmisses.Remove(ctx.CpVehiclesEmisses.Find(cpId));
                    ctx.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                // Replaces the message with that of the second-level inner exception when it
                // exists. The first-level inner exception is passed on.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
        }

        public void CreateOrUpdate(ICpVehiclesEmissData cpData)
        {
            try
            {
                if (string.IsNullOrEmpty(cpData.Id))
                {
                    this.Create(cpData);
                }
                else
                {
                    this.Update(cpData);
                }
            }
            catch (DbEntityValidationException e)
            {
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A uniqueness failure is recognised by UK_CP_VEHICLES_EMISS in the second-level
                // inner message and replaced by a fixed message naming the production territory.
                // Other update errors keep their own message.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_CP_VEHICLES_EMISS") ? "Нарушение уникальности в выбросах передвижными объектами: Производственная территория" : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        private void FillFields(ICpVehiclesEmissData cpData, ref CpVehiclesEmissEntity cpEntity)
        {
            cpEntity.LineNum = cpData.LineNum;
            cpEntity.CObjectId = cpData.CObjectId;
            cpEntity.CpTotalOkatoId = cpData.CpTotalOkatoId;
        }

        public bool IsExist(string cpTotalOkatoId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Tells whether the OKATO total already has any vehicle emission record, going
                // through the CpTotalOkato navigation.
                return ctx.CpVehiclesEmisses.Any(t => t.CpTotalOkato.Id == cpTotalOkatoId);
            }
        }

        public Int16 GetNextLineNum(string cpTotalOkatoId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                var oldq = ctx.CpVehiclesEmisses.Where(t => t.CpTotalOkatoId == cpTotalOkatoId);
                // Returns 1 for an OKATO total with no records, otherwise the highest LineNum plus
                // one, cast to Int16.
                return (Int16)(oldq.Any() ? (oldq.Max(t => t.LineNum) + 1) : 1);
            }
        }


        public T GetCpVehiclesEmiss<T>(string cpId, Func<CpVehiclesEmissEntity, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Find returns null for an unknown id, and that null is handed to the projection.
                var cp = ctx.CpVehiclesEmisses.Find(cpId);
                return projectionMethod(cp);
            }
        }

        public List<T> GetCpVehiclesEmisses<T>(Func<IQueryable<CpVehiclesEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The whole unfiltered set goes to the projection, which can filter, sort and
                // shape it before ToList runs the query.
                return projectionMethod(ctx.CpVehiclesEmisses).ToList();
            }
        }

        public List<T> GetCpVehiclesEmissesByOkato<T>(string cpTotalOkatoId, Func<IQueryable<CpVehiclesEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.CpVehiclesEmisses.Where(t => t.CpTotalOkatoId == cpTotalOkatoId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        public T GetParentCalcPayment<T>(string cpTotalOkatoId, Func<CalcPaymentEntity, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var cp = ctx.CpTotalOkatos.Find(cpTotalOkatoId);
                
                // Projects the CalcPayment of the OKATO total found by id.
                return projectionMethod(cp.CalcPayment);
            }
        }

        public DateTime GetCpBegin(string cpTotalOkatoId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                var cp = ctx.CpTotalOkatos.Find(cpTotalOkatoId);
                var cpt = cp.CalcPayment;
                // A CalcPeriod is built from the parent payment's reporting year and period, and
                // its Begin is returned.
                var eperiod = new CalcPeriod((Int32)cpt.RptYear, cpt.RptPeriod);
                return eperiod.Begin;
            }
        }

        /// <summary>
        /// Пересчитать выборосы
        /// </summary>
        /// <param name="cpVehiclesEmissId"></param>
        public void RecalcFacts(string cpVehiclesEmissId)
        {
            IMainCalc calcMain = Common.CLMain.GetMainCalc();
            // Loads the stored facts into the engine first, so the calculation uses the current
            // Rasx values.
            CLLoadFacts(cpVehiclesEmissId);
            using (var ctx = new MainContext())
            {
                CpVehiclesEmissEntity cpe = ctx.CpVehiclesEmisses.Find(cpVehiclesEmissId);
                // The calculation runs for the whole OKATO total of the record, not for this
                // record alone.
                Common.CLMain.DoCalculation(0, 4, EntityType.EOkato, cpe.CpTotalOkato.Id);
                foreach (var item in cpe.CpVehiclesEmissFacts)
                {
                    // Each fact row finds its engine result by Id, which CLLoadFacts stored as
                    // VEF_ID. CfPa and CfUa come back from the engine and overwrite the stored
                    // values.
                    IVehiclePollution ipvp = calcMain.GetCalculatedData().GetVehiclePollutionById(item.Id);
                    item.NPlataFu = Convert.ToDecimal(ipvp.NPLATA_FU);
                    item.CfFb = Convert.ToDecimal(ipvp.CF_FB);
                    item.CfPa = Convert.ToDecimal(ipvp.CF_PA);
                    item.CfUa = Convert.ToDecimal(ipvp.CF_UA);
                    item.SVEmiss = Convert.ToDecimal(ipvp.S_VEMISS);
                }
                // Change detection is left on in this context, so the fact rows changed above are
                // found and saved.
                ctx.SaveChanges();
            }
        }

        public void CLLoadCalc(string id)
        {
            IMainCalc calcMain = Common.CLMain.GetMainCalc();
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                CpVehiclesEmissEntity cpe = ctx.CpVehiclesEmisses.Find(id);
                // The engine's OKATO entry is used without a null check, so it must already be
                // loaded into the engine.
                ITotalOkato itotalokatoref = calcMain.GetTotalOkatoById(cpe.CpTotalOkato.Id);
                IObjTypeVehicle itypv = itotalokatoref.GetObjTypeVehicleById(id);
                // On first load the vehicle record is added to the engine, keyed in OBT_ID by this
                // record's id.
                if (itypv == null)
                {
                    itypv = itotalokatoref.AddNewObjTypeVehicle();
                    itypv.OBT_ID = id;
                }
                // Without a linked object, the engine entry gets no OBJ_ID and no object is added.
                // CLLoadFacts then sends CfPa and CfUa from the facts instead.
                if (cpe.CObject != null)
                {
                    itypv.OBJ_ID = cpe.CObject.Id;
                    ICObject co = calcMain.GetCObjectById(cpe.CObject.Id);
                    if (co == null)
                    {
                        // A new engine object is created only when none exists. Its fields are
                        // refreshed from the database on every call either way.
                        co = calcMain.AddNewCObject();
                    }
                    co.OBJ_ID = cpe.CObject.Id;
                    co.URBAN_AIR = cpe.CObject.UrbanAir;
                    co.PROTECT_AREA = cpe.CObject.ProtectArea;
                    co.MED_AREA = cpe.CObject.MedArea;
                    co.NORTH_AREA = cpe.CObject.NorthArea;
                    co.BAIKAL_AREA = cpe.CObject.BaikalArea;
                    co.ECODIS_ZONE = cpe.CObject.EcoDisZone;
                }
            }
        }

        public void CLLoadFacts(string id)
        {
            IMainCalc calcMain = Common.CLMain.GetMainCalc(); 
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                CpVehiclesEmissEntity cpe = ctx.CpVehiclesEmisses.Find(id);
                // The vehicle entry is used without a null check, so CLLoadCalc must have added it
                // first.
                IObjTypeVehicle itypv = calcMain.GetTotalOkatoById(cpe.CpTotalOkato.Id).GetObjTypeVehicleById(id);
                // Empties the engine's pollution list before reloading, so deleted facts do not
                // remain and repeated loads add no duplicates.
                while(itypv.GetPollutionCount() > 0)
                {
                    itypv.DeletePollutionById(itypv.GetPollutionByNum(0).VEF_ID);
                }
                foreach (var item in cpe.CpVehiclesEmissFacts)
                {
                    var ppollution = itypv.AddNewVehiclePollution();
                    // VEF_ID carries the fact row Id, which RecalcFacts uses to map results back.
                    ppollution.VEF_ID = item.Id;
                    ppollution.FUEL_ID = item.Fuel.Id;
                    ppollution.RASX = Convert.ToDouble(item.Rasx);
                    // CfPa and CfUa are sent only when no object is linked. With an object they
                    // are not sent, and RecalcFacts later stores whatever the engine returns for
                    // them.
                    if (cpe.CObject == null)
                    {
                        ppollution.CF_PA = Convert.ToDouble(item.CfPa);
                        ppollution.CF_UA = Convert.ToDouble(item.CfUa);
                    }
                }
            }
        }
    }
}
