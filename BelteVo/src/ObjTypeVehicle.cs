using System;
using System.Collections.Generic;

namespace BelteVo
{
    /// <summary>
    /// Автотранспорт = Объект
    /// ОВОС &lt; ТОТ &lt; ОВОС
    /// </summary>
   internal class ObjTypeVehicle:IObjTypeVehicle
    {
        /// <summary>
        /// //ID объект-в
        /// </summary>
        public string OBT_ID { get; set; }
        /// <summary>
        /// //Код объект-в
        /// </summary>
        public int PollutionType { get; set; }
        /// <summary>
        /// //Кол-во объектов документов
        /// </summary>
        public int DocCount { get; set; }
        /// <summary>
        /// // ID объект-в
        /// </summary>
        public string OBJ_ID { get; set; }
        /// <summary>
        /// // ИД строки таблицы TOTAL_OKATO_DATA 
        /// </summary>
        public string TOK_ID { get; set; }
        /// <summary>
        /// MAIN_CALC.MC_ID строки таблицы главной таблицы подсчета
        /// </summary>
        public string MC_ID { get; set; }

        private MainCalc MainCalc;
        private TotalOkato Parent;

        /// <summary>
        /// Every constructor creates this list empty. Items are kept in the order they were added.
        /// </summary>
        List<VehiclePollution> VehiclePollutions;

        /// <summary>
        /// Родительский элемент подсчета
        /// </summary>
        /// <returns>ТОТ</returns>
        public ITotalOkato GetParent()
        {
            return Parent;
        }

        /// <summary>
        /// Вычалитель
        /// </summary>
        /// <returns>Элемент подсчета ОВОС</returns>
        public IMainCalc GetMainCalc()
        {
            return MainCalc; 
        }

        public ObjTypeVehicle()
        {
            MainCalc = null;
            Parent = null;
            // Every new vehicle object gets kind code 1. The copy constructor keeps the source's
            // value instead.
            PollutionType = 1;
            VehiclePollutions = new List<VehiclePollution>();
        }

        public ObjTypeVehicle(MainCalc CalcData, TotalOkato OkatoData)
        {
            PollutionType = 1;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            if (OkatoData != null)
            {
                TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            VehiclePollutions = new List<VehiclePollution>();
        }

        /// <summary>
        /// Copies only OBT_ID, PollutionType and OBJ_ID. DocCount is not copied, and the pollution
        /// list starts empty, so pollutions of ObjTypeData are not carried over. Non-null links
        /// take precedence over MC_ID and TOK_ID in the same way as in VehiclePollution.
        /// </summary>
        public ObjTypeVehicle(IObjTypeVehicle ObjTypeData, MainCalc CalcData, TotalOkato OkatoData)
        {
            OBT_ID = ObjTypeData.OBT_ID;
            PollutionType = ObjTypeData.PollutionType;
            OBJ_ID = ObjTypeData.OBJ_ID;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = ObjTypeData.MC_ID;
            }
            if (OkatoData != null)
            {
                TOK_ID = OkatoData.TOK_ID;
                Parent = OkatoData;
            }
            else
            {
                TOK_ID = ObjTypeData.TOK_ID;
            }
            VehiclePollutions = new List<VehiclePollution>();
        }


        /// <summary>
        /// Добавление выброса от автотранспорта
        /// </summary>
        /// <returns>Выброс от автотранспорта</returns>
        public IVehiclePollution AddNewVehiclePollution()
        {
            // Passing this copies the current OBT_ID into the new item. Set OBT_ID before adding
            // items, because a later change here does not reach items that already exist.
            var newElem = new VehiclePollution(MainCalc, this);
            AddVehiclePollution(newElem);
            return newElem;
        }

        /// <summary>
        /// Количество выбросов от автотранспорта
        /// </summary>
        /// <returns>Кол-во</returns>
        public int GetPollutionCount()
        {
           if (VehiclePollutions == null)
            {
                return 0;
            }
            return VehiclePollutions.Count;
        }

        /// <summary>
        /// Выброс от автотранспорта
        /// </summary>
        /// <param name="NumInList">Номер</param>
        /// <returns>Выброс от автотранспорта</returns>
        public IVehiclePollution GetPollutionByNum(int NumInList)
        {
            // An index equal to or past Count gives null instead of an exception.
            if (NumInList >= VehiclePollutions.Count)
            {
                return null;
            }
            return VehiclePollutions[NumInList];
        }

        /// <summary>
        /// Выброс от автотранспорта
        /// </summary>
        /// <param name="POL_ID">ID выброса</param>
        /// <returns>Выброс от автотранспорта</returns>
        public IVehiclePollution GetPollutionById(string POL_ID)
        {
            // Linear scan using ordinal string equality, where the first match in insertion order
            // wins. A null POL_ID matches an item whose VEF_ID has not been set yet.
            foreach (var element in VehiclePollutions)
            {
                if (element.VEF_ID == POL_ID)
                {
                    return element;
                }
            }
            return null;
        }

        /// <summary>
        /// Добавление в список выбросов от автотранспорта
        /// </summary>
        /// <param name="NewVehiclePollutionData">Выброс от автотранспорта</param>
        public void AddVehiclePollution(VehiclePollution NewVehiclePollutionData)
        {
            if (VehiclePollutions == null)
            {
                VehiclePollutions = new List<VehiclePollution>();
            }
            VehiclePollutions.Add(NewVehiclePollutionData);
        }

        /// <summary>
        /// Выбросы от автотранспорта
        /// </summary>
        /// <returns>Список выбросов от автотранспорта</returns>
        public List<VehiclePollution> GetVehiclePollutions()
        {
            // Returns the live list, not a copy, so changes made through it change this object.
            return VehiclePollutions;
        }

        /// <summary>
        /// Очистка выбросов от автотранспорта
        /// </summary>
        public void ClearPollutions()
        {
            if (VehiclePollutions != null)
            {
                VehiclePollutions.Clear();
            }
        }

        /// <summary>
        /// Удаление выброса от автотранспорта
        /// </summary>
        /// <param name="POL_ID">ID выброса</param>
        /// <returns>Успешно удален или нет</returns>
        public bool DeletePollutionById(string POL_ID)
        {
            VehiclePollution PollutionForDelete = null;
            // Only the first item with a matching VEF_ID is removed; any duplicates stay in the
            // list.
            for (int i = 0; i < GetPollutionCount(); i++)
            {
                if (POL_ID == VehiclePollutions[i].VEF_ID)
                {
                    PollutionForDelete = VehiclePollutions[i];
                    break;
                }
            }
            VehiclePollutions.Remove(PollutionForDelete);
            return true;
        }


    }
}
