/*
 * Loads, for one OKATO total, the fuel-consumption emission rows of all its mobile-source sections
 * into DataInJoin, flattening the fuel and unit names onto plain rows that have no notification or
 * validation.
 */
using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared.Calculate
{
    /// <summary>
    /// Строка объединенного списка выбросов передвижными объектами итога по ОКАТО.
    /// </summary>
    public class CpVehiclesEmissFactRowModel
    {
        public string Id { get; set; }
        public string CpVehiclesEmissId { get; set; }
        public short LineNum { get; set; }
        public string FuelName { get; set; }
        public decimal Rasx { get; set; }
        public string UnitMeasureName { get; set; }
        public decimal SVEmiss { get; set; }
    }

    /// <summary>
    /// Выбросы передвижными объектами всех разделов итога по ОКАТО.
    /// </summary>
    public class CpVehiclesEmissFactShared
    {
        /// <summary>
        /// Null until GetDataInJoin runs.
        /// </summary>
        public List<CpVehiclesEmissFactRowModel> DataInJoin { get; set; }

        public void GetDataInJoin(string cpTotalOkatoId)
        {
            // Replaces DataInJoin on each call; no ordering is applied, and Rasx and SVEmiss are
            // copied as stored.
            DataInJoin = TheBusinessLayer.CpVehiclesEmissFactLogic.GetCpVehiclesEmissFactsByOkato(cpTotalOkatoId, t => t.Select(a => new CpVehiclesEmissFactRowModel
            {
                Id = a.Id,
                CpVehiclesEmissId = a.CpVehiclesEmissId,
                LineNum = a.LineNum,
                FuelName = a.Fuel.Name,
                Rasx = a.Rasx,
                UnitMeasureName = a.UnitMeasure.Name,
                SVEmiss = a.SVEmiss
            }));
        }
    }
}
