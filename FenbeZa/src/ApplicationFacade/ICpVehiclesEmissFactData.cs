/*
 * Holds one vehicles fact line under a vehicles emission row: a nullable Rasx, a fuel and unit,
 * and required decimal factors and sums.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpVehiclesEmissFactData
    {
        String Id { get; set; }
        String CpVehiclesEmissId { get; set; }
        Int16 LineNum { get; set; }
        Decimal? Rasx { get; set; }
        Decimal NPlataFu { get; set; }
        Decimal CfEsEm { get; set; }
        Decimal CfPa { get; set; }
        Decimal CfUa { get; set; }
        Decimal CfFb { get; set; }
        /// <summary>
        /// SVEmiss is a non-null decimal, and ICpVehiclesEmissFactLogic.CalcSVEmiss takes this
        /// whole object.
        /// </summary>
        Decimal SVEmiss { get; set; }
        String FuelId { get; set; }
        String UnitMeasureId { get; set; }
		
    }
}
