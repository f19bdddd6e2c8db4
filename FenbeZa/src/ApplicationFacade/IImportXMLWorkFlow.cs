/*
 * Declares a single factory method that returns an IImportXMLLogic.
 */
using CaltaVia;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    /// <summary>
    /// Lets callers get an importer without knowing its concrete class.
    /// </summary>
    public interface IImportXMLWorkFlow
    {
        /// <summary>
        /// Each call asks the implementation for an IImportXMLLogic, which is then used to load,
        /// check and import waste objects.
        /// </summary>
        IImportXMLLogic CreateImportXML();
    }
}
