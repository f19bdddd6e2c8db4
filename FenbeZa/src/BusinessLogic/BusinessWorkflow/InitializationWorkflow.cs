using System;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Factory handing out a new Initializer for each database creation run. It holds nothing, so
    /// Dispose has nothing to release.
    /// </summary>
    public class InitializationWorkflow : DalsaZo.ApplicationFacade.IInitializationWorkflow, IDisposable
    {
        public DalsaZo.ApplicationFacade.IInitializer CreateInitializer()
        {
            return new Initializer();
        }

        public void Dispose()
        {
        }
    }
}
