/*
 * Holds one total row: its identifiers, summary sums, and five separate child lists for vehicle,
 * stationary, water, waste and APG object types. Children made through the AddNew methods are
 * given the shared MainCalc reference and this instance as parent. The Add methods append objects
 * built elsewhere without changing their parent. Lookups work by OBT_ID or by list index, and
 * pollution lookups search every child of one kind in list order. Clearing or deleting children
 * first empties each child's own pollution list, so a child still held by a caller is left empty.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    /// <summary>
    /// ТОТ
    /// </summary>
    internal class TotalOkato : ITotalOkato
    {
        /// <summary>
        /// Child constructors such as ObjTypeVehicle(MainCalc, TotalOkato) copy TOK_ID at the
        /// moment they are built, so set it before calling AddNew methods; a later change here does
        /// not reach existing children.
        /// </summary>
        public string TOK_ID { get; set; }
        public int LINE_NUM { get; set; }

        public byte KIND_NEGIMP { get; set; }

        public double S_LIM { get; set; }
        public double S_VLIM { get; set; }
        public double S_SVLIM { get; set; }
        public double S_NOPRIV { get; set; }
        public double S_PAY { get; set; }

        public string CPM_KBK { get; set; }
        public string CPM_OKATO_CODE { get; set; }
        public string OkatoId { get; set; }
        public double SAction { get; set; }
        public double SSocial { get; set; }
        public double SSewage { get; set; }
        public double Sum031 { get; set; }
        public double Sum032 { get; set; }
        public double Sum033 { get; set; }
        public double Sum034 { get; set; }
        public double Sum035 { get; set; }
        public double Sum036 { get; set; }
        public double Sum037 { get; set; }
        public double Sum038 { get; set; }
        public double Sum039 { get; set; }
        public string MC_ID { get; set; }

        /// <summary>
        /// The five child lists are created in every constructor; GetObjTypeCount adds their sizes,
        /// and DeleteObjTypeById and ClearObjTypes walk all of them.
        /// </summary>
        private List<ObjTypeVehicle> ObjTypeVehicles;
        private List<ObjTypeStat> ObjTypeStats;
        private List<ObjTypeWater> ObjTypeWaters;
        private List<ObjTypeWaste> ObjTypeWastes;
        private List<ObjTypeApg> ObjTypeApgs;

        /// <summary>
        /// Stays null unless a constructor receives a MainCalc; whatever it holds is handed to
        /// every child created by the AddNew methods, so children share one MainCalc with this row.
        /// </summary>
        private MainCalc MainCalc;

        /// <summary>
        /// Вычалитель
        /// </summary>
        /// <returns>Элемент подсчета ОВОС</returns>
        public IMainCalc GetMainCalc()
        {
            return MainCalc;
        }

        /// <summary>
        /// Leaves MainCalc and MC_ID null and every child list empty, so children created
        /// afterwards get a null MainCalc.
        /// </summary>
        public TotalOkato()
        {
            MainCalc = null;
            ObjTypeVehicles = new List<ObjTypeVehicle>();
            ObjTypeStats = new List<ObjTypeStat>();
            ObjTypeWaters = new List<ObjTypeWater>();
            ObjTypeWastes = new List<ObjTypeWaste>();
            ObjTypeApgs = new List<ObjTypeApg>();
        }

        /// <summary>
        /// With a null CalcData, MC_ID and MainCalc both stay null; the child lists are still
        /// created, so later Add calls work either way.
        /// </summary>
        public TotalOkato(MainCalc CalcData)
        {
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
				MainCalc = CalcData;
            }
            ObjTypeVehicles = new List<ObjTypeVehicle>();
            ObjTypeStats = new List<ObjTypeStat>();
            ObjTypeWaters = new List<ObjTypeWater>();
            ObjTypeWastes = new List<ObjTypeWaste>();
            ObjTypeApgs = new List<ObjTypeApg>();
        }

        /// <summary>
        /// Copies only the scalar fields of TotalOkatoData, which must be non-null; the child lists
        /// start empty, so children of the source must be added again through the Add methods.
        /// MC_ID comes from CalcData when given, otherwise from the source row.
        /// </summary>
        public TotalOkato(ITotalOkato TotalOkatoData, MainCalc CalcData)
        {
            TOK_ID = TotalOkatoData.TOK_ID;
            LINE_NUM = TotalOkatoData.LINE_NUM;
            KIND_NEGIMP =  TotalOkatoData.KIND_NEGIMP;
            S_LIM = TotalOkatoData.S_LIM;
            S_VLIM =  TotalOkatoData.S_VLIM;
            S_SVLIM = TotalOkatoData.S_SVLIM;
            S_NOPRIV =  TotalOkatoData.S_NOPRIV;
            S_PAY =  TotalOkatoData.S_PAY;
            CPM_KBK =  TotalOkatoData.CPM_KBK;
            CPM_OKATO_CODE =  TotalOkatoData.CPM_OKATO_CODE;
            OkatoId = TotalOkatoData.OkatoId;
            SAction =  TotalOkatoData.SAction;
            SSocial =  TotalOkatoData.SSocial;
            SSewage =  TotalOkatoData.SSewage;
            Sum031 =  TotalOkatoData.Sum031;
            Sum032 =  TotalOkatoData.Sum032;
            Sum033 =  TotalOkatoData.Sum033;
            Sum034 =  TotalOkatoData.Sum034;
            Sum035 =  TotalOkatoData.Sum035;
            Sum036 =  TotalOkatoData.Sum036;
            Sum037 =  TotalOkatoData.Sum037;
            Sum038 =  TotalOkatoData.Sum038;
            Sum039 =  TotalOkatoData.Sum039;
            ObjTypeVehicles = new List<ObjTypeVehicle>();
            ObjTypeStats = new List<ObjTypeStat>();
            ObjTypeWaters = new List<ObjTypeWater>();
            ObjTypeWastes = new List<ObjTypeWaste>();
            ObjTypeApgs = new List<ObjTypeApg>();
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = TotalOkatoData.MC_ID;
            }
        }


        /// <summary>
        /// Количество объектов
        /// </summary>
        /// <returns>Количество объектов</returns>
        public int GetObjTypeCount()
        {
            // Counts child objects, not pollutions: for example, 2 vehicle children, 1 water child
            // and no others give 3, however many pollutions each child holds.
            int retVal = 0;
            if (ObjTypeVehicles != null)
            {
                retVal += ObjTypeVehicles.Count;
            }
            if (ObjTypeStats != null)
            {
                retVal += ObjTypeStats.Count;
            }
            if (ObjTypeWaters != null)
            {
                retVal += ObjTypeWaters.Count;
            }
            if (ObjTypeWastes != null)
            {
                retVal += ObjTypeWastes.Count;
            }
            if (ObjTypeApgs != null)
            {
                retVal += ObjTypeApgs.Count;
            }
            return retVal;
        }

        /// <summary>
        /// Добавить ОВОС в список - Автотранспорт
        /// </summary>
        /// <returns>ОВОС - Автотранспорт</returns>
        public IObjTypeVehicle AddNewObjTypeVehicle()
        {
            // The returned reference is the same object now stored in the list, so values set on
            // it later are seen by the lookups; it starts without an OBT_ID, so give it one before
            // finding it by ID.
            var newElem = new ObjTypeVehicle(MainCalc, this);
            AddObjTypeVehicle(newElem);
            return newElem;
        }

        /// <summary>
        /// ОВОС - Автотранспорт по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС-Автотранспорт</param>
        /// <returns>ОВОС</returns>
        public IObjTypeVehicle GetObjTypeVehicleById(string OBT_ID)
        {
            // Linear search that returns the first child whose OBT_ID equals the argument by
            // string equality; when two children share an ID the later one is never found here,
            // and a null argument matches the first child whose OBT_ID is still null.
            foreach (var element in ObjTypeVehicles)
            {
                if (element.OBT_ID == OBT_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// ОВОС - Автотранспорт по номеру в списке
        /// </summary>
        /// <param name="NumInList">Номер в списке</param>
        /// <returns>ОВОС</returns>
        public IObjTypeVehicle GetObjTypeVehicleByNum(int NumInList)
        {
            // Only the upper bound is tested: with 3 children, index 2 returns the last one and
            // index 3 returns null.
            if (NumInList >= ObjTypeVehicles.Count)
            {
                return null;
            }
            return ObjTypeVehicles[NumInList];
        }

        /// <summary>
        /// Выброс от автотранспорта по ID
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>Выброс от автотранспорта</returns>
        public IVehiclePollution GetVehiclePollutionById(string Id)
        {
            // Asks each vehicle child in list order through ObjTypeVehicle.GetPollutionById, which
            // matches on VEF_ID; the first non-null answer is returned, so an ID present under two
            // children resolves to the earlier child.
            foreach (var element in ObjTypeVehicles)
            {
                var retValue = element.GetPollutionById(Id);
                if (retValue != null)
                {
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление сущности ОВОС - Автотранспорт в список ОВОС
        /// </summary>
        /// <param name="NewObjTypeData">ОВОС - Автотранспорт</param>
        public void AddObjTypeVehicle(ObjTypeVehicle NewObjTypeData)
        {
            // Appends without checking whether the OBT_ID already exists and without changing the
            // object's parent, MainCalc, MC_ID or TOK_ID, which keep whatever the object was built
            // with.
            if (ObjTypeVehicles == null)
            {
                ObjTypeVehicles = new List<ObjTypeVehicle>();
            }
            ObjTypeVehicles.Add(NewObjTypeData);
        }

        /// <summary>
        /// Добавить ОВОС в список - Стационарный источник
        /// </summary>
        /// <returns>ОВОС - Стационарный источник</returns>
        public IObjTypeStat AddNewObjTypeStat()
        {
            // Same pattern as AddNewObjTypeVehicle: the new stationary child receives the shared
            // MainCalc and this row as parent before it is appended and returned.
            var newElem = new ObjTypeStat(MainCalc, this);
            AddObjTypeStat(newElem);
            return newElem;
        }

        /// <summary>
        /// ОВОС - Стационарный источник по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС-Стационарный источник</param>
        /// <returns>ОВОС</returns>
        public IObjTypeStat GetObjTypeStatById(string OBT_ID)
        {
            // Returns the first stationary child with an equal OBT_ID, or null when none matches
            // or the list is empty.
            foreach (var element in ObjTypeStats)
            {
                if (element.OBT_ID == OBT_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// ОВОС - Стационарные источники по номеру в списке
        /// </summary>
        /// <param name="NumInList">Номер в списке</param>
        /// <returns>ОВОС</returns>
        public IObjTypeStat GetObjTypeStatByNum(int NumInList)
        {
            // Indices at or beyond the stationary list count give null rather than an exception.
            if (NumInList >= ObjTypeStats.Count)
            {
                return null;
            }
            return ObjTypeStats[NumInList];
        }

        /// <summary>
        /// Выброс от стационарного источника по ID
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>Выброс от стационарного источника</returns>
        public IStatPollution GetStatPollutionById(string Id)
        {
            // Searches stationary children in list order and stops at the first one whose
            // GetPollutionById returns a non-null result.
            foreach (var element in ObjTypeStats)
            {
                var retValue = element.GetPollutionById(Id);
                if (retValue != null)
                {
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление сущности ОВОС - Стационарный источник в список ОВОС
        /// </summary>
        /// <param name="NewObjTypeData">ОВОС - Стационарный источник</param>
        public void AddObjTypeStat(ObjTypeStat NewObjTypeData)
        {
            // Appends without checking for duplicates and without rebinding the object to this
            // row.
            if (ObjTypeStats == null)
            {
                ObjTypeStats = new List<ObjTypeStat>();
            }
            ObjTypeStats.Add(NewObjTypeData);
        }

        /// <summary>
        /// Добавить ОВОС в список - Вода
        /// </summary>
        /// <returns>ОВОС - Вода</returns>
        public IObjTypeWater AddNewObjTypeWater()
        {
            // Same pattern as AddNewObjTypeVehicle, for a water child built with the shared
            // MainCalc and this row.
            var newElem = new ObjTypeWater(MainCalc, this);
            AddObjTypeWater(newElem);
            return newElem;
        }

        /// <summary>
        /// ОВОС - Вода по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС-Вода</param>
        /// <returns>ОВОС</returns>
        public IObjTypeWater GetObjTypeWaterById(string OBT_ID)
        {
            // First water child with an equal OBT_ID wins; null when there is no match.
            foreach (var element in ObjTypeWaters)
            {
                if (element.OBT_ID == OBT_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// ОВОС - Вода по номеру в списке
        /// </summary>
        /// <param name="NumInList">Номер в списке</param>
        /// <returns>ОВОС</returns>
        public IObjTypeWater GetObjTypeWaterByNum(int NumInList)
        {
            // Indices at or beyond the water list count give null.
            if (NumInList >= ObjTypeWaters.Count)
            {
                return null;
            }
            return ObjTypeWaters[NumInList];
        }

        /// <summary>
        /// Выброс вода по ID
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>Выброс вода</returns>
        public IWaterPollution GetWaterPollutionById(string Id)
        {
            // Water children are asked in list order; the first non-null pollution is returned.
            foreach (var element in ObjTypeWaters)
            {
                var retValue = element.GetPollutionById(Id);
                if (retValue != null)
                {
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление сущности ОВОС - Вода в список ОВОС
        /// </summary>
        /// <param name="NewObjTypeData">ОВОС - Вода</param>
        public void AddObjTypeWater(ObjTypeWater NewObjTypeData)
        {
            // Appends as given, duplicates included, leaving the object's own links untouched.
            if (ObjTypeWaters == null)
            {
                ObjTypeWaters = new List<ObjTypeWater>();
            }
            ObjTypeWaters.Add(NewObjTypeData);
        }

        /// <summary>
        /// Добавить ОВОС в список - Отходы
        /// </summary>
        /// <returns>ОВОС - Отходы</returns>
        public IObjTypeWaste AddNewObjTypeWaste()
        {
            // Same pattern as AddNewObjTypeVehicle, for a waste child built with the shared
            // MainCalc and this row.
            var newElem = new ObjTypeWaste(MainCalc, this);
            AddObjTypeWaste(newElem);
            return newElem;
        }

        /// <summary>
        /// ОВОС - Отходы по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС-Отходы</param>
        /// <returns>ОВОС</returns>
        public IObjTypeWaste GetObjTypeWasteById(string OBT_ID)
        {
            // First waste child with an equal OBT_ID wins; null when there is no match.
            foreach (var element in ObjTypeWastes)
            {
                if (element.OBT_ID == OBT_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// ОВОС - Отходы по номеру в списке
        /// </summary>
        /// <param name="NumInList">Номер в списке</param>
        /// <returns>ОВОС</returns>
        public IObjTypeWaste GetObjTypeWasteByNum(int NumInList)
        {
            // Indices at or beyond the waste list count give null.
            if (NumInList >= ObjTypeWastes.Count)
            {
                return null;
            }
            return ObjTypeWastes[NumInList];
        }

        /// <summary>
        /// Выброс отход по ID
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>Выброс отход</returns>
        public IWastePollution GetWastePollutionById(string Id)
        {
            // Waste children are asked in list order; the first non-null pollution is returned.
            foreach (var element in ObjTypeWastes)
            {
                var retValue = element.GetPollutionById(Id);
                if (retValue != null)
                {
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление сущности ОВОС - Отходы в список ОВОС
        /// </summary>
        /// <param name="NewObjTypeData">ОВОС - Отходы</param>
        public void AddObjTypeWaste(ObjTypeWaste NewObjTypeData)
        {
            // Appends as given, duplicates included, leaving the object's own links untouched.
            if (ObjTypeWastes == null)
            {
                ObjTypeWastes = new List<ObjTypeWaste>();
            }
            ObjTypeWastes.Add(NewObjTypeData);
        }

        /// <summary>
        /// Добавить ОВОС в список - Атмосфера из АПГ
        /// </summary>
        /// <returns>ОВОС - Атмосфера из АПГ</returns>
        public IObjTypeApg AddNewObjTypeApg()
        {
            // Same pattern as AddNewObjTypeVehicle, for an APG child built with the shared
            // MainCalc and this row.
            var newElem = new ObjTypeApg(MainCalc, this);
            AddObjTypeApg(newElem);
            return newElem;
        }

        /// <summary>
        /// ОВОС - Атмосфера из АПГ по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС-Атмосфера из АПГ</param>
        /// <returns>ОВОС</returns>
        public IObjTypeApg GetObjTypeApgById(string OBT_ID)
        {
            // First APG child with an equal OBT_ID wins; null when there is no match.
            foreach (var element in ObjTypeApgs)
            {
                if (element.OBT_ID == OBT_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// ОВОС - Атмосфера из АПГ по номеру в списке
        /// </summary>
        /// <param name="NumInList">Номер в списке</param>
        /// <returns>ОВОС</returns>
        public IObjTypeApg GetObjTypeApgByNum(int NumInList)
        {
            // Indices at or beyond the APG list count give null.
            if (NumInList >= ObjTypeApgs.Count)
            {
                return null;
            }
            return ObjTypeApgs[NumInList];
        }

        /// <summary>
        /// Выброс от атмосферы из АПГ
        /// </summary>
        /// <param name="Id">ID</param>
        /// <returns>Выброс от атмосферы из АПГ</returns>
        public IApgPollution GetApgPollutionById(string Id)
        {
            // APG children are asked in list order; the first non-null pollution is returned.
            foreach (var element in ObjTypeApgs)
            {
                var retValue = element.GetPollutionById(Id);
                if (retValue != null)
                {
                    return retValue;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление сущности ОВОС - Атмосфера из АПГ
        /// </summary>
        /// <param name="NewObjTypeData">ОВОС - Атмосфера из АПГ</param>
        public void AddObjTypeApg(ObjTypeApg NewObjTypeData)
        {
            // Appends as given, duplicates included, leaving the object's own links untouched.
            if (ObjTypeApgs == null)
            {
                ObjTypeApgs = new List<ObjTypeApg>();
            }
            ObjTypeApgs.Add(NewObjTypeData);
        }

        /// <summary>
        /// Выбросы от автотранспорта
        /// </summary>
        /// <returns>Список автотранспорта</returns>
        public List<ObjTypeVehicle> GetObjTypeVehicles()
        {
            // Returns the live list, not a copy, so adding or removing through it changes this
            // row's children and the result of GetObjTypeCount.
            return ObjTypeVehicles;
        }

        /// <summary>
        /// Выбросы от стационарного источника
        /// </summary>
        /// <returns>Список стационарных источников</returns>
        public List<ObjTypeStat> GetObjTypeStats()
        {
            // Live list; changes made through it are changes to this row.
            return ObjTypeStats;
        }

        /// <summary>
        /// Выбросы в воду
        /// </summary>
        /// <returns>Список воды</returns>
        public List<ObjTypeWater> GetObjTypeWaters()
        {
            // Live list; changes made through it are changes to this row.
            return ObjTypeWaters;
        }

        /// <summary>
        /// Выбросы отход
        /// </summary>
        /// <returns>Список отход</returns>
        public List<ObjTypeWaste> GetObjTypeWastes()
        {
            // Live list; changes made through it are changes to this row.
            return ObjTypeWastes;
        }

        /// <summary>
        /// Выбросы в атмосферу от АПГ
        /// </summary>
        /// <returns>Атмосфера из АПГ</returns>
        public List<ObjTypeApg> GetObjTypeApgs()
        {
            // Live list; changes made through it are changes to this row.
            return ObjTypeApgs;
        }

        /// <summary>
        /// Очистка списка ОВОС
        /// </summary>
        public void ClearObjTypes()
        {
            // Each child's pollutions are cleared before the list itself is cleared, so a child
            // object a caller still holds is also left with no pollutions; the order matters
            // because after Clear the children can no longer be reached from here.
            if (ObjTypeVehicles != null)
            {
                foreach (var element in ObjTypeVehicles)
                {
                    element.ClearPollutions();
                }
                ObjTypeVehicles.Clear();
            }
            if (ObjTypeStats != null)
            {
                foreach (var element in ObjTypeStats)
                {
                    element.ClearPollutions();
                }
                ObjTypeStats.Clear();
            }
            if (ObjTypeWaters != null)
            {
                foreach (var element in ObjTypeWaters)
                {
                    element.ClearPollutions();
                }
                ObjTypeWaters.Clear();
            }
            if (ObjTypeWastes != null)
            {
                foreach (var element in ObjTypeWastes)
                {
                    element.ClearPollutions();
                }
                ObjTypeWastes.Clear();
            }
            if (ObjTypeApgs != null)
            {
                foreach (var element in ObjTypeApgs)
                {
                    element.ClearPollutions();
                }
                ObjTypeApgs.Clear();
            }
        }

        /// <summary>
        /// Удаление ОВОС по ID
        /// </summary>
        /// <param name="OBT_ID">ID ОВОС</param>
        /// <returns>Удален или нет</returns>
        public bool DeleteObjTypeById(string OBT_ID)
        {
            // Tries the same OBT_ID against all five lists in turn, so a child of each kind
            // sharing that ID is removed in one call, but within one list only the first match
            // goes. The result is true in every case and does not tell whether anything matched.
            ObjTypeVehicle ObjTypeVehicleForDelete = null;
            // The conditional bound treats a null list as empty, so the search loop runs zero
            // times instead of reading Count from null.
            for (int i = 0; i < (ObjTypeVehicles == null ? 0 : ObjTypeVehicles.Count()); i++)
            {
                if (OBT_ID == ObjTypeVehicles[i].OBT_ID)
                {
                    ObjTypeVehicleForDelete = ObjTypeVehicles[i];
                    break;
                }
            }
            if (ObjTypeVehicleForDelete != null)
            {
                // Clearing the child's pollutions before removal means a caller holding that child
                // afterwards sees it empty.
                ObjTypeVehicleForDelete.ClearPollutions();
            }
            // When nothing matched, the argument is null; List.Remove then finds no such element
            // and leaves the list unchanged.
            ObjTypeVehicles.Remove(ObjTypeVehicleForDelete);

            ObjTypeStat ObjTypeStatForDelete = null;
            for (int i = 0; i < (ObjTypeStats == null ? 0 : ObjTypeStats.Count()); i++)
            {
                if (OBT_ID == ObjTypeStats[i].OBT_ID)
                {
                    ObjTypeStatForDelete = ObjTypeStats[i];
                    break;
                }
            }
            if (ObjTypeStatForDelete != null)
            {
                ObjTypeStatForDelete.ClearPollutions();
            }
            ObjTypeStats.Remove(ObjTypeStatForDelete);

            ObjTypeWater ObjTypeWaterForDelete = null;
            for (int i = 0; i < (ObjTypeWaters == null ? 0 : ObjTypeWaters.Count()); i++)
            {
                if (OBT_ID == ObjTypeWaters[i].OBT_ID)
                {
                    ObjTypeWaterForDelete = ObjTypeWaters[i];
                    break;
                }
            }
            if (ObjTypeWaterForDelete != null)
            {
                ObjTypeWaterForDelete.ClearPollutions();
            }
            ObjTypeWaters.Remove(ObjTypeWaterForDelete);

            ObjTypeWaste ObjTypeWasteForDelete = null;
            for (int i = 0; i < (ObjTypeWastes == null ? 0 : ObjTypeWastes.Count()); i++)
            {
                if (OBT_ID == ObjTypeWastes[i].OBT_ID)
                {
                    ObjTypeWasteForDelete = ObjTypeWastes[i];
                    break;
                }
            }
            if (ObjTypeWasteForDelete != null)
            {
                ObjTypeWasteForDelete.ClearPollutions();
            }
            ObjTypeWastes.Remove(ObjTypeWasteForDelete);

            ObjTypeApg ObjTypeApgForDelete = null;
            for (int i = 0; i < (ObjTypeApgs == null ? 0 : ObjTypeApgs.Count()); i++)
            {
                if (OBT_ID == ObjTypeApgs[i].OBT_ID)
                {
                    ObjTypeApgForDelete = ObjTypeApgs[i];
                    break;
                }
            }
            if (ObjTypeApgForDelete != null)
            {
                ObjTypeApgForDelete.ClearPollutions();
            }
            ObjTypeApgs.Remove(ObjTypeApgForDelete);
            
            // Reached after all five lists are processed, matched or not.
            return true;
        }
    }
}
