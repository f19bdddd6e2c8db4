/*
 * Holds one CpTotalOkato row under a calc payment, with an okato id, a budget class code and a
 * line number.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
	public interface ICpTotalOkatoData
	{
        String Id { get; set; }
        Int16 LineNum { get; set; }
        /// <summary>
        /// CfEsEm and CfEsWs are required, while SAction, SSocial and SSewage may be null.
        /// </summary>
        Decimal CfEsEm { get; set; }
        Decimal CfEsWs { get; set; }
        Decimal? SAction { get; set; }
        Decimal? SSocial { get; set; }
        Decimal? SSewage { get; set; }

        String CalcPaymentId { get; set; }
        String OkatoId { get; set; }
        String BudgetClassCodeId { get; set; }
	}
}
