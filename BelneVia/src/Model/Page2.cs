/*
 * Fills a page model of one-character fields from per-territory totals. GetData takes a list of
 * CpTotalOkato records and a five-flag array, sums what the business layer's CalculateLogic
 * returns for each enabled kind of charge, and writes each sum with two decimals, one character
 * per property, across a numbered run of twelve cells. The territory code and the Bcc string are
 * likewise split into single-digit Byte properties. Every cell write goes through reflection,
 * building names such as "SAirPDV" plus an index, so each numbered property must exist under
 * exactly that name. ErrorDict, filled by either constructor, supplies the label for the exception
 * NumberToCells throws on oversized numbers.
 */
using System;
using System.Collections.Generic;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia.Model
{
    public class Page2
    {
        /// <summary>
        /// Two digits of the page number, one character each, set by the int constructor; the
        /// parameterless constructor leaves both null.
        /// </summary>
        public String PageNum1 { get; set; }
        public String PageNum2 { get; set; }
        public String Bcc { get; set; }//KBK
        /// <summary>
        /// Bcc1 to Bcc20 each hold one digit of Bcc, copied by GetData in order, so Bcc1 is the
        /// first character and Bcc20 the twentieth.
        /// </summary>
        public Byte Bcc1 { get; set; }
        public Byte Bcc2 { get; set; }
        public Byte Bcc3 { get; set; }
        public Byte Bcc4 { get; set; }
        public Byte Bcc5 { get; set; }
        public Byte Bcc6 { get; set; }
        public Byte Bcc7 { get; set; }
        public Byte Bcc8 { get; set; }
        public Byte Bcc9 { get; set; }
        public Byte Bcc10 { get; set; }
        public Byte Bcc11 { get; set; }
        public Byte Bcc12 { get; set; }
        public Byte Bcc13 { get; set; }
        public Byte Bcc14 { get; set; }
        public Byte Bcc15 { get; set; }
        public Byte Bcc16 { get; set; }
        public Byte Bcc17 { get; set; }
        public Byte Bcc18 { get; set; }
        public Byte Bcc19 { get; set; }
        public Byte Bcc20 { get; set; }
        /// <summary>
        /// Read by GetData as an amount to subtract from the total before SPay is filled, and
        /// overwritten with the unused excess when it is larger than that total.
        /// </summary>
        public Decimal Remainder { get; set; }
        /// <summary>
        /// Okato1 to Okato11 each hold one digit of the territory code chosen in GetData; a code
        /// with fewer than eleven characters leaves the last properties at their previous value.
        /// </summary>
        public Byte Okato1 { get; set; }
        public Byte Okato2 { get; set; }
        public Byte Okato3 { get; set; }
        public Byte Okato4 { get; set; }
        public Byte Okato5 { get; set; }
        public Byte Okato6 { get; set; }
        public Byte Okato7 { get; set; }
        public Byte Okato8 { get; set; }
        public Byte Okato9 { get; set; }
        public Byte Okato10 { get; set; }
        public Byte Okato11 { get; set; }
        /// <summary>
        /// Each twelve-property group from here on is a cell run filled by NumberToCells: a
        /// formatted amount is right-aligned so its last character lands in cell 12, and cells to
        /// the left of it are not touched.
        /// </summary>
        public String SNoPriv1 { get; set; }
        public String SNoPriv2 { get; set; }
        public String SNoPriv3 { get; set; }
        public String SNoPriv4 { get; set; }
        public String SNoPriv5 { get; set; }
        public String SNoPriv6 { get; set; }
        public String SNoPriv7 { get; set; }
        public String SNoPriv8 { get; set; }
        public String SNoPriv9 { get; set; }
        public String SNoPriv10 { get; set; }
        public String SNoPriv11 { get; set; }
        public String SNoPriv12 { get; set; }
        public String SAirPDV1 { get; set; }
        public String SAirPDV2 { get; set; }
        public String SAirPDV3 { get; set; }
        public String SAirPDV4 { get; set; }
        public String SAirPDV5 { get; set; }
        public String SAirPDV6 { get; set; }
        public String SAirPDV7 { get; set; }
        public String SAirPDV8 { get; set; }
        public String SAirPDV9 { get; set; }
        public String SAirPDV10 { get; set; }
        public String SAirPDV11 { get; set; }
        public String SAirPDV12 { get; set; }
        public String SAirVSV1 { get; set; }
        public String SAirVSV2 { get; set; }
        public String SAirVSV3 { get; set; }
        public String SAirVSV4 { get; set; }
        public String SAirVSV5 { get; set; }
        public String SAirVSV6 { get; set; }
        public String SAirVSV7 { get; set; }
        public String SAirVSV8 { get; set; }
        public String SAirVSV9 { get; set; }
        public String SAirVSV10 { get; set; }
        public String SAirVSV11 { get; set; }
        public String SAirVSV12 { get; set; }
        public String SAirLim1 { get; set; }
        public String SAirLim2 { get; set; }
        public String SAirLim3 { get; set; }
        public String SAirLim4 { get; set; }
        public String SAirLim5 { get; set; }
        public String SAirLim6 { get; set; }
        public String SAirLim7 { get; set; }
        public String SAirLim8 { get; set; }
        public String SAirLim9 { get; set; }
        public String SAirLim10 { get; set; }
        public String SAirLim11 { get; set; }
        public String SAirLim12 { get; set; }
        /// <summary>
        /// GetData writes none of the SApg groups; amounts from GetSumApgEmissFact are added into
        /// the SAir sums and cells instead.
        /// </summary>
        public String SApgPDV1 { get; set; }
        public String SApgPDV2 { get; set; }
        public String SApgPDV3 { get; set; }
        public String SApgPDV4 { get; set; }
        public String SApgPDV5 { get; set; }
        public String SApgPDV6 { get; set; }
        public String SApgPDV7 { get; set; }
        public String SApgPDV8 { get; set; }
        public String SApgPDV9 { get; set; }
        public String SApgPDV10 { get; set; }
        public String SApgPDV11 { get; set; }
        public String SApgPDV12 { get; set; }
        public String SApgVSV1 { get; set; }
        public String SApgVSV2 { get; set; }
        public String SApgVSV3 { get; set; }
        public String SApgVSV4 { get; set; }
        public String SApgVSV5 { get; set; }
        public String SApgVSV6 { get; set; }
        public String SApgVSV7 { get; set; }
        public String SApgVSV8 { get; set; }
        public String SApgVSV9 { get; set; }
        public String SApgVSV10 { get; set; }
        public String SApgVSV11 { get; set; }
        public String SApgVSV12 { get; set; }
        public String SApgLim1 { get; set; }
        public String SApgLim2 { get; set; }
        public String SApgLim3 { get; set; }
        public String SApgLim4 { get; set; }
        public String SApgLim5 { get; set; }
        public String SApgLim6 { get; set; }
        public String SApgLim7 { get; set; }
        public String SApgLim8 { get; set; }
        public String SApgLim9 { get; set; }
        public String SApgLim10 { get; set; }
        public String SApgLim11 { get; set; }
        public String SApgLim12 { get; set; }
        public String SApgSLim1 { get; set; }
        public String SApgSLim2 { get; set; }
        public String SApgSLim3 { get; set; }
        public String SApgSLim4 { get; set; }
        public String SApgSLim5 { get; set; }
        public String SApgSLim6 { get; set; }
        public String SApgSLim7 { get; set; }
        public String SApgSLim8 { get; set; }
        public String SApgSLim9 { get; set; }
        public String SApgSLim10 { get; set; }
        public String SApgSLim11 { get; set; }
        public String SApgSLim12 { get; set; }
        public String STransp1 { get; set; }
        public String STransp2 { get; set; }
        public String STransp3 { get; set; }
        public String STransp4 { get; set; }
        public String STransp5 { get; set; }
        public String STransp6 { get; set; }
        public String STransp7 { get; set; }
        public String STransp8 { get; set; }
        public String STransp9 { get; set; }
        public String STransp10 { get; set; }
        public String STransp11 { get; set; }
        public String STransp12 { get; set; }
        public String SWtPDS1 { get; set; }
        public String SWtPDS2 { get; set; }
        public String SWtPDS3 { get; set; }
        public String SWtPDS4 { get; set; }
        public String SWtPDS5 { get; set; }
        public String SWtPDS6 { get; set; }
        public String SWtPDS7 { get; set; }
        public String SWtPDS8 { get; set; }
        public String SWtPDS9 { get; set; }
        public String SWtPDS10 { get; set; }
        public String SWtPDS11 { get; set; }
        public String SWtPDS12 { get; set; }
        public String SWtVSS1 { get; set; }
        public String SWtVSS2 { get; set; }
        public String SWtVSS3 { get; set; }
        public String SWtVSS4 { get; set; }
        public String SWtVSS5 { get; set; }
        public String SWtVSS6 { get; set; }
        public String SWtVSS7 { get; set; }
        public String SWtVSS8 { get; set; }
        public String SWtVSS9 { get; set; }
        public String SWtVSS10 { get; set; }
        public String SWtVSS11 { get; set; }
        public String SWtVSS12 { get; set; }
        public String SWtLim1 { get; set; }
        public String SWtLim2 { get; set; }
        public String SWtLim3 { get; set; }
        public String SWtLim4 { get; set; }
        public String SWtLim5 { get; set; }
        public String SWtLim6 { get; set; }
        public String SWtLim7 { get; set; }
        public String SWtLim8 { get; set; }
        public String SWtLim9 { get; set; }
        public String SWtLim10 { get; set; }
        public String SWtLim11 { get; set; }
        public String SWtLim12 { get; set; }
        public String SWsInLim1 { get; set; }
        public String SWsInLim2 { get; set; }
        public String SWsInLim3 { get; set; }
        public String SWsInLim4 { get; set; }
        public String SWsInLim5 { get; set; }
        public String SWsInLim6 { get; set; }
        public String SWsInLim7 { get; set; }
        public String SWsInLim8 { get; set; }
        public String SWsInLim9 { get; set; }
        public String SWsInLim10 { get; set; }
        public String SWsInLim11 { get; set; }
        public String SWsInLim12 { get; set; }
        public String SWsNoLim1 { get; set; }
        public String SWsNoLim2 { get; set; }
        public String SWsNoLim3 { get; set; }
        public String SWsNoLim4 { get; set; }
        public String SWsNoLim5 { get; set; }
        public String SWsNoLim6 { get; set; }
        public String SWsNoLim7 { get; set; }
        public String SWsNoLim8 { get; set; }
        public String SWsNoLim9 { get; set; }
        public String SWsNoLim10 { get; set; }
        public String SWsNoLim11 { get; set; }
        public String SWsNoLim12 { get; set; }
        public String SAction1 { get; set; }
        public String SAction2 { get; set; }
        public String SAction3 { get; set; }
        public String SAction4 { get; set; }
        public String SAction5 { get; set; }
        public String SAction6 { get; set; }
        public String SAction7 { get; set; }
        public String SAction8 { get; set; }
        public String SAction9 { get; set; }
        public String SAction10 { get; set; }
        public String SAction11 { get; set; }
        public String SAction12 { get; set; }
        public String SSocial1 { get; set; }
        public String SSocial2 { get; set; }
        public String SSocial3 { get; set; }
        public String SSocial4 { get; set; }
        public String SSocial5 { get; set; }
        public String SSocial6 { get; set; }
        public String SSocial7 { get; set; }
        public String SSocial8 { get; set; }
        public String SSocial9 { get; set; }
        public String SSocial10 { get; set; }
        public String SSocial11 { get; set; }
        public String SSocial12 { get; set; }
        public String SSewage1 { get; set; }
        public String SSewage2 { get; set; }
        public String SSewage3 { get; set; }
        public String SSewage4 { get; set; }
        public String SSewage5 { get; set; }
        public String SSewage6 { get; set; }
        public String SSewage7 { get; set; }
        public String SSewage8 { get; set; }
        public String SSewage9 { get; set; }
        public String SSewage10 { get; set; }
        public String SSewage11 { get; set; }
        public String SSewage12 { get; set; }
        public String SPay1 { get; set; }
        public String SPay2 { get; set; }
        public String SPay3 { get; set; }
        public String SPay4 { get; set; }
        public String SPay5 { get; set; }
        public String SPay6 { get; set; }
        public String SPay7 { get; set; }
        public String SPay8 { get; set; }
        public String SPay9 { get; set; }
        public String SPay10 { get; set; }
        public String SPay11 { get; set; }
        public String SPay12 { get; set; }

        /// <summary>
        /// Maps the prefix of each cell group to a readable description used only in the overflow
        /// exception message; keys match the CellName prefixes passed to NumberToCells.
        /// </summary>
        private Dictionary<String, String> ErrorDict = new Dictionary<String, String>();
        
        public Page2() 
        {
          InitErrorDict();
        }

        /// <summary>
        /// Formats the number with at least two digits and keeps only the first two characters: 7
        /// gives "07", so PageNum1 is "0" and PageNum2 is "7"; 123 gives "123", so the pages read
        /// "1" and "2".
        /// </summary>
        public Page2(int strCount)
        {
          String strCount_S = strCount.ToString("00");
          PageNum1 = strCount_S[0].ToString();
          PageNum2 = strCount_S[1].ToString();
          InitErrorDict();
        }
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so this must run only once per instance, which
        /// both constructors ensure by calling it exactly once.
        /// </summary>
        private void InitErrorDict()
        {
          ErrorDict.Add("SNoPriv", "Сумма платежа, исчисленная без учета льгот и зачетов");
          ErrorDict.Add("SAirPDV", "плата за выбросы от стационарного объекта в пределах ПДВ");
          ErrorDict.Add("SAirVSV", "плата за выбросы от стационарного объекта в пределах ВСВ");
          ErrorDict.Add("SAirLim", "плата за сверхлимитные выбросы от стационарного объекта");
          ErrorDict.Add("STransp", "плата за выбросы от передвижного объекта");
          ErrorDict.Add("SWtPDS", "плата за сбросы загрязняющих веществ в пределах ПДС");
          ErrorDict.Add("SWtVSS", "плата за сбросы загрязняющих веществ в пределах ВСС");
          ErrorDict.Add("SWtLim", "плата за сверхлимитные сбросы загрязняющих веществ");
          ErrorDict.Add("SWsInLim", "плата за размещение отходов в пределах установленных лимитов");
          ErrorDict.Add("SWsNoLim", "плата за сверхлимитное размещение отходов");
          ErrorDict.Add("SApgPDV", "плата за выбросы при сжигании ПНГ в пределах ПДВ");
          ErrorDict.Add("SApgVSV", "плата за выбросы при сжигании ПНГ в пределах ВСВ");
          ErrorDict.Add("SApgLim", "плата за сверхлимитные выбросы при сжигании ПНГ");
          ErrorDict.Add("SApgSLim", "в том числе при превышении предельно допустимых значений");
          ErrorDict.Add("SAction", "Сумма средств на выполнение природоохранных мероприятий, принимаемая к зачету в счет платы");
          ErrorDict.Add("SSocial", "Сумма льгот организациям социальной и культурной сферы, а также организациям, финансируемым из федерального бюджета Российской Федерации, бюджетов субъектов Российской Федерации");
          ErrorDict.Add("SSewage", "Сумма льгот организациям, сбрасывающим загрязняющие вещества из системы канализации населенных пунктов в водные объекты");
          ErrorDict.Add("SPay", "Сумма платежа, подлежащая уплате в бюджет");
        }

        /// <summary>
        /// Requires a non-empty okatoList, because its first item alone decides the territory code
        /// and, in one case, Bcc, and a calcType array of at least five elements, indexed 0 for
        /// stationary air, 1 for vehicles, 2 for water, 3 for waste and 4 for the
        /// GetSumApgEmissFact amounts.
        /// </summary>
        public void GetData(List<CpTotalOkato> okatoList, Boolean[] calcType)
        {
            List<Decimal> calcRes;
            Decimal summAir_PDV = 0;
            Decimal summAir_VSV = 0;
            Decimal summAir_Lim = 0;
            Decimal summAvto = 0;
            Decimal summWa_PDS = 0;
            Decimal summWa_VSS = 0;
            Decimal summWa_Lim = 0;
            Decimal summWaValue_Inlim = 0;
            Decimal summWaValue_Nolim = 0;
            Decimal summTotBasePay = 0;
            Decimal summAcivity = 0;
            Decimal summSocial = 0;
            Decimal summSewage = 0;
            // After 2013 the OktmoCode is used when present, right-padded with zeros to eleven
            // characters ("4562" becomes "45620000000"); otherwise Code is used unchanged.
            String okatoCode = okatoList[0].Year > 2013 && (okatoList[0].OktmoCode != null) ? (okatoList[0].OktmoCode.Length < 11 ? okatoList[0].OktmoCode + new string('0', 11 - okatoList[0].OktmoCode.Length) : okatoList[0].OktmoCode) : okatoList[0].Code;
            // Every character must be a digit for Byte.Parse, and the code may have at most eleven
            // characters, since no Okato12 property exists for GetProperty to find.
            for (int OkatoCount = 0; OkatoCount < okatoCode.Length; OkatoCount++)
            {
                // base.GetType() returns the runtime type of this object, so the lookup sees the
                // same properties as GetType() would.
                base.GetType().GetProperty("Okato" + (OkatoCount + 1).ToString()).SetValue(this, Byte.Parse(okatoCode[OkatoCount].ToString()), null);
            }
            // The deduction amounts are summed for every record regardless of flags, while each
            // charge is fetched per record only when its flag is set.
            foreach (var okato in okatoList)
            {
                summAcivity += okato.SAction;
                summSocial += okato.SSocial;
                summSewage += okato.SSewage;

                if (calcType[0])
                {
                    // The returned list is read by position: index 0 feeds the PDV sum, 1 the VSV
                    // sum and 2 the Lim sum.
                    calcRes = ApplicationFacade.TheBusinessLayer.CalculateLogic.GetSumCpStatObjEmissFact(okato.Id);
                    summAir_PDV += calcRes[0];
                    summAir_VSV += calcRes[1];
                    summAir_Lim += calcRes[2];
                }

                if (calcType[1])
                {
                    summAvto += ApplicationFacade.TheBusinessLayer.CalculateLogic.GetSumCpVehicleEmissFact(okato.Id);
                }

                if (calcType[2])
                {
                    calcRes = ApplicationFacade.TheBusinessLayer.CalculateLogic.GetSumCpWaterFact(okato.Id);
                    summWa_PDS += calcRes[0];
                    summWa_VSS += calcRes[1];
                    summWa_Lim += calcRes[2];
                }

                if (calcType[3])
                {
                    // Only the first two entries are used here, for the in-limit and over-limit
                    // waste sums.
                    calcRes = ApplicationFacade.TheBusinessLayer.CalculateLogic.GetSumCpWasteFact(okato.Id, null);
                    summWaValue_Inlim += calcRes[0];
                    summWaValue_Nolim += calcRes[1];
                }

                if (calcType[4])
                {
                    // These amounts go into the same three air sums as flag 0, so when both flags
                    // are set the SAir cells show the combined total.
                    calcRes = ApplicationFacade.TheBusinessLayer.CalculateLogic.GetSumApgEmissFact(okato.Id);
                    summAir_PDV += calcRes[0];
                    summAir_VSV += calcRes[1];
                    summAir_Lim += calcRes[2];
                }
            }

            // Each enabled flag assigns its own Bcc string in turn, so the last enabled one wins:
            // with flags 0 and 2 set, Bcc ends as the water string.
            if (calcType[0])
            {
                Bcc = "04811201010016000120";
                NumberToCells("SAirPDV", 12, summAir_PDV);
                NumberToCells("SAirVSV", 12, summAir_VSV);
                NumberToCells("SAirLim", 12, summAir_Lim);
            }

            if (calcType[1])
            {
                Bcc = "04811201020016000120";
                NumberToCells("STransp", 12, summAvto);
            }

            if (calcType[2])
            {
                Bcc = "04811201030016000120";
                NumberToCells("SWtPDS", 12, summWa_PDS);
                NumberToCells("SWtVSS", 12, summWa_VSS);
                NumberToCells("SWtLim", 12, summWa_Lim);
            }

            if (calcType[3])
            {
                Bcc = "04811201040016000120";
                NumberToCells("SWsInLim", 12, summWaValue_Inlim);
                NumberToCells("SWsNoLim", 12, summWaValue_Nolim);
            }

            if (calcType[4])
            {
                // Runs after the other flags, so it replaces any Bcc set by flags 1 to 3 and
                // rewrites the SAir cells with the same sums flag 0 would.
                Bcc = "04811201010016000120";
                NumberToCells("SAirPDV", 12, summAir_PDV);
                NumberToCells("SAirVSV", 12, summAir_VSV);
                NumberToCells("SAirLim", 12, summAir_Lim);
            }

            // When all of the first four flags are set, the Bcc stored on the first record
            // replaces whatever the flags assigned.
            if (calcType[0] && calcType[1] && calcType[2] && calcType[3])
            {
                Bcc = okatoList[0].Bcc;
            }

            // Bcc must hold at least twenty digit characters by now; characters past the twentieth
            // are ignored.
            for (int BccCount = 1; BccCount < 21; BccCount++)
            {
                base.GetType().GetProperty("Bcc" + BccCount.ToString()).SetValue(this, Byte.Parse(Bcc[BccCount - 1].ToString()), null);
            }

            // The total excludes the SAction, SSocial and SSewage sums, which are only written to
            // their own cells.
            summTotBasePay = summAir_PDV + summAir_VSV + summAir_Lim + summAvto + summWa_PDS + summWa_VSS + summWa_Lim +
              summWaValue_Inlim + summWaValue_Nolim;

            NumberToCells("SNoPriv", 12, summTotBasePay);

            NumberToCells("SAction", 12, summAcivity);

            NumberToCells("SSocial", 12, summSocial);

            NumberToCells("SSewage", 12, summSewage);

            // With a total of 100 and Remainder 150 the difference is -50, so Remainder becomes 50
            // and SPay is written as zero; when the total covers Remainder, Remainder keeps its
            // value.
            Decimal summPayToBudget = summTotBasePay - Remainder;
            if (summPayToBudget < 0)
            {
              Remainder = -summPayToBudget;
              summPayToBudget = 0;
            }
            NumberToCells("SPay", 12, summPayToBudget);
        }


        /// <summary>
        /// Writes one character of the formatted number into each property named CellName followed
        /// by an index, ending at index CellsCount and starting as far right as the text length
        /// allows.
        /// </summary>
        private void NumberToCells(String CellName, int CellsCount, Decimal Number)
        {
          // Turning 12 into 13 makes the loop's exclusive upper bound land after cell 12, so
          // indices run from StartI to 12.
          CellsCount++;
          // The "f2" format always gives two decimals and uses the current culture's decimal
          // separator, so the separator itself occupies one cell; a negative value also takes one
          // cell for its sign.
          String Number_s = Number.ToString("f2");
          // 1234.5 formats as "1234.50", seven characters, so StartI is 13 - 7 = 6 and cells 6 to
          // 12 receive the text.
          int StartI = CellsCount - Number_s.Length;
          
          // Text longer than twelve characters, such as 1000000000.00, gives StartI 0, and there
          // is no cell 0, so it fails; the message uses the ErrorDict label when the prefix has
          // one, else the prefix itself.
          if (StartI < 1)
            throw new Exception("Слишком большое число в поле итогов по ОКАТО '" + (ErrorDict.ContainsKey(CellName) ? ErrorDict[CellName] : CellName) + "'");
          
          for (int i = StartI; i < CellsCount; i++)
          {
            // The offset i - StartI walks the text from its first character, so cell StartI gets
            // the leading digit and cell 12 the last decimal.
            base.GetType().GetProperty(CellName + i).SetValue(this, Number_s[i - StartI].ToString(), null);
          }
        }
    }
}
