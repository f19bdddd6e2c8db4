using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Учтенный объем выбросов по коду ОКАТО расчета.
    /// </summary>
    public class VolumeMeasureRecordLogic
    {
        /// <summary>
        /// Запись кода ОКАТО через projectionMethod; null передается в него, если записи нет.
        /// </summary>
        public T GetByCpOkatoId<T>(string cpTotalOkatoId, Func<VolumeMeasureRecord, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.VolumeMeasureRecords.Find(cpTotalOkatoId));
            }
        }
    }
}
