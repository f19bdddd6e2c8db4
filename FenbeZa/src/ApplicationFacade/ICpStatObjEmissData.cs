/*
 * Carries one emission row under a CpTotalOkato row for one CObject, including its line number,
 * factors and location address. ListCfPa and ListCfUa sit next to the scalar CfPa and CfUa.
 */
using System;
using System.Collections.Generic;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
    public interface ICpStatObjEmissData
    {
        String Id { get; set; }
        Int16 LineNum { get; set; }
        decimal CfPa { get; set; }
        decimal CfUa { get; set; }
        String LocAddr { get; set; }
        String CpTotalOkatoId { get; set; }
        String CObjectId { get; set; }
		decimal CfEsEm { get; set; }
        
        List<decimal> ListCfPa { get; set; }
		List<decimal> ListCfUa { get; set; }
		
		decimal CfK { get; set; }
		decimal CfKI { get; set; }
		
        /// <summary>
        /// ApgEmiss is a byte; GetCpStatObjEmissFactsFilterOkatoId filters by this same kind of
        /// byte value, while ICpStatObjEmissLogic.IsExist takes a bool IsApg.
        /// </summary>
        Byte ApgEmiss { get; set; }
    }
}
