/*
 * Maintains Poo rows and their two kinds of child rows, fuels and emissions, through MainContext,
 * opening a new context on every call. Reads take a projection from the caller, applied after an
 * optional filter by organization or parent Poo and materialized before the context closes. The
 * parent row is saved through CreateOrUpdate, which routes to Create or Update and copies IPooData
 * onto the entity with FillFields. The child rows have their own create-or-update and delete
 * methods that set foreign keys directly. Each operation saves at once. Database errors are
 * rethrown with the deeper message from the exception chain.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using System.Collections.Generic;
using System.Linq;
using System.Data.Entity;
using System.Data.Entity.Validation;
using System.Data.Entity.Infrastructure;
using System.Data.Entity.Migrations;
using System;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class PooLogic : IPooLogic
    {
        public T GetPoo<T>(string id, Func<PooEntity, T> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                // No entity is changed during these reads, so change detection is disabled to save
                // work.
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Find yields null for an unknown id, and the projection receives that null as is.
                return projectionMethod(ctx.Poos.Find(id));
            }
        }        

        public List<T> GetPoos<T>(Func<IQueryable<PooEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.Poos).ToList<T>();
            }
        }
        public List<T> GetPoosByOrg<T>(string orgId, Func<IQueryable<PooEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // The filter goes through the Organization navigation, so EF turns it into a join
                // in the generated query rather than comparing the OrganizationId column.
                return projectionMethod(ctx.Poos.Where(t => t.Organization.Id == orgId)).ToList<T>();
            }
        }        
        public List<T> GetFuels<T>(string pooId, Func<IQueryable<PooFuelEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                // Only fuel rows whose parent Poo has this id are passed to the projection. An
                // unknown pooId gives an empty list.
                return projectionMethod(ctx.PooFuels.Where(t => t.Poo.Id == pooId)).ToList<T>();
            }
        }
        public List<T> GetEmisses<T>(string pooId, Func<IQueryable<PooEmissEntity>, IQueryable<T>> projectionMethod)
        {
            using (MainContext ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.PooEmisses.Where(t => t.Poo.Id == pooId)).ToList<T>();
            }
        }

        public string CreateOrUpdateFuel(string id, string pooId, string fuelId, decimal? value)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    PooFuelEntity entity;
                    // Only null means a new row. An empty string is treated as an existing key,
                    // unlike CreateOrUpdate, which checks IsNullOrEmpty.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        entity = new PooFuelEntity { Id = id };
                        ctx.PooFuels.Add(entity);
                    }
                    else
                    {
                        // If no row has this id, entity is null and the assignments below throw.
                        // The last catch then rewraps the error.
                        entity = ctx.PooFuels.Find(id);
                    }
                    // Parent and fuel are linked by setting their key columns, so neither related
                    // entity has to be loaded.
                    entity.PooId = pooId;
                    entity.FuelId = fuelId;
                    entity.Value = value;
                    ctx.SaveChanges();
                }
                // Returns the generated key for a new row or the caller's key for an existing one,
                // so the caller can keep editing the same row.
                return id;
            }
            catch (DbUpdateException e)
            {
                // The message two levels down the inner chain is preferred when present, otherwise
                // the outer message. The original first inner exception is kept as the cause.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                // The replacement carries the message and e's inner exception, not e itself.
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void DeleteFuel(string Id)
        {
            using (MainContext ctx = new MainContext())
            {
                try
                {
                    // The try sits inside the using so that the context is still alive when the
                    // catch builds its exception.
                    ctx.PooFuels.Remove(ctx.PooFuels.Find(Id));
                    ctx.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    // The context is passed to PelveRelDbException before the using block disposes
                    // it.
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, ctx);
                }
                catch (Exception e)
                {
                    // Non-database failures, such as an unknown id, come back as a plain
                    // Exception.
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }

        public string CreateOrUpdateEmiss(string id, string pooId, string orgPolId, decimal? value, decimal? power)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    PooEmissEntity entity;
                    // The same null-only rule as for fuels decides between insert and update.
                    if (id == null)
                    {
                        id = Common.NewGuid();
                        entity = new PooEmissEntity { Id = id };
                        ctx.PooEmisses.Add(entity);
                    }
                    else
                    {
                        entity = ctx.PooEmisses.Find(id);
                    }
                    // The emission row points at an organization pollutant record, not at a
                    // pollutant directly. Value and Power are nullable and stored as given,
                    // including null.
                    entity.PooId = pooId;
                    entity.OrgPollutantId = orgPolId;
                    entity.Value = value;
                    entity.Power = power;
                    // A single SaveChanges either inserts the new row or updates the tracked one.
                    ctx.SaveChanges();
                }
                return id;
            }
            catch (DbUpdateException e)
            {
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
            catch (Exception e)
            {
                throw new Exception(e.Message, e.InnerException);
            }
        }

        public void DeleteEmiss(string Id)
        {
            using (MainContext ctx = new MainContext())
            {
                try
                {
                    // Uses the same pattern as DeleteFuel, wrapping database errors together with
                    // the live context.
                    ctx.PooEmisses.Remove(ctx.PooEmisses.Find(Id));
                    ctx.SaveChanges();
                }
                catch (DbUpdateException e)
                {
                    // The context is passed to PelveRelDbException before the using block disposes
                    // it.
                    throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, ctx);
                }
                catch (Exception e)
                {
                    // This exception keeps only e's inner exception, not e.
                    throw new Exception(e.Message, e.InnerException);
                }
            }
        }

        public void Create(IPooData pooData)
        {
            using (MainContext ctx = new MainContext())
            {
                PooEntity pooEntity = new PooEntity();
                FillFields(pooData, ref pooEntity, ctx);
                ctx.Poos.Add(pooEntity);
                ctx.SaveChanges();
            }
        }
        
	    public void Update(string id, IPooData pooData)
        {
            using (MainContext ctx = new MainContext())
            {
                PooEntity pooEntity = ctx.Poos.Find(id);
                FillFields(pooData, ref pooEntity, ctx);
                ctx.SaveChanges();
            }
        }

        public string CreateOrUpdate(string id, IPooData pooData)
        {
            try
            {
                if (String.IsNullOrEmpty(id))
                {
                    // The key is written into pooData because FillFields copies pooData.Id onto
                    // the entity, and this key is the value returned.
                    pooData.Id = Common.NewGuid();
                    Create(pooData);
                }
                else
                {
                    Update(id, pooData);
                }
                return pooData.Id;
            }
            catch (DbEntityValidationException e)
            {
                // Only the first error of the first invalid entity survives as the message. The
                // catch below does not intercept it.
                throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message);
            }
            catch (Exception e)
            {
                // Everything else is reduced to a plain Exception with only the original message.
                throw new Exception(e.Message);
            }
        }
        
        public void Delete(string id)
        {
            try
            {
                using (MainContext ctx = new MainContext())
                {
                    // This removes only the Poo row itself. Whether linked fuel and emission rows
                    // block it depends on the database, and such a failure reaches the catch
                    // below.
                    ctx.Poos.Remove(ctx.Poos.Find(id));
                    ctx.SaveChanges();
                }
            }
            catch (DbUpdateException e)
            {
                // Same message choice as the other delete paths, but without the context.
                throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
            }
        }

        /// <summary>
        /// Заполнить поля PooEntity из шаблона
        /// </summary>
        /// <param name="pooData"></param>
        /// <param name="pooEntity"></param>
        private void FillFields(IPooData pooData, ref PooEntity pooEntity, MainContext mainContext)
        {
            // Every scalar field is overwritten, including the key, so a null property in pooData
            // clears the matching column.
            pooEntity.Id = pooData.Id;
            pooEntity.OrganizationId = pooData.OrgId;
            pooEntity.CObjectId = pooData.CObjectId;
            pooEntity.OkatoId = pooData.OkatoId;
            pooEntity.OkvedId = pooData.OkvedId;
            pooEntity.GasCleanId = pooData.GasCleanId;

            pooEntity.Type = pooData.Type;
            pooEntity.Process = pooData.Process;
            pooEntity.Note = pooData.Note;

            pooEntity.Lat = pooData.Lat;
            pooEntity.Lon = pooData.Lon;
            pooEntity.AddrIndex = pooData.AddrIndex;
            pooEntity.Address = pooData.Address;
            pooEntity.AddrStreet = pooData.AddrStreet;
            pooEntity.Num = pooData.Num;

            pooEntity.Height = pooData.Height;
            pooEntity.Square = pooData.Square;
            pooEntity.Diameter = pooData.Diameter;
            pooEntity.Area = pooData.Area;
            pooEntity.Speed = pooData.Speed;
            pooEntity.VolumeWaste = pooData.VolumeWaste;
            pooEntity.GasTemp = pooData.GasTemp;

            pooEntity.CleanName = pooData.CleanName;
            pooEntity.CleanPower = pooData.CleanPower;
            pooEntity.CleanEfficiency = pooData.CleanEfficiency;
            pooEntity.Repair = pooData.Repair;

            pooEntity.Count = pooData.Count;
            pooEntity.MovType = pooData.MovType;
            pooEntity.MovNum = pooData.MovNum;
            pooEntity.EcoClass = pooData.EcoClass;
            // Value from the data object is stored in the PngValue column.
            pooEntity.PngValue = pooData.Value;
            pooEntity.CO2Emiss = pooData.CO2Emiss;
        }
    }
}
