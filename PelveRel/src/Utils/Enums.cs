namespace PelveRel.Utils
{
	/// <summary>
	/// Действие редактирования
	/// </summary>
	public enum Action { None, Insert, Update, Delete }
	/// <summary>
	/// Режим поиска (множественный/единственный выбор)
	/// </summary>
	public enum SearchMode { Multi, Single }
	/// <summary>
	/// Типы групп в дереве расчетов
	/// </summary>
	public enum TypeInCalculateTree { Organization, CalcPayment, CpOkato, CpStatAll, CpApgAll, CpVehiclesAll,
		/// <summary>
		/// None is the last member here, so default(TypeInCalculateTree) and an uninitialised field
		/// equal Organization, not None. Compare against None explicitly, and add new members
		/// before None so existing numeric values stay the same if they are ever stored or cast.
		/// </summary>
		CpWaterAll, CpWasteAll, CpStat, CpApg, CpVehicles, CpWater, CpWaste, CpWasteTko, NonExist, None}
	/// <summary>
	/// Типы групп в дереве реестра
	/// </summary>
	public enum TypeInReestrTree { None, CobjectAll, CobjectTerritory, CobjectShop, CobjectOut, CobjectWaste, PooPonAll, PooAll, 
		/// <summary>
		/// Unlike the calculation and report trees, None comes first here, so
		/// default(TypeInReestrTree) is None. Code that assumes the same layout across the three
		/// tree enums will break.
		/// </summary>
		PonAll, DocumentCtrlAll, DocumentCtrlEjection, DocumentCtrlThrow, DocumentCtrlLimit, DocumentCtrlLicWaste,
		DocumentCtrlAgrWaste, DocumentCtrlActWaste, DocumentCtrlActUtil, DocumentCtrlGee, Organization,
		/// <summary>
		/// The numeric suffixes in these names are used as they stand, so keep them in step with
		/// the matching DocumentCtrl view models.
		/// </summary>
		Cobject1, Cobject2, Cobject3, Cobject4, Poo, Pon, DocumentCtrl20074, DocumentCtrl20075, DocumentCtrl20107,
		DocumentCtrl20170, DocumentCtrl20084, DocumentCtrl20085, DocumentCtrl20191,	DocumentCtrl20192,
		/// <summary>
		/// Источники выбросов из списка ПОО/ПОН: строки ПОН (без типа) и ПОО.
		/// </summary>
		PooStack = Pon, PooMobile = Poo}
	/// <summary>
	/// Типы групп в дереве отчетов
	/// </summary>
	public enum TypeInReportTree { Organization, RptTechWasteAll, RptTechWaste, Rpt2TPAll, Rpt2TP, 
		Rpt2TPRecultAll, Rpt2TPRecult, RptMSPAll, RptMSP, RptGoodsAll, RptGoods, RptGoodsUtilAll, RptGoodsUtil, 
		/// <summary>
		/// None is last, as in TypeInCalculateTree, so a default value means Organization. Insert
		/// new members before None to keep the earlier numeric values unchanged.
		/// </summary>
		RptCalcUtilAll, RptCalcUtil, None}
	/// <summary>
	/// Состояние строки (AppHelper.SetActionType): 1 - добавлена, 2 - изменена, 3 - удалена
	/// </summary>
	public enum enRowState { Inserted = 1, Modified, Deleted }
}
