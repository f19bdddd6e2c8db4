using System.Collections.Generic;
using System.Linq;
using FenbeZa.BusinessLayer.ApplicationFacade;

namespace PelveRel.Model.Shared
{
	/// <summary>
	/// Виды объектов размещения отходов, загружаются при первом чтении Data.
	/// </summary>
	public static class OROTypeShared
	{
		static List<RowModelBase> _Data { get; set; }

		public static List<RowModelBase> Data
		{
			get
			{
				if (_Data == null)
					_Data = TheBusinessLayer.GeneralLogic.GetOROTypes(t => t.Select(a => new RowModelBase
					{
						Id = a.Id,
						Name = a.Name,
						Code = a.Code
					}));

				return _Data;
			}
		}
	}
}
