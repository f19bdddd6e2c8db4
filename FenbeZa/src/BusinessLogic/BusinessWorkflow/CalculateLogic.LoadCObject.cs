/*
 * Copies one stored C-object record into the calculation engine, reusing the engine's object with
 * that id or adding a new one. Nullable database fields are replaced with fixed fallbacks so that
 * every engine field gets a value. A second method returns the RPN ids whose history is included
 * for a given year and quarter.
 */
using System;
using System.Collections.Generic;
using BelteVo;
using FenbeZa.BusinessLayer.ApplicationFacade;
using CaltaVia;


namespace FenbeZa.BusinessLayer.BusinessLogic.BusinessWorkflow
{
	public partial class CalculateLogic

	{
		public void CLLoadCObject(string cObjectId)
		{
			IMainCalc mainCalc = Common.CLMain.GetMainCalc();
			using (MainContext mct = new MainContext())
			{
				// Find looks the record up by primary key; if none exists, the method returns
				// before touching the engine.
				CObjectEntity cObject = mct.CObjects.Find(cObjectId);
				if (cObject == null) return;
				
					ICObject cObjectFromCalc = mainCalc.GetCObjectById(cObjectId) ?? mainCalc.AddNewCObject(); // Если объекта нет, добавляется новый
					cObjectFromCalc.OBJ_ID = cObject.Id;
					cObjectFromCalc.URBAN_AIR = cObject.UrbanAir;
					cObjectFromCalc.PROTECT_AREA = cObject.ProtectArea;
					cObjectFromCalc.MED_AREA = cObject.MedArea;
					cObjectFromCalc.NORTH_AREA = cObject.NorthArea;
					cObjectFromCalc.BAIKAL_AREA = cObject.BaikalArea;
					cObjectFromCalc.ECODIS_ZONE = cObject.EcoDisZone;
					// Fallbacks are -1.0 for this value, 255 for FishCat, false for both flags and
					// 0 for WsIndType.
					cObjectFromCalc.MG_FON = Convert.ToDouble(cObject.MGFon ?? -1); // Бывают null
					cObjectFromCalc.FISH_CAT = cObject.FishCat ?? 255;
					cObjectFromCalc.POPUL_LOC = cObject.PopulLoc ?? false;
					cObjectFromCalc.DRINK_WTS = cObject.DrinkWTS ?? false;
					cObjectFromCalc.WATERSHED_ID = cObject.WatershedId;
					cObjectFromCalc.WSIND_TYPE = cObject.WsIndType ?? 0;

					// The waste table is read only for waste-type objects. For other types, or
					// when no waste row exists, both flags become false and OROOrder becomes 0.
					WasteObjectEntity wasteObject = cObject.Type == CObjectEntity.CObjectType.Waste
				                                    ? mct.WasteObjects.Find(cObjectId)
				                                    : null;
					cObjectFromCalc.WSIND_SPEC = wasteObject != null && wasteObject.IndSpec;
					cObjectFromCalc.WSIND_ZONE = wasteObject != null && wasteObject.IndZone;
					cObjectFromCalc.OROOrder = wasteObject == null ? (byte)0 : wasteObject.OROOrder ?? 0;
				}
			}

		// Возвращает историю РПН
		// Добавлены определенные РПН, которые имели перерегистрацию.
		// Факт перерегистрации не проверяется, полагаемся на корректность пользователя
		public List<string> GetHistoryRpnIds(string rpnId, Int16 y, byte q)
		{
			// The requested id is always first. For q = 2 with a matching year and id, the list
			// has two entries; for q = 3 it holds only the input.
			List<string> result = new List<string> { rpnId };
			if (y == 2013 && q < 3 && rpnId == "7C23A422481B4DF4A17FC9B254F8E2CF")
				result.Add("BD746975145F4595A812D1743C976908");
			if (y == 2014 && q < 3 && rpnId == "D21423542168433683664F0CDE5829B5")
				result.Add("1BEB355A23194DEBA77FEE1EE93CCEF0");

			return result;
		}
		public static DateTime ApDate344 = new DateTime(2003, 6, 12);
	}
}
