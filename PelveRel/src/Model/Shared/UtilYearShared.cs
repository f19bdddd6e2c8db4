/*
 * Caches the two year lists GetUtilYears returns for false and true, each fetched on its first
 * read and kept in its own static field.
 */
using System.Collections.Generic;
using CaltaVia;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
	public class UtilYearShared
	{
		static List<short> _Data { get; set; }

		public static List<short> Data
		{
			get
			{
				// A null result is not cached.
				if (_Data == null)
					_Data = TheBusinessLayer.GeneralLogic.GetUtilYears(false);

				return _Data;
			}
		}

		static List<short> _DataCalcUtil { get; set; }

		public static List<short> DataCalcUtil
		{
			get
			{
				if (_DataCalcUtil == null)
					_DataCalcUtil = TheBusinessLayer.GeneralLogic.GetUtilYears(true);

				return _DataCalcUtil;
			}
		}
	}
}
