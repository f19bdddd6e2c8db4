/*
 * Exposes the business logic objects as static properties of one static class, so any caller
 * reaches them through TheBusinessLayer without creating them. The static constructor builds one
 * instance of each before the first use of any member, and every caller in the process shares
 * these instances. Each property has a public setter, so a caller can swap in another
 * implementation. Because the setter call itself triggers the static constructor first, such a
 * swap is not overwritten later.
 */
using CaltaVia;
using FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public static class TheBusinessLayer
    {
        #region initialization

        public static DalsaZo.ApplicationFacade.IInitializationWorkflow InitializationWorkflow { get; set; }
        public static IInitDictionarySerialization InitDictionarySerialization { get; set; }

        public static IOrganizationLogic OrganizationLogic { get; set; }
        /// <summary>
        /// Логика общая
        /// </summary>
        public static DictionaryLogic GeneralLogic { get; set; }
        public static CalculateLogic CalculateLogic { get; set; }

        public static IDocumentCtrlLogic DocumentCtrlLogic { get; set; }
        public static IDocumentCObjectLogic DocumentCObjectLogic { get; set; }
        public static ICObjectLogic CObjectLogic { get; set; }
        public static IEmissObjectLogic EmissObjectLogic { get; set; }
        public static IWaterObjectLogic WaterObjectLogic { get; set; }
        public static IWasteObjectLogic WasteObjectLogic { get; set; }

        public static ICalcPaymentLogic CalcPaymentLogic { get; set; }
        public static ICpStatObjEmissFactLogic CpStatObjEmissFactLogic { get; set; }
        public static ICpTotalOkatoLogic CpTotalOkatoLogic { get; set; }
        public static ICpStatObjEmissLogic CpStatObjEmissLogic { get; set; }
        public static ICpVehiclesEmissLogic CpVehiclesEmissLogic { get; set; }
        public static ICpVehiclesEmissFactLogic CpVehiclesEmissFactLogic { get; set; }
        public static ICpWastePaymentLogic CpWastePaymentLogic { get; set; }
        public static ICpWasteFactLogic CpWasteFactLogic { get; set; }
        public static ICpWaterPaymentLogic CpWaterPaymentLogic { get; set; }
        public static ICpWaterFactLogic CpWaterFactLogic { get; set; }
        public static CpAddEmissLogic CpAddEmissLogic { get; set; }
        public static VolumeMeasureRecordLogic VolumeMeasureRecordLogic { get; set; }
        public static VolumeTransmitRecordLogic VolumeTransmitRecordLogic { get; set; }
        public static RateWaterPayOutLogic RateWaterPayOutLogic { get; set; }

        /// <summary>
        /// импорт/xml
        /// </summary>
        public static IExportXMLLogic ExportXMLLogic { get; set; }
        /// <summary>
        /// Not assigned in the static constructor, unlike ImportXMLWorkFlow and ExportXMLLogic, so
        /// it reads null until some caller sets it.
        /// </summary>
        public static IImportXMLLogic ImportXMLLogic { get; set; }
        public static IImportXMLWorkFlow ImportXMLWorkFlow { get; set; }

        public static UpdateLogic UpdateLogic { get; set; }

        public static IRptBaseLogic RptBaseLogic { get; set; }
        public static IRptTechWasteLogic RptTechWasteLogic { get; set; }
        public static IRpt2TPLogic Rpt2TPLogic { get; set; }
        public static IRpt2TPFactLogic Rpt2TPFactLogic { get; set; }
        public static IRpt2TPRecultLogic Rpt2TPRecultLogic { get; set; }
        public static IRpt2TPRecultFactLogic Rpt2TPRecultFactLogic { get; set; }
        public static IRptMSPLogic RptMSPLogic { get; set; }
        public static IRptMSPTrOrgLogic RptMSPTrOrgLogic { get; set; }
        public static IRptMSPFactLogic RptMSPFactLogic { get; set; }
        public static IRptMSPTrFactLogic RptMSPTrFactLogic { get; set; }
        public static IRptGoodsLogic RptGoodsLogic { get; set; }
        public static IRptGoodsFactLogic RptGoodsFactLogic { get; set; }
        public static IRptGoodsUtilLogic RptGoodsUtilLogic { get; set; }
        public static IRptGoodsUtilFactLogic RptGoodsUtilFactLogic { get; set; }
        public static IRptCalcUtilLogic RptCalcUtilLogic { get; set; }
        public static IRptCalcUtilFactLogic RptCalcUtilFactLogic { get; set; }
        public static IPooLogic PooLogic { get; set; }
        public static IPonLogic PonLogic { get; set; }

        /// <summary>
        /// If any constructor called here throws, the runtime wraps the error in
        /// TypeInitializationException. Every later access to any member of this class then fails
        /// again, so one failing logic object makes all of them unreachable.
        /// </summary>
        static TheBusinessLayer()
        {
            // Fills the property that is typed by the DalsaZo interface.
            InitializationWorkflow = new InitializationWorkflow();
            // Instances are created one by one in the order written; a constructor that reads
            // another property of this class finds null for every object assigned after it.
            InitDictionarySerialization = new InitDictionarySerialization();
            OrganizationLogic = new OrganizationLogic();
            GeneralLogic = new DictionaryLogic();

            DocumentCtrlLogic = new DocumentCtrlLogic();
            DocumentCObjectLogic = new DocumentCObjectLogic();
            CObjectLogic = new CObjectLogic();
            EmissObjectLogic = new EmissObjectLogic();
            WaterObjectLogic = new WaterObjectLogic();
            WasteObjectLogic = new WasteObjectLogic();

            // Created here rather than next to GeneralLogic, where it is declared; the order of
            // these assignments, not of the declarations, decides which instances already exist
            // when each constructor runs.
            CalculateLogic = new CalculateLogic();
            CpStatObjEmissLogic = new CpStatObjEmissLogic();
            CalcPaymentLogic = new CalcPaymentLogic();
            CpTotalOkatoLogic = new CpTotalOkatoLogic();
            CpStatObjEmissFactLogic = new CpStatObjEmissFactLogic();
            CpVehiclesEmissLogic = new CpVehiclesEmissLogic();
            CpVehiclesEmissFactLogic = new CpVehiclesEmissFactLogic();
            CpWastePaymentLogic = new CpWastePaymentLogic();
            CpWasteFactLogic = new CpWasteFactLogic();
            CpWaterPaymentLogic = new CpWaterPaymentLogic();
            CpWaterFactLogic = new CpWaterFactLogic();
            CpAddEmissLogic = new CpAddEmissLogic();
            VolumeMeasureRecordLogic = new VolumeMeasureRecordLogic();
            VolumeTransmitRecordLogic = new VolumeTransmitRecordLogic();
            RateWaterPayOutLogic = new RateWaterPayOutLogic();

            ExportXMLLogic = new ExportXMLLogic();
            ImportXMLWorkFlow = new ImportXMLWorkFlow();
            UpdateLogic = new UpdateLogic();

            RptBaseLogic = new RptBaseLogic();
            RptTechWasteLogic = new RptTechWasteLogic();
            Rpt2TPLogic = new Rpt2TPLogic();
            Rpt2TPFactLogic = new Rpt2TPFactLogic();
            Rpt2TPRecultLogic = new Rpt2TPRecultLogic();
            Rpt2TPRecultFactLogic = new Rpt2TPRecultFactLogic();
            RptMSPLogic = new RptMSPLogic();
            RptMSPTrOrgLogic = new RptMSPTrOrgLogic();
            RptMSPFactLogic = new RptMSPFactLogic();
            RptMSPTrFactLogic = new RptMSPTrFactLogic();
            RptGoodsLogic = new RptGoodsLogic();
            RptGoodsFactLogic = new RptGoodsFactLogic();
            RptGoodsUtilLogic = new RptGoodsUtilLogic();
            RptGoodsUtilFactLogic = new RptGoodsUtilFactLogic();
            RptCalcUtilLogic = new RptCalcUtilLogic();
            RptCalcUtilFactLogic = new RptCalcUtilFactLogic();

            // PooLogic and PonLogic are assigned last, so their constructors run after every other
            // property here has been set.
            PooLogic = new PooLogic();
            PonLogic = new PonLogic();
        }

        #endregion
    }
}
