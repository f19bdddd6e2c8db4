using System;

namespace BelteVo
{
    /// <summary>
    /// Выбросы от автотранспорта
    /// </summary>
    class VehiclePollution : IVehiclePollution
    {
        public string VEF_ID { get; set; }
        public int LINE_NUM { get; set; }
        public string FUEL_ID { get; set; }
        public string EI { get; set; }
        public double  RASX { get; set; }
        public double NPLATA_FU { get; set; }
        public DateTime POL_NDATE { get; set; }
        public double CF_PA{ get; set; }
        public double CF_UA { get; set; }
        public double CF_FB { get; set; }
        public double CF_ES_EM { get; set; }
        public double S_VEMISS { get; set; }
        public string OBT_ID { get; set; }
        public string MC_ID{ get; set; }

        private MainCalc MainCalc;
        private ObjTypeVehicle Parent;

        /// <summary>
        /// Родительский ОВОС &lt; ТОТ &lt; ОВОС
        /// </summary>
        /// <returns>ОВОС</returns>
        public IObjTypeVehicle GetParent()
        {
            return Parent;
        }

        /// <summary>
        /// Вычалитель для данных автотранспорта
        /// </summary>
        /// <returns>Элемент подсчета ОВОС</returns>
        public IMainCalc GetMainCalc()
        {
            return MainCalc;
        }

        public VehiclePollution()
        {
            MainCalc = null;
            Parent = null;
        }

        /// <summary>
        /// The ids are copied from the given links when the object is built. If MC_ID or OBT_ID
        /// changes on a link later, this object keeps the old value. A null link leaves both the id
        /// and the link unset.
        /// </summary>
        public VehiclePollution(MainCalc CalcData, ObjTypeVehicle ObjTypeData)
        {
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            if (ObjTypeData != null)
            {
                OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
        }

        /// <summary>
        /// Copies every value field from VehicleData, which must not be null. A non-null CalcData
        /// or ObjTypeData takes precedence over the copied MC_ID or OBT_ID. When either is null,
        /// the id comes from VehicleData and the matching link stays null, so GetMainCalc or
        /// GetParent returns null.
        /// </summary>
        public VehiclePollution(IVehiclePollution VehicleData, MainCalc CalcData, ObjTypeVehicle ObjTypeData)
        {
            VEF_ID = VehicleData.VEF_ID;
            LINE_NUM = VehicleData.LINE_NUM;
            FUEL_ID = VehicleData.FUEL_ID;
            EI = VehicleData.EI;
            RASX = VehicleData.RASX;
            NPLATA_FU = VehicleData.NPLATA_FU;
            POL_NDATE = VehicleData.POL_NDATE;
            CF_PA = VehicleData.CF_PA;
            CF_UA = VehicleData.CF_UA;
            CF_FB = VehicleData.CF_FB;
            CF_ES_EM = VehicleData.CF_ES_EM;
            S_VEMISS = VehicleData.S_VEMISS;
            if (CalcData != null)
            {
                MC_ID = CalcData.MC_ID;
                MainCalc = CalcData;
            }
            else
            {
                MC_ID = VehicleData.MC_ID;
            }
            if (ObjTypeData != null)
            {
                OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
            else
            {
                OBT_ID = VehicleData.OBT_ID;
            }
        }


        /// <summary>
        /// Вычисления по данным автотранспорта
        /// </summary>
        /// <param name="Rasx">Расход топлива </param>
        /// <param name="NPlataFu">Норматив предельно допустимого выброса</param>
        /// <param name="CfEsEm">Коэффициент, вычисляемый по ИВ предприятия</param>
        /// <param name="CfPa">Поправочный коэффициент к базовым нормативам выбросов загрязняющих веществ в зависимости от года выпуска автомобиля, определяемый по таблице</param>
        /// <param name="CfUa">Поправочный коэффициент, учитывающий увеличение удельных выбросов масел,
        /// в зависимости от года выпуска автомобиля при уровне контроля текущего состояния автомобилей,
        /// осуществляемом силами предприятия, численность обслуживаемого персонала которого составляет
        /// не более 100 человек.</param>
        /// <param name="CfFb">Коэффициент влияния добавок в моторное масло на выброс твердых частиц (являются нормативными,
        /// но предприятиями не используются)</param>
        /// <returns>Сумма выбросов</returns>
        public double CalcSVEmiss(double Rasx, double NPlataFu, double CfEsEm, double CfPa, double CfUa, double CfFb)
        {
            // Uses only its arguments: no property of this object is read, and S_VEMISS is not
            // set. The result is a plain product of six factors, so any zero factor makes the
            // whole sum zero. Example: Rasx 100, NPlataFu 2.5, CfEsEm 1.2 and the other three at 1
            // give 100 * 2.5 * 1.2 = 300.
            return Rasx*NPlataFu*CfEsEm*CfPa*CfUa*CfFb;
        }

    }
}
