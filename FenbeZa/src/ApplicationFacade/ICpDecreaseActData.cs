/*
 * Holds one decrease act row: a nullable Sum keyed to a CpTotalOkato row and a budget class code.
 */
using System;

namespace FenbeZa.BusinessLayer.ApplicationFacade
{
	public interface ICpDecreaseActData
	{
		String Id { get; set; }
        Decimal? Sum { get; set; }
		
        String CpTotalOkatoId { get; set; }
        String BudgetClassCodeId { get; set; }		
	}
}
