/*
 * Builds a read-only, mostly preformatted snapshot of one object for display, with its
 * organization details, location, classification labels, production data and the emission, water
 * and waste objects tied to it. GetData first projects the object record into a new ObjTerr, then
 * loads one reference list of kind/code/name triples that every later label lookup reads. After
 * that it fills the remaining fields with separate business-layer queries keyed by the object Id.
 * It goes on to build the three child lists, each filtered and then enriched by further per-child
 * queries, and ends with permit documents, actions, disposal means and measurings joined into
 * text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;

using FenbeZa.BusinessLayer;
using CaltaVia;
using DalsaZo;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    /// <summary>
    /// Holds raw values (nullable codes, dates) next to their display strings; the *Str, list and
    /// joined text fields are filled only by GetData, not by the initial projection.
    /// </summary>
    public class ObjTerr
    {
        public string Id { get; set; }

        /// <summary>
        /// наименование объекта
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// данные объекта
        /// </summary>
        #region organization
        public string OrgName { get; set; }
        /// <summary>
        /// Joined from the organization's index, actual address and street, in that order, with ",
        /// ".
        /// </summary>
        public string Address { get; set; }
        public string Phone { get; set; }
        public DateTime? EntryDate { get; set; }
        public string Ogrn { get; set; }
        public DateTime? RegDate { get; set; }
        public string Inn { get; set; }
        public string Kpp { get; set; }
        public DateTime? EgrulipDate { get; set; }
        public string EgrulipNum { get; set; }
        public string Okpo { get; set; }
        public string Chief { get; set; }
        public string ChiefPost { get; set; }
        #endregion

        /// <summary>
        /// Starts as the object's location text plus OKTMO code, sea name and continental-shelf
        /// note, then gets every coordinate pair appended by GetData.
        /// </summary>
        public string Location { get; set; }
        public DateTime? ExplDate { get; set; }
        /// <summary>
        /// Raw code; AreaTypeStr holds its name looked up under kind "21" of the reference list.
        /// </summary>
        public byte? AreaType { get; set; }
        public string AreaTypeStr { get; set; }

        public string Okved { get; set; }
        public string Production { get; set; }

        public string UseWaterRec { get; set; }
        public string ProductionProj { get; set; }
        public byte? DeclCategory { get; set; }
        public string DeclCategoryStr { get; set; }
        public string CriteriaDescr { get; set; }
        public byte? EnvMonLevel { get; set; }
        public string EnvMonLevelStr { get; set; }
        public string Gee { get; set; }
        public string EmissDocs { get; set; }
        public string WaterDocs { get; set; }
        public string WasteDocs { get; set; }
        public string ProgIECtrl { get; set; }
        public string ReduceAction { get; set; }
        public string DispMeansEmiss { get; set; }
        public string MeasuringEmiss { get; set; }
        public string DispMeansWater { get; set; }
        public string MeasuringWater { get; set; }
        public string DispMeansWaste { get; set; }
        public string EnvMonitor { get; set; }
        /// <summary>
        /// Each inner list is one production row: product code, product name, unit note, value, and
        /// projected value followed by its unit note.
        /// </summary>
        public List<List<string>> ProductionData { get; set; }
        /// <summary>
        /// Each inner list is name, date and best-technology text of one technology use, in that
        /// order.
        /// </summary>
        public List<List<string>> TechUseData { get; set; }

        /// <summary>
        /// Only child objects whose Exploitation is not 2 are kept in these three lists.
        /// </summary>
        public List<EmissObj> EmissObjList { get; set; }
        public List<WaterObj> WaterObjList { get; set; }
        public List<WasteObj> WasteObjList { get; set; }

        /// <summary>
        /// заполняет данные по объекту
        /// </summary>
        public static ObjTerr GetData(string Id)
        {
            // The projection runs inside GetCObject, so nested navigations such as Organization,
            // Okato and Sea are read through the business layer's query. Location passes null for
            // the OKTMO part when OkatoId is "0", for the sea name when SeaId is null, and adds
            // the continental-shelf phrase only when SeaType is 2. Gee is date (dd.MM.yyyy),
            // number and issuing body.
            var data = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCObject(Id, o => new ObjTerr
            {
                Id = o.Id,
                Name = o.Name,
                OrgName = o.Organization.Fname,
                Address = DalsaZo.CommonHelper.Concat(", ", o.Organization.AddfIndex, o.Organization.AddrFact, o.Organization.AddfStreet),
                Phone = o.Organization.Phone,
                EntryDate = o.Organization.EntryDate,
                Ogrn = o.Organization.Ogrn,
                RegDate = o.Organization.RegDate,
                Inn = o.Organization.Inn,
                Kpp = o.Organization.Kpp,
                EgrulipDate = o.Organization.EgrulipDate,
                EgrulipNum = o.Organization.EgrulipNum,
                Okpo = o.Organization.Okpo,
                Chief = o.Organization.Chief,
                ChiefPost = o.Organization.ChiefPost,
                Location = DalsaZo.CommonHelper.Concat(", ", o.Location, o.OkatoId == "0" ? null : o.Okato.OktmoCode, o.SeaId == null ? null : o.Sea.Name, o.SeaType == 2 ? "континентальный шельф" : null),
                ExplDate = o.ExplDate,
                AreaType = o.AreaType,
                UseWaterRec = o.UseWaterRec,
                DeclCategory = o.DeclCategory,
                EnvMonLevel = o.EnvMonLevel,
                Gee = DalsaZo.CommonHelper.Concat(", ", o.GEEDate.HasValue ? o.GEEDate.Value.ToString("dd.MM.yyyy") : null, o.GEENum, o.GEEOrg),
                ProgIECtrl = o.ProgIECtrl,
                EnvMonitor = o.EnvMonitor
            }
            );

            //получение справочника организационно-правовых форм хозяйствования
            List<List<string>> EntypesList = ApplicationFacade.TheBusinessLayer.GeneralLogic.GetEntypes(t => t.Select(a => new List<string> { a.Kind.ToString(), a.Code.ToString(), a.Name }));
            
            // Each reference row is [Kind, Code, Name] as strings, so both sides are compared as
            // text. First throws if no row matches, e.g. AreaType 7 with no kind "21" row whose
            // code is "7".
            if (data.AreaType.HasValue) data.AreaTypeStr = EntypesList.First(t => t[0] == "21" && t[1] == data.AreaType.ToString())[2];
            
            //координаты
            var coords = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCoords(data.Id, t => t.Select(a => new List<decimal> { a.Y, a.X }));
            // Each pair is appended as Y then X. The "0.############" format keeps up to twelve
            // decimals and drops trailing zeros, so 55.750000 becomes "55.75" and 37 stays "37".
            foreach (var crd in coords)
                data.Location += ", " + crd[0].ToString("0.############") + ", " + crd[1].ToString("0.############");

            // OKVED codes of the object are joined with ", " into one string.
            data.Okved = CommonHelper.Concat(", ", ApplicationFacade.TheBusinessLayer.CObjectLogic.GetOkveds(data.Id, t => t.Select(a => a.Code)).ToArray());

            // The byte argument 2 is passed straight to GetProductionValue. UMNote is null when no
            // unit is set. The last column concatenates projected value, a space and the projected
            // unit note into one cell.
            data.ProductionData = ApplicationFacade.TheBusinessLayer.OrganizationLogic.GetProductionValue(data.Id, (byte)2, t => t.Select(a => new { a.Okpd.Code, a.Okpd.Name, UMNote = a.UnitMeasureId != null ? a.UnitMeasure.Note : null, a.Value, a.ProjValue, ProjUMNote = a.ProjUnitMeasure.Note })).
                Select(a => new List<string> { a.Code, a.Name, a.UMNote, DalsaZo.CommonHelper.NumToStr(a.Value), DalsaZo.CommonHelper.NumToStr(a.ProjValue) + " " + a.ProjUMNote }).ToList();

            // Same lookup as for AreaType, under kind "23"; a missing row throws.
            if (data.DeclCategory.HasValue) data.DeclCategoryStr = EntypesList.First(t => t[0] == "23" && t[1] == data.DeclCategory.ToString())[2];

            // Classification criteria descriptions are separated by ";" and a line break.
            data.CriteriaDescr = CommonHelper.Concat(";" + Environment.NewLine, ApplicationFacade.TheBusinessLayer.CObjectLogic.GetClassifCriteries(data.Id, t => t.Select(a => a.Descr)).ToArray());

            // Technology uses are queried by the object's own Id here; below, the same call is
            // made with each emission object's Id.
            data.TechUseData = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetTechUses(data.Id, t => t.Select(a => new List<string> { a.Name, a.Date, a.BestTech })).ToList();
            
            // Same lookup pattern under kind "26".
            if (data.EnvMonLevel.HasValue) data.EnvMonLevelStr = EntypesList.First(t => t[0] == "26" && t[1] == data.EnvMonLevel.ToString())[2];

            #region Объекты выбросов

            //объекты выбросов
            data.EmissObjList = ApplicationFacade.TheBusinessLayer.EmissObjectLogic.GetEmissObjectsByCObj(data.Id, t => t.Select(o => new EmissObj
            {
                Id = o.Id,
                EOType = o.EOType,
                AreaType = o.AreaType,
                OrdNum = o.OrdNum,
                Iski = o.Iski,
                Height = o.Height,
                Diameter = o.Diameter,
                Length = o.Length,
                Width = o.Width,
                TempGVS = o.TempGVS,
                SpeedGVS = o.SpeedGVS,
                VolumeGVS = o.VolumeGVS,
                PercPng = o.PercPng,
                MogCO2 = o.MogCO2,
                Exploitation = o.Exploitation
            })).Where(t => t.Exploitation != 2).ToList();

            // Each emission object costs three more queries (technology uses, coordinates,
            // emission facts).
            foreach (var eo in data.EmissObjList)
            {
                // Both the object type and the area type are looked up under kind "21"; a null
                // code contributes null instead of a lookup.
                eo.TypeStr = CommonHelper.Concat(", ",
                    eo.EOType.HasValue ? EntypesList.First(e => e[0] == "21" && e[1] == eo.EOType.ToString())[2] : null,
                    eo.AreaType.HasValue ? EntypesList.First(e => e[0] == "21" && e[1] == eo.AreaType.ToString())[2] : null);

                // Names of technology uses attached to this emission object, joined with ", ".
                eo.TechUse = CommonHelper.Concat(", ",
                     ApplicationFacade.TheBusinessLayer.CObjectLogic.GetTechUses(eo.Id,
                         t => t.Select(a => a.Name)).ToArray());

                // Only the first coordinate pair is used; with no coordinates Coord stays unset.
                var coord = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCoords(eo.Id, t => t.Select(a => new List<decimal> { a.Y, a.X }));
                if (coord.Count > 0) eo.Coord = coord[0][0].ToString("0.############") + ", " + coord[0][1].ToString("0.############");
                // Dimensions are passed as Height, Diameter, Length, Width through ToString rather
                // than NumToStr.
                eo.Size = CommonHelper.Concat(", ", eo.Height.ToString(), eo.Diameter.ToString(), eo.Length.ToString(), eo.Width.ToString());
                // Gas-air mixture parameters in the order temperature, speed, volume.
                eo.GVS = CommonHelper.Concat(", ", CommonHelper.NumToStr(eo.TempGVS), CommonHelper.NumToStr(eo.SpeedGVS), CommonHelper.NumToStr(eo.VolumeGVS));
                // Each fact row is [code, name, mass, power]. Code is null when the pollutant has
                // no AeroPollution link, and its ToString then yields an empty string.
                eo.EmissFact = ApplicationFacade.TheBusinessLayer.EmissObjectLogic.GetEmissFacts(eo.Id, t => t.Select(a => new
                {
                    Code = a.OrgPollutant.AeroPollution != null ? (int?)a.OrgPollutant.AeroPollution.CodeSpb : null,
                    Name = a.OrgPollutant.NoneFKKOName,
                    Mog = a.MOG,
                    Power = a.EmissPower
                })).
                Select(a =>
                    new List<string>{
                        a.Code.ToString(),
                        a.Name,
                        CommonHelper.NumToStr(a.Mog),
                        CommonHelper.NumToStr(a.Power)
                    }).ToList();
                // Column 3 of every fact row (the formatted power) is joined, in fact order.
                eo.EmissPower = CommonHelper.Concat(", ",
                    eo.EmissFact.Select(t => t[3]).ToArray());
            }
            #endregion

            //объекты водопользования
            data.WaterObjList = ApplicationFacade.TheBusinessLayer.WaterObjectLogic.GetWaterObjectsByCObj(data.Id, t => t.Select(o =>
                new WaterObj
                {
                    Id = o.Id,
                    OrdNum = o.OrdNum,
                    Location = o.Location,
                    Watershed = o.Watershed.Name,
                    PopulLoc = o.PopulLoc,
                    WaterPurpose = o.WaterPurpose == null ? null : o.WaterPurpose.Descr,
                    WaterSpecies = o.WaterSpecies == null ? null : o.WaterSpecies.Descr,
                    DocName = o.DocName,
                    DocNum = o.DocNum,
                    DocDate = o.DocDate,
                    FishCat = o.FishCat,
                    LimG = o.LimG,
                    SVLimG = o.SVLimG,
                    Exploitation = o.Exploitation
                })).Where(t => t.Exploitation != 2).ToList();
            
            // Water objects need coordinates and facts per object, as emission objects do.
            foreach (WaterObj wo in data.WaterObjList)
            {
                // Only the first coordinate pair is taken, same format as above.
                var coord = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCoords(wo.Id, t => t.Select(a => new List<decimal> { a.Y, a.X }));
                if (coord.Count > 0) wo.Coord = coord[0][0].ToString("0.############") + ", " + coord[0][1].ToString("0.############");
                // Coord is overwritten with the coordinate text, the location and the watershed
                // name, joined with "; ".
                wo.Coord = CommonHelper.Concat("; ", wo.Coord, wo.Location, wo.Watershed);
                // The populated-locality phrase is added only when PopulLoc is true; a null or
                // false value passes null. FishCat is looked up under kind "2" and throws if no
                // row matches.
                wo.Descr = CommonHelper.Concat("; ", wo.PopulLoc == true ? "используется в черте населенных пунктов" : null, wo.WaterPurpose, wo.WaterSpecies, wo.DocName, wo.DocNum, wo.DocDate.HasValue ? wo.DocDate.Value.ToString("dd.MM.yyyy") : null, wo.FishCat.HasValue ? EntypesList.First(e => e[0] == "2" && e[1] == wo.FishCat.ToString())[2] : null);
                // Each fact row is [pollutant name, formatted SBG value].
                wo.WaterFact = ApplicationFacade.TheBusinessLayer.WaterObjectLogic.GetWaterFacts(wo.Id, t => t.Select(a => new
                {
                    Name = a.OrgPollutant.NoneFKKOName,
                    Sbg = a.SBG
                })).
                    Select(
                        a =>
                            new List<string>
                                {
                                    a.Name,
                                    DalsaZo.CommonHelper.NumToStr(a.Sbg)
                                }).ToList();
                // SVLimG comes first and LimG second in the joined limit string.
                wo.Lim = CommonHelper.Concat(", ", CommonHelper.NumToStr(wo.SVLimG), CommonHelper.NumToStr(wo.LimG));
            }
            #region Объекты размещения отходов

            //объекты размещения отходов
            data.WasteObjList = ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteObjectsByCObj(data.Id, t => t.Select(o =>
                new WasteObj { Id = o.Id, Name = o.Name, GRORONum = o.GRORONum, Exploitation = o.Exploitation })).
                Where(t => t.Exploitation != 2).ToList(); ;

            // Waste objects get only a centre coordinate and their facts; no label lookups are
            // made here.
            foreach (WasteObj ws in data.WasteObjList)
            {
                //координаты центра
                var coord = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetCoords(ws.Id, t => t.Select(a => new List<decimal> { a.Y, a.X }));
                // With no coordinates Coord stays unset.
                if (coord.Count > 0) ws.Coord = coord[0][0].ToString("0.############") + ", " + coord[0][1].ToString("0.############");
                //расчет строки фактического образования в ПГ
                ws.WasteFact = ApplicationFacade.TheBusinessLayer.WasteObjectLogic.GetWasteFacts(ws.Id,
                    t => t.Select(a => new
                    {
                        WSType = a.OrgPollutant.WSType,
                        Code = a.OrgPollutant.Waste != null ? a.OrgPollutant.Waste.Code : null,
                        Name = a.OrgPollutant.NoneFKKOName,
                        Razm = a.Razm
                    })).
                    Select(
                        a =>
                            new List<string>
                                {
                                    a.WSType.ToString(),
                                    a.Code,
                                    a.Name,
                                    DalsaZo.CommonHelper.NumToStr(a.Razm)
                                }).ToList();
            }
            #endregion

            //разрешительные документы
            var DocsList = ApplicationFacade.TheBusinessLayer.DocumentCtrlLogic.GetAllDocsByCObj(data.Id, t => t.Select(a => new List<string> { "№ " + a.Number + " от " + a.Date.ToString("dd.MM.yyyy"), a.IssuedName, a.BeginDate == null ? null : a.BeginDate.Value.ToString("dd.MM.yyyy"), ((a.EndDate > (a.ExtEDate ?? DateTime.MinValue) ? a.EndDate : a.ExtEDate) ?? DateTime.MinValue).ToString("dd.MM.yyyy"), a.IcType }));
            // The end date is the later of EndDate and ExtEDate; when EndDate is null the lifted
            // comparison is false, so ExtEDate is used. If both are null, DateTime.MinValue
            // formats as "01.01.0001", and that string is turned back into null here. Rows are
            // routed by IcType (column 4): "20074" here, "20075" for water, "20107" for waste.
            // Entries are separated by "\n\r".
            data.EmissDocs = CommonHelper.Concat("\n\r", DocsList.Where(t => t[4] == "20074").Select(d => CommonHelper.Concat(", ", d[0], d[1], d[2], d[3] == "01.01.0001" ? null : d[3])).ToArray());

            // Same row layout and end-date handling, selected by IcType "20075".
            data.WaterDocs = CommonHelper.Concat("\n\r", DocsList.Where(t => t[4] == "20075").Select(d => CommonHelper.Concat(", ", d[0], d[1], d[2], d[3] == "01.01.0001" ? null : d[3])).ToArray());

            // Same again for IcType "20107".
            data.WasteDocs = CommonHelper.Concat("\n\r", DocsList.Where(t => t[4] == "20107").Select(d => CommonHelper.Concat(", ", d[0], d[1], d[2], d[3] == "01.01.0001" ? null : d[3])).ToArray());

            //мероприятия по снижению нагрузки на окружающую среду 
            var actions = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetReduceActions(data.Id, t => t.Select(a => new { a.ProgName, a.PlanDateBegin, a.PlanDateEnd, a.CapitalCost, a.ActDirect })
            ).Select(a => new string[] { a.ProgName, 
                            a.PlanDateBegin == null ? null : a.PlanDateBegin.Value.ToString("dd.MM.yyyy"),
                            a.PlanDateEnd  == null ? null : a.PlanDateEnd.Value.ToString("dd.MM.yyyy"),
                            DalsaZo.CommonHelper.NumToStr(a.CapitalCost),
                            a.ActDirect.HasValue ? EntypesList.First(e => e[0] == "25" && e[1] == a.ActDirect.ToString())[2] : null }).ToList();
            // Each action row is program name, start, end, capital cost and direction label (kind
            // "25"), joined with "; ", and the actions are separated by "\n\r".
            data.ReduceAction = CommonHelper.Concat("\n\r", actions.Select(l => CommonHelper.Concat("; ", l)).ToArray());

            // Power and unit note form one cell like "12(t)"; a null note still leaves the
            // parentheses. Column 4 is PolKind as text and is used only for routing.
            var dispmeans = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetDispMeanses(data.Id, t => t.Select(a => new
            {
                Name = a.Name,
                Power = a.Power,
                Note = a.UnitMeasure.Note,
                Type = a.Type,
                FactEffic = a.FactEffic,
                PolKind = a.PolKind
            })).Select(a => new string[] { 
                            a.Name, 
                            DalsaZo.CommonHelper.NumToStr(a.Power) + "(" + a.Note + ")",
                            a.Type, 
                            DalsaZo.CommonHelper.NumToStr(a.FactEffic), 
                            a.PolKind.ToString() }).ToList();
            // PolKind "1", "2" and "3" route to emission, water and waste; Take(4) drops the
            // PolKind column before joining.
            data.DispMeansEmiss = CommonHelper.Concat("\n\r", dispmeans.Where(t => t[4] == "1").Select(l => CommonHelper.Concat("; ", l.Take(4).ToArray())).ToArray());
            data.DispMeansWater = CommonHelper.Concat("\n\r", dispmeans.Where(t => t[4] == "2").Select(l => CommonHelper.Concat("; ", l.Take(4).ToArray())).ToArray());
            data.DispMeansWaste = CommonHelper.Concat("\n\r", dispmeans.Where(t => t[4] == "3").Select(l => CommonHelper.Concat("; ", l.Take(4).ToArray())).ToArray());

            //измерения выбросов и сбросов
            var measurings = ApplicationFacade.TheBusinessLayer.CObjectLogic.GetMeasurings(data.Id, t => t.Select(a => new
            {
                Name = a.Name,
                Type = a.Type,
                Year = a.Year,
                PolKind = a.PolKind
            })).Select(a => new string[] { 
                            a.Name, 
                            a.Type, 
                            a.Year.ToString(),
                            a.PolKind.ToString() }).ToList();
            // Rows are [name, type, year, PolKind]; Take(3) drops PolKind. PolKind "1" goes to
            // MeasuringEmiss.
            data.MeasuringEmiss = CommonHelper.Concat("\n\r", measurings.Where(t => t[3] == "1").Select(l => CommonHelper.Concat("; ", l.Take(3).ToArray())).ToArray());
            // PolKind "2" goes to MeasuringWater; no field here takes any other PolKind.
            data.MeasuringWater = CommonHelper.Concat("\n\r", measurings.Where(t => t[3] == "2").Select(l => CommonHelper.Concat("; ", l.Take(3).ToArray())).ToArray());

            // Every query above keys on data.Id from the first projection, so a different Id
            // mid-way would mix data from two objects.
            return data;
        }
    }
}
