using System;
using CaltaVia;

namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
    /// <summary>
    /// Переданный объем по коду ОКАТО расчета.
    /// </summary>
    public class VolumeTransmitRecordLogic
    {
        /// <summary>
        /// Запись кода ОКАТО через projectionMethod; null передается в него, если записи нет.
        /// </summary>
        public T GetByCpOkatoId<T>(string cpTotalOkatoId, Func<VolumeTransmitRecord, T> projectionMethod)
        {
            using (var ctx = new MainContext())
            {
                ctx.Configuration.AutoDetectChangesEnabled = false;
                return projectionMethod(ctx.VolumeTransmitRecords.Find(cpTotalOkatoId));
            }
        }
    }
}
