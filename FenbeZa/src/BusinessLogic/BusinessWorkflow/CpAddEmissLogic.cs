using System.Linq;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Суммы выбросов по коду ОКАТО расчета.
    /// </summary>
    public class CpAddEmissLogic
    {
        /// <summary>
        /// Сумма платы за выбросы (S_EMISS) всех веществ стационарных объектов кода ОКАТО; 0, если их нет.
        /// </summary>
        public decimal GetEmissSumByCpOkato(string cpTotalOkatoId)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return ctx.CpStatObjEmissFacts.Where(t => t.CpStatObjEmiss.CpTotalOkatoId == cpTotalOkatoId)
                    .Select(t => t.SEmiss).DefaultIfEmpty(0.0m).Sum();
            }
        }
    }
}
