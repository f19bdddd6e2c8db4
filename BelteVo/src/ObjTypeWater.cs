using System;
using System.Collections.Generic;

namespace BelteVo
{
    /// <summary>
    /// Класс
    /// </summary>
    internal class ObjTypeWater : IObjTypeWater
    {
        /// <summary>
        /// Ссылка на экземпляр класса-иерархии перерасчета
        /// </summary>
        MainCalc MainCalc;

        /// <summary>
        /// Ссылка на экземпляр класса - родительского объекта
        /// </summary>
        TotalOkato Parent;

        /// <summary>
        /// Список загрязнений
        /// </summary>
        List<WaterPollution> WaterPollutions;

        /// <summary>
        /// Список идентификаторов ДФ
        /// </summary>
        List<string> Documents;

        #region **Доп методы**

        /// <summary>
        /// Идентификатор строки
        /// </summary>
        public string OBT_ID { get; set; }

        public int PollutionType { get; set; }

        /// <summary>
        /// Количество ДФ, привязанных к объекту
        /// </summary>
        public int DocCount { get; set; }

        #endregion

        /// <summary>
        /// Идентификатор объекта негативного воздействия
        /// </summary>
        public string OBJ_ID { get; set; }

        /// <summary>
        /// Идентификатор ОКАТО
        /// </summary>
        public string TOK_ID { get; set; }

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        public string MC_ID { get; set; }

        /// <summary>
        /// Суммарный коэффициент экологической ситуации и экологической 
        /// значимости состояния водного объекта и объектов животного мира 
        /// </summary>
        public double CF_ES_WT { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий природную особенность исключительности водного объекта
        /// </summary>
        public double CF_PA { get; set; }

        /// <summary>
        /// Коэффициент проточности или динамичности водного объекта (водоемов, водотоков)
        /// </summary>
        public double CF_PI { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий минерализацию воды
        /// </summary>
        public double MG_FON { get; set; }

        /// <summary>
        /// Минерализация воды
        /// </summary>
        public byte WO_LIM { get; set; }

        /// <summary>
        /// Площадь водосбора водного объекта
        /// </summary>
        public double SQ_WATERSHED { get; set; }

        /// <summary>
        /// Площадь водосбора, водонепроницаемой поверхности
        /// </summary>
        public double SQ_WATERPROOF { get; set; }

        /// <summary>
        /// Площадь полива или мойки
        /// </summary>
        public double SQ_WASHING { get; set; }

        /// <summary>
        /// 20% минимального среднемесячного расхода водного объекта
        /// </summary>
        public double Q20 { get; set; }

        /// <summary>
        /// Зона санитарной охраны пунктов водопользования
        /// </summary>
        public byte ZONE_SPR { get; set; }

        /// <summary>
        /// Продолжительность статистически теплого периода
        /// </summary>
        public double SL_WARM { get; set; }

        /// <summary>
        /// Продолжительность статистически холодного периода
        /// </summary>
        public double SL_COLD { get; set; }

        public double KT { get; set; }

        public double KQ { get; set; }

        public double KIN { get; set; }

        public double KP { get; set; }

        /// <summary>
        /// Объем стоков системы оборотного водоснабжения
        /// </summary>
        public double WASHING_WF { get; set; }

        /// <summary>
        /// Количество оборотов системы
        /// </summary>
        public int WASHING_CNT { get; set; }

        /// <summary>
        /// Объем возвращения ливневых вод в системы оборотного водоснабжения 
        /// </summary>
        public double RET_RUNOFF { get; set; }

        /// <summary>
        /// Индикатор учета рассеивания веществ в водном объекте в пределах 
        /// установленной концентрации загрязняющих веществ
        /// </summary>
        public byte USED_RANGE_CONC { get; set; }

        public bool USE_FONPOL { get; set; }

        public bool USE_SPECPOL { get; set; }

        /// <summary>
        /// Функция, возвращающая родительский объект иерархии (ТО)
        /// </summary>
        /// <returns></returns>
        public ITotalOkato GetParent()
        {
            return Parent;
        }

        /// <summary>
        /// Функция, возвращающая объект корневого класса иерархии (наиболее верхнего - объект перерасчета)
        /// </summary>
        /// <returns></returns>
        public IMainCalc GetMainCalc()
        {
            return this.MainCalc;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        public ObjTypeWater()
        {
            // The parameterless constructor leaves MainCalc and Parent null, so GetParent and
            // GetMainCalc return null until the object is built with a calculation and a parent.
            this.MainCalc = null;
            Parent = null;
            // Water objects default to pollution type 2, while ObjTypeWaste uses 3; the
            // data-copying constructor takes the type from its source instead.
            this.PollutionType = 2;
            WaterPollutions = new List<WaterPollution>();
            Documents = new List<string>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="OkatoData">Экземпляр родительского класса</param>
        public ObjTypeWater(MainCalc CalcData, TotalOkato OkatoData)
        {
            this.PollutionType = 2;
            // Either argument may be null; in that case MC_ID or TOK_ID stays null and the
            // matching back-reference is never set.
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            if (OkatoData != null)
            {
                this.TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            WaterPollutions = new List<WaterPollution>();
            Documents = new List<string>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ObjTypeData">Интерфейс класса с заполненными полями</param>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="OkatoData">Экземпляр родительского класса</param>
        public ObjTypeWater(IObjTypeWater ObjTypeData, MainCalc CalcData, TotalOkato OkatoData)
        {
            // Every scalar field is copied from the source, but its pollutions and documents are
            // not, because both lists below start empty.
            this.OBT_ID = ObjTypeData.OBT_ID;
            this.PollutionType = ObjTypeData.PollutionType;
            this.OBJ_ID = ObjTypeData.OBJ_ID;
            this.CF_ES_WT = ObjTypeData.CF_ES_WT;
            this.CF_PA = ObjTypeData.CF_PA;
            this.CF_PI = ObjTypeData.CF_PI;
            this.MG_FON = ObjTypeData.MG_FON;
            this.WO_LIM = ObjTypeData.WO_LIM;
            this.SQ_WATERSHED = ObjTypeData.SQ_WATERSHED;
            this.SQ_WATERPROOF = ObjTypeData.SQ_WATERPROOF;
            this.SQ_WASHING = ObjTypeData.SQ_WASHING;
            this.Q20 = ObjTypeData.Q20;
            this.ZONE_SPR = ObjTypeData.ZONE_SPR;
            this.SL_WARM = ObjTypeData.SL_WARM;
            this.SL_COLD = ObjTypeData.SL_COLD;
            this.KT = ObjTypeData.KT;
            this.KQ = ObjTypeData.KQ;
            this.KIN = ObjTypeData.KIN;
            this.KP = ObjTypeData.KP;
            this.WASHING_WF = ObjTypeData.WASHING_WF;
            this.WASHING_CNT = ObjTypeData.WASHING_CNT;
            this.RET_RUNOFF = ObjTypeData.RET_RUNOFF;
            this.USED_RANGE_CONC = ObjTypeData.USED_RANGE_CONC;
            this.USE_FONPOL = ObjTypeData.USE_FONPOL;
            this.USE_SPECPOL = ObjTypeData.USE_SPECPOL;

            // A supplied calculation overrides the MC_ID carried by the source data, so the
            // identifier always matches the linked MainCalc.
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else
            {
                this.MC_ID = ObjTypeData.MC_ID;
            }
            // The same rule applies to the parent: a supplied TotalOkato wins over the source
            // TOK_ID.
            if (OkatoData != null)
            {
                this.TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            else
            {
                this.TOK_ID = ObjTypeData.TOK_ID;
            }
            WaterPollutions = new List<WaterPollution>();
            Documents = new List<string>();
        }

        #region ***Работа с документами***

        /// <summary>
        /// Функция, возвращающая список идентификаторов ДФ
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetDocuments()
        {
            // This returns the live list rather than a copy, so changes made by the caller show up
            // in this object.
            return Documents;
        }

        #endregion

        #region ***Работа с загрязнениями***

        /// <summary>
        /// Фукнция, создающая экземпляр класса <see cref="WaterPollution"/> 
        /// </summary>
        /// <returns></returns>
        public IWaterPollution AddNewWaterPollution()
        {
            // The new pollution gets this object and its MainCalc, so it inherits OBT_ID and MC_ID
            // before it is added to the list.
            WaterPollution NewWaterPollutionData = new WaterPollution(this.MainCalc, this);
            AddWaterPollution(NewWaterPollutionData);
            return NewWaterPollutionData;
        }

        /// <summary>
        /// Функция, возвращающая количество загрязнений
        /// </summary>
        /// <returns></returns>
        public int GetPollutionCount()
        {
            // The list can only be null if something outside the constructors replaced it; in that
            // case the count reads as zero instead of throwing.
            if (WaterPollutions == null)
            {
                return 0;
            }
            return WaterPollutions.Count;
        }

        /// <summary>
        /// Функция, возвращающая экземпляр класса <see cref="WaterPollution"/> 
        /// по его порядковому номеру в списке
        /// </summary>
        /// <param name="NumInList">Порядковый номер</param>
        /// <returns></returns>
        public IWaterPollution GetPollutionByNum(int NumInList)
        {
            // Only the upper bound is checked; a negative index still makes the List indexer throw
            // ArgumentOutOfRangeException.
            if (NumInList >= WaterPollutions.Count)
            {
                return null;
            }
            return WaterPollutions[NumInList];
        }

        /// <summary>
        /// Функция, возвращающая экземпляр класса <see cref="WaterPollution"/> 
        /// по его идентификатору
        /// </summary>
        /// <param name="POL_ID">Идентификатор загрязнения</param>
        /// <returns></returns>
        public IWaterPollution GetPollutionById(string POL_ID)
        {
            // The first match on WEF_ID wins, so if identifiers repeat, later entries are never
            // returned; an unknown id gives null.
            foreach (WaterPollution NewWaterPollutionData in WaterPollutions)
            {
                if (NewWaterPollutionData.WEF_ID == POL_ID)
                {
                    return NewWaterPollutionData;
                }
            }
            return null;
        }

        /// <summary>
        /// Функция, добавляющий экземпляр класса <see cref="WaterPollution"/> 
        /// в базовый список загрязнений
        /// </summary>
        /// <param name="NewWaterPollutionData"></param>
        public void AddWaterPollution(WaterPollution NewWaterPollutionData)
        {
            // The list is recreated on demand, so adding always succeeds. Duplicates and null
            // entries are accepted unchecked.
            if (WaterPollutions == null)
            {
                WaterPollutions = new List<WaterPollution>();
            }
            WaterPollutions.Add(NewWaterPollutionData);
        }

        /// <summary>
        /// Фукнция, возвращающая список экземпляров класса <see cref="WaterPollution"/> 
        /// </summary>
        /// <returns></returns>
        public List<WaterPollution> GetWaterPollutions()
        {
            return WaterPollutions;
        }

        /// <summary>
        /// Функция, очищающая список экземпляров класса <see cref="WaterPollution"/> 
        /// </summary>
        public void ClearPollutions()
        {
            if (WaterPollutions != null)
            {
                WaterPollutions.Clear();
            }
        }

        /// <summary>
        /// Функция, удаляющая экземпляр класса <see cref="WaterPollution"/> 
        /// по его идентификатору из базового списка загрязнений
        /// </summary>
        /// <param name="POL_ID"></param>
        /// <returns></returns>
        public bool DeletePollutionById(String POL_ID)
        {
            // The search stops at the first WEF_ID match and removes only that entry. If nothing
            // matches, Remove(null) removes nothing, yet the method still returns true.
            WaterPollution NewWaterPollutionData = null;
            int i;
            for (i = 0; i < GetPollutionCount(); i++)
            {
                if (POL_ID == WaterPollutions[i].WEF_ID)
                {
                    NewWaterPollutionData = WaterPollutions[i];
                    break;
                }
            }
            WaterPollutions.Remove(NewWaterPollutionData);
            return true;
        }

        #endregion

        #region ***Работа с документами подтверждающими***

        /// <summary>
        /// Фукнция, очищающая список ДФ
        /// </summary>
        /// <returns></returns>
        public bool ClearDocuments()
        {
            // Both document methods always return true; the bool result carries no success
            // information.
            bool ret = true;
            Documents.Clear();
            return ret;
        }

        /// <summary>
        /// Фукнция, добавляющая ДФ
        /// </summary>
        /// <param name="DOC_ID">Идентификатор ДФ</param>
        /// <returns></returns>
        public bool AddDocument(string DOC_ID)
        {
            bool ret = true;
            // Duplicate and null document ids are kept as given.
            Documents.Add(DOC_ID);
            return ret;
        }
        #endregion
    }
}
