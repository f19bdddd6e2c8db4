/*
 * Holds one sum correct row, linked to a calc payment, an org pollutant and a CObject, with a
 * required Kind byte and an optional WSType byte.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
	public interface ICpSumCorrectData
    {
        String Id { get; set; }
        Byte Kind { get; set; }
        Byte? WSType { get; set; }

        String CalcPaymentId { get; set; }

        String OrgPollutantId { get; set; }
        String CObjectId { get; set; }
    }
}
