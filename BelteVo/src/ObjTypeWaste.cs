using System;
using System.Collections.Generic;

namespace BelteVo
{
    /// <summary>
    /// Класс - объекта воздействия на ОС
    /// </summary>
    internal class ObjTypeWaste : IObjTypeWaste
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
        List<WastePollution> WastePollutions;

        /// <summary>
        /// Список идентификаторов ДФ
        /// </summary>
        List<string> Documents;

        #region **Доп методы**

        /// <summary>
        /// Идентификатор строки
        /// </summary>
        public string OBT_ID { get; set; }

        /// <summary>
        /// Waste objects default to type 3; the copying constructor takes the value from its
        /// source.
        /// </summary>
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
        /// Идентификатор объекта НВ род. п.
        /// </summary>
        public string OBJ_TERID { get; set; }

        /// <summary>
        /// Идентификатор ОКАТО
        /// </summary>
        public string TOK_ID { get; set; }

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        public string MC_ID { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий статус региона
        /// </summary>
        public double CF_PA { get; set; }

        /// <summary>
        /// Использование систем охлаждения (оборотное, прямоточное) или объем воды, возвращающихся в СОВ
        /// </summary>
        public double CF_WF { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий поступление вещества в водный объект со сточными водами объектов 
        /// (ЗВ, содержащегося в сточных водах, поступающих в водный объект) (п 136 И-130)
        /// </summary>
        public double CF_ES_EM { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий поступление вещества в водный объект со сточными
        /// водами объектов (кроме ЗВ, содержащегося в сточных водах поступающих в водный объект) (п 106 И-130)
        /// </summary>
        public double CF_ES_WS { get; set; }

        /// <summary>
        /// Индикатор, наличия объекта НВ в Особо охраняемой территории и зоне экологического бедствия и ЧС
        /// (true – в месте расположения объекта введен режим чрезвычайной экологической обстановки)
        /// </summary>
        public bool IND_ZONE { get; set; }

        /// <summary>
        /// Индикатор, наличия в объекте НВ мест традиционного природопользования
        /// </summary>
        public bool IND_SPEC { get; set; }

        /// <summary>
        /// Классификация объекта НВ по функциональным целям
        /// </summary>
        public byte FROF { get; set; }

        /// <summary>
        /// Территория с особыми условиями землепользования
        /// </summary>
        public byte WSP_TKO { get; set; }

        /// <summary>
        /// В случае пробелов для хозяйственно-бытовых и ливневых сточных вод
        /// - 0, нет особых условий землепользования, наличие которых позволило бы установить иной
        /// порядок определения платы (40 на 100%);
        /// - 1, имеются особые условия землепользования (25 на 100%);
        /// - 2, имеются особые условия землепользования(3 кат. ЗВ платы нет)
        /// </summary>
        public bool NO_EFFECT { get; set; }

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
        public ObjTypeWaste()
        {
            this.MainCalc = null;
            Parent = null;
            // Here too, MainCalc and Parent stay null, so the getters return null until the object
            // is linked.
            this.PollutionType = 3;
            WastePollutions = new List<WastePollution>();
            Documents = new List<string>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="OkatoData">Экземпляр родительского класса</param>
        public ObjTypeWaste(MainCalc CalcData, TotalOkato OkatoData)
        {
            // With a null argument, MC_ID or TOK_ID is left unset.
            this.PollutionType = 3;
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
            WastePollutions = new List<WastePollution>();
            Documents = new List<string>();
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="ObjTypeData">Интерфейс класса с заполненными полями</param>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="OkatoData">Экземпляр родительского класса</param>
        public ObjTypeWaste(IObjTypeWaste ObjTypeData, MainCalc CalcData, TotalOkato OkatoData)
        {
            // Pollutions and documents start empty.
            this.OBT_ID = ObjTypeData.OBT_ID;
            this.PollutionType = ObjTypeData.PollutionType;
            this.OBJ_ID = ObjTypeData.OBJ_ID;
            this.OBJ_TERID = ObjTypeData.OBJ_TERID;
            // TOK_ID and MC_ID are assigned here and then reassigned below, where a supplied
            // parent or calculation takes precedence.
            this.TOK_ID = ObjTypeData.TOK_ID;
            this.MC_ID = ObjTypeData.MC_ID;
            this.CF_PA = ObjTypeData.CF_PA;

            this.CF_WF = ObjTypeData.CF_WF;
            this.CF_ES_EM = ObjTypeData.CF_ES_EM;
            this.CF_ES_WS = ObjTypeData.CF_ES_WS;
            this.IND_ZONE = ObjTypeData.IND_ZONE;
            this.IND_SPEC = ObjTypeData.IND_SPEC;

            this.FROF = ObjTypeData.FROF;
            this.WSP_TKO = ObjTypeData.WSP_TKO;
            this.NO_EFFECT = ObjTypeData.NO_EFFECT;

            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else
            {
                this.MC_ID = ObjTypeData.MC_ID;
            }
            if (OkatoData != null)
            {
                this.TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            else
            {
                this.TOK_ID = ObjTypeData.TOK_ID;
            }
            WastePollutions = new List<WastePollution>();
            Documents = new List<string>();
        }

        #region ***Работа с документами***

        /// <summary>
        /// Функция, возвращающая список идентификаторов ДФ
        /// </summary>
        /// <returns></returns>
        public System.Collections.Generic.List<string> GetDocuments()
        {
            // This returns the live list, not a copy.
            return Documents;
        }

        #endregion

        #region ***Работа с загрязнениями***

        /// <summary>
        /// Фукнция, создающая экземпляр класса <see cref="WastePollution"/> 
        /// </summary>
        /// <returns></returns>
        public IWastePollution AddNewWastePollution()
        {
            // The new pollution inherits this object's OBT_ID and MainCalc before it is added.
            WastePollution NewWastePollutionData = new WastePollution(this.MainCalc, this);
            AddWastePollution(NewWastePollutionData);
            return NewWastePollutionData;
        }

        /// <summary>
        /// Функция, возвращающая количество загрязнений
        /// </summary>
        /// <returns></returns>
        public int GetPollutionCount()
        {
            // A null list reads as zero pollutions.
            if (WastePollutions == null)
            {
                return 0;
            }
            return WastePollutions.Count;
        }

        /// <summary>
        /// Функция, возвращающая экземпляр класса <see cref="WastePollution"/> 
        /// по его порядковому номеру в списке
        /// </summary>
        /// <param name="NumInList">Порядковый номер</param>
        /// <returns></returns>
        public IWastePollution GetPollutionByNum(int NumInList)
        {
            // Only the upper bound is checked; a negative index throws.
            if (NumInList >= WastePollutions.Count)
            {
                return null;
            }
            return WastePollutions[NumInList];
        }

        /// <summary>
        /// Функция, возвращающая экземпляр класса <see cref="WastePollution"/> 
        /// по его идентификатору
        /// </summary>
        /// <param name="POL_ID">Идентификатор загрязнения</param>
        /// <returns></returns>
        public IWastePollution GetPollutionById(string POL_ID)
        {
            // The first WST_ID match is returned; if none matches, the result is null.
            foreach (WastePollution NewWastePollutionData in WastePollutions)
            {
                if (NewWastePollutionData.WST_ID == POL_ID)
                {
                    return NewWastePollutionData;
                }
            }
            return null;
        }

        /// <summary>
        /// Функция, добавляющий экземпляр класса <see cref="WastePollution"/> 
        /// в базовый список загрязнений
        /// </summary>
        /// <param name="NewWastePollutionData"></param>
        public void AddWastePollution(WastePollution NewWastePollutionData)
        {
            // The list is recreated if missing. Duplicates and nulls are accepted.
            if (WastePollutions == null)
            {
                WastePollutions = new List<WastePollution>();
            }
            WastePollutions.Add(NewWastePollutionData);
        }

        /// <summary>
        /// Фукнция, возвращающая список экземпляров класса <see cref="WastePollution"/> 
        /// </summary>
        /// <returns></returns>
        public List<WastePollution> GetWastePollutions()
        {
            return WastePollutions;
        }

        /// <summary>
        /// Функция, очищающая список экземпляров класса <see cref="WastePollution"/> 
        /// </summary>
        public void ClearPollutions()
        {
            if (WastePollutions != null)
            {
                WastePollutions.Clear();
            }
        }

        /// <summary>
        /// Функция, удаляющая экземпляр класса <see cref="WastePollution"/> 
        /// по его идентификатору из базового списка загрязнений
        /// </summary>
        /// <param name="POL_ID"></param>
        /// <returns></returns>
        public bool DeletePollutionById(String POL_ID)
        {
            // Only the first WST_ID match is removed. When nothing matches, nothing changes, and
            // the result is true either way.
            WastePollution NewWastePollutionData = null;
            int i;
            for (i = 0; i < GetPollutionCount(); i++)
            {
                if (POL_ID == WastePollutions[i].WST_ID)
                {
                    NewWastePollutionData = WastePollutions[i];
                    break;
                }
            }
            WastePollutions.Remove(NewWastePollutionData);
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
            // Always returns true.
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
            // Duplicate and null ids are kept.
            Documents.Add(DOC_ID);
            return ret;
        }
        #endregion
    }
}
