/*
 * Holds one vehicles emission row linking a CObject to a CpTotalOkato row with a line number.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpVehiclesEmissData
    {
        String Id { get; set; }

        String CObjectId { get; set; }
        String CpTotalOkatoId { get; set; }
		Int16 LineNum { get; set; }
    }
}
