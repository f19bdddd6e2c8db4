/*
 * Picks payment rates and coefficients from in-memory tables and runs the APG (6ПВК) calculation
 * steps over the okato tree of object types and pollutions. Each rate lookup keeps the records
 * dated on or before a given date and returns the latest one. CreateNewOfferedCalcData clones that
 * tree into a new MainCalc and appends it to OfferedCalcData, zeroing the calculated fields of
 * vehicle pollutions. DoApgSumReCalc refreshes CF_K and CF_KI for each APG object in
 * CalculatedData and then recomputes each pollution's sums. DoApgCalc first computes CF_Z and the
 * fact factor, then fills object polluter totals from stat and APG pollutions, rolls those totals
 * into organisation polluters, and computes CF_I last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace BelteVo
{
    internal partial class MainCalc : IMainCalc
    {
        /// <summary>
        /// GetWastePayForFact
        /// Веса из 291 приказа
        /// WSTYPE 1-6 ==  Сбросы (Жид), Выбросы (стац), Выбросы (авто), Выбросы (суд), Размещение (стац)
        /// INDTYPE: для Выбросов (суд) 1-13, 1-4 2016 года
        /// WPTKO: для Размещение (стац)
        /// 0 = пиьео, 1 =1КПО, 2=2КПО, 3=прочие, >4=без тко (2016 года)
        /// </summary>
        public WastePayEntity GetWastePayForFact(DateTime beginDate, byte wsType, byte indType, byte wpTKO)
        {
            // Candidate rates are those of the requested class that are already in force at
            // beginDate; a record dated after beginDate never qualifies.
            var result = WastePayCoefficients.Where(t => t.WP_CLASS == wsType && t.WP_DATE <= beginDate).ToList();
            // Only class 5 is narrowed further by indType; for every other class indType is
            // ignored.
            if (wsType == 5)
            {
                result = result.Where(t => t.WP_INDTYPE == indType).ToList();
            }

            // Для Размещения, wpTKO - порядковый номер из справочника WASTE с прары категорий.
            // Всего 4 записи для категорий. Фильтруем по наименованию( "Почвы", "1КПО", "2КПО", "Прочие")
            // , Для отличныз от них. с 2016 года!
            var yearBeginDate = new DateTime(beginDate.Year, 1, 1);
            // From RPT_YEAR 2016 the TKO filter applies when wpTKO is 0, or when a record for that
            // wpTKO is dated exactly January 1 of beginDate's year. For beginDate 2017-05-10 that
            // date is 2017-01-01, so a rate dated 2016-01-01 does not match. With wpTKO 0 the
            // narrowing happens even if no such record exists, which leaves an empty list and a
            // null result; with any other wpTKO and no matching record, the wider list is kept.
            if (RPT_YEAR >= 2016 && (wpTKO == 0 || result.Where(t => t.WP_TKO == wpTKO && t.WP_DATE == yearBeginDate).Any()))
            {
                result = result.Where(t => t.WP_TKO == wpTKO && t.WP_DATE == yearBeginDate).ToList();
            }

            // The newest remaining record wins; the result is null when nothing matched.
            return result.OrderByDescending(t => t.WP_DATE).FirstOrDefault();
        }

        /// <summary>
        /// Returns the economic-region waste coefficient in force at beginDate for an okato,
        /// resolved through that okato's EconomicRegionId.
        /// </summary>
        public double GetCfEsWs(DateTime beginDate, string okatoId, string cpTotalOkatoId = null)
        {
            try
            {
                if (string.IsNullOrEmpty(okatoId))
                {
                    // When no okato id is given, it is taken from the total okato whose TOK_ID
                    // equals cpTotalOkatoId; if none matches, FirstOrDefault yields null, the
                    // member access throws, and the catch below rewraps the exception.
                    okatoId = TotalOkatos.Where(t => t.TOK_ID == cpTotalOkatoId).FirstOrDefault().OkatoId;
                }

                // Если индивидуальный, по ОКАТО ID
                var coeffEntity = EconomicRegionCoefficients
                    .Where(t1 => t1.ER_ID == Okatos.Where(t3 => t3.Id == okatoId).FirstOrDefault().EconomicRegionId && t1.ER_DATE <= beginDate)
                    .OrderByDescending(t => t.ER_DATE).FirstOrDefault();

                // The Okatos lookup sits inside the predicate, so it is evaluated for each
                // coefficient row checked, and an okato id absent from Okatos throws there. A
                // region without a dated coefficient falls back to 1; otherwise the rate is
                // rounded to two places, so 1.237 becomes 1.24.
                return coeffEntity == null ? 1 : Math.Round(coeffEntity.ER_PAYWASTE, 2);
            }
            catch (Exception e)
            {
                // The rethrown exception carries only the message text, plus the stack trace when
                // ExceptionDebugInfo is set. It wraps the caught exception's InnerException rather
                // than the caught exception itself, so callers always see a plain Exception type.
                string exInfo = e.Message;
                if (this.ExceptionDebugInfo)
                {
                    exInfo += Environment.NewLine + e.StackTrace;
                }

                throw (new Exception(exInfo, e.InnerException));
            }
        }

        /// <summary>
        /// UseConstLimit
        /// Если нет - по измеренным параметрам
        /// </summary>
        public bool UseConstLimit(string cobjectId)
        {
            // Returns true only when CalcConstLimit is on, the id is non-empty and the object's
            // OROOrder is not 4. Short-circuiting means GetCObjects is not consulted otherwise,
            // and an id with no matching object makes the member access throw.
            return CalcConstLimit && !String.IsNullOrEmpty(cobjectId)
                && (GetCObjects().Where(t => t.OBJ_ID == cobjectId).FirstOrDefault().OROOrder != 4);
        }

        /// <summary>
        /// GetCFWS2016ForFact
        /// 291
        /// Таблица 2
        /// Ke
        /// </summary>
        public CFWS2016Entity GetCFWS2016ForFact(DateTime endDate, byte wsType, byte indType, byte wsDispType)
        {
            // A WSIND_TYPE of 0 matches any indType, so generic and specific rows compete and the
            // latest CFWS_DATE not after endDate wins. OrderByDescending is stable, so on equal
            // dates the row that comes first in CFWS2016Coefficients is taken. The result is null
            // when nothing matches.
            return CFWS2016Coefficients.Where(t => t.WSDISP_TYPE == wsDispType && t.WSTYPE == wsType
                && ((t.WSIND_TYPE == 0 || t.WSIND_TYPE == indType) && t.CFWS_DATE <= endDate)).OrderByDescending(t => t.CFWS_DATE).ToList().FirstOrDefault();
        }



        /// <summary>
        /// CreateNewOfferedCalcData
        /// Создает Коллекцию инициализированных Расчетных данных
        /// без применения расчетных CF_Z и подобных Параметров
        /// </summary>
        private void CreateNewOfferedCalcData()
        {
            // The copy gets its own MainCalc built from this one, and every cloned entity below is
            // constructed against NewMainCalc and its new parent, so the snapshot links to the
            // copy rather than to the current calculation.
            MainCalc NewMainCalc = new MainCalc(this);
            // Starting with an empty list means only the totals re-added in the loop below appear
            // in the copy.
            NewMainCalc.TotalOkatos = new List<TotalOkato>(); // Расчетные Итого 

            //========================================================================================================
            if (TotalOkatos != null)
            {
                foreach (TotalOkato item in TotalOkatos)
                {
                    // Each source total is copied here, receives its cloned object types from the
                    // five blocks below, and is added to the copy at the end.
                    TotalOkato NewTotal = new TotalOkato(item, NewMainCalc);
                    //========================================================================================
                    if (item.GetObjTypeVehicles() != null)
                    {
                        foreach (ObjTypeVehicle obj in item.GetObjTypeVehicles())
                        {
                            ObjTypeVehicle NewObjTypeVehicle = new ObjTypeVehicle(obj, NewMainCalc, NewTotal);
                            // An object type is added to its total only when its pollution list is
                            // non-null, so types with a null list are left out of the snapshot.
                            // The same rule holds for the stat, water, waste and APG blocks.
                            if (obj.GetVehiclePollutions() != null)
                            {
                                foreach (VehiclePollution VPol in obj.GetVehiclePollutions())
                                {
                                    VehiclePollution NewVPol = new VehiclePollution(VPol, NewMainCalc, NewObjTypeVehicle);
                                    // Calculated coefficients and payment fields of vehicle
                                    // pollutions start at zero in the copy; the other pollution
                                    // kinds are only passed through their copy constructors.
                                    NewVPol.CF_PA = 0;
                                    NewVPol.CF_UA = 0;
                                    NewVPol.CF_FB = 0;
                                    NewVPol.CF_ES_EM = 0;
                                    NewVPol.RASX = 0;
                                    NewVPol.NPLATA_FU = 0;
                                    NewVPol.S_VEMISS = 0;
                                    NewObjTypeVehicle.AddVehiclePollution(NewVPol);
                                }
                                NewTotal.AddObjTypeVehicle(NewObjTypeVehicle);
                            }
                        }
                    }// if (item.GetObjTypeVehicles() != null)
                    //========================================================================================


                    if (item.GetObjTypeStats() != null)
                    {
                        foreach (ObjTypeStat obj in item.GetObjTypeStats())
                        {
                            ObjTypeStat NewObjTypeStat = new ObjTypeStat(obj, NewMainCalc, NewTotal);
                            if (obj.GetStatPollutions() != null)
                            {
                                foreach (StatPollution lPol in obj.GetStatPollutions())
                                {
                                    StatPollution NewSPol = new StatPollution(lPol, NewMainCalc, NewObjTypeStat);
                                    NewObjTypeStat.AddStatPollution(NewSPol);
                                }
                                NewTotal.AddObjTypeStat(NewObjTypeStat);
                            }
                        }
                    }

                    if (item.GetObjTypeWaters() != null)
                    {
                        foreach (ObjTypeWater obj in item.GetObjTypeWaters())
                        {
                            ObjTypeWater NewObjTypeWater = new ObjTypeWater(obj, NewMainCalc, NewTotal);
                            if (obj.GetWaterPollutions() != null)
                            {
                                foreach (WaterPollution lPol in obj.GetWaterPollutions())
                                {
                                    WaterPollution NewSPol = new WaterPollution(lPol, NewMainCalc, NewObjTypeWater);
                                    NewObjTypeWater.AddWaterPollution(NewSPol);
                                }
                                NewTotal.AddObjTypeWater(NewObjTypeWater);
                            }
                        } // foreach (var obj in item.GetObjTypeWaters())
                    } // if (item.GetObjTypeWaters() != null)

                    //=================================================================================
                    if (item.GetObjTypeWastes() != null)
                    {
                        foreach (ObjTypeWaste obj in item.GetObjTypeWastes())
                        {
                            ObjTypeWaste NewObjTypeWaste = new ObjTypeWaste(obj, NewMainCalc, NewTotal);
                            if (obj.GetWastePollutions() != null)
                            {
                                foreach (WastePollution lPol in obj.GetWastePollutions())
                                {
                                    WastePollution NewSPol = new WastePollution(lPol, NewMainCalc, NewObjTypeWaste);
                                    NewObjTypeWaste.AddWastePollution(NewSPol);
                                }
                                NewTotal.AddObjTypeWaste(NewObjTypeWaste);
                            }
                        }
                    }
                    //========================================================
                    if (item.GetObjTypeApgs() != null)
                    {
                        foreach (ObjTypeApg obj in item.GetObjTypeApgs())
                        {
                            ObjTypeApg NewObjTypeApg = new ObjTypeApg(obj, NewMainCalc, NewTotal);
                            if (obj.GetApgPollutions() != null)
                            {
                                foreach (ApgPollution aPol in obj.GetApgPollutions())
                                {
                                    ApgPollution NewAPol = new ApgPollution(aPol, NewMainCalc, NewObjTypeApg);
                                    NewObjTypeApg.AddApgPollution(NewAPol);
                                }
                                NewTotal.AddObjTypeApg(NewObjTypeApg);
                            }
                        }
                    }
                    // A total is added even when none of its object types qualified, so every
                    // source total has a counterpart in the copy.
                    NewMainCalc.AddTotalOkato(NewTotal);
                }
            }// if (TotalOkatos != null)


            //========================================================================================================
            if (OfferedCalcData == null)
                OfferedCalcData = new List<MainCalc>();
            // Each call appends another snapshot; the list is created on first use and earlier
            // entries are kept.
            this.OfferedCalcData.Add(NewMainCalc);
        }

        /// <summary>
        /// DoApgSumReCalc
        /// Перерасчет Итогов ПВК SUMLIMG, SUMSL, SUMAPG, S_EMISS
        /// </summary>
        public void DoApgSumReCalc()
        {
            // Without calculated data, the full calculation runs instead and nothing below
            // executes. The recalculation works only on CalculatedData, never on this object's own
            // TotalOkatos.
            if (CalculatedData == null)
            {
                DoCalculation(0, 4, EntityType.EOkato, null);
                return;
            }

            // CF_K and CF_KI are taken at the start of the reporting period given by RPT_YEAR and
            // RPT_PERIOD.
            CalcPeriod rPeriod = new CalcPeriod(RPT_YEAR, RPT_PERIOD);

            if (CalculatedData.TotalOkatos != null)
            {
                foreach (TotalOkato tok in this.CalculatedData.TotalOkatos)
                {
                    if (tok.GetObjTypeApgs() != null)
                    {
                        foreach (ObjTypeApg objApg in tok.GetObjTypeApgs())
                        {
                            double CF_K, CF_KI;
                            // The object coefficients are refreshed first because CF_K feeds both
                            // sum calls and CF_KI feeds the SUMAPG product below.
                            this.GetApgCfK_KI(objApg.OBJ_ID, rPeriod.Begin, out CF_K, out CF_KI);
                            objApg.CF_K = CF_K;
                            objApg.CF_KI = CF_KI;

                            if (objApg.GetApgPollutions() != null)
                            {
                                foreach (ApgPollution objApgPol in objApg.GetApgPollutions())
                                {
                                    // SUMLIMG uses the LIMG quantity and SUMSL the EU quantity.
                                    // Both are priced by NPLATA_SL from report year 2016 and by
                                    // NPLATA_VSV before it, with the same coefficient set.
                                    objApgPol.SUMLIMG = objApgPol.GetApgFactSumLimg(objApgPol.LIMG,
                                        RPT_YEAR >= 2016 ? objApgPol.NPLATA_SL : objApgPol.NPLATA_VSV, objApgPol.CF_SP, objApgPol.CF_ES_EM,
                                        objApg.CF_UA, objApg.CF_PA, objApgPol.CF_FB, objApg.CF_K);

                                    objApgPol.SUMSL = objApgPol.GetApgFactSumLimg(objApgPol.EU,
                                        RPT_YEAR >= 2016 ? objApgPol.NPLATA_SL : objApgPol.NPLATA_VSV,
                                        objApgPol.CF_SP, objApgPol.CF_ES_EM,
                                        objApg.CF_UA, objApg.CF_PA, objApgPol.CF_FB, objApg.CF_K);
                                    // SUMAPG scales the limit sum by the object's CF_KI; for
                                    // example, SUMLIMG 200 and CF_KI 25 give 5000.
                                    objApgPol.SUMAPG = objApgPol.SUMLIMG * objApg.CF_KI;

                                    // S_EMISS must come after SUMAPG because it is derived from
                                    // SUMAPG together with SUMRSG1 and SUMRSG2.
                                    objApgPol.S_EMISS = objApgPol.GetApgFactSEmiss(
                                        objApgPol.SUMRSG1, objApgPol.SUMRSG2, objApgPol.SUMAPG);
                                } // End foreach (var objApgPol in objApg.GetApgPollutions())
                            } // End if (objApg.GetApgPollutions() != null)
                        } // End foreach (var objApg in tok.GetObjTypeApgs())
                    } // End if (tok.GetObjTypeApgs() != null)
                }
            }


        }




        /// <summary>
        /// DoApgCoefCalc
        /// f. 6ПВК Часть 1
        /// Режим вычисления КОЭФФИЦИЕНТОВ - отдельно, для Редактора.
        /// </summary>
        public void DoApgCoefCalc()
        {
            // Only CF_Z and FACT_APG_FACTOR are set, and no pollution sums or polluter totals are
            // touched.
            CF_Z = this.GetApgCfZ();
            FACT_APG_FACTOR = this.GetApgFactFactor();
        }

        /// <summary>
        /// DoApgCalc
        /// f. 6ПВК Часть 2
        /// Расчет 
        /// - Отдельно выделен Список расчетных Предприятий
        /// - Вторая обработка для организаций.!
        /// </summary>
        public void DoApgCalc()
        {
            // Coefficients are computed before any polluter totals are built.
            this.DoApgCoefCalc();


            // CF_I stays 0 while the totals are built and is computed only after the organisation
            // pass.
            CF_I = 0;

            foreach (ApgPolluter Polluter in ApgPolluterObjects)
            {
                // Burning within the limit is capped at 5% of output, and the rest counts as above
                // the limit. Output 1000 with burning 80 gives ZLE 50 and ZM 30; burning 30 gives
                // ZLE 30 and ZM 0.
                Polluter.APG_BURNING_ZLE = Math.Min(0.05 * Polluter.APG_OUTPUT, Polluter.APG_BURNING);
                Polluter.APG_BURNING_ZM = Math.Max((Polluter.APG_BURNING - Math.Min(0.05 * Polluter.APG_OUTPUT, Polluter.APG_BURNING)), 0);


                // Every okato is scanned for object types whose OBJ_ID equals the polluter's, so
                // one polluter can collect from several okatos. Totals grow with += and nothing
                // here zeroes them, so they must hold their starting values before the call.
                if (this.TotalOkatos != null)
                {
                    foreach (TotalOkato Tok in this.TotalOkatos)
                    {


                        //===========================================================
                        // Stats
                        if (Tok.GetObjTypeStats() != null)
                        {
                            foreach (ObjTypeStat Sour in Tok.GetObjTypeStats())
                            {
                                if ((Sour.OBJ_ID == Polluter.OBJ_ID))
                                {
                                    if (Sour.GetStatPollutions() != null)
                                    {
                                        foreach (StatPollution Stt in Sour.GetStatPollutions())
                                        {
                                            // Stat emissions, divided by 1000, count toward both
                                            // the plain total and the _I total in the same amount.
                                            Polluter.APG_STOTAL += Stt.S_EMISS / 1000;
                                            Polluter.APG_STOTAL_I += Stt.S_EMISS / 1000;
                                        }
                                    }
                                }
                            }
                        }
                        //===========================================================
                        // 6ПВК
                        if (Tok.GetObjTypeApgs() != null)
                        {
                            foreach (ObjTypeApg Sour in Tok.GetObjTypeApgs())
                            {
                                if ((Sour.OBJ_ID == Polluter.OBJ_ID))
                                {
                                    if (Sour.GetApgPollutions() != null)
                                    {
                                        foreach (ApgPollution Part in Sour.GetApgPollutions())
                                        {
                                            // SUMLIMG, divided by 1000, goes to APG_STK and
                                            // APG_STOTAL, while SUMAPG goes to the _I
                                            // counterparts. The _I totals therefore reflect the
                                            // CF_KI-scaled sums.
                                            Polluter.APG_STK += Part.SUMLIMG / 1000;
                                            Polluter.APG_STOTAL += Part.SUMLIMG / 1000;
                                            Polluter.APG_STK_I += Part.SUMAPG / 1000;
                                            Polluter.APG_STOTAL_I += Part.SUMAPG / 1000;
                                        }
                                    }
                                }
                            } // End  foreach (var objTypeApgItem in tokItem.GetObjTypeApgs())
                        }
                    } // End foreach (var tokItem in this.TotalOkatos)
                }

            } // End foreach (var apgPolluterItem in ApgPolluterObjects)



            //===========================================================================================================
            //Вторая обработка для организаций.!
            foreach (ApgPolluter Polluter in ApgPolluterOrgs)
            {
                // Organisations get the same 5% burning split, computed from their own output and
                // burning.
                Polluter.APG_BURNING_ZLE = Math.Min(0.05 * Polluter.APG_OUTPUT, Polluter.APG_BURNING);
                Polluter.APG_BURNING_ZM = Math.Max((Polluter.APG_BURNING - Math.Min(0.05 * Polluter.APG_OUTPUT, Polluter.APG_BURNING)), 0);


                // Выбросы по ОРО для добавляемых Предприятий
                foreach (ApgPolluter ObjPolluter in ApgPolluterObjects)
                {
                    // Each organisation adds the totals of every object polluter, not only those
                    // linked to it, so this pass must follow the object pass. Once it finishes,
                    // CF_I is computed from the completed totals.
                    Polluter.APG_STK += ObjPolluter.APG_STK;
                    Polluter.APG_STOTAL += ObjPolluter.APG_STOTAL;

                    Polluter.APG_STK_I += ObjPolluter.APG_STK_I;
                    Polluter.APG_STOTAL_I += ObjPolluter.APG_STOTAL_I;

                    // Objects whose APG_REG_SYS is false also add their APG_STOTAL to the
                    // organisation's APG_STOTAL_WOREG_SYS.
                    if (!ObjPolluter.APG_REG_SYS)
                    {
                        Polluter.APG_STOTAL_WOREG_SYS += ObjPolluter.APG_STOTAL;
                    }
                }
            }
            // End if organizations


            CF_I = GetApgCfI();
        }



    }   // End of partial class MainCalc
}   // End of namespace BelteVo
