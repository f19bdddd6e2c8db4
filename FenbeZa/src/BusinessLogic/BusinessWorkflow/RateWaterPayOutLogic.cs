using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Итог выплат по ставкам платы за сбросы по коду ОКАТО расчета.
    /// </summary>
    public class RateWaterPayOutLogic
    {
        /// <summary>
        /// Запись кода ОКАТО через projectionMethod; null передается в него, если записи нет.
        /// </summary>
        public T GetByCpOkatoId<T>(string cpTotalOkatoId, Func<RateWaterPayOut, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.RateWaterPayOuts.Find(cpTotalOkatoId));
            }
        }
    }
}
