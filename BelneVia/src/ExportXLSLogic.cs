/*
 * Exports a calculated payment to a file, picking the export routine by the payment's report year.
 */
using CaltaVia;
using FenbeZa.BusinessLayer;
using ApplicationFacade = FenbeZa.BusinessLayer.ApplicationFacade;

namespace BelneVia
{
    public partial class ExportXLSLogic : IExportXLSLogic
    {
        public void Export(string cpId, string fileName)
        {           
            // RptYear 2016 or later takes ExportDeclaration; 2015 and earlier fall back to
            // ExportCP.
            if (ApplicationFacade.TheBusinessLayer.CalcPaymentLogic.GetCalcPayment<short>(cpId, (CalcPaymentEntity a) => a.RptYear) > 2015)
            {
                ExportDeclaration(cpId, fileName);
            }
            else
            {
                ExportCP(cpId, fileName);
            }            
        }
    }
}
