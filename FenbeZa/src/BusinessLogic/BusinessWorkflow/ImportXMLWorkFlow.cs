/*
 * Hands out a new ImportXMLLogic, typed as IImportXMLLogic, every time it is called.
 */
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class ImportXMLWorkFlow : IImportXMLWorkFlow
    {
        public IImportXMLLogic CreateImportXML()
        {
            return new ImportXMLLogic();
        }
    }
}
