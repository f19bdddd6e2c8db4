/*
 * Holds a process-wide, replaceable reader factory, which the static constructor sets to the
 * default InitDataReaderFactory before first use.
 */
namespace FenbeZa.DataLayer.ApplicationFacade
{
    using DataAccessComponents;

    public static class TheDataLayer
    {
        public static IInitDataReaderFactory InitDataReaderFactory { get; set; }

        static TheDataLayer()
        {
            InitDataReaderFactory = new InitDataReaderFactory();
        }
    }
}
