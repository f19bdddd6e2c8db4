/*
 * Holds one advance payment row with nullable Q1, Q2 and Q3 amounts, keyed to a CpTotalOkato row
 * and a budget class code.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
	public interface ICpAdvPaymentData
	{
		String Id { get; set; }
        Decimal? Q1 { get; set; }
        Decimal? Q2 { get; set; }
        Decimal? Q3 { get; set; }

        String CpTotalOkatoId { get; set; }
        String BudgetClassCodeId { get; set; }
	}
}
