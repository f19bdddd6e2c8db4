namespace NordaVio.BusinessLayer.BusinessLogic
{
	// The reference-data steps that UpdaterLogic's switch calls besides Update40_41 and
	// Update49_50. The schema of each version comes from the CaltaVia migrations, which run
	// before the switch. Nothing in the program names dictionary rows added or closed in these
	// versions, so each step only logs and changes no data.
	public partial class UpdaterLogic
	{
		private void Update41_42()
		{
			// Migration _41_42 adds only columns of RPT_2TP_WASTE_FACT, report data that stays
			// empty until a user fills it.
			WriteLog("Изменений справочников нет");
		}

		private void Update42_43()
		{
			// No migration and no resource belong to 4.2 -> 4.3.
			WriteLog("Изменений справочников нет");
		}

		private void Update43_44()
		{
			// Migration _43_44 widens the R_AERO_PAY rate columns; no new rates are held anywhere.
			WriteLog("Изменений справочников нет");
		}

		private void Update44_45()
		{
			// Migration _44_45 adds BCC_BEGIN/BCC_END to R_BUDGET_CLASS_CODE; existing codes keep
			// NULL dates, as its comment says, and no dates are named for them.
			WriteLog("Изменений справочников нет");
		}

		private void Update45_46()
		{
			// Migration _45_46 only drops contact columns of R_RPN_AGENCY.
			WriteLog("Изменений справочников нет");
		}

		private void Update46_47()
		{
			// Migration _46_47 adds R_WASTES_PAY.WST_TKO with default 0 and the 2-TP recultivation
			// report tables; no TKO rates are held anywhere.
			WriteLog("Изменений справочников нет");
		}

		private void Update47_48()
		{
			// Migration _47_48 creates R_GRP_GOODS_PACK, R_PACK_MATERIAL and R_GRP_OKPD_TNVD_MAP
			// with other columns than their entities read (SORT_NUMBER, DATE_FROM, UNIT_CODE
			// against GRP_NUM, GRP_BEGIN, PM_LCODE), so their rows go with a later reshaping
			// that no file holds, not with this step.
			WriteLog("Изменений справочников нет");
		}

		private void Update48_49()
		{
			// No migration and no resource belong to 4.8 -> 4.9.
			WriteLog("Изменений справочников нет");
		}

		private void Update50_51()
		{
			// No migration and no resource belong to 5.0 -> 5.1.
			WriteLog("Изменений справочников нет");
		}
	}
}
