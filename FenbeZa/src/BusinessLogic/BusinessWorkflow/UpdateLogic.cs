/*
 * Asks AutoUpdaterLogic about an update through the given proxy; if it yields a setup path, the
 * setup is started and this process is killed, so the result is only returned when no setup runs.
 */
using BelleVex.BusinessLayer.BusinessLogic;
using System.Net;
using System.Diagnostics;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    public class UpdateLogic
    {
        public bool AutoUpdate(WebProxy Proxy)
        {
            AutoUpdaterLogic updater = new AutoUpdaterLogic(Proxy);
            bool needupdate = updater.GetInfoAboutAutoUpdate();
            if (!string.IsNullOrEmpty(updater.SetupPath))
            {
                Process.Start(updater.SetupPath);
                Process.GetCurrentProcess().Kill();
            }
            return needupdate;


        }
    }
}
