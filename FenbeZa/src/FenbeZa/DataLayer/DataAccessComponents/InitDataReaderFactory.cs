/*
 * Maps each reference table to an XML resource in the PelveRelRes assembly and returns a new
 * InitDataReader on each call. Nothing is opened here. The returned reader finds and loads its
 * resource only when Init is called, so a wrong file name surfaces there as an exception. The
 * caller owns the reader and must dispose it.
 */
namespace FenbeZa.DataLayer.DataAccessComponents
{
    using ApplicationFacade;

    public class InitDataReaderFactory : IInitDataReaderFactory
    {
        /// <summary>
        /// Joined with each file name to form the manifest resource name, for example
        /// PelveRelRes.R_FUEL.xml. The assembly is loaded by this simple name when Init runs.
        /// </summary>
        const string assembly = "PelveRelRes";

        /// <summary>
        /// Okatos are read from R_ATE.xml, a name unlike the method's.
        /// </summary>
        public IInitDataReader ReaderForOkatos() { return new InitDataReader(assembly, "R_ATE.xml"); }
        public IInitDataReader ReaderForOkveds() { return new InitDataReader(assembly, "R_OKVED.xml"); }
        public IInitDataReader ReaderForEntypes() { return new InitDataReader(assembly, "R_ENTYPES.xml"); }
        public IInitDataReader ReaderForUnitMeasures() { return new InitDataReader(assembly, "R_UNIT_MEASURE.xml"); }
        public IInitDataReader ReaderForBudgetClassCodes() { return new InitDataReader(assembly, "R_BUDGET_CLASS_CODE.xml"); }
        public IInitDataReader ReaderForEconomicRegions() { return new InitDataReader(assembly, "R_ECONOMIC_REGION.xml"); }
        /// <summary>
        /// Economic region coefficients come from R_ECOREG_COEFF.xml.
        /// </summary>
        public IInitDataReader ReaderForEconomicRegionCoeffs() { return new InitDataReader(assembly, "R_ECOREG_COEFF.xml"); }
        public IInitDataReader ReaderForRPNAgencys() { return new InitDataReader(assembly, "R_RPN_AGENCY.xml"); }
        /// <summary>
        /// Reads R_RPN_AND_ATE.xml.
        /// </summary>
        public IInitDataReader ReaderForRPN_ATE() { return new InitDataReader(assembly, "R_RPN_AND_ATE.xml"); }
        public IInitDataReader ReaderForFuels() { return new InitDataReader(assembly, "R_FUEL.xml"); }
        public IInitDataReader ReaderForFuelPays() { return new InitDataReader(assembly, "R_FUEL_PAY.xml"); }
        /// <summary>
        /// The aero and aqua groups each have four files: a base pollution file, a 344 pollution
        /// file, a 344 map file and a pay file.
        /// </summary>
        public IInitDataReader ReaderForAeroPollutions344() { return new InitDataReader(assembly, "R_AERO_POL_344.xml"); }
        public IInitDataReader ReaderForAeroPollutions() { return new InitDataReader(assembly, "R_AERO_POLUTION.xml"); }
        public IInitDataReader ReaderForAero344Maps() { return new InitDataReader(assembly, "R_AERO_344MAP.xml"); }
        public IInitDataReader ReaderForAeroPays() { return new InitDataReader(assembly, "R_AERO_PAY.xml"); }
        public IInitDataReader ReaderForAquaPollutions() { return new InitDataReader(assembly, "R_AQUA_POLUTION.xml"); }
        public IInitDataReader ReaderForAquaPollutions344() { return new InitDataReader(assembly, "R_AQUA_POL_344.xml"); }
        public IInitDataReader ReaderForAqua344Maps() { return new InitDataReader(assembly, "R_AQUA_344MAP.xml"); }
        public IInitDataReader ReaderForAquaPays() { return new InitDataReader(assembly, "R_AQUA_PAY.xml"); }
        public IInitDataReader ReaderForWastes() { return new InitDataReader(assembly, "R_WASTES.xml"); }
        /// <summary>
        /// The waste conversion table is R_WASTES_CONV.xml.
        /// </summary>
        public IInitDataReader ReaderForWasteConvs() { return new InitDataReader(assembly, "R_WASTES_CONV.xml"); }
        public IInitDataReader ReaderForWastePays() { return new InitDataReader(assembly, "R_WASTES_PAY.xml"); }
        public IInitDataReader ReaderForWaterSheds() { return new InitDataReader(assembly, "R_WATERSHED.xml"); }
        /// <summary>
        /// Watershed coefficients are read from R_WSHED_COEFF.xml.
        /// </summary>
        public IInitDataReader ReaderForWaterShedCoeffs() { return new InitDataReader(assembly, "R_WSHED_COEFF.xml"); }
        public IInitDataReader ReaderForPayCoeffs() { return new InitDataReader(assembly, "R_PAY_COEFF.xml"); }
        public IInitDataReader ReaderForPayCoeffValues() { return new InitDataReader(assembly, "R_PAY_COEFF_VALUE.xml"); }
        /// <summary>
        /// IC_TYPES.xml and ORO_TYPES.xml are the only file names here without the R_ prefix.
        /// </summary>
        public IInitDataReader ReaderForIcTypes() { return new InitDataReader(assembly, "IC_TYPES.xml"); }
        public IInitDataReader ReaderForOROTypes() { return new InitDataReader(assembly, "ORO_TYPES.xml"); }
        public IInitDataReader ReaderForSubjectCodes() { return new InitDataReader(assembly, "R_SUBJECT_CODE.xml"); }
        public IInitDataReader ReaderForOkopfs() { return new InitDataReader(assembly, "R_OKOPF.xml"); }
        public IInitDataReader ReaderForGasCleans() { return new InitDataReader(assembly, "R_GAS_CLEAN.xml"); }
        public IInitDataReader ReaderForOkpd() { return new InitDataReader(assembly, "R_OKPD.xml"); }
        /// <summary>
        /// TNVD has a base file and a main file, each read by its own method.
        /// </summary>
        public IInitDataReader ReaderForTnvdBase() { return new InitDataReader(assembly, "R_TNVD_BASE.xml"); }
        public IInitDataReader ReaderForTnvd() { return new InitDataReader(assembly, "R_TNVD.xml"); }
        public IInitDataReader ReaderForUtil() { return new InitDataReader(assembly, "R_UTIL.xml"); }
        public IInitDataReader ReaderForGrpGoodsPack() { return new InitDataReader(assembly, "R_GRP_GOODS_PACK.xml"); }
        public IInitDataReader ReaderForGrpOkpdTnvdMap() { return new InitDataReader(assembly, "R_GRP_OKPD_TNVD_MAP.xml"); }
        public IInitDataReader ReaderForPackMaterial() { return new InitDataReader(assembly, "R_PACK_MATERIAL.xml"); }
        public IInitDataReader ReaderForRateEnvCharge() { return new InitDataReader(assembly, "R_RATE_ENV_CHARGE.xml"); }
        public IInitDataReader ReaderForObjCatClassifCriteria() { return new InitDataReader(assembly, "R_OBJCAT_CLASSIF_CRITERIA.xml"); }
        public IInitDataReader ReaderForWaterPurpose() { return new InitDataReader(assembly, "R_WATER_PURPOSE.xml"); }
        public IInitDataReader ReaderForWaterSpecies() { return new InitDataReader(assembly, "R_WATER_SPECIES.xml"); }
        /// <summary>
        /// Seas are read from R_SEA_RF.xml.
        /// </summary>
        public IInitDataReader ReaderForSeas() { return new InitDataReader(assembly, "R_SEA_RF.xml"); }
        public IInitDataReader ReaderForCfWs2016() { return new InitDataReader(assembly, "R_CFWS2016.xml"); }
    }
}
