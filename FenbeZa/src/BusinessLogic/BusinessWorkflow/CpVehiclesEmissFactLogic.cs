/*
 * Keeps the fact rows of a vehicle emission record in the database through Entity Framework, and
 * fills their computed fields from the CLMain calculation engine. CreateOrUpdate picks Create or
 * Update by whether Id is empty, and rethrows database errors with shorter messages. Create
 * appends a row after the highest LineNum of its parent, and Delete closes the gap by moving later
 * rows down by one. Each method opens and disposes its own MainContext, so no entity is shared
 * between calls. CalcSVEmiss works on engine state alone: it clears the parent's pollution list,
 * adds one entry from the data object, runs the calculation and copies the results back onto that
 * object without saving.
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
    public class CpVehiclesEmissFactLogic : ICpVehiclesEmissFactLogic
    {
        /// <summary>
        /// Routes to Create when Id is null or empty and to Update otherwise. After a successful
        /// Create, the data object holds the new Id and LineNum, so the caller can keep using it.
        /// </summary>
        public void CreateOrUpdate(ICpVehiclesEmissFactData cpFactData)
        {
            try
            {
                if (string.IsNullOrEmpty(cpFactData.Id))
                {
                    this.Create(cpFactData);
                }
                else
                {
                    this.Update(cpFactData);
                }
            }
            catch (DbEntityValidationException e)
            {
                // Rethrows with the message of the first validation error of the first entity when
                // there is one, otherwise with the original message. The inner exception is passed
                // on.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
            }
            catch (DbUpdateException e)
            {
                // A uniqueness failure is recognised by the constraint name
                // UK_CP_VEHICLES_EMISS_FACT in the second-level inner exception message. It is
                // replaced by a fixed message naming the fuel type. Any other update error keeps
                // its own message.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_CP_VEHICLES_EMISS_FACT") ? "Нарушение уникальности в выбросах передвижными объектами: Вид топлива. Изменение будет отменено." : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                // Any other failure is rethrown as a plain Exception with the same message and
                // inner exception, so callers see only the base type.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void Create(ICpVehiclesEmissFactData cpFactData)
        {
            using (var ctx = new MainContext())
            {
                // The parent link is set only here, not in FillFields, so Update can never move a
                // fact row to another parent.
                var cpfact = new CpVehiclesEmissFactEntity() { Id = Common.NewGuid(), CpVehiclesEmissId = cpFactData.CpVehiclesEmissId };
                cpFactData.LineNum = this.GetNextLineNum(cpFactData.CpVehiclesEmissId);
                this.FillFields(cpFactData, ref cpfact);
                ctx.CpVehiclesEmissFacts.Add(cpfact);
                ctx.SaveChanges();
                // Id is copied back only after SaveChanges succeeds, so a failed insert leaves Id
                // empty and a later CreateOrUpdate tries Create again.
                cpFactData.Id = cpfact.Id;
            }
        }

        public void Update(ICpVehiclesEmissFactData cpFactData)
        {
            using (var ctx = new MainContext())
            {
                // FillFields overwrites LineNum as well, so the data object must carry the row's
                // current LineNum.
                var cpfact = ctx.CpVehiclesEmissFacts.Find(cpFactData.Id);
                this.FillFields(cpFactData, ref cpfact);
                ctx.SaveChanges();
            }
        }

        public void Delete(string cpFactId)
        {
            using (var ctx = new MainContext())
            {
                var delobj = ctx.CpVehiclesEmissFacts.Find(cpFactId);
                var upd = ctx.CpVehiclesEmissFacts.Where(t => t.CpVehiclesEmissId == delobj.CpVehiclesEmissId && t.LineNum > delobj.LineNum);
                foreach (var item in upd)
                {
                    item.LineNum -= 1;
                }

                ctx.CpVehiclesEmissFacts.Remove(delobj);
                // The renumbering and the removal are saved in one SaveChanges call.
                ctx.SaveChanges();
            }
        }

        private void FillFields(ICpVehiclesEmissFactData cpFactData, ref CpVehiclesEmissFactEntity factEntity)
        {
            factEntity.LineNum = cpFactData.LineNum;
            // A missing Rasx is stored as zero. The other values are copied as they are, nulls
            // included.
            factEntity.Rasx = cpFactData.Rasx ?? 0M;
            factEntity.NPlataFu = cpFactData.NPlataFu;
            factEntity.CfFb = cpFactData.CfFb;
            factEntity.CfPa = cpFactData.CfPa;
            factEntity.CfUa = cpFactData.CfUa;
            factEntity.SVEmiss = cpFactData.SVEmiss;
            factEntity.FuelId = cpFactData.FuelId;
            factEntity.UnitMeasureId = cpFactData.UnitMeasureId;
        }

        public List<T> GetCpVehiclesEmissFacts<T>(string CpVehiclesEmissId, Func<IQueryable<CpVehiclesEmissFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                // Change detection is switched off because this context only reads.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The projection runs before the context is disposed, so it can use navigation
                // properties such as Fuel. Rows are sorted by fuel name here and by LineNum in the
                // OKATO query below.
                return projectionMethod(ctx.CpVehiclesEmissFacts.Where(t => t.CpVehiclesEmissId == CpVehiclesEmissId).OrderBy(t => t.Fuel.Name)).ToList();
            }
        }

        public List<T> GetCpVehiclesEmissFactsByOkato<T>(string okatoId, Func<IQueryable<CpVehiclesEmissFactEntity>, IQueryable<T>> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Selects the facts of every vehicle record under one OKATO total through the
                // parent navigation.
                return projectionMethod(ctx.CpVehiclesEmissFacts.Where(t => t.CpVehiclesEmiss.CpTotalOkatoId == okatoId).OrderBy(t => t.LineNum)).ToList();
            }
        }

        public Int16 GetNextLineNum(string cpVehiclesEmissId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;

                var oldq = ctx.CpVehiclesEmissFacts.Where(t => t.CpVehiclesEmissId == cpVehiclesEmissId);
                // Returns 1 when the parent has no rows, otherwise the highest LineNum plus one,
                // cast to Int16.
                return (Int16)(oldq.Any() ? (oldq.Max(t => t.LineNum) + 1) : 1);
            }
        }

        public T GetUnitMeasure<T>(string FuelId, Func<UnitMeasureEntity, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Takes the first FuelPays row for the fuel, in no set order, and projects its
                // UnitMeasure.
                var fp = ctx.FuelPays.FirstOrDefault(t => t.FuelId == FuelId);
                return projectionMethod(fp.UnitMeasure);
            }
        }

        public void CalcSVEmiss(ICpVehiclesEmissFactData f)
        {
            // Without a fuel nothing is computed, and the data object keeps its values.
            if (f.FuelId == null)
                return;

            IMainCalc calcMain = Common.CLMain.GetMainCalc();
            IObjTypeVehicle ityp = calcMain.GetObjTypeVehicleById(f.CpVehiclesEmissId);
            // Deletes entry 0 until none remain, so the calculation sees only the entry added
            // below.
            while (ityp.GetPollutionCount() > 0)
            {
                ityp.DeletePollutionById(ityp.GetPollutionByNum(0).VEF_ID);
            }


            var ppollution = ityp.AddNewVehiclePollution();
            ppollution.FUEL_ID = f.FuelId;
            // Only FUEL_ID, RASX, CF_PA and CF_UA are sent to the engine, converted to double.
            ppollution.RASX = Convert.ToDouble(f.Rasx);
            ppollution.CF_PA = Convert.ToDouble(f.CfPa);
            ppollution.CF_UA = Convert.ToDouble(f.CfUa);
            // Passes the fact's Id, which is still empty for a row not yet saved.
            Common.CLMain.DoCalculation(0, 4, EntityType.EPollution, f.Id);

            // Reads the result at index 0 at every level of the calculated data.
            var fct = calcMain.GetCalculatedData().GetTotalOkatoByNum(0).GetObjTypeVehicleByNum(0).GetPollutionByNum(0);
            // Results go onto the data object only, and nothing is saved here. CfEsEm is set, but
            // FillFields does not store it.
            f.NPlataFu = Convert.ToDecimal(fct.NPLATA_FU);
            f.CfEsEm = Convert.ToDecimal(fct.CF_ES_EM);
            f.CfFb = Convert.ToDecimal(fct.CF_FB);
            f.SVEmiss = Convert.ToDecimal(fct.S_VEMISS);
        }
    }
}
