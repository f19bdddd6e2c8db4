/*
 * Reads and writes an organization and its child records (OKVED links, pollutants, specific
 * emissions, production volumes, fuel sulfur data, temporary waste sites) through Entity
 * Framework. Every method that touches data opens its own MainContext and disposes it before
 * returning, so no state is shared between calls. Readers turn off change detection, pass a
 * caller-supplied projection over a pre-filtered query, and materialize it with ToList while the
 * context is still open. Writers choose create or update by whether an id is null, take new ids
 * from Common.NewGuid, copy fields, call SaveChanges and usually return the id. Database errors
 * are rethrown with the innermost message, or with a fixed Russian text when a known constraint
 * name appears.
 */
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using System;
using System.Data.Entity.Infrastructure;
using System.Data.Entity;
using System.Data.Entity.Validation;
using FenbeZa.BusinessLayer.ApplicationFacade;
using DalsaZo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
	/// <summary>
	/// Has no fields, so one instance can serve any number of calls; all persistence state lives in
	/// the per-call context.
	/// </summary>
	public class OrganizationLogic : IOrganizationLogic
	{
		#region Организация
		#region Организация 11.04
		/// <summary>
		/// Организации/и
		/// </summary>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetOrganizations<T>(Func<IQueryable<OrganizationEntity>, IQueryable<T>> projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				// Read-only path: nothing is saved, so skipping the automatic scan of tracked
				// entities costs nothing and saves work.
				context.Configuration.AutoDetectChangesEnabled = false;
				// The projection receives an IQueryable, so any Where or Select it adds is
				// translated to SQL instead of running in memory.
				var organizationsQuery = projectionMethod(context.Organizations);

				// ToList must run inside the using block; an unevaluated query returned from here
				// would run against a context that has already been disposed.
				return organizationsQuery.ToList();
			}
		}
		/// <summary>
		/// Организация
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public T GetOrganization<T>(string orgId, Func<OrganizationEntity, T> projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// Find checks the context's tracked entities first, then the database, and gives
				// null when no row has the key; the projection gets that null and must handle it.
				return projectionMethod(context.Organizations.Find(orgId));
			}
		}

		/// <summary>
		/// ОКВЭДы организации
		/// </summary>
		/// <param name="orgId">Id организации</param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetOkveds<T>(string orgId, Func<IQueryable<OrgOkvedEntity>, IQueryable<T>> projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// The organization filter is applied before the caller's projection, so the
				// projection can narrow the result but cannot reach rows of another organization.
				var dataQuery = projectionMethod(context.OrgOkveds.Where(t => t.OrganizationId == orgId));

				return dataQuery.ToList();
			}
		}
		/// <summary>
		/// Сведения о ЗВ
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetPollutionsOrWastes<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// Returns pollutants of all three kinds together, ordered by NoneFKKOName; a
				// projection that sorts again replaces this order.
				var polOrOtkQuery =
					projectionMethod(context.OrgPollutants.Where(o => o.OrganizationId == orgId).
						OrderBy(b => b.NoneFKKOName));

				return polOrOtkQuery.ToList();
			}
		}
		/// <summary>
		/// Атмосферное ЗВ
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetOrgAeroPollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var polOrOtkQuery =
					projectionMethod(context.OrgPollutants.Where(o => o.OrganizationId == orgId && o.Kind == 1));

				return polOrOtkQuery.ToList();
			}
		}

		/// <summary>
		/// Водное ЗВ
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetOrgAquaPollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var polOrOtkQuery =
					projectionMethod(context.OrgPollutants.Where(o => o.OrganizationId == orgId && o.Kind == 2));

				return polOrOtkQuery.ToList();
			}
		}

		/// <summary>
		/// ОТХ, используемые в качестве ЗВ
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetOrgWastePollutant<T>(string orgId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var polOrOtkQuery =
					projectionMethod(context.OrgPollutants.Where(o => o.OrganizationId == orgId && o.Kind == 3));

				return polOrOtkQuery.ToList();
			}
		}

		/// <summary>
		/// Удельные выбросы
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetSpecificEmiss<T>(string orgId, Func<IQueryable<SpecificEmissEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var dataQuery =
					projectionMethod(context.SpecificEmisses.Where(o => o.OrganizationId == orgId));

				return dataQuery.ToList();
			}
		}

		/// <summary>
		/// Объемы производства
		/// </summary>
		/// <param name="id"></param>
		/// <param name="type">orgId = 1; cobjId = 2</param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetProductionValue<T>(string id, byte type, Func<IQueryable<ProductionValueEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// The choice of column is part of the expression sent to the database. Type 1
				// compares OrganizationId; any other value compares CObjectId. For example, type 2
				// with id "X" returns rows whose CObjectId is "X", whatever their OrganizationId
				// holds.
				var dataQuery =
					projectionMethod(context.ProductionValues.Where(o => (type == (byte)1 ? o.OrganizationId : o.CObjectId) == id));

				return dataQuery.ToList();
			}
		}

		/// <summary>
		/// Сера в топливе
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetFuelSulfur<T>(string orgId, Func<IQueryable<FuelSulfurEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var dataQuery =
					projectionMethod(context.FuelSulfurs.Where(o => o.OrganizationId == orgId));

				return dataQuery.ToList();
			}
		}

		/// <summary>
		/// Объекты временного размещения отходов
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetObjWastes<T>(string orgId, Func<IQueryable<RptObjWasteEntity>, IQueryable<T>>
			projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				var dataQuery =
					projectionMethod(context.RptObjWastes.Where(o => o.OrganizationId == orgId));

				return dataQuery.ToList();
			}
		}

		/// <summary>
		/// ЗВ выделяющиеся в процессе деятельности объекта
		/// </summary>
		/// <param name="rptObjWsateId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public List<T> GetObjWasteOrgPols<T>(string rptObjWsateId, Func<IQueryable<OrgPollutantEntity>, IQueryable<T>> projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// The navigation collection is not a database query, so AsQueryable wraps it for
				// LINQ to Objects and the projection runs in memory. If no waste site has this id,
				// Find returns null and reading OrgPollutants throws.
				var dataList = context.RptObjWastes.Find(rptObjWsateId).OrgPollutants.AsQueryable();

				var dataQuery =
					projectionMethod(dataList);

				return dataQuery.ToList();
			}
		}

		/// <summary>
		/// ЗВ выделяющиеся в процессе деятельности объекта
		/// </summary>
		/// <param name="polId"></param>
		/// <param name="projectionMethod"></param>
		/// <returns></returns>
		public T GetOrgWastePol<T>(string polId, Func<OrgPollutantEntity, T> projectionMethod)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				return
					projectionMethod(context.OrgPollutants.Find(polId));
			}
		}

		public byte? GetOrgWastePollutantWSType(string polId)
		{
			using (MainContext context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;

				// WSType is the column CreateOrUpdateWaste fills from the pollutant's Class.
				return context.OrgPollutants.Find(polId).WSType;
			}
		}
		#endregion


		/// <summary>
		/// Entry point for saving organization details. After a successful create, orgData.Id holds
		/// the new key.
		/// </summary>
		public void CreateOrUpdate(IOrganizationData orgData)
		{
			try
			{
				// Both null and an empty string count as "not saved yet".
				if (string.IsNullOrEmpty(orgData.Id))
				{
					this.Create(orgData);
				}
				else
				{
					this.Update(orgData);
				}
			}
			catch (DbEntityValidationException e)
			{
				// Reduces the validation failure to the message of the first error of the first
				// failing entity, so the caller gets one readable line instead of the generic
				// summary.
				throw new DbEntityValidationException(e.EntityValidationErrors.First() != null && e.EntityValidationErrors.First().ValidationErrors.First() != null ? e.EntityValidationErrors.First().ValidationErrors.First().ErrorMessage : e.Message, e.InnerException);
			}
			catch (Exception e)
			{
				// Rethrows with the same message and the same inner exception, so callers above
				// this layer deal with a plain Exception.
				throw new Exception(e.Message, e.InnerException);
			}
		}

		public void Create(IOrganizationData orgData)
		{
			using (var context = new MainContext())
			{
				// The key is made on the client before the insert, so it is known without reading
				// it back from the database.
				var newOrgEntity = new OrganizationEntity
				{
					Id = Common.NewGuid()
				};
				this.FillFields(orgData, ref newOrgEntity);
				context.Organizations.Add(newOrgEntity);
				context.SaveChanges();
				// Writes the key back to the caller's object, so a later CreateOrUpdate with the
				// same object updates that row instead of inserting another.
				orgData.Id = newOrgEntity.Id;
			}
		}

		public void Update(IOrganizationData orgData)
		{
			using (var context = new MainContext())
			{
				// Change detection stays on in writers: SaveChanges relies on it to notice the
				// property values FillFields assigns to this tracked entity.
				var orgFromBase = context.Organizations.Find(orgData.Id);
				this.FillFields(orgData, ref orgFromBase);
				context.SaveChanges();
			}
		}

		public void Delete(string orgId)
		{
			using (var context = new MainContext())
			{
				try
				{
					// Only pollutants and production values of the organization are removed, in
					// the same SaveChanges as the organization itself. Any other rows that
					// reference it stay as they are.
					context.OrgPollutants.RemoveRange(context.OrgPollutants.Where(o => o.OrganizationId == orgId));
					context.ProductionValues.RemoveRange(context.ProductionValues.Where(t => t.OrganizationId == orgId));
					context.Organizations.Remove(context.Organizations.Find(orgId));
					context.SaveChanges();
				}
				catch (DbUpdateException exp)
				{
					// The provider's error is usually nested two levels below DbUpdateException,
					// so that message is used when present. The context is passed along with the
					// original exception.
					throw new PelveRelDbException(exp.InnerException != null && exp.InnerException.InnerException != null ? exp.InnerException.InnerException.Message : exp.Message, exp, context);
				}
			}
		}

		/// <summary>
		/// With okvedOldId null, the pair (orgId, okvedId) is added, or its IsMain flag is updated
		/// if the pair already exists. Otherwise the old pair is removed and the new pair added,
		/// which changes a link's OKVED without updating a key.
		/// </summary>
		public void CreateOrUpdateOkved(string orgId, string okvedId, string okvedOldId, bool IsMain)
		{
			using (var context = new MainContext())
			{
				if (okvedOldId == null)
				{
					var organizationOkvedsFromBase =
						context.OrgOkveds.FirstOrDefault(t => t.OrganizationId == orgId && t.OkvedId == okvedId);
					if (organizationOkvedsFromBase == null)
					{
						context.OrgOkveds.Add(new OrgOkvedEntity
						{
							OrganizationId = orgId,
							OkvedId = okvedId,
							IsMain = IsMain
						});
					}
					else
					{
						organizationOkvedsFromBase.IsMain = IsMain;
					}
				}
				else
				{
					// First throws when the organization has no link to okvedOldId, and nothing is
					// saved.
					context.OrgOkveds.Remove(context.OrgOkveds.First(t => t.OrganizationId == orgId && t.OkvedId == okvedOldId));
					context.OrgOkveds.Add(new OrgOkvedEntity
					{
						OrganizationId = orgId,
						OkvedId = okvedId,
						IsMain = IsMain
					});
				}

				//Deciding active okved.
				var organizationOkvedFromBase =
					context.OrgOkveds.FirstOrDefault(t => t.OrganizationId == orgId && t.OkvedId != okvedId && t.IsMain);
				// This query reads the database, so it finds a saved main link other than okvedId.
				// Example: A is main and B is saved with IsMain true, so A is set to false and
				// both changes commit in the one SaveChanges. Only the first such link is demoted.
				if (IsMain && organizationOkvedFromBase != null)
				{
					organizationOkvedFromBase.IsMain = false;
				}

				context.SaveChanges();
			}
		}

		public void DeleteOkved(string orgId, string okvedId)
		{
			try
			{
				using (var context = new MainContext())
				{
					// First throws InvalidOperationException when the link is absent; the general
					// catch below rethrows it as Exception.
					context.OrgOkveds.Remove(
							context.OrgOkveds.First(t => t.OrganizationId == orgId && t.OkvedId == okvedId));

					context.SaveChanges();
				}
			}
			catch (DbUpdateException e)
			{
				// Same unwrapping as elsewhere: the message two levels down when it exists,
				// otherwise the top message.
				throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e.InnerException);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message, e.InnerException);
			}
		}
		#endregion

		#region приватные методы
		/// <summary>
		/// Copies organization attributes from the data object onto the entity. The key is not
		/// copied, so an update can never change which row it edits. ParentOrganizationId maps to
		/// ParentId.
		/// </summary>
		private void FillFields(IOrganizationData orgData, ref OrganizationEntity orgEntity)
		{
			orgEntity.Fname = orgData.Fname;
			orgEntity.Sname = orgData.Sname;
			orgEntity.AcsubDoc = orgData.AcsubDoc;
			orgEntity.AddfIndex = orgData.AddfIndex;
			orgEntity.AddjIndex = orgData.AddjIndex;
			orgEntity.AddrFact = orgData.AddrFact;
			orgEntity.AddfStreet = orgData.AddfStreet;
			orgEntity.AddrJur = orgData.AddrJur;
			orgEntity.CurrAcc = orgData.CurrAcc;
			orgEntity.ChiefPost = orgData.ChiefPost;
			orgEntity.PhoneChief = orgData.PhoneChief;
			orgEntity.Ogrn = orgData.Ogrn;
			orgEntity.OkatoJurId = orgData.OkatoJurId;
			orgEntity.OkatoPhisId = orgData.OkatoPhisId;
			orgEntity.Okpo = orgData.Okpo;
			orgEntity.KorrAcc = orgData.KorrAcc;
			orgEntity.Kpp = orgData.Kpp;
			orgEntity.Acntg = orgData.Acntg;
			orgEntity.AddjStreet = orgData.AddjStreet;
			orgEntity.PhoneAcntg = orgData.PhoneAcntg;
			orgEntity.Phone = orgData.Phone;
			orgEntity.OrgScale = orgData.OrgScale;
			orgEntity.Fax = orgData.Fax;
			orgEntity.Findivid = orgData.Findivid;
			orgEntity.Email = orgData.Email;
			orgEntity.RegDate = orgData.RegDate;
			orgEntity.Inn = orgData.Inn;
			orgEntity.ChsubDoc = orgData.ChsubDoc;
			orgEntity.Chief = orgData.Chief;
			orgEntity.SepDivision = orgData.SepDivision;
			orgEntity.Bank = orgData.Bank;
			orgEntity.Bic = orgData.Bic;
			orgEntity.ParentId = orgData.ParentOrganizationId;
			orgEntity.WsIndType = orgData.WsIndType;
			orgEntity.EgrulipNum = orgData.EgrulipNum;
			orgEntity.EgrulipDate = orgData.EgrulipDate;
			orgEntity.Iski = orgData.Iski;
			orgEntity.OkopfId = orgData.OkopfId;
			orgEntity.Manufacturer = orgData.Manufacturer;
			orgEntity.Importer = orgData.Importer;
			orgEntity.UnionId = orgData.UnionId;
			orgEntity.EntryDate = orgData.EntryDate;
		}
		#endregion


		#region Атмосферные ЗВ
		/// <summary>
		/// 
		/// </summary>
		/// <param name="orgId"></param>
		/// <param name="aeroPol"></param>
		/// <returns></returns>
		public string CreateOrUpdateAeroOrgPollutant(string orgId, IPollutant aeroPol)
		{
			// Returns the pollutant's id, newly made or existing, so the caller can refer to the
			// saved row.
			try
			{
				OrgPollutantEntity orgPollutantEntity;


				using (var context = new MainContext())
				{
					// A non-null Id means update. If Find returns null for it, FillAeroFields
					// receives null and throws.
					if (aeroPol.Id != null)
					{
						orgPollutantEntity = context.OrgPollutants.Find(aeroPol.Id);
						this.FillAeroFields(orgId, aeroPol, ref orgPollutantEntity);
					}
					else
					{
						// The new id is also written to the caller's aeroPol, so the returned
						// value and the object agree.
						aeroPol.Id = Common.NewGuid();
						orgPollutantEntity = new OrgPollutantEntity { Id = aeroPol.Id };
						this.FillAeroFields(orgId, aeroPol, ref orgPollutantEntity);
						context.OrgPollutants.Add(orgPollutantEntity);
					}
					context.SaveChanges();
				}

				return aeroPol.Id;
			}
			catch (DbUpdateException e)
			{
				// A violation of the UK_ORG_POLLUTANT constraint becomes the message that a
				// pollutant with this code and name already exists. Any other failure keeps its
				// top-level message.
				throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_ORG_POLLUTANT") ? "Уже есть ЗВ с таким кодом и наименованием." : e.Message, e.InnerException);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// Kind is always forced to 1, which keeps the row visible to GetOrgAeroPollutant even when
		/// it is updated. PolName is trimmed, so it must not be null. Pol913Id is stored in
		/// Aero2016Id.
		/// </summary>
		private void FillAeroFields(string orgId, IPollutant aeroPol,
			ref OrgPollutantEntity orgPollutantEntity)
		{
			orgPollutantEntity.OrganizationId = orgId;
			orgPollutantEntity.AeroPollutionId = aeroPol.PolId;
			orgPollutantEntity.AeroPollution344Id = aeroPol.Pol344Id;
			orgPollutantEntity.Aero2016Id = aeroPol.Pol913Id;
			orgPollutantEntity.NDate = aeroPol.Date;
			orgPollutantEntity.WType = aeroPol.Class;
			orgPollutantEntity.NoneFKKOName = aeroPol.PolName.Trim();
			orgPollutantEntity.Kind = (byte)1;
		}
		#endregion

		#region Водные ЗВ

		/// <summary>
		/// Same flow as CreateOrUpdateAeroOrgPollutant, but FillAquaFields writes the aqua columns
		/// and Kind 2.
		/// </summary>
		public string CreateOrUpdateAquaOrgPollutant(string orgId, IPollutant aquaPol)
		{
			try
			{
				OrgPollutantEntity orgPollutantEntity;

				using (var context = new MainContext())
				{
					if (aquaPol.Id != null)
					{
						orgPollutantEntity = context.OrgPollutants.Find(aquaPol.Id);
						this.FillAquaFields(orgId, aquaPol, ref orgPollutantEntity);
					}
					else
					{
						aquaPol.Id = Common.NewGuid();
						orgPollutantEntity = new OrgPollutantEntity { Id = aquaPol.Id };
						this.FillAquaFields(orgId, aquaPol, ref orgPollutantEntity);
						context.OrgPollutants.Add(orgPollutantEntity);
					}

					context.SaveChanges();
				}

				return aquaPol.Id;
			}
			catch (DbUpdateException e)
			{
				throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_ORG_POLLUTANT") ? "Уже есть ЗВ с таким кодом и наименованием." : e.Message, e.InnerException);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message, e.InnerException);
			}
		}
		/// <summary>
		/// Forces Kind 2 and trims PolName, so a null name throws. Pol913Id goes to Aqua2016Id.
		/// </summary>
		private void FillAquaFields(string orgId, IPollutant aquaPol,
			ref OrgPollutantEntity orgPollutantEntity)
		{
			orgPollutantEntity.OrganizationId = orgId;
			orgPollutantEntity.AquaPollutionId = aquaPol.PolId;
			orgPollutantEntity.AquaPollution344Id = aquaPol.Pol344Id;
			orgPollutantEntity.Aqua2016Id = aquaPol.Pol913Id;
			orgPollutantEntity.NDate = aquaPol.Date;
			orgPollutantEntity.WType = aquaPol.Class;
			orgPollutantEntity.NoneFKKOName = aquaPol.PolName.Trim();
			orgPollutantEntity.Kind = (byte)2;
		}
		#endregion

		#region Удельные выбросы
		/// <summary>
		/// A new entity is added before its fields are set; this order is allowed because the
		/// values are only read at SaveChanges. Returns the new or given id.
		/// </summary>
		public string CreateOrUpdateSpecificEmiss(string id, string orgId, string orgPold, string okvedId, decimal? poo)
		{
			try
			{
				SpecificEmissEntity specificEmissEntity;
				using (var context = new MainContext())
				{
					if (id == null)
					{
						id = Common.NewGuid();
						specificEmissEntity = new SpecificEmissEntity { Id = id };
						context.SpecificEmisses.Add(specificEmissEntity);
					}
					else
					{
						specificEmissEntity = context.SpecificEmisses.Find(id);
					}
					specificEmissEntity.OrganizationId = orgId;
					specificEmissEntity.OrgPollutantId = orgPold;
					specificEmissEntity.OkvedId = okvedId;
					specificEmissEntity.Poo = poo;

					context.SaveChanges();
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
		#endregion

		#region Объемы производства
		/// <summary>
		/// 
		/// </summary>
		/// <param name="oId">Id орг-ции или Id объекта</param>
		/// <param name="type">orgId = 1; cobjId = 2</param>
		/// <param name="id"></param>
		/// <param name="okpdId"></param>
		/// <param name="value"></param>
		/// <param name="UnitMeasureId"></param>
		/// <param name="projValue"></param>
		/// <param name="ProjUMId"></param>
		/// <returns></returns>
		public string CreateOrUpdateProductionValue(string oId, byte type, string id, string okpdId, decimal? value, string UnitMeasureId, decimal? projValue, string ProjUMId)
		{
			try
			{
				ProductionValueEntity productionValueEntity;
				using (var context = new MainContext())
				{
					if (id == null)
					{
						id = Common.NewGuid();
						productionValueEntity = new ProductionValueEntity { Id = id };
						context.ProductionValues.Add(productionValueEntity);
					}
					else
					{
						productionValueEntity = context.ProductionValues.Find(id);
					}

					// Only one owner column is written. On update the other column keeps whatever
					// it held before.
					if (type == (byte)1)
						productionValueEntity.OrganizationId = oId;
					else
						productionValueEntity.CObjectId = oId;
					productionValueEntity.OkpdId = okpdId;
					productionValueEntity.Value = value;
					productionValueEntity.UnitMeasureId = UnitMeasureId;
					productionValueEntity.ProjValue = projValue;
					productionValueEntity.ProjUMId = ProjUMId;

					context.SaveChanges();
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
		#endregion

		#region Сера в топливе
		/// <summary>
		/// Same create-or-update pattern as CreateOrUpdateSpecificEmiss. Sulfur, heat and ware may
		/// each be null.
		/// </summary>
		public string CreateOrUpdateFuelSulfur(string id, string orgId, string fuelId, decimal? sulfur, decimal? heat, decimal? ware)
		{
			try
			{
				FuelSulfurEntity fuelSulfurEntity;
				using (var context = new MainContext())
				{
					if (id == null)
					{
						id = Common.NewGuid();
						fuelSulfurEntity = new FuelSulfurEntity { Id = id };
						context.FuelSulfurs.Add(fuelSulfurEntity);
					}
					else
					{
						fuelSulfurEntity = context.FuelSulfurs.Find(id);
					}
					fuelSulfurEntity.OrganizationId = orgId;
					fuelSulfurEntity.FuelId = fuelId;
					fuelSulfurEntity.Sulfur = sulfur;
					fuelSulfurEntity.Heat = heat;
					fuelSulfurEntity.Ware = ware;

					context.SaveChanges();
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
		#endregion

		#region Объекты временного размещения отходов
		/// <summary>
		/// Returns nothing; a new key reaches the caller only through data.Id, which is set before
		/// the insert.
		/// </summary>
		public void CreateOrUpdateObjWaste(IRptObjWasteData data)
		{
			try
			{
				RptObjWasteEntity rptObjWasteEntity;
				using (var context = new MainContext())
				{
					if (data.Id == null)
					{
						data.Id = Common.NewGuid();
						rptObjWasteEntity = new RptObjWasteEntity() { Id = data.Id };
						context.RptObjWastes.Add(rptObjWasteEntity);
					}
					else
					{
						rptObjWasteEntity = context.RptObjWastes.Find(data.Id);
					}

					rptObjWasteEntity.OrganizationId = data.OrgId;
					rptObjWasteEntity.OkatoId = data.OkatoId;
					rptObjWasteEntity.Type = data.Type;
					rptObjWasteEntity.Name = data.Name;
					rptObjWasteEntity.ManufactureDate = data.ManufactureDate;
					rptObjWasteEntity.Manufacturer = data.Manufacturer;
					rptObjWasteEntity.Appointment = data.Appointment;
					rptObjWasteEntity.TypeRecovery = data.TypeRecovery;
					rptObjWasteEntity.Capacity = data.Capacity;
					rptObjWasteEntity.AccumTerm = data.AccumTerm;
					rptObjWasteEntity.Location = data.Location;
					rptObjWasteEntity.Lat = data.Lat;
					rptObjWasteEntity.Lon = data.Lon;
					context.SaveChanges();
				}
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
		#endregion

		#region Удалить ЗВ

		/// <summary>
		/// Removes any pollutant row by id, whatever its Kind.
		/// </summary>
		public void DeleteAeroPollutant(string id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.OrgPollutants.Remove(context.OrgPollutants.Find(id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					// A reference from the fee calculation table (constraint name
					// CpStatObjEmissFactEntity_OrgPollutant) becomes "this pollutant is used in
					// fee calculations". PelveRelDbException also carries the original exception
					// and the context.
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("CpStatObjEmissFactEntity_OrgPollutant") ? "Это ЗВ используется в расчетах платы." : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		public void DeleteAquaPollutant(string id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.OrgPollutants.Remove(context.OrgPollutants.Find(id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					// Same as DeleteAeroPollutant, but matches the water fee constraint name.
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("CpWaterFactEntity_OrgPollutant") ? "Это ЗВ используется в расчетах платы." : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		public void DeleteSpecificEmiss(string Id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.SpecificEmisses.Remove(context.SpecificEmisses.Find(Id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					// No constraint name is matched here, so the raw provider message is passed
					// on.
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		public void DeleteProductionValue(string Id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.ProductionValues.Remove(context.ProductionValues.Find(Id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		public void DeleteFuelSulfur(string Id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.FuelSulfurs.Remove(context.FuelSulfurs.Find(Id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		public void DeleteObjWaste(string Id)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.RptObjWastes.Remove(context.RptObjWastes.Find(Id));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					throw new PelveRelDbException(e.InnerException != null && e.InnerException.InnerException != null ? e.InnerException.InnerException.Message : e.Message, e, context);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}

		#endregion

		#region ЗВ выделяющиеся в процессе деятельности объекта
		/// <summary>
		/// Links a pollutant to a waste site, optionally replacing the link to oldId. The duplicate
		/// check runs before removal. Example: passing oldId equal to orgPolId when that pollutant
		/// is already linked is rejected rather than treated as a no-op.
		/// </summary>
		public void CreateOrUpdateObjWasteOrgPol(string objWasteId, string orgPolId, string oldId)
		{
			try
			{
				using (var context = new MainContext())
				{
					var objWaste = context.RptObjWastes.Find(objWasteId);
					if (objWaste.OrgPollutants.Any(t => t.Id == orgPolId))
					{
						// This DbUpdateException is caught by the catch below and rethrown as
						// Exception with the same message.
						throw new DbUpdateException("Уже есть такое ЗВ. Изменение будет отменено.");
					}
					if (oldId != null)
					{
						// First throws if oldId is not linked to this site.
						objWaste.OrgPollutants.Remove(objWaste.OrgPollutants.First(t => t.Id == oldId));
					}
					objWaste.OrgPollutants.Add(context.OrgPollutants.Find(orgPolId));
					context.SaveChanges();
				}
			}
			catch (Exception e)
			{
				throw new Exception(e.Message, e.InnerException);
			}
		}

		/// <summary>
		/// Only unlinks; no OrgPollutants row is removed by this method. First throws if the pair
		/// is not linked.
		/// </summary>
		public void DeleteObjWasteOrgPol(string objWasteId, string orgPolId)
		{
			using (var context = new MainContext())
			{
				var objWaste = context.RptObjWastes.Find(objWasteId);
				objWaste.OrgPollutants.Remove(objWaste.OrgPollutants.First(t => t.Id == orgPolId));
				context.SaveChanges();
			}
		}
		#endregion

		#region ОТХ, используемые в качестве ЗВ
		/// <summary>
		/// Unlike the aero and aqua savers, this one checks for an empty id as well as null, and
		/// sets both the foreign key values and the navigation properties. Kind 3 is written only
		/// when the row is created.
		/// </summary>
		public string CreateOrUpdateWaste(string orgId, string polId, IPollutant pol)
		{
			try
			{
				using (var context = new MainContext())
				{
					if (string.IsNullOrEmpty(polId))
					{
						polId = Common.NewGuid();
						context.OrgPollutants.Add(new OrgPollutantEntity() { Id = polId, OrganizationId = orgId, Organization = context.Organizations.Find(orgId), Waste = context.Wastes.Find(pol.PolId), WasteId = pol.PolId, NoneFKKOName = pol.PolName.Trim(), WasteId2002 = pol.PolId2002, FKKO2002Name = pol.PolName2002, WSType = pol.Class, Kind = (byte)3 });
					}
					else
					{
						var orgPollutantFromBase = context.OrgPollutants.Find(polId);
						orgPollutantFromBase.OrganizationId = orgId;
						orgPollutantFromBase.Organization = context.Organizations.Find(orgId);
						orgPollutantFromBase.Waste = context.Wastes.Find(pol.PolId);
						orgPollutantFromBase.WasteId = pol.PolId;
						orgPollutantFromBase.NoneFKKOName = pol.PolName.Trim();
						orgPollutantFromBase.WasteId2002 = pol.PolId2002;
						orgPollutantFromBase.FKKO2002Name = pol.PolName2002;
						// Waste pollutants keep their class in WSType, while aero and aqua
						// pollutants use WType.
						orgPollutantFromBase.WSType = pol.Class;
					}
					context.SaveChanges();
				}

				return polId;
			}
			catch (DbUpdateException e)
			{
				// Maps UK_ORG_POLLUTANT to a message that a pollutant with this FKKO code, name
				// and hazard class already exists.
				throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null && e.InnerException.InnerException.Message.Contains("UK_ORG_POLLUTANT") ? "Уже есть ЗВ с таким кодом ФККО, наименованием и классом опасности." : e.Message, e.InnerException);
			}
			catch (Exception e)
			{
				throw new Exception(e.Message, e.InnerException);
			}
		}

		public void DeleteWaste(string polId)
		{
			using (var context = new MainContext())
			{
				try
				{
					context.OrgPollutants.Remove(context.OrgPollutants.Find(polId));
					context.SaveChanges();
				}
				catch (DbUpdateException e)
				{
					// Checks three referencing constraints in order (fee calculations, 2-TP
					// reports, MSP reports) and gives the matching explanation. Otherwise it uses
					// the innermost message, or the top message when there is no nesting.
					throw new DbUpdateException(e.InnerException != null && e.InnerException.InnerException != null ?
							  e.InnerException.InnerException.Message.Contains("CpWasteFactEntity_OrgPollutant") ? "Это ЗВ используется в расчетах платы." :
							  e.InnerException.InnerException.Message.Contains("Rpt2TPWasteFactEntity_OrgPollutant") ? "Это ЗВ используется в отчетах 2-ТП." :
							  e.InnerException.InnerException.Message.Contains("RptMspWasteFactEntity_OrgPollutant") ? "Это ЗВ используется в отчетах МСП." : e.InnerException.InnerException.Message
							  : e.Message, e.InnerException);
				}
				catch (Exception e)
				{
					throw new Exception(e.Message, e.InnerException);
				}
			}
		}
		#endregion

		#region Утиль
		/// <summary>
		/// A null orgId returns an empty string without opening a context.
		/// </summary>
		public string GetFullAddress(string orgId, bool isFactAddr)
		{
			if (orgId == null)
			{
				return string.Empty;
			}
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				var orgEntity = context.Organizations.Find(orgId);
				// Builds the actual address or the postal address from index, locality and street
				// parts joined by ", ".
				string fullAddress = isFactAddr ? CommonHelper.Concat(", ", orgEntity.AddfIndex, orgEntity.AddrFact, orgEntity.AddfStreet) : CommonHelper.Concat(", ", orgEntity.AddpIndex, orgEntity.AddrPost, orgEntity.AddpStreet);
				// If the chosen address comes out null or empty, the legal address is used
				// instead. For example, an organization with no actual address fields filled gets
				// its legal address.
				return string.IsNullOrEmpty(fullAddress) ? CommonHelper.Concat(", ", orgEntity.AddjIndex, orgEntity.AddrJur, orgEntity.AddjStreet) : fullAddress;
			}
		}

		public bool IsOrgScale(string orgId)
		{
			using (var context = new MainContext())
			{
				var orgScale = context.Organizations.Find(orgId).OrgScale;
				// True only for OrgScale 3, 4 or 5; null, 2 or 6 give false. A missing
				// organization makes Find return null and the property read throws.
				return orgScale != null && orgScale >= 3 && orgScale <= 5;
			}
		}

		/// <summary>
		/// Builds a Pollutant holding only an effective date and rate values for the given
		/// atmospheric ids.
		/// </summary>
		public IPollutant GetOrgPollutantAeroNormativeDate(string aeroPol344Id, string aeroPolId, string aeroPol913Id)
		{
			IPollutant pol = new Pollutant();
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				var startDates = context.Aero344Maps.Where(aero => aero.AeroPollution344Id == aeroPol344Id && aero.AeroPollutionId == aeroPolId).Select(aero => aero.BeginDate).ToList();

				if (startDates.Any())
				{
					// Uses the latest begin date from the mapping table, compared by calendar day.
					// A date later than now is discarded, so the rate tables below can supply the
					// date instead.
					pol.Date = startDates.OrderByDescending(m => m.Date).FirstOrDefault();
					if (pol.Date > DateTime.Now)
						pol.Date = null;
				}

				if (!string.IsNullOrEmpty(aeroPol344Id))
				{
					var EndDate = new DateTime(2015, 12, 31);
					// Picks the newest rate that starts on or before a fixed cutoff and either
					// ends on or after that cutoff or has no end. Null rate values become 0.
					var aeroPayEntity = context.AeroPays.Where(a => a.AeroPollution344Id == aeroPol344Id && a.Date <= EndDate && (a.EndDate >= EndDate || a.EndDate == null)).OrderByDescending(a => a.Date).FirstOrDefault();
					if (aeroPayEntity != null)
					{
						// The rate's start date is used only when no date was set above.
						if (!pol.Date.HasValue){ pol.Date = aeroPayEntity.Date; }
						pol.Vsv = aeroPayEntity.NvsvPay ?? 0;
						pol.Pdv = aeroPayEntity.NpdvPay ?? 0;
					}
				}

				if (!string.IsNullOrEmpty(aeroPol913Id))
				{
					var EndDate = DateTime.Now.AddMonths(-3);
					// The 913 id is matched against the same 344 column, with the cutoff at three
					// months before now. Example: an open-ended rate that started four months ago
					// qualifies; one that started a month ago does not.
					var aeroPayEntity = context.AeroPays.Where(a => a.AeroPollution344Id == aeroPol913Id && a.Date <= EndDate && (a.EndDate >= EndDate || a.EndDate == null)).OrderByDescending(a => a.Date).FirstOrDefault();
					if (aeroPayEntity != null)
					{
						if (!pol.Date.HasValue) { pol.Date = aeroPayEntity.Date; }
						pol.NPdv = aeroPayEntity.NpdvPay ?? 0;
					}
				}
			}
			return pol;
		}


		/// <summary>
		/// Water counterpart of GetOrgPollutantAeroNormativeDate, with the same date and rate rules
		/// applied to the Aqua tables.
		/// </summary>
		public IPollutant GetOrgPollutantAquaNormativeDate(string aquaPol344Id, string aquaPolId, string aquaPol913Id)
		{
			IPollutant pol = new Pollutant();
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				var startDates = context.Aqua344Maps.Where(aero => aero.AquaPollution344Id == aquaPol344Id && aero.AquaPollutionId == aquaPolId).Select(aero => aero.BeginDate).ToList();

				if (startDates.Any())
				{
					// Latest mapped begin date, ignored when it lies in the future.
					pol.Date = startDates.OrderByDescending(m => m.Date).FirstOrDefault();
					if (pol.Date > DateTime.Now)
						pol.Date = null;
				}

				if (!string.IsNullOrEmpty(aquaPol344Id))
				{
					var EndDate = new DateTime(2015, 12, 31);
					// Valid at the fixed cutoff, newest first. A missing Vsv or Pdv becomes 0.
					var aquaPayEntity = context.AquaPays.Where(a => a.AquaPollution344Id == aquaPol344Id && a.Date <= EndDate && (a.EndDate >= EndDate || a.EndDate == null)).OrderByDescending(a => a.Date).FirstOrDefault();
					if (aquaPayEntity != null)
					{
						if (!pol.Date.HasValue) { pol.Date = aquaPayEntity.Date; }
						pol.Vsv = aquaPayEntity.NvsvPay ?? 0;
						pol.Pdv = aquaPayEntity.NpdvPay ?? 0;
					}
				}

				if (!string.IsNullOrEmpty(aquaPol913Id))
				{
					var EndDate = DateTime.Now.AddMonths(-3);
					// Cutoff at three months before now; sets only NPdv, plus the date when none
					// is set yet.
					var aquaPayEntity = context.AquaPays.Where(a => a.AquaPollution344Id == aquaPol913Id && a.Date <= EndDate && (a.EndDate >= EndDate || a.EndDate == null)).OrderByDescending(a => a.Date).FirstOrDefault();
					if (aquaPayEntity != null)
					{
						if (!pol.Date.HasValue) { pol.Date = aquaPayEntity.Date; }
						pol.NPdv = aquaPayEntity.NpdvPay ?? 0;
					}
				}
			}
			return pol;
		}

		/// <summary>
		/// 
		/// </summary>
		/// <param name="Id"></param>
		/// <param name="CheckType">0 - все, 1 - калькулятор эко-сбора</param>
		/// <returns></returns>
		public string GetError(string Id, byte CheckType)
		{
			// Collects one message per failed check. The result joins them or is null when all
			// checks pass.
			List<string> eOrg = new List<string>();
			using (var context = new MainContext())
			{
				context.Configuration.AutoDetectChangesEnabled = false;
				OrganizationEntity org = context.Organizations.Find(Id);

				// Individual entrepreneurs skip the KPP and OGRN checks.
				if (!org.Findivid)
				{
					// KPP is required unless the INN has 12 characters. Example: a 10-character
					// INN with an empty KPP adds "KPP not set". A null INN throws when its Length
					// is read.
					if (org.Inn.Length != 12 && string.IsNullOrEmpty(org.Kpp))
						eOrg.Add("Не задан КПП");
					if (string.IsNullOrEmpty(org.Ogrn))
						eOrg.Add("Не задан ОГРН");
				}
				// Only check type 1 demands that the payer be marked as a manufacturer or an
				// importer.
				if (CheckType == (byte)1 && !org.Importer && !org.Manufacturer)
					eOrg.Add("Плательщик должен быть производителем или импортером. Установите нужные признаки на вкладке 'Плательщик экосбора'");

				// Output starts with the organization's short name, then puts each problem on its
				// own line. Null means no errors.
				return eOrg.Any() ? "Организация: " + org.Sname + Environment.NewLine + CommonHelper.Concat(Environment.NewLine, eOrg.ToArray()) : null;
			}
		}
		#endregion
	}
}
