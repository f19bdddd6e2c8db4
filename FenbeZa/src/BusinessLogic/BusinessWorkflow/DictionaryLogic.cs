/*
 * Reads reference dictionaries from the database through an Entity Framework context and serves
 * them either to callers or to the calculation library held in Common.CLMain. CLInit creates that
 * shared library object, pushes settings through CLLoadSettings and bulk-imports the coefficient
 * and pay tables once. CLLoadOkato adds a territory chain later, so it needs CLInit to have run
 * first. Most other methods apply a caller's projection to a base query; some materialize the
 * result with ToList, while others return a deferred sequence that runs when it is enumerated.
 * Several helpers walk the OKATO parent chain, and GetRPNIdByOkato uses one of them to choose
 * agency ids by report type, territory root and year.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;
using BelteVo;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Holds one database context per instance, and every method but SetCascadeDelete reads through
    /// it (GetRPNIdByOkato only for its root lookup). The CL methods also write into the
    /// process-wide Common.CLMain object rather than into the instance.
    /// </summary>
    public class DictionaryLogic
    {
        /// <summary>
        /// The context is created with the instance and is not disposed here. Entities loaded by
        /// one call stay tracked, so a later Find for the same key can return the cached object
        /// without a database round trip.
        /// </summary>
        private readonly MainContext mainContext = new MainContext();

        public DictionaryLogic()
        {
            // With automatic change detection off, Find and queries skip scanning tracked entities
            // on this read-mostly context. Any entity edited through it would need an explicit
            // DetectChanges before SaveChanges.
            this.mainContext.Configuration.AutoDetectChangesEnabled = false;
        }

        /// <summary>
        /// Инициализация расчетной DLL
        /// </summary>
        public void CLInit()
        {
            // CLMain is static and shared by every DictionaryLogic instance, so only the first
            // caller creates it. Later calls reuse the same object with whatever it already holds.
            if (Common.CLMain == null)
            {
                Common.CLMain = new CLMain();
            }

            // This call comes before the guard, so it runs on every call, including calls that end
            // in the early return.
            Common.CLMain.GetMainCalc();

            // дополнительная защита от дурака - если справочники загружены - повторный импорт не производится
            if (Common.CLMain.GetDictionaryCount("paycoeff") > 0)
            {
                // The early return also skips CLLoadSettings, so settings changed after the first
                // import reach the library only if CLLoadSettings is called directly.
                return;
            }

            // импорт настроек
            CLLoadSettings();

            // импорт справочников
            foreach (
                var item in this.mainContext.EconomicRegionCoeffs)
            {
                // Each loop reads a whole table with no date filter, so the library receives every
                // dated row, historical ones included, and not just the current values.
                Common.CLMain.ImportERCoeff(item.EconomicRegion.Id, item.Date, Convert.ToDouble(item.PayAero), Convert.ToDouble(item.PayWaste));
            }

            foreach (
                var item in this.mainContext.PayCoeffValues)
            {
                // Pay coefficients are keyed by the coefficient's Code, while the other imports
                // here pass ids or raw columns.
                Common.CLMain.ImportPayCoeff(item.PayCoeff.Code, item.Date, Convert.ToDouble(item.Value));
            }

            foreach (
                var item in this.mainContext.CfWs2016)
            {
                // A missing WsIndType is imported as 0, so the library cannot tell a null value
                // from a stored 0.
                Common.CLMain.ImportCFWS2016(item.WsDispType, item.WsIndType ?? 0, item.WsType, item.Date, Convert.ToDouble(item.Value));
            }

            foreach (
                var item in this.mainContext.WatershedCoeffs)
            {
                // OkatoId is passed as stored, null included. GetWatershedsByOkato treats a null
                // OkatoId as a row that matches any territory.
                Common.CLMain.ImportWatershedCoeff(item.Id, item.OkatoId, item.Watershed.Id, item.Date, Convert.ToDouble(item.PayAqua));
            }

            foreach (
                var item in this.mainContext.FuelPays)
            {
                Common.CLMain.ImportFuelCoeff(item.Fuel.Id, item.Date, Convert.ToDouble(item.NormPay));
            }

            foreach (
                var item in this.mainContext.AeroPays)
            {
                // A pay row with no EndDate is imported with DateTime.MaxValue, so it reads as
                // never expiring.
                Common.CLMain.ImportAeroPay(item.AeroPollution344.Id, item.Date, item.EndDate ?? DateTime.MaxValue, Convert.ToDouble(item.NpdvPay), Convert.ToDouble(item.NvsvPay));
            }

            foreach (
                var item in this.mainContext.Aero344Maps)
            {
                // Each map row carries the IsAP2016 flag of its target pollutant, the same flag
                // GetAeroPollution344Pay uses to tell the two target kinds apart.
                Common.CLMain.ImportAeroPollutionMap(item.AeroPollutionId, item.AeroPollution344Id, item.AeroPollution344.IsAP2016);
            }

            foreach (
                var item in this.mainContext.AquaPays)
            {
                // The open-ended EndDate rule is the same as for aero pays.
                Common.CLMain.ImportAquaPay(item.AquaPollution344.Id, item.Date, item.EndDate ?? DateTime.MaxValue, Convert.ToDouble(item.NpdvPay), Convert.ToDouble(item.NvsvPay));
            }

            foreach (
                var item in this.mainContext.Aqua344Maps)
            {
                // Unlike the aero map, both ids here are read through navigation properties, so
                // each row needs its AquaPollution and AquaPollution344 entities.
                Common.CLMain.ImportAquaPollutionMap(item.AquaPollution.Id, item.AquaPollution344.Id, item.AquaPollution344.IsAQP2016);
            }

            foreach (
                var item in this.mainContext.WastePays)
            {
                // Waste pays pass the row's own Id together with class, index type and the Tko
                // value, not a navigation key.
                Common.CLMain.ImportWastePay(item.Id, item.Class, item.Date, Convert.ToDouble(item.NormPay), item.IndType, item.Tko);
            }
        }

        /// <summary>
        /// Copies six calculation switches from DalsaZo.CommonHelper into the library's main calc
        /// object. It does nothing until CLInit has created Common.CLMain, and it can be called
        /// again at any time to push changed settings.
        /// </summary>
        public void CLLoadSettings()
        {
            if (Common.CLMain == null)
            {
                return;
            }

            var main = Common.CLMain.GetMainCalc();
            main.CalcUseMGFon = DalsaZo.CommonHelper.CalcUseMGFon;
            main.CalcUseHighCfFbMining = DalsaZo.CommonHelper.CalcUseHighCfFbMining;
            main.CalcUseHighCfFbOther = DalsaZo.CommonHelper.CalcUseHighCfFbOther;
            main.CalcUseHighCfFbProcessing = DalsaZo.CommonHelper.CalcUseHighCfFbProcessing;
            main.CalcUseLowCoeffOnForeignObjs = DalsaZo.CommonHelper.CalcUseLowCoeffOnForeignObjs;
            main.CalcConstLimit = DalsaZo.CommonHelper.CalcConstLimit;
        }

        /// <summary>
        /// Imports the given territory and then each ancestor up to the root, leaf first. For an
        /// unknown id, Find returns null and nothing is imported. Common.CLMain must already exist,
        /// because it is used here without a null check.
        /// </summary>
        public void CLLoadOkato(string okatoId)
        {
            var currentOkato = this.mainContext.Okatos.Find(okatoId);
            while (currentOkato != null)
            {
                // A missing Begin or End both become DateTime.MinValue here, unlike the pay
                // imports, which map a missing end date to DateTime.MaxValue.
                Common.CLMain.ImportOkato(currentOkato.Id, currentOkato.ParentId, currentOkato.Begin ?? DateTime.MinValue, currentOkato.End ?? DateTime.MinValue, currentOkato.Name, currentOkato.Code, currentOkato.EconomicRegionId);
                // The walk depends on Parent being available for each node, and it stops at the
                // first node whose Parent is null.
                currentOkato = currentOkato.Parent;
            }
        }

        /// <summary>
        /// The projection receives an IQueryable, so its Select and any further filters go into the
        /// same SQL query as the Order sort. The returned sequence is deferred and runs against
        /// this instance's context when enumerated.
        /// </summary>
        public IEnumerable<T> GetAllOkved<T>(Func<IQueryable<OkvedEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Okveds.OrderBy(okved => okved.Order));
        }

        public IEnumerable<T> GetAllOkpd<T>(Func<IQueryable<OkpdEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Okpds.OrderBy(okpd => okpd.Order));
        }

        public IEnumerable<T> GetOkpdGroup<T>(Func<IQueryable<OkpdEntity>, IQueryable<T>> projectionMethod)
        {
            // Rows whose GroupId is 0 are left out; GetTnvdGroup applies the same rule.
            return projectionMethod(this.mainContext.Okpds.Where(t => t.GroupId != 0).OrderBy(okpd => okpd.Order));
        }

        public IEnumerable<T> GetOkpdGroup2018<T>(bool isPack, Func<IQueryable<OkpdEntity>, IQueryable<T>> projectionMethod)
        {
            // Returns the distinct OKPD entries referenced by map rows of pack or non-pack groups,
            // as chosen by isPack. Ordering is applied after Distinct, so the final sort by Order
            // holds.
            return projectionMethod(this.mainContext.GrpOkpdTnvdMaps.Where(t => t.OkpdId != null && t.GrpGoodsPack.IsPack == isPack).Select(t => t.Okpd).Distinct().OrderBy(okpd => okpd.Order));
        }

        public IEnumerable<T> GetAllOkopf<T>(Func<IQueryable<OkopfEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Okopfs);
        }

        public IEnumerable<T> GetAllTnvdBase<T>(Func<IQueryable<TnvdBaseEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.TnvdBases);
        }

        public IEnumerable<T> GetAllTnvd<T>(Func<IQueryable<TnvdEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Tnvds);
        }

        public IEnumerable<T> GetTnvdGroup<T>(Func<IQueryable<TnvdEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Tnvds.Where(t => t.GroupId != 0));
        }

        public IEnumerable<T> GetTnvdGroup2018<T>(bool isPack, Func<IQueryable<TnvdEntity>, IQueryable<T>> projectionMethod)
        {
            // Works like GetOkpdGroup2018 for TNVD codes but applies no ordering, so rows come in
            // whatever order the database returns.
            return projectionMethod(this.mainContext.GrpOkpdTnvdMaps.Where(t => t.TnvdId != null && t.GrpGoodsPack.IsPack == isPack).Select(t => t.Tnvd).Distinct());
        }

        /// <summary>
        /// ToList runs the query at once, so the returned list no longer depends on the context.
        /// </summary>
        public List<T> GetAllPackMaterial<T>(Func<IQueryable<PackMaterialEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.PackMaterials).ToList();
        }

        public List<T> GetGoodsPackGroups<T>(short year, Func<IQueryable<GrpGoodsPackEntity>, IQueryable<T>> projectionMethod)
        {
            // Keeps groups whose End date is after January 1 of the given year, treating a null
            // End as 9999-12-31. For year 2018, End 2018-06-30 passes but End 2018-01-01 does not,
            // because the comparison is strict.
            return projectionMethod(this.mainContext.GrpGoodsPacks.Where(t => (t.End ?? new DateTime(9999, 12, 31)) > new DateTime(year, 1, 1)).OrderBy(t => t.Num)).ToList();
        }

        /// <summary>
        /// Returns a two-element array: index 0 holds distinct OKPD ids and index 1 distinct TNVD
        /// ids from the matching map rows. A null pmId or groupId drops that filter, so with both
        /// null the result covers every id mapped to groups of the given kind.
        /// </summary>
        public List<string>[] GetOkpdTnvdByMap(bool isPack, string pmId, short? groupId)
        {
            var query = this.mainContext.GrpOkpdTnvdMaps.Where(t => (t.OkpdId != null || t.TnvdId != null) && t.GrpGoodsPack.IsPack == isPack);
            if (pmId != null)
            {
                query = query.Where(t => t.PackMaterialId == pmId);
            }

            if (groupId != null)
            {
                query = query.Where(t => t.GroupId == groupId);
            }

            // The filtered rows are loaded once and split in memory, so both lists come from a
            // single query.
            var res = query.ToList();

            return new[] { res.Where(t => t.OkpdId != null).Select(t => t.OkpdId).Distinct().ToList(), res.Where(t => t.TnvdId != null).Select(t => t.TnvdId).Distinct().ToList() };
        }

        /// <summary>
        /// Searches only groups with IsPack true, and each non-null argument narrows the map rows,
        /// which must match all given values. With all three null, every pack material in any pack
        /// group is returned.
        /// </summary>
        public List<string> GetPackMaterialsByMap(string okpdId, string tnvdId, short? groupId)
        {
            var query = this.mainContext.GrpOkpdTnvdMaps.Where(t => t.PackMaterialId != null && t.GrpGoodsPack.IsPack);
            if (okpdId != null)
            {
                query = query.Where(t => t.OkpdId == okpdId);
            }

            if (tnvdId != null)
            {
                query = query.Where(t => t.TnvdId == tnvdId);
            }

            if (groupId != null)
            {
                query = query.Where(t => t.GroupId == groupId);
            }

            // Duplicates are removed in SQL; the order of the ids is not specified.
            return query.Select(t => t.PackMaterialId).Distinct().ToList();
        }

        /// <summary>
        /// Follows the same filtering pattern and returns distinct GroupId values. Unlike
        /// GetPackMaterialsByMap it does not require a material, so rows that map only an OKPD or
        /// TNVD code also count.
        /// </summary>
        public List<short> GetGroupsByMap(bool isPack, string okpdId, string tnvdId, string pmId)
        {
            var query = this.mainContext.GrpOkpdTnvdMaps.Where(t => t.GrpGoodsPack.IsPack == isPack);
            if (okpdId != null)
            {
                query = query.Where(t => t.OkpdId == okpdId);
            }

            if (tnvdId != null)
            {
                query = query.Where(t => t.TnvdId == tnvdId);
            }

            if (pmId != null)
            {
                query = query.Where(t => t.PackMaterialId == pmId);
            }

            return query.Select(t => t.GroupId).Distinct().ToList();
        }


        public IEnumerable<T> GetAllUtil<T>(Func<IQueryable<UtilEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Utils);
        }

        public IEnumerable<T> GetAllClassifCriteria<T>(Func<IQueryable<ObjCatClassifCriteriaEntity>, IQueryable<T>> projectionMethod)
        {
            // Criteria are sorted by Descr in the query before the projection is applied.
            return projectionMethod(this.mainContext.ObjCatClassifCriteries.OrderBy(t => t.Descr));
        }

        public IEnumerable<T> GetAllWaterPurposes<T>(Func<IQueryable<WaterPurposeEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.WaterPurposes);
        }

        public IEnumerable<T> GetAllWaterSpecieses<T>(Func<IQueryable<WaterSpeciesEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.WaterSpecieses);
        }

        public IEnumerable<T> GetAllSeas<T>(Func<IQueryable<SeaEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Seas);
        }

        public IEnumerable<T> GetAllOkato<T>(Func<IQueryable<OkatoEntity>, IQueryable<T>> projectionMethod)
        {
            // Although the return type is IEnumerable, the result is already a materialized list.
            return projectionMethod(this.mainContext.Okatos.OrderBy(okato => okato.Name)).ToList();
        }

        public List<T> GetMskOkatos<T>(Func<IQueryable<OkatoEntity>, IQueryable<T>> projectionMethod)
        {
            // Keeps territories whose Code starts with "45", compared in the database through
            // Substring, and sorts them by name.
            return projectionMethod(this.mainContext.Okatos.Where(okato => okato.Code.Substring(0, 2) == "45").OrderBy(okato => okato.Name)).ToList();
        }

        public T GetOkato<T>(string okatoId, Func<IQueryable<OkatoEntity>, IQueryable<T>> projectionMethod)
        {
            // Returns default(T), which is null for reference types, when no territory has this
            // id.
            return projectionMethod(this.mainContext.Okatos.Where(a => a.Id == okatoId)).FirstOrDefault();
        }

        public List<T> GetOkatosByRPN<T>(string RPNId, Func<IQueryable<OkatoEntity>, IQueryable<T>> projectionMethod)
        {
            // Returns only territories that have no End date and are linked to the given agency.
            return projectionMethod(this.mainContext.Okatos.Where(okato => okato.End == null && okato.RPNAgencys.Any(rpn=>rpn.Id==RPNId))).ToList();
        }

        public IEnumerable<T> GetGasClean<T>(Func<IQueryable<GasCleanEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.GasCleans).ToList();
        }

        public List<T> GetSubjectCodes<T>(Func<IQueryable<SubjectCodeEntity>, IQueryable<T>> projectionMethod)
        {
            var startquery = this.mainContext.SubjectCodes.OrderBy(okato => okato.Name);
            return projectionMethod(startquery).ToList();
        }

        public List<T> GetOROTypes<T>(Func<IQueryable<OROTypeEntity>, IQueryable<T>> projectionMethod)
        {
            var startquery = this.mainContext.OROTypes.OrderBy(okato => okato.Name);
            return projectionMethod(startquery).ToList();
        }
        /// <summary>
        /// Builds a comma-separated path of names from the root down to the given territory. For a
        /// leaf C whose parent is B and grandparent A, the result is "A, B, C". An unknown id makes
        /// First throw InvalidOperationException.
        /// </summary>
        public string GetOkatoHierachyNameById(string okatoId)
        {
            var okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoId).First();
            string outStr = okatoIdIn.Name;
            while (okatoIdIn != null)
            {
                // Each step re-reads the current node by id and moves to its Parent. After the
                // root, Parent is null, so the last pass adds nothing and ends the loop.
                okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoIdIn.Id).First().Parent;
                if (okatoIdIn != null) { outStr =  okatoIdIn.Name + ", " + outStr; };
            }

            return outStr;
        }
        /// <summary>
        /// Performs the same walk as GetOkatoHierachyNameById but joins OktmoName values. A null
        /// OktmoName joins as empty text: if B's name is null, the result is "A, , C".
        /// </summary>
        public string GetOktmoHierachyNameById(string okatoId)
        {
            var okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoId).First();
            string outStr = okatoIdIn.OktmoName;
            while (okatoIdIn != null)
            {
                okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoIdIn.Id).First().Parent;
                if (okatoIdIn != null) { outStr = okatoIdIn.OktmoName + ", " + outStr; };
            }

            return outStr;
        }

        /// <summary>
        /// Returns the id of the topmost ancestor; a territory with no parent returns its own id.
        /// GetRPNIdByOkato uses this root to pick its agency set.
        /// </summary>
        public string GetOkatoRootId(string okatoId)
        {
            var okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoId).First();
            string outStr = okatoIdIn.Id;
            while (okatoIdIn != null)
            {
                okatoIdIn = this.mainContext.Okatos.Where(t => t.Id == okatoIdIn.Id).First().Parent;
                if (okatoIdIn != null) { outStr = okatoIdIn.Id; };
            }

            return outStr;
        }

        /// <summary>
        /// Returns the given id followed by each ancestor id, leaf first and root last. The given
        /// id goes into the list before any lookup. For an unknown id, Find returns null and the
        /// Parent access throws NullReferenceException.
        /// </summary>
        public List<string> GetOkatoRoots(string okatoId)
        {
            var ret = new List<string> { okatoId };
            var par = this.mainContext.Okatos.Find(okatoId).Parent;
            while (par != null)
            {
                ret.Add(par.Id);
                par = this.mainContext.Okatos.Find(par.Id).Parent;
            }

            return ret;
        }

        /// <summary>
        /// The projection takes IEnumerable, so it binds to in-memory LINQ: the whole EnTypes table
        /// is loaded and then projected in the application.
        /// </summary>
        public List<T> GetEntypes<T>(Func<IEnumerable<EnTypeEntity>, IEnumerable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.EnTypes).ToList();
        }

        public List<T> GetEntypes<T>(Func<IEnumerable<EnTypeEntity>, IEnumerable<T>> projectionMethod, int kind)
        {
            // The Kind filter still runs in SQL, because Where is called on the set before the
            // query is handed over as IEnumerable. Only the projection runs in memory.
            var entypes = this.mainContext.EnTypes.Where(e => e.Kind == kind);
            return projectionMethod(entypes).ToList();
        }

        public List<T> GetAeroPollution<T>(Func<IEnumerable<AeroPollutionEntity>, IEnumerable<T>> projectionMethod)
        {
            // Sorting by Name happens in the query, and the projection is applied afterwards in
            // memory.
            var pollutions = this.mainContext.AeroPollutions.OrderBy(e => e.Name);
            return projectionMethod(pollutions).ToList();
        }

        /// <summary>
        /// Builds one PollutionFinder per aero pollutant and fills in its links to the mapped
        /// target list. Targets flagged IsAP2016 fill the 913 fields; the others fill the 344
        /// fields plus the map's BeginDate. All three tables are loaded whole and joined in memory.
        /// </summary>
        public List<T> GetAeroPollution344Pay<T>(Func<IEnumerable<PollutionFinder>, IEnumerable<T>> projectionMethod)
        {
            var pollutions = this.mainContext.AeroPollutions.Select(t => new PollutionFinder
            {
                Id = t.Id,
                Code = t.CodeSpb,
                Name = t.Name,
                Class = t.DClass
            }).ToList();

            var maps = this.mainContext.Aero344Maps.ToList();

            var pollutions344 = this.mainContext.AeroPollutions344.ToList();

            foreach (var p in pollutions)
            {
                // Collects the target ids mapped to this pollutant by scanning every map row for
                // each pollutant.
                var mapList = maps.Where(t1 => t1.AeroPollutionId == p.Id).Select(t1 => t1.AeroPollution344Id).ToList();

                // When a pollutant maps to several targets of the same kind, each one overwrites
                // the fields in turn, and the last in list order wins. For example, mapping to 344
                // entries X and then Y leaves Id344 set to Y's Id.
                foreach (var ap in pollutions344.Where(t => mapList.Contains(t.Id)).ToList())
                {
                    if (ap.IsAP2016)
                    {
                        p.Id913 = ap.Id;
                        p.Code913 = ap.Code;
                        p.Name913 = ap.Name;
                    }
                    else
                    {
                        p.Id344 = ap.Id;
                        p.Code344 = ap.Code;
                        p.Name344 = ap.Name;
                        // First cannot fail here, because ap was chosen from ids taken from map
                        // rows with this same pollutant id.
                        p.MapBeginDate = maps.First(t => t.AeroPollutionId == p.Id && t.AeroPollution344Id == ap.Id).BeginDate;
                    }
                }
            }

            // The projection runs over objects already in memory, so it may call any .NET method.
            return projectionMethod(pollutions).ToList();
        }

        /// <summary>
        /// Mirrors GetAeroPollution344Pay for water pollutants, taking Code from CodeRfi and
        /// telling targets apart by IsAQP2016. The same last-one-wins rule applies.
        /// </summary>
        public List<T> GetAquaPollution344Pay<T>(Func<IEnumerable<PollutionFinder>, IEnumerable<T>> projectionMethod)
        {
            var pollutions = this.mainContext.AquaPollutions.Select(t => new PollutionFinder
            {
                Id = t.Id,
                Code = t.CodeRfi,
                Name = t.Name,
                Class = t.DClass
            }).ToList();

            var maps = this.mainContext.Aqua344Maps.ToList();

            var pollutions344 = this.mainContext.AquaPollutions344.ToList();

            foreach (var p in pollutions)
            {
                var mapList = maps.Where(t1 => t1.AquaPollutionId == p.Id).Select(t1 => t1.AquaPollution344Id).ToList();

                foreach (var ap in pollutions344.Where(t => mapList.Contains(t.Id)).ToList())
                {
                    if (ap.IsAQP2016)
                    {
                        p.Id913 = ap.Id;
                        p.Code913 = ap.Code;
                        p.Name913 = ap.Name;
                    }
                    else
                    {
                        p.Id344 = ap.Id;
                        p.Code344 = ap.Code;
                        p.Name344 = ap.Name;
                        p.MapBeginDate = maps.First(t => t.AquaPollutionId == p.Id && t.AquaPollution344Id == ap.Id).BeginDate;
                    }
                }
            }

            return projectionMethod(pollutions).ToList();
        }

        public List<DateTime> GetAquaPayDates()
        {
            // Returns the distinct start dates of water pay rows, in no guaranteed order.
            return this.mainContext.AquaPays.Select(aero => aero.Date).Distinct().ToList();
        }

        public List<DateTime> GetAeroPayDates()
        {
            // Returns the distinct start dates of aero pay rows, also unordered.
            return this.mainContext.AeroPays.Select(aero => aero.Date).Distinct().ToList();
        }

        public List<T> GetAeroPollution344<T>(Func<IEnumerable<AeroPollution344Entity>, IEnumerable<T>> projectionMethod)
        {
            var pollutions = this.mainContext.AeroPollutions344;
            return projectionMethod(pollutions).ToList();
        }

        public List<T> GetAquaPollution<T>(Func<IEnumerable<AquaPollutionEntity>, IEnumerable<T>> projectionMethod)
        {
            var pollutions = this.mainContext.AquaPollutions.OrderBy(e => e.Name);
            return projectionMethod(pollutions).ToList();
        }

        public List<T> GetAquaPollution344<T>(Func<IEnumerable<AquaPollution344Entity>, IEnumerable<T>> projectionMethod)
        {
            var pollutions = this.mainContext.AquaPollutions344;
            return projectionMethod(pollutions).ToList();
        }

        public IEnumerable<T> GetWatersheds<T>(Func<IEnumerable<WatershedEntity>, IEnumerable<T>> projectionMethod)
        {
            // Sorting by Code happens in the query, and the projection then runs in memory.
            var watersheds = this.mainContext.Watersheds.OrderBy(e => e.Code);
            return projectionMethod(watersheds).ToList();
        }

        public List<T> GetWatershedsByOkato<T>(string okatoId, Func<IQueryable<WatershedEntity>, IQueryable<T>> projectionMethod)
        {
            // Returns watersheds that have at least one coefficient row for this exact territory
            // id, or a row with no territory, sorted by Code. The subquery becomes part of the
            // same SQL statement, and ancestors of the territory are not considered.
            var watersheds = this.mainContext.Watersheds.Where(watershed => this.mainContext.WatershedCoeffs.Where(watershedcoeff => watershedcoeff.OkatoId == okatoId || watershedcoeff.OkatoId == null).Select(watershedcoeff => watershedcoeff.WatershedId).Contains(watershed.Id)).OrderBy(watershed => watershed.Code);
            return projectionMethod(watersheds).ToList();
        }

        public IEnumerable<T> GetAllWaste<T>(Func<IQueryable<WasteEntity>, IQueryable<T>> projectionMethod, byte fkkotype)
        {
            // An fkkotype of 0 selects wastes that started on or after FKKO2014StartDate; any
            // other value selects wastes that stopped before that date.
            var startquery = fkkotype == 0 ? this.mainContext.Wastes.Where(t => t.StartDate >= DalsaZo.CommonHelper.FKKO2014StartDate) : this.mainContext.Wastes.Where(t => t.StopDate < DalsaZo.CommonHelper.FKKO2014StartDate);

            return projectionMethod(startquery.OrderBy(e => e.Name)).ToList();
        }

        public T GetWaste<T>(string code, Func<WasteEntity, T> projectionMethod)
        {
            // First throws InvalidOperationException when no waste has this code; otherwise the
            // projection receives the loaded entity.
            return projectionMethod(this.mainContext.Wastes.First(t => t.Code == code));
        }

        public IEnumerable<T> GetWastesBy2002<T>(string id, Func<IEnumerable<WasteEntity>, IEnumerable<T>> projectionMethod)
        {
            // Follows conversion rows from one 2002 id to their 2014 wastes, so one old id can
            // yield several new ones. The projection runs in memory.
            return projectionMethod(this.mainContext.WasteConvs.Where(t => t.WasteId2002 == id).Select(t => t.Waste2014)).ToList();
        }

        public List<T> GetDocumentCtrlType<T>(Func<IQueryable<IcTypeEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.IcTypes).ToList();
        }

        public List<T> GetBudgetClassCode<T>(Func<IQueryable<BudgetClassCodeEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.BudgetClassCodes).ToList();
        }

        public IEnumerable<T> GetAllFuel<T>(Func<IQueryable<FuelEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.Fuels.OrderBy(fuel => fuel.Name)).ToList();
        }

        public List<T> GetAllUnitMeasure<T>(Func<IQueryable<UnitMeasureEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.UnitMeasures).ToList();
        }

        public List<T> GetAllRPNAgency<T>(Func<IQueryable<RPNAgencyEntity>, IQueryable<T>> projectionMethod)
        {
            return projectionMethod(this.mainContext.RPNAgencys.OrderBy(rpn => rpn.SName)).ToList();
        }

        public T GetRPNAgency<T>(string Id, Func<RPNAgencyEntity, T> projectionMethod)
        {
            // For an unknown id, Find returns null and the projection is called with null.
            return projectionMethod( this.mainContext.RPNAgencys.Find(Id));
        }

        /// <summary>
        /// Returns distinct Util years in ascending order; with UseREC true, only years that also
        /// have rate rows remain. For example, Utils 2017 to 2019 and rates 2018 to 2020 give
        /// [2018, 2019].
        /// </summary>
        public List<short> GetUtilYears(bool UseREC)
        {
            var years = this.mainContext.Utils.Select(t => t.Year).Distinct().ToList();
            if (UseREC)
            {
                var years2 = this.mainContext.RateEnvCharges.Select(t => t.Year).Distinct().ToList();
                years = years.Intersect(years2).ToList();
            }

            years.Sort();
            return years;
        }

        /// <summary>
        /// Returns territory ids, not names, leaf first and root last; this is the same list
        /// GetOkatoRoots builds. An unknown id throws from First.
        /// </summary>
        public List<string> GetOkatosHierachyNameById(string okatoId)
        {
            var outArr = new List<string>();
            var okatoIn = this.mainContext.Okatos.Where(t => t.Id == okatoId).First();
            outArr.Add(okatoIn.Id);
            while (okatoIn != null)
            {
                okatoIn = this.mainContext.Okatos.Where(t => t.Id == okatoIn.Id).First().Parent;
                if (okatoIn != null) { outArr.Add(okatoIn.Id); };
            }

            return outArr;
        }

        /// <summary>
        /// Climbs from the territory to its root and reports whether the root, not the territory
        /// itself, is linked to the agency. For an unknown OkatoId, org is null and the first
        /// Parent check throws.
        /// </summary>
        public bool CheckOKATORPN(string OkatoId, string RpnId)
        {
            var org = this.mainContext.Okatos.Find(OkatoId);
            while (org.Parent!=null)
            {
                org = org.Parent;
            }

            return org.RPNAgencys.Any(t => t.Id == RpnId);
        }

        /// <summary>
        /// Picks agency ids for a report. Types 14 to 16 first check whether the report or
        /// organization routes to one fixed agency. Next, some territory roots map to fixed ids for
        /// every type except 4. Otherwise, the root's own agencies are filtered by year and type.
        /// </summary>
        public List<string> GetRPNIdByOkato(string okatoId, string rptId, string orgId, byte type, short year)
        {
            // This short-lived context is created and disposed inside the method, while
            // GetOkatoRootId below still queries the instance context.
            using (var maincontext = new MainContext())
            {
                maincontext.Configuration.AutoDetectChangesEnabled = false;

                bool isUnion = false;
                if (type > 13 && type < 17)
                {
                    // Each case loads one report kind and tests whether any fact row carries a
                    // TNVD id. For an unknown rptId, Find returns null and the call throws.
                    if (rptId != null)
                    {
                        switch (type)
                        {
                            case 14:
                                isUnion = maincontext.RptCalcUtils.Find(rptId).RptCalcUtilFacts.Any(t => t.TnvdId != null);
                                break;
                            case 15:
                                isUnion = maincontext.RptGoods.Find(rptId).RptGoodsFacts.Any(t => t.TnvdId != null);
                                break;
                            case 16:
                                isUnion = maincontext.RptGoodsUtils.Find(rptId).RptGoodsUtilFacts.Any(t => t.TnvdId != null);
                                break;
                        }
                    }

                    // orgId must name an existing organization whenever type is 14 to 16, because
                    // Importer and UnionId are read without a null check.
                    var org = maincontext.Organizations.Find(orgId);
                    if (isUnion || org.Importer || org.UnionId != null)
                    {
                        // A TNVD fact, an importer flag or a union membership sends these report
                        // types to one fixed agency, bypassing the territory rules below.
                        return new List<string> { "689F7A52CB3E4CE08DFF30B5F7D5C4E9" };
                    }
                }

                string root = GetOkatoRootId(okatoId);
                switch (root)
                {
                    case "ED0DF8B1D147FC4B73C443D1E8B1AB15":
                        // Type 4 skips the fixed id for this root and falls through to the general
                        // agency list after the switch.
                        if (type != 4)
                        {
                            return new List<string>
                            {
                                type == 0 ||
                                type == 3 ||
                                (type > 13 && type < 17)
                                    ? "597C32989B024C538EF9ED7553ABE266"
                                    : "7808EC64B9FF4C4D9F7D732B763013F6"
                            };
                        }

                        break;
                    case "AB22E5D113E5BE94F9755F898ABF7015":
                        if (type != 4)
                        {
                            return new List<string>
                            {
                                type == 0 ||
                                type == 3 ||
                                (type > 13 && type < 17)
                                    ? "597C32989B024C538EF9ED7553ABE266"
                                    : "63D6E3D0BBC24B7E838719140E1A029F"
                            };
                        }

                        break;
                    case "3547":
                        // For this root, only type 0 in years after 2013 gets the first id. Type 0
                        // in 2013 or earlier, and every other type except 4, get the second.
                        if (type != 4)
                        {
                            return new List<string>
                            {
                                type == 0 && year > 2013
                                    ? "D21423542168433683664F0CDE5829B5"
                                    : "1BEB355A23194DEBA77FEE1EE93CCEF0"
                            };
                        }
                        break;
                    case "3581":
                        // Every type except 4 gets this single id for this root.
                        if (type != 4)
                        {
                            return new List<string> { "7C23A422481B4DF4A17FC9B254F8E2CF" };
                        }
                        break;
                }

                // The root's RPNAgencys collection is filtered with a statement lambda, so the
                // filter runs in memory rather than in SQL. The results are then ordered by
                // EndDate, and LINQ to Objects sorts null first, so agencies with no end date come
                // before dated ones.
                return maincontext.Okatos.Find(root)
                    .RPNAgencys.Where(
                        t =>
                        {
                            // An agency must have a Code and must not end before December 31 of
                            // the year; a null EndDate counts as never ending. For year 2020,
                            // EndDate 2020-12-31 passes and 2020-06-30 fails.
                            if (t.Code != null && new DateTime(year, 12, 31) <= (t.EndDate.HasValue ? t.EndDate.Value : DateTime.MaxValue))
                            {
                                if (type == 1 || type == 4)
                                {
                                    //show all for type 1 and 4 (contragents)
                                    return true;
                                }
                                else
                                {
                                    //show not OZP and not ORG for others
                                    return t.RpnType != 4 && !(t.RpnType == 5);
                                }
                            }

                            return false;
                        })
                    .OrderBy(t => t.EndDate)
                    .Select(t => t.Id)
                    .ToList();
            }
        }

        /// <summary>
        /// Recreates seventeen foreign keys with ON DELETE CASCADE so that deleting a parent row also
        /// deletes its dependent rows. Each constraint must be dropped before it can be re-added
        /// under the same name. Every DROP fails if its constraint does not exist, so the method
        /// cannot run twice in a row unless the constraints are restored in between.
        /// </summary>
        public void SetCascadeDelete()
        {
            // Each ExecuteSqlCommand runs as its own statement. If one fails, the constraints
            // dropped before it stay dropped and none of the ADD statements run.
            using (var maincontext = new MainContext())
            {
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_TECH_WASTE_DOCS DROP CONSTRAINT RptTechWasteDocEntity_Doc");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_TECH_WASTE_DOCS DROP CONSTRAINT RptTechWasteEntity_RptTechWasteDocs");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_WASTE_FACT DROP CONSTRAINT Rpt2TPWasteFactEntity_Rpt2TPWaste");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_RECULT_FACT DROP CONSTRAINT Rpt2TPRecultFactEntity_Rpt2TPRecult");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_TR_ORG DROP CONSTRAINT RptMspTrOrgEntity_RptMspWaste");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_WASTE_FACT DROP CONSTRAINT RptMspWasteFactEntity_RptMspWaste");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_GOODS_FACT DROP CONSTRAINT RptGoodsFactEntity_RptGoods");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_GOODS_UTIL_FACT DROP CONSTRAINT RptGoodsUtilFactEntity_RptGoodsUtil");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_CALC_UTIL_FACT DROP CONSTRAINT RptCalcUtilFactEntity_RptCalcUtil");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_EMISS_FACT DROP CONSTRAINT ORegEmissFactEntity_EmissObject");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_WATER_FACT DROP CONSTRAINT ORegWaterFactEntity_WaterObject");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_WASTE_FACT DROP CONSTRAINT ORegWasteFactEntity_WasteObject");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE ORO_ALLOCATION DROP CONSTRAINT OROAllocationEntity_WasteObject");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE ORO_CAPACITY DROP CONSTRAINT OROCapacityEntity_WasteObject");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE EMISS_OBJECT DROP CONSTRAINT EmissObjectEntity_TypeConstraint_From_CObjectEntity_To_EMISS_OBJECT");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE WATER_OBJECT DROP CONSTRAINT WaterObjectEntity_TypeConstraint_From_CObjectEntity_To_WATER_OBJECT");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE WASTE_OBJECT DROP CONSTRAINT WasteObjectEntity_TypeConstraint_From_CObjectEntity_To_WASTE_OBJECT");

                // The last three keys link the type-specific object tables to COBJECT. Deleting a
                // COBJECT row therefore removes its subtype row and, through the earlier keys,
                // that object's fact, allocation and capacity rows.
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_TECH_WASTE_DOCS ADD CONSTRAINT RptTechWasteDocEntity_Doc FOREIGN KEY (DOC_ID) REFERENCES ICC_DOC_CTRL (DOC_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_TECH_WASTE_DOCS ADD CONSTRAINT RptTechWasteEntity_RptTechWasteDocs FOREIGN KEY (RPT_ID) REFERENCES RPT_TECH_WASTE (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_WASTE_FACT ADD CONSTRAINT Rpt2TPWasteFactEntity_Rpt2TPWaste FOREIGN KEY (RPT_ID) REFERENCES RPT_2TP_WASTE (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_2TP_RECULT_FACT ADD CONSTRAINT Rpt2TPRecultFactEntity_Rpt2TPRecult FOREIGN KEY (RPT_ID) REFERENCES RPT_2TP_RECULT (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_TR_ORG ADD CONSTRAINT RptMspTrOrgEntity_RptMspWaste FOREIGN KEY (RPT_ID) REFERENCES RPT_MSP_WASTE (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_MSP_WASTE_FACT ADD CONSTRAINT RptMspWasteFactEntity_RptMspWaste FOREIGN KEY (RPT_ID) REFERENCES RPT_MSP_WASTE (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_GOODS_FACT ADD CONSTRAINT RptGoodsFactEntity_RptGoods FOREIGN KEY (RPT_ID) REFERENCES RPT_GOODS (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_GOODS_UTIL_FACT ADD CONSTRAINT RptGoodsUtilFactEntity_RptGoodsUtil FOREIGN KEY (RPT_ID) REFERENCES RPT_GOODS_UTIL (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE RPT_CALC_UTIL_FACT ADD CONSTRAINT RptCalcUtilFactEntity_RptCalcUtil FOREIGN KEY (RPT_ID) REFERENCES RPT_CALC_UTIL (RPT_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_EMISS_FACT ADD CONSTRAINT ORegEmissFactEntity_EmissObject FOREIGN KEY (OBJ_ID) REFERENCES EMISS_OBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_WATER_FACT ADD CONSTRAINT ORegWaterFactEntity_WaterObject FOREIGN KEY (OBJ_ID) REFERENCES WATER_OBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE OREG_WASTE_FACT ADD CONSTRAINT ORegWasteFactEntity_WasteObject FOREIGN KEY (OBJ_ID) REFERENCES WASTE_OBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE ORO_ALLOCATION ADD CONSTRAINT OROAllocationEntity_WasteObject FOREIGN KEY (WasteObjectId) REFERENCES WASTE_OBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE ORO_CAPACITY ADD CONSTRAINT OROCapacityEntity_WasteObject FOREIGN KEY (WasteObjectId) REFERENCES WASTE_OBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE EMISS_OBJECT ADD CONSTRAINT EmissObjectEntity_TypeConstraint_From_CObjectEntity_To_EMISS_OBJECT FOREIGN KEY (OBJ_ID) REFERENCES COBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE WATER_OBJECT ADD CONSTRAINT WaterObjectEntity_TypeConstraint_From_CObjectEntity_To_WATER_OBJECT FOREIGN KEY (OBJ_ID) REFERENCES COBJECT (OBJ_ID) ON DELETE CASCADE");
                maincontext.Database.ExecuteSqlCommand("ALTER TABLE WASTE_OBJECT ADD CONSTRAINT WasteObjectEntity_TypeConstraint_From_CObjectEntity_To_WASTE_OBJECT FOREIGN KEY (OBJ_ID) REFERENCES COBJECT (OBJ_ID) ON DELETE CASCADE");
            }
        }
    }
}
