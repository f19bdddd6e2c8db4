/*
 * All members are const, so their values are copied into each assembly that uses them when it is
 * compiled, and changing one requires rebuilding every such assembly.
 */
namespace DalsaZo
{
	/// <summary>
	/// Коды выгрузки: вид пакета (DocType), тип объекта (OBJ_TYPE), тип объекта отходов
	/// (RptObjWaste.Type) и признак эксплуатации.
	/// </summary>
	public static class StatCodes
	{
		/// <summary>
		/// The T_ values are not consecutive, and numbers that fall between them have no constant
		/// here.
		/// </summary>
		public const byte T_INVEST = 0;
		public const byte T_WASTE = 2;
		public const byte T_1TP = 3;
		public const byte T_MSP = 4;
		public const byte T_DOCUMENT = 5;
		public const byte T_POO = 12;
		public const byte T_RESOURCE = 14;
		public const byte T_VOLUME = 15;
		public const byte T_VOLUTIL = 16;
		public const byte T_MTO = 19;
		public const byte T_OBJTERR = 20;
		public const byte T_RECCOMPLAINTCLAIM = 21;
		public const byte T_RECCONFLICTCLAIM = 22;
		public const byte T_RECACTIVEMETHOD = 23;
		public const byte T_2TPR = 25;

		public const byte O_PROD = 1;
		public const byte O_WATER = 2;
		public const byte O_WASTE = 3;
		public const byte O_EMISS_DEP = 4;

		/// <summary>
		/// O_TBO and O_INPUT reuse the values 1 and 2 from the O_ group above, so a value alone
		/// does not show which group it belongs to.
		/// </summary>
		public const byte O_TBO = 1;
		public const byte O_INPUT = 2;

		public const byte F_CONSERVE = 2;
	}
}
