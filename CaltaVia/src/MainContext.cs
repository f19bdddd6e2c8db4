/*
 * Entity Framework 6 context that defines the whole database model: each DbSet adds an entity
 * type, and OnModelCreating then adjusts what the conventions would produce. It widens every
 * decimal column and names the many-to-many link tables as they exist in the database. It keeps
 * apart two self-references of organizations and sets cascading deletes for dependent rows. It
 * also blocks cascading deletes from organization pollutants to the rows that use them. Since
 * automatic migrations are off, a change to this model needs an explicit migration.
 */
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;

namespace CaltaVia
{
	/// <summary>
	/// Контекст БД. Строка подключения "MainContext" выбирает SQL Server Compact (файл .sdf)
	/// или SQL Server.
	/// </summary>
	public class MainContext : DbContext
	{
		/// <summary>
		/// The name= form makes Entity Framework look up a connection string called MainContext in
		/// the application config and throw if it is missing, instead of creating a database with
		/// that name.
		/// </summary>
		public MainContext() : base("name=MainContext")
		{
		}

		/// <summary>
		/// Every DbSet here puts its type into the model. A type reachable only through navigation
		/// properties would still be mapped, but without a set it cannot be queried directly
		/// through this context.
		/// </summary>
		public DbSet<Aero344MapEntity> Aero344Maps { get; set; }
		public DbSet<AeroPayEntity> AeroPays { get; set; }
		public DbSet<AeroPollutionEntity> AeroPollutions { get; set; }
		public DbSet<AeroPollution344Entity> AeroPollutions344 { get; set; }
		public DbSet<Aqua344MapEntity> Aqua344Maps { get; set; }
		public DbSet<AquaPayEntity> AquaPays { get; set; }
		public DbSet<AquaPollutionEntity> AquaPollutions { get; set; }
		public DbSet<AquaPollution344Entity> AquaPollutions344 { get; set; }
		public DbSet<BaseRptEntity> BaseRpts { get; set; }
		public DbSet<BudgetClassCodeEntity> BudgetClassCodes { get; set; }
		public DbSet<CObjectEntity> CObjects { get; set; }
		public DbSet<CalcPaymentEntity> CalcPayments { get; set; }
		public DbSet<CfWs2016Entity> CfWs2016 { get; set; }
		public DbSet<CpApgExpenseEntity> CpApgExpenses { get; set; }
		public DbSet<CpApgFactorEntity> CpApgFactors { get; set; }
		public DbSet<CpStatObjEmissFactDocEntity> CpStatObjEmissFactDocs { get; set; }
		public DbSet<CpStatObjEmissFactEntity> CpStatObjEmissFacts { get; set; }
		public DbSet<CpStatObjEmissEntity> CpStatObjEmisses { get; set; }
		public DbSet<CpSumCorrectEntity> CpSumCorrects { get; set; }
		public DbSet<CpTotalOkatoEntity> CpTotalOkatos { get; set; }
		public DbSet<CpVehiclesEmissFactEntity> CpVehiclesEmissFacts { get; set; }
		public DbSet<CpVehiclesEmissEntity> CpVehiclesEmisses { get; set; }
		public DbSet<CpWasteFactDocEntity> CpWasteFactDocs { get; set; }
		public DbSet<CpWasteFactEntity> CpWasteFacts { get; set; }
		public DbSet<CpWastePaymentEntity> CpWastePayments { get; set; }
		public DbSet<CpWaterFactDocEntity> CpWaterFactDocs { get; set; }
		public DbSet<CpWaterFactEntity> CpWaterFacts { get; set; }
		public DbSet<CpWaterPaymentEntity> CpWaterPayments { get; set; }
		public DbSet<DocObjEntity> DocObjs { get; set; }
		public DbSet<DocEntity> Docs { get; set; }
		public DbSet<EconomicRegionCoeffEntity> EconomicRegionCoeffs { get; set; }
		public DbSet<EconomicRegionEntity> EconomicRegions { get; set; }
		public DbSet<EmissObjectEntity> EmissObjects { get; set; }
		public DbSet<EmissPDVYearEntity> EmissPDVYears { get; set; }
		public DbSet<EmissPollutantEntity> EmissPollutants { get; set; }
		public DbSet<EnTypeEntity> EnTypes { get; set; }
		public DbSet<FuelPayEntity> FuelPays { get; set; }
		public DbSet<FuelSulfurEntity> FuelSulfurs { get; set; }
		public DbSet<FuelEntity> Fuels { get; set; }
		public DbSet<GasCleanEntity> GasCleans { get; set; }
		public DbSet<GrpGoodsPackEntity> GrpGoodsPacks { get; set; }
		public DbSet<GrpOkpdTnvdMapEntity> GrpOkpdTnvdMaps { get; set; }
		public DbSet<IcTypeEntity> IcTypes { get; set; }
		public DbSet<OROAllocationEntity> OROAllocations { get; set; }
		public DbSet<OROCapacityEntity> OROCapacities { get; set; }
		public DbSet<OROTypeEntity> OROTypes { get; set; }
		public DbSet<ORegEmissFactEntity> ORegEmissFacts { get; set; }
		public DbSet<ORegWasteFactEntity> ORegWasteFacts { get; set; }
		public DbSet<ORegWaterFactEntity> ORegWaterFacts { get; set; }
		public DbSet<ObjCatClassifCriteriaEntity> ObjCatClassifCriteries { get; set; }
		public DbSet<ObjCoordEntity> ObjCoords { get; set; }
		public DbSet<ObjDispMeansEntity> ObjDispMeanses { get; set; }
		public DbSet<ObjMeasuringEntity> ObjMeasurings { get; set; }
		public DbSet<ObjReduceActionEntity> ObjReduceActions { get; set; }
		public DbSet<ObjTechUseEntity> ObjTechUses { get; set; }
		public DbSet<OkatoEntity> Okatos { get; set; }
		public DbSet<OkopfEntity> Okopfs { get; set; }
		public DbSet<OkpdEntity> Okpds { get; set; }
		public DbSet<OkvedEntity> Okveds { get; set; }
		public DbSet<OrgOkvedEntity> OrgOkveds { get; set; }
		public DbSet<OrgPollutantEntity> OrgPollutants { get; set; }
		public DbSet<OrganizationEntity> Organizations { get; set; }
		public DbSet<PackMaterialEntity> PackMaterials { get; set; }
		public DbSet<PayCoeffValueEntity> PayCoeffValues { get; set; }
		public DbSet<PayCoeffEntity> PayCoeffs { get; set; }
		public DbSet<PonEntity> Pons { get; set; }
		public DbSet<PooEmissEntity> PooEmisses { get; set; }
		public DbSet<PooFuelEntity> PooFuels { get; set; }
		public DbSet<PooEntity> Poos { get; set; }
		public DbSet<ProductionValueEntity> ProductionValues { get; set; }
		public DbSet<RPNAgencyEntity> RPNAgencys { get; set; }
		public DbSet<RateEnvChargeEntity> RateEnvCharges { get; set; }
		public DbSet<RateWaterPayOut> RateWaterPayOuts { get; set; }
		public DbSet<Rpt2TPRecultFactEntity> Rpt2TPRecultFacts { get; set; }
		public DbSet<Rpt2TPRecultEntity> Rpt2TPRecults { get; set; }
		public DbSet<Rpt2TPWasteFactEntity> Rpt2TPWasteFacts { get; set; }
		public DbSet<Rpt2TPWasteEntity> Rpt2TPWastes { get; set; }
		public DbSet<RptCalcUtilFactEntity> RptCalcUtilFacts { get; set; }
		public DbSet<RptCalcUtilEntity> RptCalcUtils { get; set; }
		public DbSet<RptGoodsEntity> RptGoods { get; set; }
		public DbSet<RptGoodsFactEntity> RptGoodsFacts { get; set; }
		public DbSet<RptGoodsUtilFactEntity> RptGoodsUtilFacts { get; set; }
		public DbSet<RptGoodsUtilEntity> RptGoodsUtils { get; set; }
		public DbSet<RptMspTrFactEntity> RptMspTrFacts { get; set; }
		public DbSet<RptMspTrOrgEntity> RptMspTrOrgs { get; set; }
		public DbSet<RptMspWasteFactEntity> RptMspWasteFacts { get; set; }
		public DbSet<RptMspWasteEntity> RptMspWastes { get; set; }
		public DbSet<RptObjWasteEntity> RptObjWastes { get; set; }
		public DbSet<RptTechWasteDocEntity> RptTechWasteDocs { get; set; }
		public DbSet<RptTechWasteEntity> RptTechWastes { get; set; }
		public DbSet<SeaEntity> Seas { get; set; }
		public DbSet<SpecificEmissEntity> SpecificEmisses { get; set; }
		public DbSet<SubjectCodeEntity> SubjectCodes { get; set; }
		public DbSet<TnvdBaseEntity> TnvdBases { get; set; }
		public DbSet<TnvdEntity> Tnvds { get; set; }
		public DbSet<UnitMeasureEntity> UnitMeasures { get; set; }
		public DbSet<UtilEntity> Utils { get; set; }
		public DbSet<VersionEntity> Version { get; set; }
		public DbSet<VolumeMeasureRecord> VolumeMeasureRecords { get; set; }
		public DbSet<VolumeTransmitRecord> VolumeTransmitRecords { get; set; }
		public DbSet<WasteConvEntity> WasteConvs { get; set; }
		public DbSet<WasteLimitYearEntity> WasteLimitYears { get; set; }
		public DbSet<WasteNormyEntity> WasteNormies { get; set; }
		public DbSet<WasteObjectEntity> WasteObjects { get; set; }
		public DbSet<WastePayEntity> WastePays { get; set; }
		public DbSet<WastePollutantEntity> WastePollutants { get; set; }
		public DbSet<WasteTrLimitYearEntity> WasteTrLimitYears { get; set; }
		public DbSet<WasteEntity> Wastes { get; set; }
		public DbSet<WaterLimitEntity> WaterLimits { get; set; }
		public DbSet<WaterObjectEntity> WaterObjects { get; set; }
		public DbSet<WaterPurposeEntity> WaterPurposes { get; set; }
		public DbSet<WaterSpeciesEntity> WaterSpecieses { get; set; }
		public DbSet<WatershedCoeffEntity> WatershedCoeffs { get; set; }
		public DbSet<WatershedEntity> Watersheds { get; set; }

		/// <summary>
		/// Entity Framework calls this once, when it first builds the model for this context type,
		/// and caches the result, so these rules apply to every instance and cannot vary between
		/// instances.
		/// </summary>
		protected override void OnModelCreating(DbModelBuilder modelBuilder)
		{
			// Расчетные величины (ставки, коэффициенты, массы) имеют до 15 знаков после запятой;
			// десятичные поля по умолчанию (18,2) их бы округляли.
			modelBuilder.Conventions.Remove<DecimalPropertyConvention>();
			// Precision 28 with scale 15 leaves 13 digits before the point: 0.000000000000123 is
			// kept exactly, while a value of 10,000,000,000,000 or more does not fit the column.
			modelBuilder.Conventions.Add(new DecimalPropertyConvention(28, 15));

			// Таблицы связей многие-ко-многим с именами, под которыми они есть в БД (миграции и
			// ограничения, которые добавляет Initializer).
			modelBuilder.Entity<CObjectEntity>().HasMany(t => t.Okveds).WithMany()
				.Map(m => m.ToTable("CObjectEntityOkvedEntities").MapLeftKey("CObjectEntity_Id").MapRightKey("OkvedEntity_Id"));
			// In each Map, MapLeftKey names the join column pointing at the entity in Entity<>,
			// and MapRightKey names the one pointing at the collection's type. WithMany with an
			// inverse property makes both sides one relationship, while an empty WithMany, as for
			// CObjectEntity.Okveds, leaves it navigable from one side only.
			modelBuilder.Entity<ObjCatClassifCriteriaEntity>().HasMany(t => t.CObjects).WithMany(t => t.ObjCatClassifCriteries)
				.Map(m => m.ToTable("ObjCatClassifCriteriaEntityCObjectEntities").MapLeftKey("ObjCatClassifCriteriaEntity_Id").MapRightKey("CObjectEntity_Id"));
			modelBuilder.Entity<OrgPollutantEntity>().HasMany(t => t.CObjects).WithMany(t => t.OrgPollutants)
				.Map(m => m.ToTable("OrgPollutantEntityCObjectEntities").MapLeftKey("OrgPollutantEntity_Id").MapRightKey("CObjectEntity_Id"));
			modelBuilder.Entity<RPNAgencyEntity>().HasMany(t => t.Okatos).WithMany(t => t.RPNAgencys)
				.Map(m => m.ToTable("RPNAgencyEntityOkatoEntities").MapLeftKey("RPNAgencyEntity_Id").MapRightKey("OkatoEntity_Id"));
			modelBuilder.Entity<RptObjWasteEntity>().HasMany(t => t.OrgPollutants).WithMany()
				.Map(m => m.ToTable("RptObjWasteEntityOrgPollutantEntities").MapLeftKey("RptObjWasteEntity_Id").MapRightKey("OrgPollutantEntity_Id"));
			// Lics on a waste payment is a set of documents linked by CpWastePaymentEntity_Id and
			// DocEntity_Id; DocEntity.CpWastePayments sees the same rows from the other side.
			modelBuilder.Entity<CpWastePaymentEntity>().HasMany(t => t.Lics).WithMany(t => t.CpWastePayments)
				.Map(m => m.ToTable("CpWastePaymentEntityDocEntities").MapLeftKey("CpWastePaymentEntity_Id").MapRightKey("DocEntity_Id"));
			modelBuilder.Entity<DocEntity>().HasMany(t => t.RptGoodsUtilFacts).WithMany(t => t.Docs)
				.Map(m => m.ToTable("DocEntityRptGoodsUtilFactEntities").MapLeftKey("DocEntity_Id").MapRightKey("RptGoodsUtilFactEntity_Id"));
			// UserListEntity has no DbSet; this call is what adds it to the model, and its
			// organizations are linked through USR_ID and ORG_ID in USER_RIGHTS.
			modelBuilder.Entity<UserListEntity>().HasMany(t => t.Organizations).WithMany()
				.Map(m => m.ToTable("USER_RIGHTS").MapLeftKey("USR_ID").MapRightKey("ORG_ID"));
			// There is no Map here, so Entity Framework names this link table and its columns by
			// its own convention; renaming either type or the property would change those names
			// and need a migration.
			modelBuilder.Entity<BaseRptEntity>().HasMany(t => t.Okveds).WithMany();

			// Две ссылки организации на другую организацию (головная и объединение) не пара друг другу.
			modelBuilder.Entity<OrganizationEntity>().HasOptional(t => t.Parent).WithMany().HasForeignKey(t => t.ParentId);
			// Both links are optional, so null in ParentId or UnionId means there is no such link;
			// they are configured separately, so setting one does not affect the other.
			modelBuilder.Entity<OrganizationEntity>().HasOptional(t => t.Union).WithMany().HasForeignKey(t => t.UnionId);

			// Записи по коду ОКАТО (ключ - код ОКАТО расчета) удаляются вместе с ним, как и прочие его строки.
			modelBuilder.Entity<VolumeMeasureRecord>().HasRequired(t => t.CpTotalOkato).WithOptional().WillCascadeOnDelete();
			// HasRequired with WithOptional is a one-to-zero-or-one link in which the record's own
			// primary key is the foreign key, so each CpTotalOkato has at most one record of each
			// of these three kinds.
			modelBuilder.Entity<VolumeTransmitRecord>().HasRequired(t => t.CpTotalOkato).WithOptional().WillCascadeOnDelete();
			modelBuilder.Entity<RateWaterPayOut>().HasRequired(t => t.CpTotalOkato).WithOptional().WillCascadeOnDelete();

			// Выбросы и отходы объекта в разрешении удаляются вместе с ним, как и его нормативы сброса.
			modelBuilder.Entity<EmissPollutantEntity>().HasOptional(t => t.DocObj).WithMany(t => t.EmissPollutants).HasForeignKey(t => t.DocObjId).WillCascadeOnDelete();
			// The link is optional, so rows whose DocObjId is null belong to no object and are
			// untouched when an object is deleted.
			modelBuilder.Entity<WastePollutantEntity>().HasOptional(t => t.DocObj).WithMany(t => t.WastePollutants).HasForeignKey(t => t.DocObjId).WillCascadeOnDelete();

			// ЗВ организации, которое есть в разрешении, расчете платы или отчете 2-ТП/МСП, не удаляется:
			// удаление отклоняется по имени ключа, и программа называет документ (PelveRelDbException).
			modelBuilder.Entity<EmissPollutantEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			// Entity Framework enables cascade delete by default on required links;
			// WillCascadeOnDelete(false) on each of these links turns that off, so the database
			// refuses to delete an OrgPollutant that is still referenced.
			modelBuilder.Entity<WastePollutantEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			modelBuilder.Entity<WaterLimitEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			modelBuilder.Entity<CpStatObjEmissFactEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			modelBuilder.Entity<CpWaterFactEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			modelBuilder.Entity<CpWasteFactEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			modelBuilder.Entity<Rpt2TPWasteFactEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
			// A new required link from another row type to OrgPollutant needs its own line like
			// these, or the default would cascade the delete to it.
			modelBuilder.Entity<RptMspWasteFactEntity>().HasRequired(t => t.OrgPollutant).WithMany().HasForeignKey(t => t.OrgPollutantId).WillCascadeOnDelete(false);
		}
	}
}
