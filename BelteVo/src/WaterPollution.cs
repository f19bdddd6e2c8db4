using System;

namespace BelteVo
{
    /// <summary>
    /// A single discharged pollutant of a water object. It holds masses, rates and coefficients and
    /// derives rounded charge amounts through MainCalc.
    /// </summary>
    internal class WaterPollution : IWaterPollution
    {
        MainCalc MainCalc;

        ObjTypeWater Parent;

        /// <summary>
        /// Идентификатор записи
        /// </summary>
        public string WEF_ID { get; set; }

        /// <summary>
        /// Идентификатор ИЗВ
        /// </summary>
        public string AQ_ID { get; set; }

        /// <summary>
        /// Идентификатор вещества ГРЗВ
        /// </summary>
        public string AQUA_ID { get; set; }

        /// <summary>
        /// Идентификатор вещества из таблицы AQUA344
        /// </summary>
        public string AQUA344_ID { get; set; }

        /// <summary>
        /// Наименование прочих загрязняющих веществ, сбрасываемых в водные объекты
        /// </summary>
        public string NONE_FKKO_NAME { get; set; }

        /// <summary>
        /// Нормативная масса сброса загрязняющего вещества в пределах допустимого 
        /// сброса (без учета транзита, с учетом стока, с учетом водопользования – п.11а И-135)
        /// </summary>
        public double PDS { get; set; }

        /// <summary>
        /// Нормативная удельная масса сброса загрязняющего вещества в пределах допустимой 
        /// концентрации без учета дополнительных источников
        /// </summary>
        public double VSS { get; set; }

        /// <summary>
        /// Масса сброса ЗВ, за вычетом платы (для чего бы) равная разнице между п.9л.13-14+15
        /// </summary>
        public double SBG { get; set; }

        /// <summary>
        /// Фактическая масса сброса загрязняющего вещества в пределах допустимого сброса
        /// </summary>
        public double PDSG { get; set; }

        /// <summary>
        /// Фактическая масса сброса загрязняющего вещества в пределах допустимого 
        /// сброса для расчета платы
        /// </summary>
        public double WTF_LIMG { get; set; }

        /// <summary>
        /// Фактическая масса сброса загрязняющих веществ для расчета платы 
        /// в пределах временно разрешенного сброса
        /// </summary>
        public double SVLIMG { get; set; }

        /// <summary>
        /// Норматив платы за сброс загрязняющего вещества в пределах допустимого сброса
        /// </summary>
        public double NPLATA_PDS { get; set; }

        /// <summary>
        /// Норматив платы за сброс загрязняющих веществ в пределах лимита
        /// </summary>
        public double NPLATA_VSS { get; set; }

        /// <summary>
        /// Норматив платы за сброс загрязняющего вещества в пределах временно разрешенного сброса
        /// </summary>
        public double NPLATA_SL { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий поступление взвешенных веществ в 
        /// водный объект со сточными водами
        /// </summary>
        public double CF_SP { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий поверхностный сток с территорий водосборов
        /// </summary>
        public double CF_SS { get; set; }

        /// <summary>
        /// Коэффициент за превышение нормативного сброса загрязняющего вещества,
        /// содержащегося во взвешенных веществах сточных вод в выше установленного значения
        /// </summary>
        public double CF_FB { get; set; }

        /// <summary>
        /// Итоговая плата за сброс ЗВ в пределах допустимого сброса
        /// </summary>
        public double SPDS { get; set; }

        /// <summary>
        /// Итоговая плата за сброс ЗВ в пределах лимита
        /// </summary>
        public double SLIM { get; set; }

        /// <summary>
        /// Итоговая плата за сброс ЗВ во взвешенном состоянии в 
        /// пределах временно разрешенного сброса
        /// </summary>
        public double SSVLIM { get; set; }

        /// <summary>
        /// Сумма платы
        /// </summary>
        public double SUMSL { get; set; }

        public double S_WATER { get; set; }

        /// <summary>
        /// Код предмета регулирования из таблицы RATE_TYPE (применим только для 110-ФЗ)
        /// </summary>
        public int CodeRfi { get; set; }

        /// <summary>
        /// Предельно допустимая концентрация (масса/объем) загрязняющего вещества в воде водотоков
        /// </summary>
        public double EU { get; set; }

        /// <summary>
        /// Коэффициент, учитывающий особенности рыбохозяйственной 
        /// категории водных объектов или их участков
        /// </summary>
        public double CF_SR { get; set; }

        /// <summary>
        /// Параметр, показывающий состав ИЗВ, в которые попали ЗВ(1- ИЗВ включает 2-ю ступень и выше,0 – включает 1-ю ступень ИЗВ)
        /// </summary>
        public int DP { get; set; }

        /// <summary>
        /// Номер режима загрязнения:
        /// 1 – сброс ЗВ не превышает НДС;
        /// 2 – сброс в пределах лимита;
        /// 3 – сброс при превышении НДС;
        /// 4 – сброс на основании ВСС
        /// </summary>
        public int CALC_MODE { get; set; }

        /// <summary>
        /// Дата осуществления сброса ЗВ
        /// </summary>
        public DateTime POL_NDATE { get; set; }

        /// <summary>
        /// Дата начала негативного воздействия. Считывается для 110-ФЗ
        /// </summary>
        public DateTime START_NEGIMP { get; set; }

        /// <summary>
        /// Дата окончания негативного воздействия. Считывается для 110-ФЗ
        /// </summary>
        public DateTime END_NEGIMP { get; set; }

        /// <summary>
        /// Идентификатор строки
        /// </summary>
        public string OBT_ID { get; set; }

        /// <summary>
        /// Идентификатор расчета
        /// </summary>
        public string MC_ID { get; set; }

        /// <summary>
        /// Функция, возвращающая родительский объект иерархии (Объект воздействия)
        /// </summary>
        /// <returns></returns>
        public IObjTypeWater GetParent()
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
        public WaterPollution()
        {
            // Without MainCalc, every GetWaterFact* method throws NullReferenceException, because
            // each one calls into MainCalc.
            this.MainCalc = null;
            Parent = null;
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="ObjTypeData">Экземпляр родительского класса</param>
        public WaterPollution(MainCalc CalcData, ObjTypeWater ObjTypeData)
        {
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            if (ObjTypeData != null)
            {
                this.OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
        }

        /// <summary>
        /// Конструктор
        /// </summary>
        /// <param name="WaterData">Интерфейс класса с заполненными полями</param>
        /// <param name="CalcData">Экземпляр корневого класса</param>
        /// <param name="ObjTypeData">Экземпляр родительского класса</param>
        public WaterPollution(IWaterPollution WaterData, MainCalc CalcData, ObjTypeWater ObjTypeData)
        {
            // NPLATA_SL, SUMSL, CF_SR, DP, AQUA344_ID and NONE_FKKO_NAME are not copied here, so
            // they keep their defaults in the new instance.
            this.WEF_ID = WaterData.WEF_ID;
            this.AQUA_ID = WaterData.AQUA_ID;
            this.AQ_ID = WaterData.AQ_ID;
            this.EU = WaterData.EU;

            this.PDS = WaterData.PDS;
            this.VSS = WaterData.VSS;
            this.SBG = WaterData.SBG;
            this.PDSG = WaterData.PDSG;
            this.WTF_LIMG = WaterData.WTF_LIMG;
            this.SVLIMG = WaterData.SVLIMG;
            this.NPLATA_PDS = WaterData.NPLATA_PDS;
            this.NPLATA_VSS = WaterData.NPLATA_VSS;

            this.CF_SP = WaterData.CF_SP;
            this.CF_SS = WaterData.CF_SS;
            this.CF_FB = WaterData.CF_FB;
            this.CF_SR = WaterData.CF_SR;

            this.SPDS = WaterData.SPDS;
            this.SLIM = WaterData.SLIM;
            this.SSVLIM = WaterData.SSVLIM;
            this.S_WATER = WaterData.S_WATER;

            this.POL_NDATE = WaterData.POL_NDATE;
            this.CodeRfi = WaterData.CodeRfi;
            this.CALC_MODE = WaterData.CALC_MODE;
            this.START_NEGIMP = WaterData.START_NEGIMP;
            this.END_NEGIMP = WaterData.END_NEGIMP;

            // A supplied calculation and parent override MC_ID and OBT_ID taken from the source
            // data, the same rule as in ObjTypeWater.
            if (CalcData != null)
            {
                this.MC_ID = CalcData.MC_ID;
                this.MainCalc = CalcData;
            }
            else
            {
                this.MC_ID = WaterData.MC_ID;
            }

            if (ObjTypeData != null)
            {
                this.OBT_ID = ObjTypeData.OBT_ID;
                Parent = ObjTypeData;
            }
            else
            {
                this.OBT_ID = WaterData.OBT_ID;
            }
        }

        /// <summary>
        /// A null mass or rate counts as zero, so the charge is 0 rather than an exception.
        /// Example: 2 × 100 × 1.5 × 1 × 1 × 1 = 300 before rounding.
        /// </summary>
        public double GetWaterFactSPds(double? Pdsg, double? NPlataPds, double CfEsWt, double CfPa, double CfFb, double CfSs)
        {
            return MainCalc.BankingRoundToSum((Pdsg ?? 0.0) * (NPlataPds ?? 0.0)
                                              * CfEsWt * CfPa * CfFb * CfSs);
        }

        public double GetWaterFactSLim(double? WtfLimg, double? NPlataVss, 
            double CfEsWt, double CfPa, 
            double CfFb, double CfSs)
        {
            // This is the same product as the permitted-discharge charge with a different mass and
            // rate. The order of the factors does not change the result beyond floating-point
            // rounding.
            return MainCalc.BankingRoundToSum((WtfLimg ?? 0.0) 
                                * (NPlataVss ?? 0.0)
                                * CfEsWt * CfPa * CfSs * CfFb);
        }

        public double GetWaterFactSSvLim(double? SvLimg, double? NPlataVss, 
            double CfSp, double CfEsWt, double CfPa, double CfFb, double CfSs)
        {
            // CfSs is applied only when MainCalc.CalcUseMGFon is set; otherwise the factor is 1.
            return MainCalc.BankingRoundToSum((SvLimg ?? 0.0)
                                 * (NPlataVss ?? 0.0)
                                 * CfSp * CfEsWt * CfPa 
                                 * (MainCalc.CalcUseMGFon ?  CfSs : 1.0) * CfFb);
        }

        public double GetWaterFactSSvLimNew(double? SvLimg, double Eu, double? NPlataVss, 
            double CfSp, double CfEsWt, double CfPa, double CfFb, double CfSs)
        {
            // Only the part of the mass above Eu is scaled by CfSs. Example: SvLimg 10, Eu 4, CfSs
            // 2 gives (10−4)×2+4 = 16 instead of 10; when the flag is off, the base stays SvLimg.
            return MainCalc.BankingRoundToSum((((SvLimg ?? 0.0) - Eu) 
                                    * (MainCalc.CalcUseMGFon ? CfSs : 1.0) + Eu)
                                    * (NPlataVss ?? 0.0)
                                    * CfSp * CfEsWt * CfPa * CfFb);
        }

        public double GetWaterFactSWater(double? SSvLim, double? SLim, double? SPds)
        {
            // Missing components count as zero. The parts may already be rounded, and the sum is
            // rounded again.
            return MainCalc.BankingRoundToSum((SSvLim ?? 0.0) + (SLim ?? 0.0) + (SPds ?? 0.0));
        }

        public double GetWaterFactSumSl(double Eu, double? NPlataVss, 
            double CfSp, double CfEsWt, double CfPa, double CfFb, double CfSs)
        {
            // This is the charge on the Eu mass alone, using the same CfSs switch as the other
            // limited-discharge charges.
            return MainCalc.BankingRoundToSum(Eu 
                                              * (NPlataVss ?? 0.0)
                                              * CfSp * CfEsWt * CfPa 
                                              * (MainCalc.CalcUseMGFon ? CfSs : 1.0) * CfFb);
        }
    }
}
